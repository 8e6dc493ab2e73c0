using System;
using System.CodeDom.Compiler;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Impose implicit usage
/// </summary>
[Flags]
public enum ImplicitUseKindFlags
{
    /// <summary>
    /// Default value is Access + Assign + InstantiatedWithFixedConstructorSignature
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>
    /// Class, field, method or property declaration is treated as being used
    /// </summary>
    Access = 1,
    /// <summary>
    /// Field or property declaration is treated as being used and should be 
    /// assigned (field declaration with initializer is considered as assigned)
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Class is treated as being instantiated and its public and protected .ctors 
    /// are considered as used if there is 'new' expression with no arguments
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Class is treated as being instantiated. Do not analyze .ctor accessible by 
    /// count of arguments in 'new' expression
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
}
