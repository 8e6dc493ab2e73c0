/*
 * A layer built with a fixed Id and system layer name, which makes it non-deletable; its Clone
 * keeps both and returns the derived type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using MILAVEX.CaseDesigner.Common.Collections;

namespace MILAVEX.CaseDesigner.Models;

public sealed class SystemDxfLayer : DxfLayer
{
	[SetsRequiredMembers]
	public SystemDxfLayer(string name, Color color, string guid, string defaultSystemLayerName) : base(name, color)
	{
		Id = guid;
		SystemLayerName = defaultSystemLayerName;
	}

	public override SystemDxfLayer Clone()
	{
		return new SystemDxfLayer(Name, Color, Id, SystemLayerName)
		{
			SystemLayerName = SystemLayerName,
		};
	}
}
