using System.Windows;
using System.Windows.Data;

namespace Common
{
    /// <summary>
    /// Attached properties that copy Source into Target whenever Source changes. This class writes
    /// Target only from Copy, and nothing here copies Target back to Source.
    /// </summary>
    public static class BindingBridge
    {
        #region Public Fields (3) 

        /// <summary>
        /// Copy Source to Target dependency property, on change or on demand depending on CopyAlways
        /// </summary>
        public static DependencyProperty CopyAlwaysProperty =
                                   DependencyProperty.Register("CopyAlways",
                                                               typeof(bool),
                                                               typeof(FrameworkElement),
                                                               new FrameworkPropertyMetadata()
                                                               {
                                                                   DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                   BindsTwoWayByDefault = false
                                                               });

        /// <summary>
        ///  Target dependency property, two way binding
        /// </summary>
        public static DependencyProperty TargetProperty =
                                   DependencyProperty.RegisterAttached("Target",
                                                               typeof(object),
                                                               typeof(FrameworkElement),
                                                               new FrameworkPropertyMetadata()
                                                               {
                                                                   DefaultValue = null,
                                                                   DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                   BindsTwoWayByDefault = false,
                                                                   PropertyChangedCallback = null
                                                               });

        /// <summary>
        ///  Source dependency property of any object type , two way binding
        /// </summary>
        public static DependencyProperty SourceProperty =
                           DependencyProperty.RegisterAttached("Source",
                                                       typeof(object),
                                                       typeof(FrameworkElement),
                                                       new FrameworkPropertyMetadata()
                                                       {
                                                           DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                           BindsTwoWayByDefault = false,
                                                           PropertyChangedCallback = new PropertyChangedCallback(OnSourceChanged)
                                                       });
        #endregion Public Fields 

        #region Public Methods (7) 

        public static bool GetCopyAlways(this FrameworkElement d)
        {
            return (bool)d.GetValue(CopyAlwaysProperty);
        }

        public static object GetSource(this FrameworkElement d)
        {
            return (d.GetValue(SourceProperty));
        }

        public static object GetTarget(this FrameworkElement d)
        {
            return (d.GetValue(TargetProperty));
        }

        public static void SetCopyAlways(this FrameworkElement d, bool value)
        {
            d.SetValue(CopyAlwaysProperty, value);
        }

        public static void SetSource(this FrameworkElement d, object value)
        {
            d.SetValue(SourceProperty, value);
        }

        public static void SetTarget(this FrameworkElement d, object value)
        {
            d.SetValue(TargetProperty, value);
        }

        #endregion Public Methods 

        #region Private Methods (3) 

        /// <summary>
        /// HelperMethod. Copy only when FrameworkElement is initialized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void FrameworkElement_Initialized(object sender, System.EventArgs e)
        {
            (sender as FrameworkElement).Initialized -= new System.EventHandler(FrameworkElement_Initialized);
            // The handler was removed just above, so this deferred copy runs once per
            // subscription. Later Source changes go through OnSourceChanged again.
            Copy(sender as FrameworkElement);
        }

        /// <summary>
        /// Copy Source to Target property only when Source and Target
        /// are different objects, or always with CopyAlways
        /// </summary>
        /// <param name="f"></param>

        private static void Copy(this FrameworkElement f)
        {
            // Source and Target are compared by reference. Two separately boxed ints holding 5
            // count as different and are copied.
            object source = f.GetSource();
            object target = f.GetTarget();
            bool copyAlways = f.GetCopyAlways();
            // With CopyAlways the copy runs even when Target already holds the same reference.
            if (source != target || copyAlways)
            {
                f.SetTarget(source);
            }
        }

        /// <summary>
        /// Call back of Source Property
        /// BindingBridge is used to copy Source property to Target
        /// (Source is usually a DependencyProperty of ViewModel or Xml binding)
        /// Copy Source property to Target, once the FrameworkElement is initialized
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSourceChanged(this DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Source set on an element that is not a FrameworkElement is ignored, because
            // IsInitialized and Initialized are FrameworkElement members.
            FrameworkElement f = d as FrameworkElement;
            if (f == null)
            { return; }

            // Before initialization the copy is deferred to Initialized. Each Source change in
            // that window adds its own handler, and every one of them copies the Source current at
            // initialization.
            if (!f.IsInitialized)
            {
                f.Initialized += new System.EventHandler(FrameworkElement_Initialized);
                return;
            }
            Copy(f);
        }
        #endregion Private Methods 
    }
}
