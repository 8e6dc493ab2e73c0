/*
 * Creates directories for paths and opens files in Windows Explorer or in their associated
 * application, beeping instead of throwing when a launch fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Media;

namespace MILAVEX.CaseDesigner.Core;

public static class PathHelper
{
    public static void EnsureDirectoryExists(string path)
    {
        if (string.IsNullOrEmpty(path) || Directory.Exists(path))
        {
            return;
        }

        string dirPath = path;
        // A path with an extension is taken as a file. For C:\out\report.pdf only C:\out is
        // created, and a folder named like v1.2 is handled the same way.
        if (Path.HasExtension(path))
        {
            var dir = Path.GetDirectoryName(path) ?? throw new IOException("Invalid path provided " + path + ". Cannot ensure it exists.");
            dirPath = dir;
        }

        Directory.CreateDirectory(dirPath);
    }

    public static void ViewFileInExplorer(string fileName)
    {
        try
        {
            // The /select switch opens the containing folder with the file highlighted.
            Process.Start("explorer.exe", "/select,\"" + fileName + "\"");
        }
        catch (Exception)
        {
            SystemSounds.Beep.Play();
        }
    }

    public static void OpenFileWithDefaultHandler(string fileName)
    {
        ProcessStartInfo? pInfo = new()
        {
            FileName = fileName,
            UseShellExecute = true
        };
        try
        {
            Process.Start(pInfo);
        }
        catch (Exception)
        {
            SystemSounds.Beep.Play();
        }
    }
}
