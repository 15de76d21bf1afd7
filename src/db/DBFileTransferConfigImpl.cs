namespace dorsalin.db
{
    /// <summary>
    /// A direct connection mapping to the database table
    /// </summary>
    public class DBFileTransferConfigImpl : DBFeatureConfigImpl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DBFileTransferConfigImpl() : base(DBFileTransferEnabled.TYPE, DBFileTransferMember.TYPE) { }	
    }
}
