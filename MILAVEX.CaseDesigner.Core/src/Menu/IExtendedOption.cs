/*
 * A menu option extended with component category, sub-category, tags and a thumbnail stored as
 * bytes.
 */
using MILAVEX.CaseDesigner.Models;
using System;

namespace MILAVEX.CaseDesigner.Core.Menu;

public interface IExtendedOption : IOption
{
    ComponentSubCategory SubCategory { get; set; }
    ComponentCategory Category { get; set; }
    Tags Tags { get; set; }
    Byte[] Thumb { get; set; }
}
