/*
 * Keeps recent-file entries newest first. Every addition goes to index 0, files that do not exist
 * on disk are skipped, and the list is trimmed from the end to MaxItems, which defaults to 10.
 */
using MILAVEX.CaseDesigner.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MILAVEX.CaseDesigner.Core
{
    public class MruList : ObservableCollectionEx<MruPathItem>
    {
        internal void AddOrUpdate(string path, byte[] thumbnail)
        {
            // The match ignores case, so "C:\A.cd" and "c:\a.cd" are treated as one entry.
            var existingEntry = this.FirstOrDefault(x => x.FilePath.Equals(path, StringComparison.OrdinalIgnoreCase));
            var mruPathItem = new MruPathItem(path, thumbnail);
            // The old entry is removed before the existence check in Insert runs, so if the file
            // has since been deleted, the entry disappears and nothing replaces it.
            if (existingEntry is not null)
                _ = Remove(existingEntry);
            Add(mruPathItem);
        }

        private void Insert(int index, MruPathItem item)
        {
            if (!System.IO.File.Exists(item.FilePath))
                return;
            base.Insert(index, item);
            TrimToMaxCount();
        }

        private void Add(MruPathItem item)
        {
            Insert(0, item);
        }

        internal void ClearAndFill(IEnumerable<string> paths)
        {
            // Because each path is inserted at the front, the last input ends up first. For
            // example, [a, b, c] becomes [c, b, a], and trimming drops the earliest inputs.
            ClearItems();
            foreach (var path in paths)
                AddOrUpdate(path, Array.Empty<byte>());
        }

        /// <summary>
        /// Returns a copied snapshot, so the result does not change when the list changes later.
        /// </summary>
        internal IEnumerable<string> Paths => this.Select(t => t.FilePath).ToList().AsReadOnly();
        /// <summary>
        /// Lowering the value trims the list at once. Raising it does not bring back entries that
        /// were already dropped.
        /// </summary>
        internal int MaxItems { get => _maxItems; set { if (_maxItems == value) return; _maxItems = value; TrimToMaxCount(); } }

        private void TrimToMaxCount()
        {
            // Removes from the end, which holds the oldest entries.
            while (Count > _maxItems)
                RemoveAt(Count - 1);
        }

        int _maxItems = 10;
    }
}
