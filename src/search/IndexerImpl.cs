namespace dorsalin.search {
	using System;
	using System.Collections;
	using dorsalin.db;
	using dorsalin.framework;
	using dorsalin.proxy;
	using dorsalin.util;
	using Lucene.Net.Analysis;
	using Lucene.Net.Analysis.Standard;
	using Lucene.Net.Analysis.TokenAttributes;
	using Lucene.Net.Analysis.Util;
	using Lucene.Net.Documents;
	using Lucene.Net.Index;
	using Lucene.Net.Search;
	using Lucene.Net.Store;
	using Lucene.Net.Util;

	/// <summary>
	/// The "indexer" component: one index document per archived message, kept in the folder
	/// ComponentRegistry.getIndexLocation(). Fields: msg (the text, analyzed), proto, participant
	/// (both parties of the conversation, lower case), time (DateTools string, what DateFilter
	/// reads), and conv, msgid, from, to, timeval stored for the result list.
	/// </summary>
	public class IndexerImpl : LookupCapability, Indexer {
		private static readonly LuceneVersion VERSION = LuceneVersion.LUCENE_48;
		private readonly Analyzer m_analyzer = new StandardAnalyzer(VERSION, CharArraySet.EMPTY_SET);
		private readonly object m_lock = new object();

		public SingleSearchResult[] search(IMArchiveDB db, BooleanQuery query, DateFilter filter) {
			return search(db, null, query, filter);
		}

		public SingleSearchResult[] search(IMArchiveDB db, DBFeatureConfig acl, BooleanQuery query, DateFilter filter) {
			ArrayList list = new ArrayList();
			lock (m_lock) {
				using (Directory dir = FSDirectory.Open(ComponentRegistry.getIndexLocation())) {
					if (!DirectoryReader.IndexExists(dir)) {
						return new SingleSearchResult[0];
					}
					using (DirectoryReader reader = DirectoryReader.Open(dir)) {
						IndexSearcher searcher = new IndexSearcher(reader);
						TopDocs hits = searcher.Search(analyze(query), filter, Math.Max(1, reader.MaxDoc));
						foreach (ScoreDoc sd in hits.ScoreDocs) {
							Document doc = searcher.Doc(sd.Doc);
							string proto = doc.Get("proto");
							string[] parties = doc.GetValues("participant");
							// censor: a login account sees the conversations its ACL allows
							if (acl != null && !acl.isAllowed(proto, parties[0], parties[1])) {
								continue;
							}
							list.Add(new SingleSearchResult(doc.Get("conv"), doc.Get("msgid"), doc.Get("msg"), proto,
								sd.Score, doc.Get("from"), doc.Get("to"), TypeConv.toInt(doc.Get("timeval")), cTimeOffset()));
						}
					}
				}
			}
			return (SingleSearchResult[]) list.ToArray(typeof(SingleSearchResult));
		}

		public void reindex() {
			TimeOffset ts = cTimeOffset();
			lock (m_lock) {
				IMArchiveDB db = new IMArchiveDBImpl(false);
				try {
					using (Directory dir = FSDirectory.Open(ComponentRegistry.getIndexLocation()))
					using (IndexWriter writer = openWriter(dir, OpenMode.CREATE)) {
						DBConversation[] convs = db.getConversations();
						for (int i = 0; i < convs.Length; i++) {
							DBMessage[] msgs = db.getMessages(convs[i].getID());
							for (int j = 0; j < msgs.Length; j++) {
								writer.AddDocument(toDocument(ts, convs[i], msgs[j]));
							}
						}
						writer.Commit();
					}
				}
				finally {
					db.close();
				}
			}
			log().info("reindex done");
		}

		public void indexMessage(TimeOffset ts, DBConversation conv, DBMessage msg) {
			lock (m_lock) {
				using (Directory dir = FSDirectory.Open(ComponentRegistry.getIndexLocation()))
				using (IndexWriter writer = openWriter(dir, OpenMode.CREATE_OR_APPEND)) {
					writer.AddDocument(toDocument(ts, conv, msg));
					writer.Commit();
				}
			}
		}

		public void removeConversation(int convID) {
			lock (m_lock) {
				using (Directory dir = FSDirectory.Open(ComponentRegistry.getIndexLocation())) {
					if (!DirectoryReader.IndexExists(dir)) {
						return;
					}
					using (IndexWriter writer = openWriter(dir, OpenMode.APPEND)) {
						writer.DeleteDocuments(new Term("conv", TypeConv.toString(convID)));
						writer.Commit();
					}
				}
			}
		}

		private IndexWriter openWriter(Directory dir, OpenMode mode) {
			IndexWriterConfig conf = new IndexWriterConfig(VERSION, m_analyzer);
			conf.OpenMode = mode;
			return new IndexWriter(dir, conf);
		}

		private Document toDocument(TimeOffset ts, DBConversation conv, DBMessage msg) {
			string from = conv.getFrom().ToLower();
			string to = conv.getTo().ToLower();
			string sender = msg.getSender();
			Document doc = new Document();
			doc.Add(new StringField("conv", TypeConv.toString(conv.getID()), Field.Store.YES));
			doc.Add(new StringField("msgid", TypeConv.toString(msg.getID()), Field.Store.YES));
			doc.Add(new StringField("proto", conv.getProtocol(), Field.Store.YES));
			doc.Add(new StringField("participant", from, Field.Store.YES));
			doc.Add(new StringField("participant", to, Field.Store.YES));
			doc.Add(new StoredField("from", sender));
			doc.Add(new StoredField("to", from.Equals(sender.ToLower()) ? to : from));
			doc.Add(new StringField("time", DateTools.DateToString(ts.getDate(msg.getTime()), DateResolution.SECOND), Field.Store.NO));
			doc.Add(new StoredField("timeval", TypeConv.toString(msg.getTime())));
			doc.Add(new TextField("msg", msg.getMessage(), Field.Store.YES));
			return doc;
		}

		// The page puts the whole typed text into one msg term; split it the way the msg field was
		// analyzed so that a phrase of several words matches word by word.
		private Query analyze(BooleanQuery query) {
			BooleanQuery ret = new BooleanQuery();
			foreach (BooleanClause c in query.Clauses) {
				Query q = c.Query;
				if (q is PhraseQuery) {
					PhraseQuery pq = (PhraseQuery) q;
					PhraseQuery words = new PhraseQuery();
					words.Slop = pq.Slop;
					int pos = -1;
					foreach (Term t in pq.GetTerms()) {
						using (TokenStream ts = m_analyzer.GetTokenStream(t.Field, t.Text)) {
							ICharTermAttribute term = ts.AddAttribute<ICharTermAttribute>();
							IPositionIncrementAttribute inc = ts.AddAttribute<IPositionIncrementAttribute>();
							ts.Reset();
							while (ts.IncrementToken()) {
								pos += inc.PositionIncrement;
								words.Add(new Term(t.Field, term.ToString()), pos);
							}
							ts.End();
						}
					}
					q = words;
				}
				ret.Add(q, c.Occur);
			}
			return ret;
		}
	}

	public class SingleSearchResult {
		private string m_convID;
		private string m_msgID;
		private string m_message;
		private string m_protocol;
		private float m_score;
		private string m_from;
		private string m_to;
		private int m_time;
		private TimeOffset m_ts;

		public SingleSearchResult(string convID, string msgID, string message, string protocol,
								  float score, string from, string to, int time, TimeOffset ts) {
			m_convID = convID;
			m_msgID = msgID;
			m_message = message;
			m_protocol = protocol;
			m_score = score;
			m_from = from;
			m_to = to;
			m_time = time;
			m_ts = ts;
		}

		public string getConversationID() { return m_convID; }
		public string getMessageID() { return m_msgID; }
		public string getMessage() { return m_message; }
		public string getProtocol() { return m_protocol; }
		public float getScore() { return m_score; }
		public string getFrom() { return m_from; }
		public string getTo() { return m_to; }
		public int getTime() { return m_time; }
		public string getDisplayDate() {
			return Helper.getFormattedDate("MMM d, h:mm tt yyyy", m_ts.getDate(m_time));
		}
	}

	/// <summary>
	/// Orders search results by score, date, protocol, from, to or message.
	/// </summary>
	public class SingleSearchResultComparator : ChainedComparator {
		public override int compare(object obj1, object obj2, string field) {
			SingleSearchResult left = (SingleSearchResult) obj1;
			SingleSearchResult right = (SingleSearchResult) obj2;
			if ("score".Equals(field)) {
				return left.getScore().CompareTo(right.getScore());
			}
			if ("date".Equals(field)) {
				return compareInt(left.getTime(), right.getTime());
			}
			if ("protocol".Equals(field)) {
				return String.Compare(left.getProtocol(), right.getProtocol(), true);
			}
			if ("from".Equals(field)) {
				return String.Compare(left.getFrom(), right.getFrom(), true);
			}
			if ("to".Equals(field)) {
				return String.Compare(left.getTo(), right.getTo(), true);
			}
			if ("message".Equals(field)) {
				return String.Compare(left.getMessage(), right.getMessage(), true);
			}
			log().warn("Could not compare for property : " + field);
			return 0;
		}
	}
}
