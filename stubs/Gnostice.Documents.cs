// Stand-in for the licence server of the document viewer Gnostice.Documents, which no package
// registry serves: it always refuses, accepts no key and unlocks nothing.
namespace Gnostice.Documents
{
    public static class Framework
    {
        /// <summary>
        /// Returns false for every key: the licence is never activated.
        /// </summary>
        public static bool ActivateLicense(string licenseKey)
        {
            return false;
        }
    }
}
