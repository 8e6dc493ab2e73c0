/*
 * Backs up and restores a user profile as one zip archive holding the user settings file, the
 * company settings file and a copy of the user database, each under a fixed entry name. Export
 * writes the three entries into a new archive and deletes the partial archive if any step fails.
 * Import backs up the user database, moves the live one aside, extracts the entries over their
 * usual paths, and rejects data whose migrations are newer than the moved-aside copy. It then
 * migrates the imported database; a failure restores the backup.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Common.FileIO;
using MILAVEX.CaseDesigner.Core.Database;
using MILAVEX.CaseDesigner.Core.Settings;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.DataTransfer
{
    class DataTransferService : IDataTransferService
    {
        #region Constructor

        public DataTransferService(ILogger logger)
        {
            _logger = logger;
        }

        #endregion

        public bool ExportToFile(string fileName)
        {
            // ZipFile.Open in Create mode fails when the file already exists, so any earlier file
            // at the path is cleared first.
            FileHelper.EnsureFileDoesNotExist(fileName);
            try
            {
                using var archive = ZipFile.Open(fileName, ZipArchiveMode.Create);
                ExportUserSettings(archive);
                ExportCompanySettings(archive);
                ExportUserData(archive);
                return true;
            }
            catch (Exception e)
            {
                _logger.Log(e);
                // Removes the partially written archive so a failed export leaves no file behind.
                FileHelper.EnsureFileDoesNotExist(fileName);
                return false;
            }
        }

        public async Task<bool> ImportAllUserDataFromFile(string fileName)
        {
            const string tmpDbCopy = "OriginalUserDb.tmp";

            try
            {
                DbManager.BackupUserDb();
                // A false here returns without calling RestoreUserDb; the finally block still runs
                // and deletes the temporary copy.
                if (!DbManager.MoveUserDbTo(tmpDbCopy, true)) return false; // file must be closed to be copied
                ZipReader.Create()
                    .WithFileEntry(UserDbZipEntryName, PathConstants.UserDbPath)
                    .WithFileEntry(UserSettingsZipEntryName, PathConstants.UserSettingsFilePath)
                    .WithFileEntry(CompanySettingsZipEntryName, PathConstants.CompanySettingsFilePath)
                    .ExtractFileEntriesFrom(fileName);

                // After extraction the current user database is the imported one, and the
                // moved-aside original is the reference: an import carrying migrations the
                // original lacks is rejected, and the catch restores the backup.
                if (DbManager.CurrentUserDbHasNewerMigrationsThan(tmpDbCopy))
                {
                    throw new Exception("The version of the imported user data cannot be newer than the current user data.");
                }

                await DbManager.ExecuteUserDbMigrations(); // imported user db might have migrations missing
                return true;
            }
            catch (Exception e)
            {
                _logger.Log(e);
                DbManager.RestoreUserDb();
                return false;
            }
            finally
            {
                DbManager.DeleteDbFile(tmpDbCopy);
            }
        }

        #region Private methods

        private static void ExportCompanySettings(ZipArchive archive)
        {
            var path = PathConstants.CompanySettingsFilePath;
            archive.CreateEntryFromFile(path, entryName: CompanySettingsZipEntryName);
        }

        private static void ExportUserData(ZipArchive archive)
        {
            // The live database is cloned to a sibling file with the extension "copy" and that
            // clone is zipped; the finally deletes the clone whether or not zipping succeeded.
            var tmpDataCopyPath = Path.ChangeExtension(PathConstants.UserDbPath, "copy");
            try
            {
                DbManager.CloneUserDbTo(tmpDataCopyPath);
                archive.CreateEntryFromFile(tmpDataCopyPath, entryName: UserDbZipEntryName);
            }
            finally
            {
                File.Delete(tmpDataCopyPath);
            }
        }

        private static void ExportUserSettings(ZipArchive archive)
        {
            var path = PathConstants.UserSettingsFilePath;
            archive.CreateEntryFromFile(path, entryName: UserSettingsZipEntryName);
        }

        #endregion

        #region Fields

        private readonly ILogger _logger;

        /// <summary>
        /// These entry names tie export to import: renaming one means archives written earlier can
        /// no longer be read by the import.
        /// </summary>
        private const string UserDbZipEntryName = "UserDb";
        private const string UserSettingsZipEntryName = "UserSettings";
        private const string CompanySettingsZipEntryName = "CompanySettings";

        #endregion
    }
}
