// SKELETON(issue 8): compile placeholders for the Lucene 1.4-era API; to be replaced by the thin
// replacement over Lucene.Net 4.8.
namespace Lucene.Net.Documents { public class Document { } }
namespace Lucene.Net.Index {
	public abstract class IndexReader { }
	public abstract class TermEnum { }
	public class Term {
		public Term(string field, string text) { Field = field; Text = text; }
		public string Field;
		public string Text;
	}
}
namespace Lucene.Net.Search {
	using System;
	using Lucene.Net.Index;
	public abstract class Query { }
	public abstract class Filter { }
	public abstract class HitCollector { }
	public abstract class Scorer { }
	public class Explanation { }
	public class TopDocs { }
	public class BooleanQuery : Query {
		public void Add(Query q, bool required, bool prohibited) { throw new NotImplementedException("SKELETON(issue 8)"); }
	}
	public class PhraseQuery : Query {
		public void Add(Term t) { throw new NotImplementedException("SKELETON(issue 8)"); }
		public void SetSlop(int s) { throw new NotImplementedException("SKELETON(issue 8)"); }
	}
	public class TermQuery : Query { public TermQuery(Term t) { } }
	public class WildcardQuery : Query { public WildcardQuery(Term t) { } }
	public class DateFilter : Filter { public DateFilter(string field, DateTime from, DateTime to) { } }
}
