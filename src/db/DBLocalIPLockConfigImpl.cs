/*
 * Ties DBFeatureConfigImpl to the DBLocalIPLockEnabled.TYPE code, and false is the enabled default
 * returned below.
 */
namespace dorsalin.db
{
    public class DBLocalIPLockConfigImpl : DBFeatureConfigImpl
    {

        public DBLocalIPLockConfigImpl():base(DBLocalIPLockEnabled.TYPE)
        {
        }

        protected override bool getEnabledDefault()
        {
            return false;
        }
    }
}
