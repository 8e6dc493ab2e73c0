/*
 * A collection of DXF layers that supports lookup by Id, name or system layer name, merging by Id
 * and deep cloning; GetErrors reads each layer's Name validation and returns the first message
 * found.
 */
using MILAVEX.CaseDesigner.Common.Collections;

namespace MILAVEX.CaseDesigner.Models;

public class DxfLayers : UniqueCollection<DxfLayer>, ICloneable
{
	public string GetErrors()
	{
		return Items.FirstOrDefault(layer => layer["Name"] != string.Empty)?.Error ?? "";
	}

	#region Overrides of UniqueCollection<DxfLayer>

	protected override bool AllowItemPropertyChange(DxfLayer item, object newValue, string propertyName)
	{
		if (propertyName == nameof(item.Name))
		{
			// The count ignores case, so renaming to "cut" is allowed only while at most one layer
			// is named "Cut" in any casing; changes to other properties return false.
			return Items.Count(x => x.Name.Equals(newValue as string, StringComparison.OrdinalIgnoreCase)) <= 1;
		}

		return false;
	}

	protected override bool IsDuplicationCheck(DxfLayer newValue)
	{
		// Unlike AllowItemPropertyChange, this compares names with case.
		return Items.Any(l => l.Name == newValue.Name);
	}

	#endregion

	/// <summary>
	/// Get a layer by <see cref="DxfLayer.Id"/>
	/// </summary>
	public DxfLayer GetByIdOrDefault(string id)
	{
		if (id is null)
		{
			return null;
		}

		return Items.FirstOrDefault(l => l.Id == id);
	}

	/// <summary>
	/// Get one by <see cref="DxfLayer.Name"/>
	/// </summary>
	public DxfLayer GetByNameOrDefault(string name)
	{
		return name is null ? null : Items.FirstOrDefault(l => l.Name == name);
	}

	/// <summary>
	/// Add or update entries with the same <see cref="DxfLayer.Id"/>
	/// </summary>
	public void AddOrUpdate(IEnumerable<DxfLayer> dxfLayers)
	{
		foreach (var item in dxfLayers)
		{
			var found = Items.FirstOrDefault(x => x.Id == item.Id);
			if (found is not null)
			{
				// Only Name and Color are copied onto the existing layer, and an unmatched item is
				// added as the same instance, not a clone.
				found.Name = item.Name;
				found.Color = item.Color;
				continue;
			}

			Add(item);
		}
	}

	#region Implementation of ICloneable

	/// <summary>
	/// Make a new collection with cloned items
	/// </summary>
	public DxfLayers Clone()
	{
		var clone = new DxfLayers();
		foreach (var layer in Items.Select(l => l.Clone()))
		{
			clone.Add(layer);
		}

		return clone;
	}

	#endregion

	object ICloneable.Clone() => Clone();

	public DxfLayer GetByDefaultSystemLayerName(string defaultSystemLayerName)
	{
		// A null argument matches the first layer that has no system layer name.
		return Items.FirstOrDefault(l => l.SystemLayerName == defaultSystemLayerName);
	}
}
