// Stands in for the parts of the Lucene(.Net) 1.4-era API that the callers (httpd/ui/SearchresultPage.cs,
// search/Indexer.cs) and the interfaces under src/Lucene name and that Lucene.Net 4.8 (the engine used
// here) no longer has. Each piece hands on to 4.8; everything else (Term, Query, BooleanQuery,
// PhraseQuery, TermQuery, WildcardQuery, Document, IndexReader, ...) is 4.8's own type.
namespace Lucene.Net.Index {
	// 1.4's term enumeration (4.8: TermsEnum); named only by src/Lucene/Net/Index/TermDocs.cs.
	public abstract class TermEnum { }
}
namespace Lucene.Net.Search {
	using System;
	using Lucene.Net.Documents;

	// 1.4's hit callback (4.8: ICollector); named only by src/Lucene/Net/Search/Searchable.cs.
	public abstract class HitCollector { }

	/// <summary>
	/// 1.4's DateFilter: keeps the documents whose date field lies between from and to, both
	/// included. The field holds DateTools strings at second resolution (what the indexer writes).
	/// </summary>
	public class DateFilter : Filter {
		private readonly Filter m_range;

		public DateFilter(string field, DateTime from, DateTime to) {
			m_range = TermRangeFilter.NewStringRange(field,
				DateTools.DateToString(from, DateResolution.SECOND),
				DateTools.DateToString(to, DateResolution.SECOND), true, true);
		}

		public override DocIdSet GetDocIdSet(Lucene.Net.Index.AtomicReaderContext context, Lucene.Net.Util.IBits acceptDocs) {
			return m_range.GetDocIdSet(context, acceptDocs);
		}
	}

	/// <summary>The 1.4 call forms of BooleanQuery and PhraseQuery, handed on to 4.8.</summary>
	public static class Lucene14Compat {
		// 1.4: Add(query, required, prohibited); 4.8 takes an Occur.
		public static void Add(this BooleanQuery bq, Query q, bool required, bool prohibited) {
			bq.Add(q, prohibited ? Occur.MUST_NOT : (required ? Occur.MUST : Occur.SHOULD));
		}

		// 1.4: SetSlop(int); 4.8 has the Slop property.
		public static void SetSlop(this PhraseQuery pq, int slop) {
			pq.Slop = slop;
		}
	}
}
