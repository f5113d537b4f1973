/*
 * A behavior that prepares a TextBox for typing each time it becomes visible. Depending on Action,
 * it puts the caret at the start, puts it at the end, or selects all the text, and then gives the
 * box focus. Attached to anything other than a TextBox, it subscribes to nothing and does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Common
{
    public class PrepareTextboxForInsertionBehavior : Behavior<UIElement>
    {
        public PrepareTextboxForInsertionBehavior()
        {
            // Selecting all text is the default action.
            this.Action = VisibleAction.Select;
        }

        public VisibleAction Action { get; set; }

        private TextBox textBox;

        protected override void OnAttached()
        {
            base.OnAttached();

            textBox = this.AssociatedObject as TextBox;
            if (textBox != null)
            {
                textBox.IsVisibleChanged += textBox_IsVisibleChanged;
            }
        }

        void textBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to IsVisible with a value is handled; becoming hidden passes this
            // check but is ignored by the test below.
            if ((e.Property != UIElement.IsVisibleProperty) || e.NewValue == null)
                return;

            bool isEditMode = ((bool)e.NewValue);

            if (isEditMode)
            {
                // For "Hello", Begin puts the caret at 0 and End at 5; any other Action value,
                // including Select, selects all 5 characters.
                switch (Action)
                {
                    case VisibleAction.Begin:
                        textBox.CaretIndex = 0;
                        break;
                    case VisibleAction.End:
                        textBox.CaretIndex = textBox.Text.Length;
                        break;
                    default:
                        textBox.SelectionStart = 0;
                        textBox.SelectionLength = textBox.Text.Length;
                        break;
                }
                textBox.Focus();
            }
        }

        protected override void OnDetaching()
        {
            if (textBox != null)
            {
                // Unsubscribing here stops the handler from acting on a TextBox after the behavior
                // is removed.
                textBox.IsVisibleChanged -= textBox_IsVisibleChanged;
            }

            base.OnDetaching();
        }
    }
}
