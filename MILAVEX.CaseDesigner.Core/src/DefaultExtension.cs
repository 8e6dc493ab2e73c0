/*
 * Attribute holding a default file extension; FileFilters members carry it next to their dialog
 * filter description.
 */
using System;
using System.CodeDom.Compiler;

namespace MILAVEX.CaseDesigner.Core;

[AttributeUsage(AttributeTargets.All)]
internal class DefaultExtension : Attribute
{
    public string Extension { get; }

    public DefaultExtension(string extension)
    {
        Extension = extension;
    }
}
