/*
 * A Prism dialog window that also exposes its Deactivated and ContentRendered events.
 */
using System;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

public interface IPopupDialogWindow : IDialogWindow
{
    event EventHandler Deactivated;
    event EventHandler ContentRendered;
}
