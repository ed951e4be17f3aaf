using System.IO;
using Foundation;

namespace Shared.IO
{
    public static class FileUtils
    {
        /// <summary>
        /// A name relative to the app bundle's folder becomes its full path; a full path and null stay
        /// as they are.
        /// </summary>
        public static string GetImageFilePath(string name)
        {
            if (name == null || Path.IsPathRooted(name))
                return name;
            return Path.Combine(NSBundle.MainBundle.BundlePath, name);
        }
    }
}
