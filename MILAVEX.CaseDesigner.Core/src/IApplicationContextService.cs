using MILAVEX.CaseDesigner.Common.Licensing;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// The current licence and admin flag.
/// </summary>
public interface IApplicationContextService : System.ComponentModel.INotifyPropertyChanged
{
    License? License { get; }
    bool IsAdmin { get; set; }
}
