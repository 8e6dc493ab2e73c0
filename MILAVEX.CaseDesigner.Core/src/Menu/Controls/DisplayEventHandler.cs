namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// Delegate function that denotes <see cref="IMenuItem"/> that have been selected.
/// Provides information of each item clicked.
/// </summary>
public delegate void DisplayClickEventHandler(object sender, DisplayItemClickEventArgs e);
