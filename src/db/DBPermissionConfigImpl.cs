/*
 * Passes the enabled-flag type 31 and the list-member type 32 to DBFeatureConfigImpl.
 */
namespace dorsalin.db
{
	public class DBPermissionConfigImpl: DBFeatureConfigImpl
	{
		public DBPermissionConfigImpl()
			: base(DBPermissionEnabled.TYPE,
				   DBPermissionListMember.TYPE)
		{
		}
	}
}
