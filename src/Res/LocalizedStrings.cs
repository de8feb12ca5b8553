/*
 * Exposes the Strings resources in two ways: an instance property that bindings can use, and a
 * static lookup by key for code. getString creates the ResourceManager on first use and returns an
 * empty string for a key with no resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FenbeTec.Res
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Resources;
    using System.Reflection;

    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        /// <summary>
        /// Static, so every LocalizedStrings instance hands out the same Strings object.
        /// </summary>
        private static Strings localizedResources = new Strings();

        public Strings LocalizedResources { get { return localizedResources; } }

        private static ResourceManager rm;

        public static string getString(string item)
        {
            // The manager is built on the first lookup and reused for all later ones.
            if (rm == null)
            {
                rm = new ResourceManager(
                    "FenbeTec.Res.Strings", Assembly.GetExecutingAssembly());
            }

            string rtn = rm.GetString(item);

            // A missing key becomes "" so callers such as SearchViewModel can append the result
            // without a null check.
            if (rtn == null)
                return "";
            else
                return rtn;
        }
    }
}
