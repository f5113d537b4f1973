// Stand-in for the drag and drop library GongSolutions.Wpf.DragDrop, which no package registry
// serves: the interfaces and classes the program uses, and the attached DragDrop properties that
// wire WPF's own drag and drop to them.
namespace GongSolutions.Wpf.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;

    public interface IDragInfo
    {
        object SourceItem { get; }
        object Data { get; set; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        UIElement VisualTarget { get; }
        UIElement VisualTargetItem { get; }
        DragDropEffects Effects { get; set; }
        Type DropTargetAdorner { get; set; }
        string DestinationText { get; set; }
    }

    public interface IDragSource
    {
        bool CanStartDrag(IDragInfo dragInfo);
        void StartDrag(IDragInfo dragInfo);
        void DragCancelled();
        void Dropped(IDropInfo dropInfo);
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public class DragInfo : IDragInfo
    {
        public DragInfo(object sourceItem)
        {
            SourceItem = sourceItem;
            Effects = DragDropEffects.None;
        }

        public object SourceItem { get; private set; }
        public object Data { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public DropInfo(object data, UIElement visualTarget)
        {
            Data = data;
            VisualTarget = visualTarget;
            // VisualTargetItem is the target element itself in this stub, whereas the library
            // gives the item container under the mouse.
            VisualTargetItem = visualTarget;
            Effects = DragDropEffects.None;
        }

        public object Data { get; private set; }
        public UIElement VisualTarget { get; private set; }
        public UIElement VisualTargetItem { get; private set; }
        public DragDropEffects Effects { get; set; }
        public Type DropTargetAdorner { get; set; }
        public string DestinationText { get; set; }
    }

    /// <summary>
    /// An adorner drawn over the drop target while something is dragged over it.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        public DropInfo DropInfo { get; private set; }
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private static Point? dragStart;
        private static IDropInfo lastDropInfo;
        private static Adorner adorner;

        public static bool GetIsDragSource(UIElement element) { return (bool)element.GetValue(IsDragSourceProperty); }
        public static void SetIsDragSource(UIElement element, bool value) { element.SetValue(IsDragSourceProperty, value); }
        public static bool GetIsDropTarget(UIElement element) { return (bool)element.GetValue(IsDropTargetProperty); }
        public static void SetIsDropTarget(UIElement element, bool value) { element.SetValue(IsDropTargetProperty, value); }
        public static IDragSource GetDragHandler(UIElement element) { return (IDragSource)element.GetValue(DragHandlerProperty); }
        public static void SetDragHandler(UIElement element, IDragSource value) { element.SetValue(DragHandlerProperty, value); }
        public static IDropTarget GetDropHandler(UIElement element) { return (IDropTarget)element.GetValue(DropHandlerProperty); }
        public static void SetDropHandler(UIElement element, IDropTarget value) { element.SetValue(DropHandlerProperty, value); }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= Source_MouseDown;
            element.PreviewMouseMove -= Source_MouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Source_MouseDown;
                element.PreviewMouseMove += Source_MouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragEnter -= Target_DragOver;
            element.PreviewDragOver -= Target_DragOver;
            element.PreviewDragLeave -= Target_DragLeave;
            element.PreviewDrop -= Target_Drop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += Target_DragOver;
                element.PreviewDragOver += Target_DragOver;
                element.PreviewDragLeave += Target_DragLeave;
                element.PreviewDrop += Target_Drop;
            }
        }

        private static void Source_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition((IInputElement)sender);
        }

        private static void Source_MouseMove(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement)sender;
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var delta = e.GetPosition(element) - dragStart.Value;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            dragStart = null;

            // With no DragHandler set, this stub falls back only to a DataContext that implements
            // IDragSource, and otherwise starts no drag. The library falls back to its default
            // drag handler.
            var handler = GetDragHandler(element) ?? element.DataContext as IDragSource;
            // SourceItem is the element's DataContext in this stub, whereas the library takes the
            // item under the mouse in an items control.
            var dragInfo = new DragInfo(element.DataContext);
            if (handler == null || !handler.CanStartDrag(dragInfo))
            {
                return;
            }
            try
            {
                handler.StartDrag(dragInfo);
                lastDropInfo = null;
                var effects = System.Windows.DragDrop.DoDragDrop(element, dragInfo.Data, dragInfo.Effects);
                if (effects == DragDropEffects.None)
                {
                    handler.DragCancelled();
                }
                else
                {
                    handler.Dropped(lastDropInfo);
                }
            }
            catch (Exception ex)
            {
                if (!handler.TryCatchOccurredException(ex))
                {
                    throw;
                }
            }
        }

        private static DropInfo DragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var formats = e.Data.GetFormats();
            var dropInfo = new DropInfo(formats.Length > 0 ? e.Data.GetData(formats[0]) : null, element);
            // With no DropHandler and no DataContext implementing IDropTarget, this stub lets
            // nothing drop. The library uses its default drop handler instead.
            var handler = GetDropHandler(element) ?? (element as FrameworkElement)?.DataContext as IDropTarget;
            if (handler != null)
            {
                handler.DragOver(dropInfo);
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            return dropInfo;
        }

        private static void Target_DragOver(object sender, DragEventArgs e)
        {
            var dropInfo = DragOver(sender, e);
            RemoveAdorner();
            if (dropInfo.DropTargetAdorner != null)
            {
                var element = (UIElement)sender;
                var layer = AdornerLayer.GetAdornerLayer(element);
                if (layer != null)
                {
                    adorner = (Adorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, element, dropInfo);
                    layer.Add(adorner);
                }
            }
        }

        private static void Target_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
        }

        private static void Target_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            var dropInfo = DragOver(sender, e);
            var element = (UIElement)sender;
            var handler = GetDropHandler(element) ?? (element as FrameworkElement)?.DataContext as IDropTarget;
            if (handler != null && dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
                lastDropInfo = dropInfo;
            }
        }

        private static void RemoveAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }
    }
}
