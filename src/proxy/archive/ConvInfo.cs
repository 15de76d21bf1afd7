using dorsalin.log;

namespace dorsalin.proxy.archive {
    /// <summary>
    /// Conversation info
    /// </summary>
    public class ConvInfo {

        /// <summary>
        /// ConvInfo constructor.
        /// </summary>
        /// <param name="convID">conversation id</param>
        /// <param name="lastmsg">last message</param>
        public ConvInfo(int convID, string lastmsg,
            bool cpStrictSecEnabled,
            bool cpStrictSecDisabled,
            bool cpArchiveEnabled,
            bool cpArchiveDisabled)
        {
            this.convID = convID;
            this.lastmsg = lastmsg;
            this.cpStrictSecDisabled = cpStrictSecDisabled;
            this.cpStrictSecEnabled = cpStrictSecEnabled;
            this.cpArchiveEnabled = cpArchiveEnabled;
            this.cpArchiveDisabled = cpArchiveDisabled;
        }

        public int convID;   //conversation id
        public string lastmsg; //last message
        public bool cpStrictSecEnabled; //Communication Profile strict-security setting of enabled state
        public bool cpStrictSecDisabled; //Communication Profile strict-security setting of disabled state
        public bool cpArchiveEnabled; //Communication Profile archive-messages setting of enabled state
        public bool cpArchiveDisabled; //Communication Profile archive-messages setting of disabled state
    }
}
