/*
 * Hashtable used as a set: members are stored with an empty-string value so contains can test for
 * non-null.
 */
using System.Collections;
namespace dorsalin.util
{
public class InitializableHashSet : Hashtable
{
	public InitializableHashSet addInit(object v)
	{
		this[v]="";
		return this;
	}

	public bool contains(object k)
	{
		return null!=this[k];
	}

}
}
