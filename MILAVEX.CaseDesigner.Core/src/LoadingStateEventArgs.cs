/*
 * Payload pairing a loading-aware sender with its new loading state.
 */
using System.Windows;

namespace MILAVEX.CaseDesigner.Core;

public record LoadingStateEventArgs(ILoadingStateAware Sender, bool LoadingState);
