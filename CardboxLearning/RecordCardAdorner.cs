/*
 * Draws the drop highlight for dragging onto a record card: a red rounded outline around the
 * answer area of the card under the pointer. OnRender finds the target card's "richTextAnswer"
 * element and converts its position into the adorned element's coordinates. When that element is
 * missing, it outlines the whole target item instead.
 */
using GongSolutions.Wpf.DragDrop;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace CardboxLearning
{
    public class RecordCardAdorner : DropTargetAdorner
    {
        private UIElement uiElement = default(UIElement);
        /// <summary>
        /// Hides the base member. RecordCardViewModel.DragOver assigns this type to
        /// DropTargetAdorner, so the drag-drop library draws this adorner in place of its default
        /// highlight.
        /// </summary>
        public static new Type Highlight => typeof(RecordCardAdorner);

        public RecordCardAdorner(UIElement uiElement, DropInfo dropInfo)
            : base(uiElement, dropInfo)
        {
            this.uiElement = uiElement;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UIElement targetItem = this.DropInfo.VisualTargetItem;

            if (targetItem != null)
            {
                Rect r = Rect.Empty;
                // Prefers the element named "richTextAnswer" inside the target card; a target that
                // is not a RecordCardControl has none.
                if ((targetItem as RecordCardControl)?.FindName("richTextAnswer") is FrameworkElement fe)
                {
                    var pos = fe.TranslatePoint(new Point(0, 0), this.AdornedElement);

                    // Moves the outline one unit to the right of the answer element's left edge.
                    pos.Offset(1.0, 0.0);

                    r = new Rect(pos, new Size(fe.ActualWidth, fe.ActualHeight));
                }

                // Reached when the target is not a RecordCardControl or has no such element. The
                // outline then covers the target item's descendant bounds, placed at the item's
                // top-left corner.
                if (r.IsEmpty)
                {
                    r = new Rect(targetItem.TranslatePoint(new Point(0, 0), this.AdornedElement), VisualTreeHelper.GetDescendantBounds(targetItem).Size);
                }

                // Draw a red rounded outline around the target area.
                Pen p = new Pen(new SolidColorBrush(Colors.Red), 5);
                // A null brush leaves the inside unfilled, so the card stays visible under the
                // 5-wide outline with corner radius 2.
                drawingContext.DrawRoundedRectangle(null, p, r, 2.0, 2.0);
            }
        }
    }
}
