using System.Collections.ObjectModel;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A read-only view over a list.
/// </summary>
public class ReadOnlyEnumerable<T>(IList<T> list) : ReadOnlyCollection<T>(list);
