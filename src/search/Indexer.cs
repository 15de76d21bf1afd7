namespace dorsalin.search {
	using dorsalin.db;
	using dorsalin.util;
	using Lucene.Net.Search;

	public interface Indexer {
		// search uses reader bounded by some interval, which we will specify
		// as an inclusive-exclusive date range since that will be implicit
		//
		// The search method will in turn use the censor to determine whether
		// the result it returns will be filtered.  The censor is determined
		// by the user (ie account of the person doing the search)
		//
		SingleSearchResult[] search(IMArchiveDB db,
									DBFeatureConfig acl,
									BooleanQuery query,
									DateFilter filter);
		
		/// <summary>
		/// No DBFeatureConfig is passed here, so no account-based censor applies.
		/// </summary>
		SingleSearchResult[] search(IMArchiveDB db,
									BooleanQuery query,
									DateFilter filter);
		
		void reindex();
		
		/// <summary>
		/// Adds one message under its conversation with the given timestamp.
		/// </summary>
		void indexMessage(TimeOffset ts, DBConversation conv, DBMessage msg);

		// remove a conversation from the index
		void removeConversation(int convID);
	}
}
