using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A logger that writes locally only and forwards nothing to the server.
/// </summary>
public interface ILocalOnlyLogger : ILogger { }
