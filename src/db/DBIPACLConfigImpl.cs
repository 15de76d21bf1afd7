/*
 * Ties DBFeatureConfigImpl to the DBIPACLEnabled.TYPE code and overrides its enabled default to
 * false.
 */
namespace dorsalin.db
{
    public class DBIPACLConfigImpl : DBFeatureConfigImpl
    {

        public DBIPACLConfigImpl():base(DBIPACLEnabled.TYPE)
        {
        }

        protected override bool getEnabledDefault()
        {
            return false;
        }
    }
}
