using System;
using System.CodeDom.Compiler;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Specify what is considered used implicitly when marked
/// with <see cref="JetBrains.Annotations.MeansImplicitUseAttribute"/> or <see cref="JetBrains.Annotations.UsedImplicitlyAttribute"/>
/// </summary>
[Flags]
public enum ImplicitUseTargetFlags
{
    /// <summary>
    /// Default value is same as Itself
    /// </summary>
    Default = Itself,
    /// <summary>
    /// Entity marked with the attribute is considered used.
    /// </summary>
    Itself = 1,
    /// <summary>
    /// Members of entity marked with attribute are considered used
    /// </summary>
    Members = 2,
    /// <summary>
    /// Entity marked with attribute and all its members considered used
    /// </summary>
    WithMembers = Itself | Members,
    /// <summary>
    /// Entity marked with attribute and all its inhertiors considered used
    /// </summary>
    WithInheritors = 4
}
