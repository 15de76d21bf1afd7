/*
 * Ties DBFeatureConfigImpl to DBLogEnabled.TYPE and passes 14 as the second constructor argument.
 */
namespace dorsalin.db
{
    public class DBLogConfigImpl : DBFeatureConfigImpl
    {

        public DBLogConfigImpl():base(DBLogEnabled.TYPE, 14)
        {
        }
    }
}
