/*
 * Ties DBFeatureConfigImpl to the DBLoginAcctsEnabled.TYPE code and returns false as the enabled
 * default.
 */
namespace dorsalin.db
{
    public class DBLoginAcctsConfigImpl : DBFeatureConfigImpl
    {

        public DBLoginAcctsConfigImpl():base(DBLoginAcctsEnabled.TYPE)
        {
        }

        protected override bool getEnabledDefault()
        {
            return false;
        }
    }
}
