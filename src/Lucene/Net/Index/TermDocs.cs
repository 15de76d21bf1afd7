using System;

namespace Lucene.Net.Index {
/// <summary> Enumerates the documents containing a term, with the term's frequency
/// in each of them.
/// </summary>
public interface TermDocs {
    /// <summary> Positions the enumeration on the given term.</summary>
    void Seek(Term term);

    /// <summary> Positions the enumeration on the current term of the given enumeration.</summary>
    void Seek(TermEnum termEnum);

    /// <summary> Returns the current document number.</summary>
    int Doc();

    /// <summary> Returns the term frequency in the current document.</summary>
    int Freq();

    /// <summary> Moves to the next document; false when there is none.</summary>
    bool Next();

    /// <summary> Fills the arrays with document numbers and frequencies and returns
    /// how many entries were filled.
    /// </summary>
    int Read(int[] docs, int[] freqs);

    /// <summary> Skips to the first document at or after target.</summary>
    bool SkipTo(int target);

    /// <summary> Releases the resources of the enumeration.</summary>
    void Close();
}
}
