namespace Lucene.Net.QueryParsers {
/// <summary> Character stream used by the query parser's token manager; it keeps
/// track of line and column positions and can back up by a number of characters.
/// </summary>
public interface CharStream {
    /// <summary> Returns the next character of the input.</summary>
    char ReadChar();

    /// <summary> Returns the column of the character last read.</summary>
    int GetColumn();

    /// <summary> Returns the line of the character last read.</summary>
    int GetLine();

    /// <summary> Returns the column of the last character of the current token.</summary>
    int GetEndColumn();

    /// <summary> Returns the line of the last character of the current token.</summary>
    int GetEndLine();

    /// <summary> Returns the column of the first character of the current token.</summary>
    int GetBeginColumn();

    /// <summary> Returns the line of the first character of the current token.</summary>
    int GetBeginLine();

    /// <summary> Moves the stream back by the given number of characters.</summary>
    void  Backup(int amount);

    /// <summary> Marks the start of a new token and returns its first character.</summary>
    char BeginToken();

    /// <summary> Returns the text of the current token.</summary>
    string GetImage();

    /// <summary> Returns the last len characters of the current token.</summary>
    char[] GetSuffix(int len);

    /// <summary> Releases the resources held by the stream.</summary>
    void Done();
}
}
