/*
 * Remembers a control, the key of a style in that control's resources, and the key of an
 * application style. Renew re-bases the control's style on the application style and stores the
 * result back under the same key.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Common
{
    public class StyleInfo
    {
        #region Properties (3) 

        public Control Control { private get; set; }

        public string BasedOnKey { private get; set; }

        public string Key { private get; set; }

        #endregion Properties 

        #region Methods (1) 

        // Public Methods (1) 

        public void Renew(IApplication application)
        {
            Style current = null;

            // A missing key, or a value that is not a Style, ends Renew silently and leaves the
            // control's resources unchanged.
            if (!Control.Resources.Contains(Key))
            { return; }

            current = Control.Resources[Key] as Style;

            if (current == null)
            { return; }


            if (!application.Resources.Contains(BasedOnKey))
            { return; }

            Style basedOn = application.Resources[BasedOnKey] as Style;

            if (basedOn == null)
            { return; }

            var copiedStyle = StyleHelper.Copy(current, basedOn);
            if (copiedStyle != null)
            {
                // The new Style replaces the old entry in the control's own resources; the old
                // Style object itself is not modified.
                Control.Resources[Key] = copiedStyle;
            }           
        }

        #endregion Methods 
    }
}
