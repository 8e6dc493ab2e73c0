/*
 * Popup anchor points; MouseClick equals MouseCursor, and both are 0.
 */
namespace MILAVEX.CaseDesigner.Core.Dialogs;

public enum PupupPosition
{
    MouseCursor = 0,
    MouseClick = MouseCursor,

    /// <summary>
    /// Window spots run 10 to 18 and screen spots 20 to 28, row by row: top left ends in 0, middle
    /// center in 4, bottom right in 8.
    /// </summary>
    TopLeftWindow = 10,
    TopCenterWindow = 11,
    TopRightWindow = 12,

    MiddleLeftWindow = 13,
    MiddleCenterWindow = 14,
    MiddleRightWindow = 15,

    BottomLeftWindow = 16,
    BottomCenterWindow = 17,
    BottomRightWindow = 18,

    TopLeftScreen = 20,
    TopCenterScreen = 21,
    TopRightScreen = 22,

    MiddleLeftScreen = 23,
    MiddleCenterScreen = 24,
    MiddleRightScreen = 25,

    BottomLeftScreen = 26,
    BottomCenterScreen = 27,
    BottomRightScreen = 28
}
