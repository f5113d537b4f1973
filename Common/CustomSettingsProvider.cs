/*
 * A settings provider that keeps the local-file storage of LocalFileSettingsProvider and only
 * reports its own fixed name and description.
 */
using System.Configuration;
using System.Collections.Specialized;

namespace Common
{
    public class CustomSettingsProvider : LocalFileSettingsProvider
    {
        public CustomSettingsProvider() : base()
        {
        }

        public override string Name
        {
            get
            {
                // This constant is returned whatever name Initialize received.
                return "CustomSettingsProvider";
            }
        }

        public override string Description
        {
            get
            {
                return "CustomSettingsProvider";
            }
        }

        public override void Initialize(string name, NameValueCollection values)
        {
            base.Initialize(name, values);
        }
    }
}
