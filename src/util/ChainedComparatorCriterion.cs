/*
 * Holds one sort key, a field name and a direction, set only in the constructor. ToString renders
 * it as, e.g., "field=name, descending".
 */
namespace dorsalin.util {
public class ChainedComparatorCriterion
{
    private string field;
    private bool ascending;

    public ChainedComparatorCriterion(string field, bool ascending)
    {
        this.field = field;
        this.ascending = ascending;
    }

    public override string ToString()
    {
        return "field=" + field + ", " + (ascending ? "ascending" : "descending");
    }

    public string getField()
    {  return field;  }

    public bool isAscending()
    { return ascending; }
}
}
