/*
 * Immutable event data telling listeners which file was opened or saved, with its thumbnail bytes
 * and version.
 */
namespace MILAVEX.CaseDesigner.Core;

internal class FileActionEventArgs : EventArgs
{
    public FileActionEventArgs(string fileName, byte[] thumbnail, FileAction action, Version fileVersion)
    {
        FileName = fileName;
        Thumbnail = thumbnail;
        Action = action;
        FileVersion = fileVersion;
    }
    public string FileName { get; }
    public byte[] Thumbnail { get; }
    public FileAction Action { get; }
    public Version FileVersion { get; }
}
