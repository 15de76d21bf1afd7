/*
 * Sets up the game feature config with DBGameEnabled's type code and byte 22.
 */
using dorsalin.framework;

namespace dorsalin.db
{
    public class DBGameConfigImpl : DBFeatureConfigImpl
    {

        public DBGameConfigImpl() : base(DBGameEnabled.TYPE, (byte)22)
        {
        }
        
    }
}
