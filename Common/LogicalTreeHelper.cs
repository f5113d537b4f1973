using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xaml;

namespace Common
{
    /// <summary>
    /// Utility class to traverse logical and visual trees.
    /// </summary>
    public static class LogicalTreeHelper
    {

        #region Public Methods (3) 

        /// <summary>
        /// Gets the children of parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public static IEnumerable GetChildren(this System.Object parent)
        {
            // FrameworkElement and FrameworkContentElement are tested before DependencyObject
            // because both derive from it, and each needs its own overload.
            if (parent is FrameworkElement)
                return System.Windows.LogicalTreeHelper.GetChildren(parent as FrameworkElement);
            if (parent is FrameworkContentElement)
                return System.Windows.LogicalTreeHelper.GetChildren(parent as FrameworkContentElement);
            if (parent is DependencyObject)
                return System.Windows.LogicalTreeHelper.GetChildren(parent as DependencyObject);
            else
                return new object[0];
        }

        /// <summary>
        /// Gets the visual chidren of the passed in DependencyObject.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public static IEnumerable<DependencyObject> GetVisualChildren(this DependencyObject parent)
        {
            // Children are yielded lazily, and the child count is read again on every iteration.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                yield return VisualTreeHelper.GetChild(parent, i);
        }

        /// <summary>
        /// Traverses the parent and applies the specified 
        /// action on every node.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="action">The action.</param>
        public static void Traverse(this System.Object parent, Action<System.Object> action)
        {
            // Depth-first and pre-order: the action sees a parent before its children. The
            // recursion uses one stack frame per tree level.
            if (parent == null)
                throw new ArgumentNullException("parent");

            action(parent);

            foreach (var child in parent.GetChildren())
            {
                // Children that are not DependencyObjects, such as string content, are neither
                // passed to the action nor descended into.
                if (child is DependencyObject)
                    (child as DependencyObject).Traverse(action);
                else if (child is FrameworkElement)
                    (child as FrameworkElement).Traverse(action);
                else if (child is FrameworkContentElement)
                    (child as FrameworkContentElement).Traverse(action);
            }
        }

        #endregion Public Methods 


    }
}
