using System;
using System.Resources;

namespace Cyrofen.GoldenGate.PSPClassic
{
    /// <summary>
    /// Loads localizable resource.
    /// </summary>
    public static class ResourceLoader
    {
        private static ResourceManager _rm;
        private static Type _baseType;

        /// <summary>
        /// The resource base name must match the namespace and file of the embedded strings
        /// resource, or every lookup returns null.
        /// </summary>
        static ResourceLoader()
        {
            _baseType = typeof(ResourceLoader);
            _rm = new ResourceManager("Cyrofen.GoldenGate.PSPClassic.Resources.Strings", _baseType.Assembly);
        }

        /// <summary>
        /// Load string resource under specified ID.
        /// </summary>
        /// <param name="ID">The key to look up the resource.</param>
        /// <returns>If the resource has found, the localized string will be returned, otherwise NULL will be returned.</returns>
        public static string LoadString(string ID)
        {
            // Uses the current UI culture, so the result follows the thread's culture at call
            // time.
            return _rm.GetString(ID);
        }

        /// <summary>
        /// Load object resource under specified ID.
        /// </summary>
        /// <param name="ID">The key to look up the resource.</param>
        /// <returns>If the resource has found, the localized object will be returned, otherwise NULL will be returned.</returns>
        public static object LoadObject(string ID)
        {
            return _rm.GetObject(ID);
        }
    }
}
