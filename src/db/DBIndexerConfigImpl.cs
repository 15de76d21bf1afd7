/*
 * Feature config with type code 67 whose enabled setting defaults to true.
 */
namespace dorsalin.db
{
	public class DBIndexerConfigImpl:DBFeatureConfigImpl
	{
		public DBIndexerConfigImpl():base((byte) 67)
		{
		}
		
		protected override bool getEnabledDefault()
		{
			return true;
		}
	}
}
