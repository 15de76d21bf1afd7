using System;

namespace dorsalin.db
{
    /// <summary>
    /// File Transfer Auditing: Boolean: Status -
    /// Enabled or disabled
    /// </summary>
    public class DBFileTransferAuditingConfigImpl : DBFeatureConfigImpl
    {
        /// <summary>
        /// Passes this feature's own code to the base class.
        /// </summary>
        public DBFileTransferAuditingConfigImpl() : base(61) {
        }
        /// <summary>
        /// Returns the hardcoded default enabled value.
        /// </summary>
        /// <returns>the default enabled value</returns>
        protected override bool getEnabledDefault() {
            // Auditing is on by default when no stored value overrides it.
            return true;
        }
    }
}
