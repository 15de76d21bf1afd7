using Lucene.Net.Documents;
using Lucene.Net.Index;

namespace Lucene.Net.Search {
/// <summary> A source of documents that queries can be run against.</summary>
public interface Searchable {
    /// <summary> Runs the query and passes every hit to the collector.</summary>
    void Search(Query query, Filter filter, HitCollector results);

    /// <summary> Releases the resources of the searchable.</summary>
    void Close();

    /// <summary> Returns the number of documents containing the term.</summary>
    int DocFreq(Term term);

    /// <summary> Returns one more than the highest document number.</summary>
    int MaxDoc();

    /// <summary> Runs the query and returns the best n hits.</summary>
    TopDocs Search(Query query, Filter filter, int n);

    /// <summary> Returns the stored document with the given number.</summary>
    Document Doc(int i);

    /// <summary> Rewrites the query into primitive queries.</summary>
    Query Rewrite(Query query);

    /// <summary> Explains how the document scores against the query.</summary>
    Explanation Explain(Query query, int doc);
}
}
