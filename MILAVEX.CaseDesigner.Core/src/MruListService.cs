/*
 * Persists the recent-file list as a JSON string array in cd.mru and keeps the in-memory MruList
 * in step with it. The file stores paths oldest first: writing reverses the newest-first list, and
 * refilling inserts each path at the front, so the order survives a round trip. When the document
 * loader reports a file opened or saved, the service loads the file once if needed, updates the
 * list, and rewrites the file. Thumbnails are read through the same loader whenever the list is
 * refilled.
 */
using AsyncAwaitBestPractices;

using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Models;

using Prism.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core
{
    internal class MruListService : IMruListService
    {
        private readonly string _mruFileName = Path.Combine(PathConstants.UserDataPath, "cd.mru");
        private readonly MruList _mruList = new MruList();

        private readonly IDocumentLoader _documentLoader;
        /// <summary>
        /// Stays false when LoadMruListAsync returns early because the counts match, so the next
        /// file event reads the file again.
        /// </summary>
        private bool _isLoadedAtLeaseOnce;
        private readonly JsonSerializerOptions _serializationOptions = new() { WriteIndented = true };
        private readonly ILogger _logger;

        public MruListService(IDocumentLoader documentLoader, ILogger logger)
        {
            _documentLoader = documentLoader;
            _logger = logger;
            // Subscribed for the lifetime of this service; nothing here unsubscribes.
            _documentLoader.OnFileOpenSaved += DocumentLoaderOnFileOpenOrSaved;
        }



        /// <summary>
        /// Merges paths into the file and reloads the in-memory list from the result; duplicates
        /// compare case-sensitively here.
        /// </summary>
        public async Task AddOrUpdateMruFile(params string[] filePaths)
        {

            HashSet<string> existingPaths = [];
            foreach (string item in await ReadPathsFromFile())
            {
                _ = existingPaths.Add(item);
            }

            HashSet<string>? allPaths = existingPaths;
            foreach (string file in filePaths)
            {
                _ = allPaths.Add(file);
            }

            // The file receives every merged path, with no MaxItems limit and no existence check,
            // while the in-memory list is trimmed and filtered.
            await WritePathsToFile(allPaths);
            await FillMru(allPaths);
            _isLoadedAtLeaseOnce = true;
        }

        private async Task AddOrUpdate(string filePath, byte[] thumbnail)
        {
            // Loading first matters because the write below serialises only the in-memory list.
            // Without the load, the file would shrink to whatever the list currently holds.
            if (!_isLoadedAtLeaseOnce)
                await LoadMruListAsync();
            _mruList.AddOrUpdate(filePath, thumbnail);
            await WritePathsToFile();
        }

        public async Task Remove(MruPathItem item)
        {
            if (item is null)
                return;
            // Collection removal uses MruPathItem.Equals, which compares FilePath
            // case-sensitively.
            _ = _mruList.Remove(item);
            await WritePathsToFile();
        }

        public async Task LoadMruListAsync()
        {
            var paths = await ReadPathsFromFile();
            // Only the counts are compared, not the contents. If the file holds 12 paths and
            // MaxItems is 10, the list holds 10 and every call reloads. If both hold 3 different
            // paths, no reload happens.
            if (paths.Length == _mruList.Count)
                return;
            await FillMru(paths);
            _isLoadedAtLeaseOnce = true;
        }

        private async Task FillMru(IEnumerable<string> paths)
        {
            // After this call, missing files have been dropped and the list trimmed, so the loop
            // covers only the entries that remain.
            _mruList.ClearAndFill(paths);
            for (int i = 0; i < _mruList.Count; i++)
            {
                try
                {
                    var item = _mruList[i];
                    // Any failure is logged and the loop moves on, including a null result that
                    // throws when Thumbnail is read. That entry keeps the fallback icon it got
                    // from the empty array.
                    CaseDesignerFileInfo? file = await _documentLoader.ReadFileInfoAsync(item.FilePath);
                    item.UpdateThumb(file.Thumbnail);
                }
                catch (Exception ex)
                {
                    _logger.Log(ex);
                }
            }
        }
        /// <summary>
        /// The update is not awaited, so the document loader does not wait for the file read, the
        /// list update or the write.
        /// </summary>
        private void DocumentLoaderOnFileOpenOrSaved(object? sender, FileActionEventArgs e) => AddOrUpdate(e.FileName, e.Thumbnail).SafeFireAndForget();

        /// <summary>
        /// Lowering the value trims the in-memory list, but the file is not rewritten until the
        /// next write.
        /// </summary>
        public int MaxItems { get => _mruList.MaxItems; set => _mruList.MaxItems = value; }


        /// <summary>
        /// Exposes the live observable list itself, so bindings see later changes.
        /// </summary>
        public IReadOnlyCollection<MruPathItem> Mru => _mruList;

        private async Task<string[]> ReadPathsFromFile()
        {
            // Seeding the file with "[]" lets the open below succeed on first use. This write is
            // outside the try, so a failure here reaches the caller.
            if (!File.Exists(_mruFileName))
                await File.WriteAllTextAsync(_mruFileName, "[]");
            try
            {
                await using FileStream fileStream = new(_mruFileName, FileMode.Open, FileAccess.Read);
                string[]? paths = await JsonSerializer.DeserializeAsync<string[]>(fileStream);
                // A JSON null gives an empty array, and malformed content is logged and also gives
                // an empty array.
                return paths ?? Array.Empty<string>();
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                return Array.Empty<string>();
            }
        }

        private async Task WritePathsToFile(IEnumerable<string>? paths = null)
        {
            // Example: the list [c, b, a] is written as [a, b, c], and ClearAndFill then rebuilds
            // [c, b, a].
            paths ??= _mruList.Paths.Reverse().ToList().AsReadOnly();
            // FileMode.Create truncates any existing file. There is no try here, so I/O errors
            // propagate to the caller.
            await using FileStream fileStream = new(_mruFileName, FileMode.Create);
            await JsonSerializer.SerializeAsync(fileStream, paths, _serializationOptions);
        }
    }
}
