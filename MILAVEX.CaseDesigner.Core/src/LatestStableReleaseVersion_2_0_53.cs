/*
 * Adds explicit base depth and base height parameters to loaded documents of seven templates,
 * deriving them from total sizes minus lid sizes. It applies whenever the running application is
 * newer than 2.0.53. It only fills values that are absent, so loading the same file again leaves
 * them alone.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

internal class LatestStableReleaseVersion_2_0_53 : IDocumentFileMigration
{
    public Version LatestStableReleaseVersion => new Version(2, 0, 53);

    public void RunMigration(CaseDesignerFile file)
    {
        // The check compares the application's version, not the file's, so in newer builds every
        // load reaches Migrate.
        if (ApplicationConstants.CurrentVersion > LatestStableReleaseVersion)
        {
            Migrate(file);
        }
    }

    private static void Migrate(CaseDesignerFile file)
    {
        var templateIdsWithPhysicalDim = new List<TemplateNames>()
        {
            TemplateNames.Slanted,
            TemplateNames.OfficeTablet,
            TemplateNames.InstrumentCaseWheels,
            TemplateNames.InstrumentCaseHandleWithWheels,
            TemplateNames.SingleWheelBaseBoxPlain,
            TemplateNames.SingleWheelBaseBoxHandle,
            TemplateNames.InstrumentCaseSlanted
        };

        if (!templateIdsWithPhysicalDim.Contains((TemplateNames)file.Document.TemplateId))
            return;

        if (!file.Document.Parameters.Contains("BaseDepth"))
        {
            double loadedDepth = file.Document.Parameters.GetValueOrDefault<double>("Depth");
            double loadedLidDepth = file.Document.Parameters.GetValueOrDefault<double>("LidDepth");
            double loadedFrontLidDepth = file.Document.Parameters.GetValueOrDefault<double>("FrontLidDepth");
            double loadedBackLidDepth = file.Document.Parameters.GetValueOrDefault<double>("BackLidDepth");
            // Example: Depth 300, LidDepth 50, FrontLidDepth 0 and BackLidDepth 0 give BaseDepth
            // 250; with no positive lid depth, nothing is added.
            if (loadedDepth > 0 && (loadedLidDepth > 0 || loadedFrontLidDepth > 0 || loadedBackLidDepth > 0))
                file.Document.Parameters.AddOrUpdate(new TemplateParameter()
                {
                    Name = "BaseDepth",
                    Value = loadedDepth - loadedLidDepth - loadedFrontLidDepth - loadedBackLidDepth
                });
        }

        if (!file.Document.Parameters.Contains("BaseHeight"))
        {
            double loadedHeight = file.Document.Parameters.GetValueOrDefault<double>("Height");
            double loadedTopLidHeight = file.Document.Parameters.GetValueOrDefault<double>("TopLidHeight");
            // Example: Height 200 and TopLidHeight 40 give BaseHeight 160. Unlike depth, no lid is
            // required, so a zero TopLidHeight gives BaseHeight equal to Height.
            if (loadedHeight > 0)
                file.Document.Parameters.AddOrUpdate(new TemplateParameter()
                {
                    Name = "BaseHeight",
                    Value = loadedHeight - loadedTopLidHeight
                });
        }
    }
}
