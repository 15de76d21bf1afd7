/*
 * Configures the FTP server feature under DBFTPServerEnabled's type code, with a default of false
 * for enabled. On start it registers a local account in the store found under "kd-clientstore".
 */
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.util;

namespace dorsalin.db
{
    public class DBFTPServerConfigImpl : DBFeatureConfigImpl
    {

        public DBFTPServerConfigImpl() : base(DBFTPServerEnabled.TYPE)
        {
        }
        
        public override void start()
        {
            base.start();

            // Add KDMsg persistence to the store
            KDClientKeyMsgIDStore store = (KDClientKeyMsgIDStore)ComponentRegistry.get("kd-clientstore");
            if (store != null)
            {
                // The account is the license key with an "s-" prefix when enabled, otherwise "c-";
                // the lookup is skipped when the registry yields null.
                string prefix = isEnabled() ? "s-" : "c-";
                store.addLocalAcct(Constants.PROTO_FTP, prefix+LicenseKey.get(), "");
            }
        }

        protected override bool getEnabledDefault()
        {
            return false;
        }
    }
}
