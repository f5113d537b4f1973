/*
 * Small static helpers for the WPF layer: delayed invocation, resource lookup with a fallback,
 * string truncation, and extraction of the attached database file from a connection string.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Common
{
    public static class Helper
    {
        public static void InvokeDelayed(int delay, Action action, TaskScheduler scheduler = null)
        {
            // The sleep runs on a pool thread. The default scheduler is captured on the calling
            // thread, so calling without a scheduler from a thread that has no synchronization
            // context throws.
            Task.Factory.StartNew(() => Thread.Sleep(delay)).ContinueWith(t => action(), scheduler ?? TaskScheduler.FromCurrentSynchronizationContext());            
        }
        public static string GetString(this Application app, string key)
        {
            if (app.Resources.Contains(key)) return app.Resources[key] as string;
            // A missing key returns the key itself, while a resource that is not a string yields
            // null.
            return key;         
        }

        public static string Limit(this string str, int limit) 
        {
            if (str == null) str = "";
            return str.Substring(0, Math.Min(limit, str.Length)); 
        }

        public static string Database(this string connectionString)
        {
            // Pattern AttachDbFilename="(path)\\(database)"
            string pattern = "AttachDbFilename=";
            int index = connectionString.IndexOf(pattern);
            // The +1 skips the opening quote and the -1 drops the closing one, so
            // AttachDbFilename="C:\db.mdf"; yields C:\db.mdf. If no ';' follows, end is negative
            // and "" is returned.
            int start = index + pattern.Length + 1;
            int end = start < connectionString.Length ? connectionString.IndexOf(";", start) - 1 : -1;
            if (index >= 0 && end >= start)
            {
                return connectionString.Substring(start, end - start);
            }
            return "";
        }
    }
}
