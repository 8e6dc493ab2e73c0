/*
 * Moves component property data between the component data service and an Excel workbook, with
 * ExcelMapper turning ExportableComponent objects into sheet rows and back. Export reads the
 * exportable components and stops if there are none or the target file cannot be cleared.
 * Otherwise it writes them to one sheet. Import reads rows, drops incomplete ones, hands the rest
 * to the data service to save and reports the changed count, publishing a TransferExecutedEvent on
 * success. Both paths log any exception and return a failed TransferResult instead of throwing, so
 * callers only inspect the result.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Common.FileIO;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Models;
using Ganss.Excel;
using Prism.Events;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.DataTransfer
{
    class ComponentPropertyTransferService : IComponentPropertyTransferService
    {
        #region Constructor

        public ComponentPropertyTransferService(
            ILogger logger,
            IComponentDataService componentDataService,
            IEventAggregator eventAggregator)
        {
            _logger = logger;
            _componentDataService = componentDataService;
            // Only the event object is kept, not the aggregator, so the event is looked up once
            // per service instance.
            _transferExecutedEvent = eventAggregator.GetEvent<TransferExecutedEvent>();
        }

        #endregion

        #region Public methods

        public async Task<TransferResult> ExportToExcelFile(string fileName)
        {
            try
            {
                var componentsToExport = _componentDataService.GetAllExportableComponents(); // filtered and ready to export
                // An empty list is turned into an exception so it reaches the catch below and gets
                // the same log entry and "failed unexpectedly" message as any other error.
                if (componentsToExport.Count == 0)
                {
                    throw new Exception("No exportable components found");
                }

                // A false result returns this specific failure without logging, and no file is
                // written.
                if (!FileHelper.EnsureFileDoesNotExist(fileName))
                {
                    return TransferResult.Failed("File cannot be accessed, it's probably in use by another application.");
                }

                await WriteToExcelFileAsync(componentsToExport, fileName);
            }
            catch (Exception e)
            {
                _logger.Log(e);
                return TransferResult.Failed($"Export to '{fileName.StripPath()}' failed unexpectedly with the following error:\n\n--\n{e.Message}\n--");
            }

            // Reached only when the write completed; export never publishes the transfer event,
            // only a successful import does.
            return TransferResult.Success($"Export to '{fileName.StripPath()}' succeeded.");
        }

        public async Task<TransferResult> ImportFromExcelFile(string fileName)
        {
            try
            {
                var exportableComponents = await ReadFromExcelFileAsync(fileName);
                // Checked after incomplete rows were dropped, so a sheet holding only such rows
                // also ends here and nothing is saved.
                if (!exportableComponents.Any())
                {
                    throw new Exception("Import file does not contain usable import data");
                }

                // The count is whatever the data service reports as changed; for example 3 yields
                // the message "3 changed components were imported from ...".
                var changedComponents = await _componentDataService.SaveExportableComponentsAsync(exportableComponents);

                string message = $"{changedComponents} changed components were imported from '{fileName.StripPath()}'.";
                // Subscribers receive a result equal to the returned one, since TransferResult is
                // a record struct with value equality.
                _transferExecutedEvent.Publish(TransferResult.Success(message));
                return TransferResult.Success(message);
            }
            catch (Exception e)
            {
                _logger.Log(e);
                return TransferResult.Failed($"Import from '{fileName.StripPath()}' failed with the following error:\n\n--\n{e.Message}\n--");
            }
        }

        #endregion

        #region Private methods

        private static Task WriteToExcelFileAsync(List<ExportableComponent> componentPropertyOverrides, string fileName)
        {
            var excelMapper = new ExcelMapper();
            // All components go to one sheet with this name, and the columns follow
            // ExportableComponent's properties, which is the layout ReadFromExcelFileAsync maps
            // back when importing.
            return excelMapper.SaveAsync(fileName, componentPropertyOverrides, "Case Designer Components");
        }

        private static async Task<IList<ExportableComponent>> ReadFromExcelFileAsync(string fileName)
        {
            var excelMapper = new ExcelMapper();
            var componentPropertyOverrides = (await excelMapper.FetchAsync<ExportableComponent>(fileName));
            return componentPropertyOverrides.Reduce(x => x.Code.IsNullOrEmpty() || x.ComponentId.IsNullOrEmpty()); // drop rows with no code or componentId as these are auto-inserted by ExcelMapper but not used by us
        }

        #endregion

        #region Fields

        private readonly ILogger _logger;
        private readonly IComponentDataService _componentDataService;
        private TransferExecutedEvent _transferExecutedEvent;

        #endregion
    }
}
