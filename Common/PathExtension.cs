/*
 * Checks whether a path string names a file in an existing directory. It splits the path into
 * directory and file name and rejects either part if it holds characters the platform forbids. Any
 * exception while splitting or checking also yields false.
 */
using System;
using System.IO;
using System.Linq;

namespace Common
{
    public static class PathExtension
    {
        public static bool IsValidPath(string file)
        {
            string directory = "";
            string filename = "";            
            try
            {
                directory = Path.GetDirectoryName(file);
                 filename = Path.GetFileName(file);
                 if (directory.Intersect(Path.GetInvalidPathChars()).Count() > 0)
                 {
                     return false;
                 }
                 if (filename.Intersect(Path.GetInvalidFileNameChars()).Count() > 0)
                 {
                     return false;
                 }                 
            }
            catch (Exception)
            {
                return false;
            }
            // Only the directory must exist, so the path of a file that has not been created yet
            // still passes.
            if (!Directory.Exists(directory))
            {
                return false;
            }
            return true;
        }
    }
}
