using dorsalin.util;

namespace dorsalin.db
{
	public class DBContentPolicyConfigImpl : DBFeatureConfigImpl {
	/// <summary>
	/// Only the enabled-record type 33 is passed to the shared config; it defaults to on.
	/// </summary>
	public DBContentPolicyConfigImpl() : base(DBContentPolicyEnabled.TYPE){
	}
}}
