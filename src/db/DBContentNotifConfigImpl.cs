/*
 * Hands DBContentNotifEnabled's type code to the base and sets the enabled default to true.
 */
using dorsalin.util;

namespace dorsalin.db
{
	public class DBContentNotifConfigImpl : DBFeatureConfigImpl {
	public DBContentNotifConfigImpl() : base(DBContentNotifEnabled.TYPE){
	}

	protected override bool getEnabledDefault(){
		return true;
	}
}}
