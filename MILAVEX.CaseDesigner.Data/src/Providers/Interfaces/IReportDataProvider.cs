/*
 * Declares report storage operations keyed by Guid, separate from IDataProvider<T>; only removal
 * is asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Data.Providers.Interfaces
{

    public interface IReportDataProvider
    {
        Guid Add(Report report);
        Task<bool> RemoveAsync(Guid id);
        Report GetById(Guid id);
        /// <summary>
        /// Looks up a single report by an integer type code, not by its Guid.
        /// </summary>
        Report GetByType(int type);
        bool Update(Report report);
        IEnumerable<Report> GetAll();
    }
}
