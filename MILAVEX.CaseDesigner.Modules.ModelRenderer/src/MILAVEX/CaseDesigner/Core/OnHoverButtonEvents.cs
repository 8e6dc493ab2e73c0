/*
 * Prism pub/sub events that announce hover over the mirror, center and rotate buttons; each
 * payload carries the option that button would apply plus a Visible flag.
 */
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Modules.ModelRenderer;
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core
{
    #region Mirror Button
    /// <summary>
    /// Internal, so only this assembly can fetch this event by type.
    /// </summary>
    internal class OnHoverMirrorButtonEvent : PubSubEvent<OnHoverMirrorButtonContext>
    { }

    public struct OnHoverMirrorButtonContext
    {
        public MirrorOption MirrorOption { get; set; }
        public bool Visible { get; set; }
    }
    #endregion

    #region Center Button    
    internal class OnHoverCenterButtonEvent : PubSubEvent<OnHoverCenterButtonContext>
    { }

    public struct OnHoverCenterButtonContext
    {
        public Orientation Orientation { get; set; }
        public bool Visible { get; set; }
    }

    #endregion

    #region Rotate Button    
    internal class OnHoverRotateButtonEvent : PubSubEvent<OnHoverRotateButtonContext>
    { }

    public struct OnHoverRotateButtonContext
    {
        public int RotationAngle { get; set; }
        public bool Visible { get; set; }
    }
    #endregion
}
