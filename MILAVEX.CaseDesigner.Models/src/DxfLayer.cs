/*
 * A named, coloured DXF layer that a bound view can edit and check: setters raise change
 * notifications, and the IDataErrorInfo indexer validates the name on demand and stores the
 * message in Error. A layer is identified by Id, and a non-null SystemLayerName makes it
 * non-deletable. Checks for duplicate names are left to whoever handles OnValidateChanges.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Prism.Mvvm;
using MILAVEX.CaseDesigner.Common.Collections;

namespace MILAVEX.CaseDesigner.Models;

public class DxfLayer : BindableBase, IUniqueCollectionItem<DxfLayer>, ICloneable, IEquatable<DxfLayer>,
	IDeletableSettingCollectionItem, IDataErrorInfo
{
	private string _name = "<NEW>";
	private Color _color = Color.Black;

	[Browsable(false)]
	public string Id { get; init; } = Guid.NewGuid().ToString();

	public DxfLayer()
	{
	}

	public DxfLayer(string name, Color color)
	{
		// The field is set directly, so unlike Color no change notification is raised for the name
		// here.
		_name = name;
		Color = color;
	}

	[Required]
	public string Name
	{
		get => _name;
		set => SetProperty(ref _name, value);
	}

	public Color Color
	{
		get => _color;
		set => SetProperty(ref _color, value);
	}

	[Browsable(false)]
	public required string SystemLayerName { get; init; }

	[Browsable(false)]
	[JsonIgnore]
	public bool IsDeletable => SystemLayerName == null;

	public override string ToString()
	{
		return Name ?? "";
	}

	#region Duplication Check, Validation

	public event ValidateChangeEventHandler<DxfLayer> OnValidateChanges;

	#endregion

	#region Equality

	public override bool Equals(object? obj)
	{
		return Equals(obj as DxfLayer);
	}

	/// <summary>
	/// Equal layers need the same Id and Name; GetHashCode uses only Id, which keeps it consistent
	/// with this.
	/// </summary>
	public virtual bool Equals(DxfLayer other)
	{
		return other is not null &&
		       Id == other.Id &&
		       Name == other.Name;
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(Id);
	}

	public static bool operator ==(DxfLayer left, DxfLayer right)
	{
		return EqualityComparer<DxfLayer>.Default.Equals(left, right);
	}

	public static bool operator !=(DxfLayer left, DxfLayer right)
	{
		return !(left == right);
	}

	#endregion

	#region Implementation of ICloneable

	public virtual DxfLayer Clone()
	{
		// Id is copied too, so the clone compares equal to the original.
		return new DxfLayer
		{
			Name = Name,
			Color = Color,
			Id = Id,
			SystemLayerName = SystemLayerName
		};
	}

	object ICloneable.Clone() => Clone();

	#endregion

	#region Implementation of IDataErrorInfo

	[JsonIgnore]
	[Browsable(false)]
	public string Error
	{
		get => _error;
		private set => SetProperty(ref _error, value);
	}

	private string _error = "";

	public string this[string columnName]
	{
		get
		{
			if (columnName == "Name")
			{
				// The full validation runs each time this is read and updates Error as a side
				// effect.
				return ValidateNameChange() ? "" : Error;
			}

			return string.Empty;
		}
	}

	private bool ValidateNameChange()
	{
		if (Name.Length < 3)
		{
			Error = "Layer names must be at least 3 characters long.";
			return false;
		}

		// Any one listed character fails the name, and so does a space, because the class also
		// contains spaces.
		var regex = $"[< > / \\ {'\u201C'} \" : ; ? * | = ']";
		if (Regex.IsMatch(Name, regex))
		{
			Error = $"Layer names cannot contain any of the following characters {regex}.";
			return false;
		}

		if (Name.Length > 255)
		{
			Error = "Layer names must not exceed 255 characters.";
			return false;
		}

		// Raised only after the local rules pass; a handler sets Cancel to report a duplicate
		// name.
		var e = new ValidateChangeEventArgs(Name, nameof(Name));
		OnValidateChanges?.Invoke(this, e);

		if (e.Cancel)
		{
			Error = "This name already exists in the layers collection.";
			return false;
		}

		Error = string.Empty;
		return true;
	}

	#endregion
}
