using Lucene.Net.Index;

namespace Lucene.Net.Search {
/// <summary> The internal, searcher-dependent representation of a query.</summary>
public interface Weight {
    /// <summary> Returns the query this weight belongs to.</summary>
    Query GetQuery();

    /// <summary> Returns the weight's value.</summary>
    float GetValue();

    /// <summary> Returns the sum of squared weights used for normalization.</summary>
    float SumOfSquaredWeights();

    /// <summary> Applies the normalization factor.</summary>
    void Normalize(float norm);

    /// <summary> Creates a scorer for the given reader.</summary>
    Scorer Scorer(IndexReader reader);

    /// <summary> Explains the score of the document.</summary>
    Explanation Explain(IndexReader reader, int doc);
}
}
