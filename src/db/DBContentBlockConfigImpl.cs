/*
 * Hands DBContentBlockEnabled's type code to the base, and overrides the enabled default to false.
 */
using dorsalin.util;

namespace dorsalin.db
{
	public class DBContentBlockConfigImpl : DBFeatureConfigImpl {
	public DBContentBlockConfigImpl() : base(DBContentBlockEnabled.TYPE){
	}

	protected override bool getEnabledDefault(){
		return false;
	}
}}
