namespace dorsalin.db
{
	/// <summary>
	/// Feature settings for type DBTxtReplaceEnabled.TYPE, which default to disabled.
	/// </summary>
	public class DBTxtReplaceConfigImpl : DBFeatureConfigImpl
	{
		/**
		 * Constructor.
		 */
		public DBTxtReplaceConfigImpl() : base(DBTxtReplaceEnabled.TYPE)
		{
		}

		/**
		 * Returns the default value for feature being enabled or not.
		 */
		protected override bool getEnabledDefault()
		{
			return false;
		}
	}
}
