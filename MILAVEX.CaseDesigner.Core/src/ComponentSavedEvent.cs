/*
 * Prism event announcing that a case component was saved. Its args carry the component's identity,
 * categories, thumbnail, display flags, keywords and the reason for the change.
 */
using Prism.Events;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

public class ComponentSavedEvent : PubSubEvent<ComponentSavedEventArgs>
{
}

public class ComponentSavedEventArgs
{
    #region Properties

    public int Id { get; init; }

    public string Code { get; init; }

    public string ComponentId { get; init; }

    public string Title { get; init; }

    public ComponentSubCategory SubCategory { get; init; }

    public ComponentCategory Category { get; init; }

    // Thumbnail displayed at picker
    public byte[] Thumb { get; init; }

    /// <summary>
    /// From this property on, properties use set instead of init, so they can still be changed
    /// after the args object is built.
    /// </summary>
    public bool Active { get; set; }

    public bool ShowInSelectionLists { get; set; }

    public Operation3D Operation3D { get; set; }

    public bool IsUserComponent { get; set; }

    public ComponentChangedReason ChangedReason { get; set; }

    public string Keywords { get; set; }

    #endregion
}
