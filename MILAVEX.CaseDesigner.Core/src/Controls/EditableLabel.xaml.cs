/*
 * Implements an inline-editable label that switches between display views and an editing view
 * through the private Mode property. Clicking the label or its add button starts editing as an Add
 * or a Rename. Enter, the commit button or the update button turns the text box value into a
 * bubbling EditLabelAction event that carries the action, Text and Key. Changes to Text or
 * ShowAddButton, and losing focus, recompute the display view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using static MILAVEX.CaseDesigner.Core.EditLabelActionEventArgs;

namespace MILAVEX.CaseDesigner.Core.Controls
{
    /// <summary>
    /// Interaction logic for EditableLabel.xaml
    /// </summary>
    public partial class EditableLabel : UserControl
    {
        public delegate void EditLabelActionEventHandler(object sender, EditLabelActionEventArgs e);

        public static readonly RoutedEvent EditLabelActionEvent = EventManager.RegisterRoutedEvent("EditLabelAction", RoutingStrategy.Bubble, typeof(EditLabelActionEventHandler), typeof(EditableLabel));
        /// <summary>
        /// AffectsRender makes every Mode change re-run OnRender, which is where button styles are
        /// recalculated; the callback resyncs the text box when returning to normal view.
        /// </summary>
        private static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(ViewMode), typeof(EditableLabel), new FrameworkPropertyMetadata(ViewMode.ViewNormal, FrameworkPropertyMetadataOptions.AffectsRender, OnModeChanged));

        /// <summary>
        /// Null means the add button shows only while Text is null or empty, while true or false
        /// forces the adding or normal view regardless of Text.
        /// </summary>
        public static readonly DependencyProperty ShowAddButtonProperty = DependencyProperty.Register(
            nameof(ShowAddButton), typeof(bool?), typeof(EditableLabel), new FrameworkPropertyMetadata(null,
                OnShowAddButtonChanged));

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(
                                                                nameof(Key),
                                                                typeof(object),
                                                                typeof(EditableLabel));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                                                                nameof(Text),
                                                                typeof(string),
                                                                typeof(EditableLabel),
                                                                new FrameworkPropertyMetadata(null, (d, _) =>
                                                                {
                                                                    // Any Text change, including those made by
                                                                    // CommitInputValue, leaves editing and recomputes
                                                                    // the display view, which also clears the current
                                                                    // edit kind.
                                                                    if (d is EditableLabel editableLabel)
                                                                    {
                                                                        editableLabel.SetDisplayViewMode();
                                                                    }
                                                                }));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
                                                                nameof(Watermark),
                                                                typeof(string),
                                                                typeof(EditableLabel));

        /// <summary>
        /// Records why editing began; it decides which action a commit raises and is reset to None
        /// whenever the display view is restored.
        /// </summary>
        private EditMode _currentEditMode = EditMode.None;

        public EditableLabel()
        {
            InitializeComponent();

            // Losing focus abandons the edit without committing, since SetDisplayViewMode never
            // reads the text box.
            InputValueTextBox.LostFocus += (_, _) => SetDisplayViewMode();
            InputValueTextBox.GotFocus += (_, _) => InputValueTextBox.SelectAll();
        }

        public event EditLabelActionEventHandler EditLabelAction
        {
            add => AddHandler(EditLabelActionEvent, value);
            remove => RemoveHandler(EditLabelActionEvent, value);
        }

        private void RaiseActionButtonClickEvent(EditLabelActionType action)
        {
            // Sends the current Text, not the text box content, so callers must update Text first
            // when the new value should travel with the event.
            var eventArgs = new EditLabelActionEventArgs(EditLabelActionEvent, this, action, Text, Key);
            RaiseEvent(eventArgs);
        }

        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        private ViewMode Mode
        {
            get { return (ViewMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public bool? ShowAddButton
        {
            get { return (bool?)GetValue(ShowAddButtonProperty); }
            set { SetValue(ShowAddButtonProperty, value); }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseActionButtonClickEvent(EditLabelActionType.Remove);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseActionButtonClickEvent(EditLabelActionType.Apply);
        }

        private void SetEditOrRenameMode(object sender, MouseButtonEventArgs e)
        {
            // The checks run in order: once the first switches Mode to Editing the second no
            // longer matches, and a click while already editing does nothing.
            if (Mode == ViewMode.ViewAdding)
            {
                SetEditViewMode(EditMode.Add);
            }

            if (Mode == ViewMode.ViewNormal)
            {
                SetEditViewMode(EditMode.Rename);
            }

            e.Handled = true;
        }

        private void SetAddNewValueMode(object sender, RoutedEventArgs e)
        {
            SetEditViewMode(EditMode.Add);
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            CommitInputValue(true);
        }

        private void CommitEditButton_Click(object sender, RoutedEventArgs e)
        {
            CommitInputValue();
            SetDisplayViewMode();
        }

        private void CancelEditButton_Click(object sender, RoutedEventArgs e)
        {
            SetDisplayViewMode();
        }

        private void SetEditViewMode(EditMode editMode)
        {
            Mode = ViewMode.Editing;
            _currentEditMode = editMode;
            // Focusing the box fires the GotFocus handler, which selects all of its text so typing
            // replaces it.
            InputValueTextBox.Focus();
        }

        private void SetDisplayViewMode()
        {
            _currentEditMode = EditMode.None;

            // With ShowAddButton null the choice follows Text: an empty label shows the adding
            // view, while a label reading "Tag" shows the normal view.
            if (ShowAddButton ?? string.IsNullOrEmpty(Text))
            {
                Mode = ViewMode.ViewAdding;
            }
            else
            {
                Mode = ViewMode.ViewNormal;
            }
        }

        private void ResetInputValue()
        {
            InputValueTextBox.Text = Text;
        }

        private void CommitInputValue(bool forced = false)
        {
            // Unchanged input is ignored unless forced, which lets the update button raise Update
            // even when nothing was typed.
            if (Text == InputValueTextBox.Text && !forced) return;

            // The edit kind is read before Text is assigned, because that assignment's property
            // callback can reset _currentEditMode to None.
            var action = _currentEditMode switch
            {
                EditMode.None => EditLabelActionType.Update,
                EditMode.Add => EditLabelActionType.Add,
                EditMode.Rename => EditLabelActionType.Rename,
                _ => (EditLabelActionType?)null,
            };

            // Add and Rename copy the typed value into Text so the event carries it; Update keeps
            // the existing Text and reports that.
            if (action != EditLabelActionType.Update)
            {
                Text = InputValueTextBox.Text;
            }

            if (action is not null)
            {
                RaiseActionButtonClickEvent((EditLabelActionType)action);
            }

            // After an add the label is cleared, and with ShowAddButton null the Text callback
            // returns it to the adding view, ready for the next entry.
            if (action == EditLabelActionType.Add)
            {
                Text = string.Empty;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UpdateButtonRadii();

            base.OnRender(drawingContext);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Handled in the preview key-up for the whole control, so Enter or Escape pressed in
            // any child, such as the text box, ends editing.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Enter:
                    CommitInputValue();
                    SetDisplayViewMode();
                    break;
                // Escape leaves editing without committing; the text box is reloaded from Text
                // only if the view becomes ViewNormal.
                case System.Windows.Input.Key.Escape:
                    SetDisplayViewMode();
                    break;
                default:
                    break;
            }

            base.OnPreviewKeyUp(e);
        }

        private void UpdateButtonRadii()
        {
            // Only visible buttons count, so hidden ones do not break the first-middle-last
            // sequence.
            var visibleButtons = ButtonContainer.Children.OfType<Button>().Where(b => b.Visibility == Visibility.Visible).ToArray();
            var controlButtonStyle = (Style)FindResource("MyControlButtonStyle");
            var controlLastButtonStyle = (Style)FindResource("MyControlLastButtonStyle");
            var controlFirstButtonStyle = (Style)FindResource("MyControlFirstButtonStyle");
            var middleButtonStyle = (Style)FindResource("MyControlMiddleButtonStyle");

            switch (visibleButtons.Length)
            {
                case 0:
                    break;

                case 1:
                    visibleButtons[0].Style = Mode == ViewMode.ViewNormal ? controlLastButtonStyle : controlButtonStyle;
                    break;

                default:
                    // With three visible buttons while editing, the first gets the first-button
                    // style, the second the middle style and the third the last style; in normal
                    // view the first is styled as middle.
                    visibleButtons[0].Style = Mode == ViewMode.ViewNormal ? middleButtonStyle : controlFirstButtonStyle;
                    // The range excludes the first and last buttons, so with exactly two it is
                    // empty.
                    visibleButtons[1..^1].ToList().ForEach(b => b.Style = middleButtonStyle);
                    visibleButtons[^1].Style = controlLastButtonStyle;
                    break;
            }
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Returning to normal view discards unsaved typing by reloading the text box from
            // Text; entering the other views leaves the text box untouched.
            if (d is EditableLabel editableLabel && (ViewMode)e.NewValue == ViewMode.ViewNormal)
            {
                editableLabel.ResetInputValue();
            }
        }

        private static void OnShowAddButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs _)
        {
            if (d is EditableLabel editableLabel)
            {
                editableLabel.SetDisplayViewMode();
            }
        }
    }
}
