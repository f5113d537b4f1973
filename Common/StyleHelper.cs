/*
 * Builds a new Style with the same TargetType as the given style but based on another style,
 * adding the same setter and trigger objects. A null style returns null, and a null base returns
 * the original style unchanged.
 */
using System.Windows;

namespace Common
{
    public static class StyleHelper
    {
        #region Public Methods (1) 

        public static Style Copy(this Style style, Style basedOnStyle)
        {
            if (style == null)
            { return null; }

            if (basedOnStyle == null)
            { return style; }

            Style copyStyle = new Style(style.TargetType, basedOnStyle);

            // The setters and triggers are added by reference, so the copy shares them with the
            // original style.
            foreach (var setter in style.Setters)
            {
                copyStyle.Setters.Add(setter);
            }

            foreach (var trigger in style.Triggers)
            {
                copyStyle.Triggers.Add(trigger);
            }

            return copyStyle;
        }

        #endregion Public Methods 
    }
}
