/*
 * Shows a faint snapshot of an element in a popup placed at the mouse pointer while a drag is in
 * progress. StartDrag renders the element into a bitmap and opens the popup, and StopDrag closes
 * it. The isDragging flag makes repeated calls to either method do nothing until the other one has
 * been called.
 */
using Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace Common
{
    public class DragFeedback
    {
        #region Fields (2) 

        private bool isDragging;
        private Popup popup;

        #endregion Fields 

        #region Constructors (1) 

        public DragFeedback()
        {
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 

        public void StartDrag(FrameworkElement frameworkElement)
        {
            if (isDragging)
            { return; }
            isDragging = true;

            Image feedbackUI = new Image()
                                   {
                                       Opacity = 0.3
                                   };

            popup = new Popup()
                        {
                            Placement = PlacementMode.MousePoint,
                            Width = frameworkElement.ActualWidth,
                            Height = frameworkElement.ActualHeight,
                            Child = feedbackUI,
                            PlacementTarget = frameworkElement,
                            AllowsTransparency = true,
                            Opacity = 0,
                            Visibility = Visibility.Visible
                        };

            // The bitmap size is ActualWidth and ActualHeight truncated to whole pixels at 96 DPI.
            // An element that has not been laid out has size 0, which the RenderTargetBitmap
            // constructor rejects.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(frameworkElement);

            feedbackUI.Source = bitmap;

            popup.IsOpen = true;
        }

        public void StopDrag()
        {
            if (!isDragging)
            { return; }
            isDragging = false;
            // The popup is only closed and not reused; the next StartDrag builds a new one from a
            // fresh snapshot.
            popup.IsOpen = false;
        }

        #endregion Methods 
    }
}
