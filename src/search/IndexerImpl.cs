// SKELETON(issue 8)
namespace dorsalin.search {
	using System;
	using dorsalin.db;
	using dorsalin.util;
	using Lucene.Net.Search;

	public class IndexerImpl : Indexer {
		public SingleSearchResult[] search(IMArchiveDB db, DBFeatureConfig acl, BooleanQuery query, DateFilter filter) { throw new NotImplementedException("SKELETON(issue 8)"); }
		public SingleSearchResult[] search(IMArchiveDB db, BooleanQuery query, DateFilter filter) { throw new NotImplementedException("SKELETON(issue 8)"); }
		public void reindex() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public void indexMessage(TimeOffset ts, DBConversation conv, DBMessage msg) { throw new NotImplementedException("SKELETON(issue 8)"); }
		public void removeConversation(int convID) { throw new NotImplementedException("SKELETON(issue 8)"); }
	}

	public class SingleSearchResult {
		public string getConversationID() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getMessageID() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getMessage() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getProtocol() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public float getScore() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getFrom() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getTo() { throw new NotImplementedException("SKELETON(issue 8)"); }
		public string getDisplayDate() { throw new NotImplementedException("SKELETON(issue 8)"); }
	}

	public class SingleSearchResultComparator : ChainedComparator {
		public override int compare(object obj1, object obj2, string field) { throw new NotImplementedException("SKELETON(issue 8)"); }
	}
}
