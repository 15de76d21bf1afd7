using System;

namespace Lucene.Net.Index {
/// <summary> Extends the document enumeration with the positions of the term
/// inside each document.
/// </summary>
public interface TermPositions : TermDocs {
    /// <summary> Returns the next position of the term in the current document.</summary>
    int NextPosition();
}
}
