/*
 * Copies the sample case files into a Samples folder under the default document folder and, on the
 * first run, adds them to the recently used file list. Run marks the out-of-box experience as done
 * only when something was copied or added, recording the current application version and saving
 * settings. Files are copied while OOBE is still enabled or once the application version is above
 * the recorded one. List entries are added only while OOBE is enabled. Failures are logged and
 * leave settings unsaved, so the next call tries again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core.Settings;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.Features.OOBE
{
    class OobeFeatures : IOobeFeatures
    {
        private const string SamplesFolderName = "Samples";

        private readonly ISettingsManager _settingsManager;
        private readonly ILogger _logger;
        private readonly IMruListService _mruListService;
        private readonly OobeSettings _oobeSettings;
        private readonly GeneralSettings _pathSettings;

        #region Ctor

        public OobeFeatures(
            ISettingsManager settingsManager,
            IEnumerable<ISettings> settings,
            ILogger logger,
            IMruListService mruListService
        )
        {
            _logger = logger;
            _settingsManager = settingsManager;
            _mruListService = mruListService;
            _oobeSettings = settings.GetByTypeOrDefault<OobeSettings>();
            _pathSettings = settings.GetByTypeOrDefault<GeneralSettings>();
        }

        public async Task Run()
        {
            try
            {
                if (!await InstallOrUpdateDemoCasesToUserDocumentsFolder())
                {
                    // Nothing was copied or added, for example on a repeat start at the same
                    // version, so settings are left untouched.
                    return;
                }

                _oobeSettings.OobeEnabled = false;
                _oobeSettings.LastExecutionVersion = ApplicationConstants.CurrentVersion;
                _settingsManager.SaveSettings();
            }
            catch (Exception e)
            {
                _logger.Log(e);
            }
        }

        #endregion

        private async Task<bool> InstallOrUpdateDemoCasesToUserDocumentsFolder()
        {
            var updated = false;
            var destinationFolder = Path.Combine(_pathSettings.DefaultDocumentSaveFolder, SamplesFolderName);
            PathHelper.EnsureDirectoryExists(destinationFolder);
            // This check sits outside the try below, so the FileNotFoundException propagates to
            // the catch in Run, which logs the full exception.
            if (string.IsNullOrEmpty(destinationFolder) || !Path.Exists(destinationFolder))
            {
                throw new FileNotFoundException("Default document folder not set or not found at the expected location: " + destinationFolder);
            }

            try
            {
                var sourceFiles = Directory.GetFiles(OobeResourcesFolderPath);
                // The compound |= evaluates both helpers even when the first one already returned
                // true.
                updated |= UpdateFilesAtDestination(sourceFiles);

                updated |= await AddToLocalMruListIfRequired(sourceFiles);
                return updated;

                bool UpdateFilesAtDestination(string[] sourceFiles)
                {
                    // Example: after a first run OobeEnabled is false; with LastExecutionVersion
                    // equal to the current version nothing is copied, but once the application
                    // version is higher the samples are copied again, overwriting earlier copies.
                    // A null LastExecutionVersion compares as lower, so copying happens.
                    if (!_oobeSettings.OobeEnabled && _oobeSettings.LastExecutionVersion >= ApplicationConstants.CurrentVersion) return false;

                    foreach (var sourceFile in sourceFiles)
                    {
                        var destFile = Path.Combine(destinationFolder, Path.GetFileName(sourceFile));
                        File.Copy(sourceFile, destFile, true);
                    }

                    return true;
                }

                async Task<bool> AddToLocalMruListIfRequired(string[] sourceFiles)
                {
                    // Only while OOBE is enabled are entries added, so an upgrade refreshes the
                    // files without adding them to the list again.
                    if (!_oobeSettings.OobeEnabled) return false;

                    // Destination paths are built the same way as in the copy step, so the list
                    // entries point at the copied files.
                    var destFiles = sourceFiles.Select(srcFile => 
                        Path.Combine(destinationFolder, Path.GetFileName(srcFile))
                    );
                    await _mruListService.AddOrUpdateMruFile([..destFiles]);
                    await _mruListService.LoadMruListAsync();
                    return true;
                }
            }
            catch (FileNotFoundException e)
            {
                _logger.Log(e.Message);
                return false;
            }
            catch (Exception e)
            {
                _logger.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Initialized once, when the type is first used.
        /// </summary>
        private static string OobeResourcesFolderPath { get; } = Path.Combine(PathConstants.LocalApplicationFolderPath, "OobeResources");
    }
}
