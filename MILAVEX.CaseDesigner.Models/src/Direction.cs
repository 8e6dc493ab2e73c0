/*
 * Names a direction; Up and Down carry sign strings in Description attributes.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Models;

public enum Direction
{
    Undefined = 0,
    [Description("+")] Up,
    [Description("-")] Down,
    Left,
    Right,
    Positive = Up,
    Top = Up,
    Botton = Down,
}
