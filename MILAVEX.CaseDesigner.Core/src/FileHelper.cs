/*
 * Checks whether a file is in use, deletes files and picks free file names, turning most IO errors
 * into boolean results.
 */
using System;
using System.IO;
using System.Media;

namespace MILAVEX.CaseDesigner.Core;

public class FileHelper
{
    public static bool IsFileLocked(string filePath)
    {
        FileStream? fileStream = null;
        try
        {
            // Exclusive read access fails while any other handle is open. A missing file also
            // reports true because FileNotFoundException derives from IOException; other
            // exceptions propagate.
            fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            return false;
        }
        catch (IOException)
        {
            return true;
        }
        finally
        {
            fileStream?.Close();
        }
    }

    public static bool EnsureFileDoesNotExist(string fileName)
    {
        try
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            return true;
        }
        catch (Exception)
        {
            // Any failure, such as access denied or a file in use, returns false.
            return false;
        }
    }

    public static string MakeFileNameUnique(string filePath)
    {
        const ushort maxAttempts = 10000;

        string path = Path.GetDirectoryName(filePath) ?? string.Empty;
        string name = Path.GetFileNameWithoutExtension(filePath);
        string ext = Path.GetExtension(filePath);
        for (ushort attempt = 1; attempt < maxAttempts; attempt++)
        {
            if (!File.Exists(filePath))
            {
                return filePath;
            }

            // For C:\out\plan.pdf the candidates are plan.pdf, plan1.pdf, plan2.pdf and so on; the
            // loop checks the original and suffixes up to 9998 before it throws.
            filePath = Path.Combine(path, name + attempt + ext);
        }

        throw new Exception($"Could not make file name unique, because the number of similar files exceeds {maxAttempts}");
    }
}
