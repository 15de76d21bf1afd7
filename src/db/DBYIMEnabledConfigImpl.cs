namespace dorsalin.db
{
	/// <summary>
	/// Feature settings for type DBYIMEnabled.TYPE, which default to enabled.
	/// </summary>
	public class DBYIMEnabledConfigImpl : DBFeatureConfigImpl
	{
		/**
		 * Constructor.
		 */
		public DBYIMEnabledConfigImpl() : base(DBYIMEnabled.TYPE)
		{
		}

		/**
		 * Returns the default value for feature being enabled or not.
		 */
		protected override bool getEnabledDefault()
		{
			return true;
		}
	}
}
