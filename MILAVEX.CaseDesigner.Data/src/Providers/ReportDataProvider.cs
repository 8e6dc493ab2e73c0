/*
 * Report data access in which each method creates its own CaseDesignerModel from the injected
 * factory and disposes it before returning. Reads are untracked, and Update copies only Name and
 * Layout onto the stored row.
 */
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using MILAVEX.CaseDesigner.Data.Providers.Interfaces;

namespace MILAVEX.CaseDesigner.Data.Providers;

public class ReportDataProvider(Func<CaseDesignerModel> contextFactory) : IReportDataProvider
{
    public Guid Add(Report report)
    {
        using (CaseDesignerModel ctx = contextFactory())
        {
            ctx.Reports.Add(report);

            ctx.SaveChanges();

            return report.Id;
        }
    }

    public bool Update(Report report)
    {
        using (CaseDesignerModel ctx = contextFactory())
        {
            Report dbEntry = ctx.Reports.FirstOrDefault(x => x.Id == report.Id);
            if (dbEntry is null)
            {
                return false;
            }

            dbEntry.Name = report.Name;
            dbEntry.Layout = report.Layout;

            // Returns false when no row matches, or when Name and Layout already equal the stored
            // values so nothing is written.
            return ctx.SaveChanges() > 0;
        }
    }

    public async Task<bool> RemoveAsync(Guid id)
    {
        await using (CaseDesignerModel ctx = contextFactory())
        {
            // GetById loads the report untracked in its own context; Remove then attaches it to
            // ctx and marks it deleted.
            Report report = GetById(id);

            if (report is not null)
            {
                ctx.Reports.Remove(report);

                int result = await ctx.SaveChangesAsync();

                return result > 0;
            }

            // An id with no stored report counts as success.
            return true;
        }
    }

    public Report GetById(Guid id)
    {
        using (CaseDesignerModel ctx = contextFactory())
        {
            return ctx.Reports.AsNoTracking().Where(x => x.Id == id).FirstOrDefault();
        }
    }

    public Report GetByType(int type)
    {
        using (CaseDesignerModel ctx = contextFactory())
        {
            return ctx.Reports.AsNoTracking().Where(x => x.Type == type).FirstOrDefault();
        }
    }

    public IEnumerable<Report> GetAll()
    {
        using (CaseDesignerModel ctx = contextFactory())
        {
            // ToList runs the query before the context is disposed.
            return ctx.Reports.AsNoTracking().ToList();
        }
    }
}
