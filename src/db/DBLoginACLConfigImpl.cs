/*
 * Feature configuration built on DBFeatureConfigImpl with fixed codes 64 and 65. It is bound to a
 * parent id, started during construction, and returns false as its enabled default.
 */
namespace dorsalin.db
{
    public class DBLoginACLConfigImpl : DBFeatureConfigImpl
    {

        public DBLoginACLConfigImpl(int parentid):base(64, 65)
        {
            m_parentid = parentid;
            start();
        }

        protected override bool getEnabledDefault()
        {
            return false;
        }
    }
}
