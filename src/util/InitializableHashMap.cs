/*
 * Hashtable wrapper filled by chained putInit calls, where int keys and int values are stored as
 * their decimal strings. With enableDoubleMap(true) set before putting, each value is also stored
 * as a key mapping back to its key. keyIfNoValue makes lookups of missing keys return the key
 * itself, or unknownValueMsg followed by the key in parentheses.
 */
using System.Collections;
namespace dorsalin.util
{
public class InitializableHashMap
{
	private Hashtable map=new Hashtable();
	private bool keyIfNoValueFlag;
	private bool doubleMap;
	private string unknownValueMsg;

	public InitializableHashMap putInit(int k, object v)
	{
		return putInit(k+"",v);
	}

	public InitializableHashMap putInit(object k, int v)
	{
		return putInit(k,v+"");
	}

	public InitializableHashMap putInit(object k, object v)
	{
		map[k]=v;
		if (doubleMap) map[v]=k;
		return this;
	}

	public InitializableHashMap keyIfNoValue(bool keyIfNoValueFlag)
	{
		this.keyIfNoValueFlag=keyIfNoValueFlag;
		return this;
	}

	public InitializableHashMap keyIfNoValue(bool keyIfNoValueFlag, string msg)
	{
		this.keyIfNoValueFlag=keyIfNoValueFlag;
		unknownValueMsg=msg;
		return this;
	}

	public InitializableHashMap enableDoubleMap(bool doubleMap)
	{
		this.doubleMap=doubleMap;
		return this;
	}

	public InitializableHashMap setUnknownValueMsg(string unknownValueMsg)
	{
		this.unknownValueMsg=unknownValueMsg;
		return this;
	}

	public object get(int k)
	{
		string key=k+"";
		return map[key];
	}

	/// <summary>
	/// For a missing string key "x" with message "unknown", this returns "unknown (x)"; getInt's
	/// default then does not apply because the result is not null.
	/// </summary>
	public object get(object k)
	{
		object v=map[k];
		if(v==null && k is int) v=map[k+""];
		if(v==null && keyIfNoValueFlag)
		{
			if(unknownValueMsg!=null)
				return unknownValueMsg+" ("+k+")";
			else
				return k;
		}
		return v;
	}

	public string getString(object k)
	{
		object v=get(k);
		return v==null ? null : v.ToString();
	}

	public int getInt(object k)
	{
		return TypeConv.toInt(getString(k));
	}

	public int getInt(object k, int defaultValue)
	{
		string s=getString(k);
		if(s!=null)
			return TypeConv.toInt(getString(k));

		return defaultValue;
	}



}
}
