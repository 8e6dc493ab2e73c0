using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.Features.OOBE;

/// <summary>
/// Describes a service used to load initial OOBE data
/// </summary>
public interface IOobeFeatures
{
    /// <summary>
    /// Runs an OOBE specific job
    /// </summary>
    Task Run();
}
