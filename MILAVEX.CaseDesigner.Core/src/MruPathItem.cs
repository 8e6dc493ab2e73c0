/*
 * A bindable recent-file entry holding the full path, a display string built from the file's last
 * write time, and a thumbnail that falls back to a stock icon when the bytes are missing.
 * Refreshing the thumbnail also refreshes the date string.
 */
using Prism.Mvvm;

using System;
using System.IO;

namespace MILAVEX.CaseDesigner.Core
{
    public class MruPathItem : BindableBase, IEquatable<MruPathItem>
    {
        #region Private Members
        readonly string _filePath;
        private string _fileDateTime;

        private byte[] _thumb;

        #endregion

        #region Constructor

        public MruPathItem(string fileName, byte[] image)
        {
            // A relative name is resolved against the current directory, so the stored path is
            // always absolute.
            FilePath = Path.GetFullPath(fileName);
            Thumb = image;
            UpdateFileInfo();
        }

        #endregion

        private void UpdateFileInfo()
        {
            // FileInfo does not throw when the file is missing, and MruList builds entries before
            // it checks that the file exists.
            var lastModified = new FileInfo(FilePath).LastWriteTime;
            // Formatted with the current culture's long date and short time patterns.
            FileDateTime = $"{lastModified.ToLongDateString()} | {lastModified.ToShortTimeString()}";
        }
        internal void UpdateThumb(byte[] image)
        {
            Thumb = image;
            UpdateFileInfo();
        }
        /// <summary>
        /// FileName is derived from FilePath, so its change notification is raised here as well.
        /// </summary>
        public string FilePath { get => _filePath; private init => SetProperty(ref _filePath, value, () => RaisePropertyChanged(nameof(FileName))); }
        public string FileDateTime { get => _fileDateTime; private set => SetProperty(ref _fileDateTime, value); }
        /// <summary>
        /// Bytes that the IsNullOrEmpty check accepts as empty are replaced with
        /// FallBackImages.NoImageCameraIcon48.
        /// </summary>
        public byte[] Thumb { get => _thumb; private set => SetProperty(ref _thumb, EnsureNonEmptyImage(value)); }
        public string FileName => Path.GetFileName(FilePath);

        static byte[] EnsureNonEmptyImage(byte[] image)
        {
            if (!image.IsNullOrEmpty())
                return image;

            return FallBackImages.NoImageCameraIcon48;
        }

        /// <summary>
        /// Compares exact path text with case sensitivity, unlike the case-insensitive lookup in
        /// MruList.AddOrUpdate.
        /// </summary>
        public bool Equals(MruPathItem other)
        {
            return other.FilePath == FilePath;
        }
    }
}
