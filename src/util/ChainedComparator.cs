using System;
using System.Collections;
using dorsalin.log;

namespace dorsalin.util {
/// <summary>
/// Compares two objects by a chain of criteria: the first field that tells them apart decides,
/// reversed for a descending criterion. Subclasses compare one named field.
/// </summary>
public abstract class ChainedComparator : LogCapability, IComparer
{
    private ArrayList m_criteria = new ArrayList();

    public ChainedComparator add(string field, bool ascending)
    {
        m_criteria.Add(new ChainedComparatorCriterion(field, ascending));
        return this;
    }

    public abstract int compare(object obj1, object obj2, string field);

    public int Compare(object obj1, object obj2)
    {
        foreach (ChainedComparatorCriterion c in m_criteria)
        {
            int r = compare(obj1, obj2, c.getField());
            if (r != 0)
                return c.isAscending() ? r : -r;
        }
        return 0;
    }

    public int compareInt(int a, int b)
    {
        return (a < b) ? -1 : ((a == b) ? 0 : 1);
    }
}
}
