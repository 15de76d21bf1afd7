/*
 * Hands the DBCamEnabled and DBCamMember type codes to the base configuration.
 */
using dorsalin.util;

namespace dorsalin.db
{
	public class DBCamConfigImpl : DBFeatureConfigImpl {
	public DBCamConfigImpl() : base(DBCamEnabled.TYPE, DBCamMember.TYPE){
	}
}}
