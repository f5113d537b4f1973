// Stand-in for Cyotek.ApplicationServices, which no package registry serves: the per-program
// registry settings that let the WebBrowser control run the editor pages with the current engine
// and with script in local files.
namespace Cyotek.ApplicationServices
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Win32;

    public static class IEBrowserEmulation
    {
        private const string FeatureControl = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\";

        /// <summary>
        /// Lets the control render as the installed browser engine (11001: version 11, standards mode).
        /// </summary>
        public static void UpdateBrowserEmulationVersion()
        {
            SetFeature("FEATURE_BROWSER_EMULATION", 11001);
        }

        /// <summary>
        /// Lets pages loaded from local files run script without the local machine lockdown.
        /// </summary>
        public static void SetBrowserPermissions()
        {
            SetFeature("FEATURE_LOCALMACHINE_LOCKDOWN", 0);
            SetFeature("FEATURE_BLOCK_LMZ_SCRIPT", 0);
        }

        private static void SetFeature(string feature, int value)
        {
            try
            {
                var program = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                using (var key = Registry.CurrentUser.CreateSubKey(FeatureControl + feature))
                {
                    key.SetValue(program, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
                // Without the setting the control still runs, in its default mode.
            }
        }
    }
}
