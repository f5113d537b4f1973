/*
 * A hidden FrameworkElement that copies its Source value into its Target, joining two bindings:
 * one binding feeds Source and another binding on Target receives the value. A change to Source is
 * copied at once if the element is already initialized. Before that, copyPending is set instead,
 * and the Initialized handler performs the copy. CopyAlways forces the assignment even when Source
 * and Target already hold the same reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common
{
    /// <summary>
    /// Copies binding between 2 objects.
    /// </summary>
    public class BindingReflector : FrameworkElement
    {
        #region Fields (3)

        /// <summary>
        /// Set when Source changes before initialization and cleared by every Copy, so the
        /// Initialized handler copies only when a change is waiting.
        /// </summary>
        private bool copyPending;
        #endregion //Fields

        #region Constructors (1)

        public BindingReflector()
        {
            // Hidden keeps the element out of sight while it still takes part in layout.
            this.Visibility = Visibility.Hidden;
            // Subscribed in the constructor so that Source values assigned while the element is
            // still being built are copied once it is initialized.
            Initialized += BindingReflector_Initialized;
        }

        void BindingReflector_Initialized(object sender, EventArgs e)
        {
            // If Source never changed before initialization, nothing is copied here and Target
            // keeps its own value.
            if(copyPending)
            {
            Copy();
            }
        }

        #endregion //Constructors

        #region Public Fields (3)

        /// <summary>
        /// Only Source has a change callback, so all copying starts from Source; writing Target
        /// never feeds back into Source through this class.
        /// </summary>
        public static DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object),
                                                                                                         typeof(BindingReflector),
                                                                                                         new FrameworkPropertyMetadata()
                                                                                                         {
                                                                                                             DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                                                             BindsTwoWayByDefault = false,
                                                                                                             PropertyChangedCallback = new PropertyChangedCallback(OnSourceChanged)
                                                                                                         });
        /// <summary>
        /// Target has no callback and defaults to null, so it changes only when Copy assigns it or
        /// when its own binding or a caller sets it.
        /// </summary>
        public static DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(object),
                                                                                                         typeof(BindingReflector),
                                                                                                         new FrameworkPropertyMetadata()
                                                                                                         {
                                                                                                             DefaultValue = null,
                                                                                                             DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                                                             BindsTwoWayByDefault = false,
                                                                                                             PropertyChangedCallback = null
                                                                                                         });
        /// <summary>
        /// CopyAlways defaults to false, so by default an unchanged reference is not assigned
        /// again.
        /// </summary>
        public static DependencyProperty CopyAlwaysProperty = DependencyProperty.Register("CopyAlways", typeof(bool),
                                                                                                         typeof(BindingReflector),
                                                                                                         new FrameworkPropertyMetadata()
                                                                                                         {
                                                                                                             DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                                                                             BindsTwoWayByDefault = false
                                                                                                         });


        #endregion //Public Fields

        #region Public Properties (3)

        /// <summary>
        /// Copy source to target if copying is permitted.
        /// </summary>
        public bool CopyAlways
        {
            get { return (bool)this.GetValue(CopyAlwaysProperty); }
            set { this.SetValue(CopyAlwaysProperty, value); }
        }

        /// <summary>
        /// Target dependency property.
        /// </summary>
        public Object Target
        {
            get { return this.GetValue(TargetProperty); }
            set { this.SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Source dependency property.
        /// </summary>
        public Object Source
        {
            get { return this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }
        #endregion //Public Properties

        #region Private Methods (3)

        /// <summary>
        /// Copy the source property to target property
        /// </summary>       
        private void Copy()
        {
            //delicate balance: 
            //1)on initiialization we need to copy and abort
            //2)after initialization only copy when source & target are different
            //3)copy anyway even if source and target are the same if CopyAlways is set

            if (CopyAlways || this.Source != this.Target)
            {
                // The comparison is by reference, so two separately boxed equal values, such as
                // two boxed 5s, count as different and are copied.
                this.Target = this.Source;
            }
            
            // Cleared whether or not the assignment ran, so a pending copy is consumed at most
            // once.
            copyPending = false;
        }

        /// <summary>
        /// Forwards the static callback to the instance that owns the changed property.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BindingReflector).OnSourceChanged(e);
        }

        private static object OnCoerceTarget(DependencyObject d, object baseValue)
        {
            BindingReflector reflector = d as BindingReflector;
            if (baseValue != null)
            {
                return baseValue;
            }
            return reflector.Target;
        }

        /// <summary>
        /// Dependency property callback. Copy source if it is different from the 
        /// target.
        /// </summary>
        /// <param name="e"></param>
        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
        
            // Several changes before initialization only keep the flag set; the later copy reads
            // Source at that moment, so only the latest value reaches Target.
            if (!this.IsInitialized)
            {
                copyPending = true;
                return;
            }

            Copy();

        }


        #endregion //Private Methods
    }
}
