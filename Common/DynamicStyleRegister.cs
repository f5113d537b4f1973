/*
 * Re-bases styles on the style the application stores under their target type's name, so a style
 * whose BasedOn was fixed earlier picks up that current style. RenewInApp rewrites keyed styles in
 * the application resources, and RenewInTree replaces the Style of each control found by walking a
 * tree. RenewRegistered replays the entries recorded by Register through StyleInfo.Renew. The two
 * Renew routes that build copies do so through StyleHelper.Copy. All three read Application, which
 * must be set before any of them runs. Instances come only from the lazily created Default.
 */
using Castle.Core.Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Common
{
    public class DynamicStyleRegister
    {
        #region Fields (1) 

        private static DynamicStyleRegister _default;

        #endregion Fields 

        #region Constructors (1) 

        private DynamicStyleRegister()
        {
            // Replaces the NullLogger set by the property initializer.
            Logger = LoggerFactory.Create<DynamicStyleRegister>();
        }

        #endregion Constructors 

        #region Properties (3) 

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public static DynamicStyleRegister Default
        {
            get
            {
                // Created on first access and then returned for every later call.
                if (_default == null)
                {
                    _default = new DynamicStyleRegister();
                }
                return _default;
            }
        }

        public IApplication Application { private get; set; }
        #endregion Properties 

        #region Methods (5) 

        // Public Methods (5) 

        public void Register(Control control, string key, string basedOnKey)
        {
            // StyleInfo does not override equality, so the set compares by reference and each call
            // adds a new entry, even for the same control and keys.
            styleInfos.Add(new StyleInfo()
                                {
                                    Control = control,
                                    Key = key,
                                    BasedOnKey = basedOnKey
                                });
        }
        public void RenewInApp()
        {
            // Only string keys are examined; entries keyed by a Type or other object are skipped.
            foreach (object key in Application.Resources.Keys)
            {
                if (key is System.String)
                {
                    string sKey = key as System.String;
                    var item = Application.Resources[sKey];
                    if (item is Style)
                    {
                        Style style = item as Style;

                        // Only a style that already has a BasedOn with the same TargetType is
                        // re-based, for example a Button style based on another Button style; all
                        // others are left alone.
                        if (style.BasedOn == null)
                        { continue; }

                        if (style.TargetType == null)
                        { continue; }

                        if (style.TargetType != style.BasedOn.TargetType)
                        {
                            continue;
                        }

                        // The lookup key is the type's short name as a string, such as "Button",
                        // not the Type object.
                        string type = style.TargetType.Name;
                        if (Application.Resources.Contains(type))
                        {
                            Style styleAsKey = Application.Resources[type] as Style;
                            Style copyStyle = StyleHelper.Copy(style, styleAsKey);
                            if (copyStyle != null)
                            {
                                 // The entry is replaced with a new Style object, so anything
                                 // still holding the old style keeps the old base.
                                 Application.Resources[sKey] = copyStyle;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For all controls in tree, if control has a style
        /// and its basedon property is of type Style &&
        /// if control type is in application resources
        /// then set the styles basedOn property to the 
        /// application resrouce. 
        /// </summary>
        /// <param name="control"></param>
        public void RenewInTree(Control control)
        {
            // Traverse calls the lambda on the control itself and then on each logical descendant.
            control.Traverse(
                (obj) =>
                {
                    try
                    {
                        if (!(obj is Control)) { return; }

                        Control c = obj as Control;

                        if (c.Style == null)
                        { return; }

                        if (c.Style.BasedOn == null)
                        { return; }

                        // The key is the runtime type's short name, so a class derived from Button
                        // looks for a resource under its own class name, not under "Button".
                        string t = c.GetType().Name;
                        Logger.Debug(string.Format("Control {0} of type {1} has style", c.Name, t));

                        if (!Application.Resources.Contains(t))
                        {
                            return;
                        }

                        Style s = Application.Resources[t] as Style;
                        Style copyStyle = StyleHelper.Copy(c.Style, s);
                        if (copyStyle == null)
                        {
                            return;
                        }
                        c.Style = copyStyle;
                    }
                    catch (System.Exception ex)
                    {
                        // Each node's failure is logged inside the lambda, so the traversal goes
                        // on with the remaining nodes.
                        Logger.Fatal("Exception during Renew", ex);
                    }
                });

        }

        public void RenewRegistered()
        {
            // Entries are renewed in set enumeration order; each one re-reads its current
            // resources when it runs.
            foreach (StyleInfo styleInfo in styleInfos)
            {
                styleInfo.Renew(Application);
            }
        }

        #endregion Methods 

        #region Private Fields (1)

        /// <summary>
        /// Cache of styles
        /// </summary>
        private HashSet<StyleInfo> styleInfos = new HashSet<StyleInfo>();

        #endregion //Private Fields
    }
}
