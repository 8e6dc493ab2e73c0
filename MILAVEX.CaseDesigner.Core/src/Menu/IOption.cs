namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// A choice offered by a menu item.
/// </summary>
public interface IOption
{
    /// <summary>
    /// Gets or sets the code.
    /// </summary>
    /// <value>The code.</value>
    string Code { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    string Title { get; set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="MILAVEX.CaseDesigner.Core.Menu.IOption"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    bool Enabled { get; }
}
