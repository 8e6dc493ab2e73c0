/*
 * Routed event arguments for one label edit: which kind of edit was requested, the text involved
 * and a caller-defined key for the edited item, all fixed at construction.
 */
using System.Windows;

namespace MILAVEX.CaseDesigner.Core;

public class EditLabelActionEventArgs : RoutedEventArgs
{
	public EditLabelActionEventArgs(RoutedEvent routedEvent, object source, EditLabelActionType action, string textValue,
		object key) :
		base(routedEvent, source)
	{
		Action = action;
		TextValue = textValue;
		Key = key;
	}

	public EditLabelActionType Action { get; }
	public object Key { get; }
	public string TextValue { get; }

	public enum EditLabelActionType
	{
		Apply,
		Remove,
		Rename,
		Add,
		Update
	}
}
