/*
 * Stores settings as one string in a single file. Load returns the file's whole text, or null if
 * the file is missing, and Save overwrites it, first creating the folder and file when needed.
 */
namespace MILAVEX.CaseDesigner.Core.Settings
{
    using System;
    using System.IO;

    public sealed class FileSettingStore : ISettingStore, IDisposable
    {
        private readonly string _fileName;

        public const string Name = "JsonFileStore";

        public FileSettingStore(string fileName, bool createIfNotFound = false)
        {
            ArgumentNullException.ThrowIfNull(fileName);

            // Unless createIfNotFound is true, the file must already exist. The path is then fixed
            // as a full path resolved against the current directory at construction.
            if (!createIfNotFound && !File.Exists(fileName))
            {
                throw new FileNotFoundException("The designated configuration file could not be found.", fileName);
            }

            _fileName = Path.GetFullPath(fileName);
        }

        public void Dispose()
        {
        }

        public string Load()
        {
            return ReadJsonFile(_fileName);
        }

        public void Save(string settings)
        {
            // A null value is written as an empty file rather than leaving the file unchanged.
            settings ??= "";
            WriteJsonFile(_fileName, settings);
        }

        public bool CanRead => true;

        public bool CanWrite => _fileName != null;

        private static string ReadJsonFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                string fileContent = File.ReadAllText(fileName);
                return fileContent;
            }

            return null;
        }

        private static void WriteJsonFile(string fileName, string content)
        {
            ArgumentNullException.ThrowIfNull(fileName);

            if (!File.Exists(fileName))
            {
                PathHelper.EnsureDirectoryExists(fileName);
                File.Create(fileName).Close();
            }

            File.WriteAllText(fileName, content);
        }
    }
}
