/*
 * Chooses the visibility of a group title from an IGroup. A null group or a level-0 group is
 * collapsed. With editing off, a level-1-or-deeper title is visible only if the group has record
 * cards. With editing on, it depends on Parent2: visible when that parent has a selected child
 * (ShowSiblings) or is itself selected. Hidden keeps the title's layout space, while Collapsed
 * removes it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Common
{
    /// <summary>
    /// Converts a group to the visibility of its title.
    /// </summary>
    public class GroupToVisibilityConverter : IValueConverter
    {
        #region Constructors (1)

        public GroupToVisibilityConverter()
        {
            MaxLevel = 2;
            // Editing is off unless set, so by default only the record-card rule decides
            // visibility for groups below the top level.
            IsEditingEnabled = false;
        }

        #endregion Constructors

        #region Properties (2)

        public bool IsEditingEnabled { private get; set; }

        public int MaxLevel { private get; set; }

        #endregion Properties

        #region Methods (2)

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visibility targets are supported; any other target type throws.
            if (targetType != typeof(Visibility))
            {
                throw new NotImplementedException();
            }

            var group = value as IGroup;
            if (group == null)
            {
                return Visibility.Collapsed;
            }

            if (group.Level == 0)
            {
                //top most group is never shown
                return Visibility.Collapsed; ;
            }

            if (!IsEditingEnabled)
            {
                //no editing = no popup, we want titles visible
                return group.HasRecordCards ? Visibility.Visible : Visibility.Hidden;
            }

            // With ShowSiblings, every sibling title shows once any child of the common parent is
            // selected; a null Parent2 gives Hidden in both branches.
            if (group.ShowSiblings)
            {
                if (group.Parent2 != null && group.Parent2.HasSelectedChild)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            else
            {
                //if selected
                if (group.Parent2 != null && (group.Parent2.IsSelected))
                {
                    return Visibility.Visible;

                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
