/*
 * Name and value pair that sorts by name using string.CompareTo, which is culture-sensitive;
 * comparing with an object that is not a NameValue throws InvalidCastException.
 */
using System;
using dorsalin.log;
namespace dorsalin.util
{

public class NameValue : LogCapability, IComparable
{
        protected	string name;
        protected	string value;

        public NameValue(string name, string value)
        {
                this.name = name;
                this.value = value;
        }

        public virtual int CompareTo(object o)
        {
                NameValue wc = (NameValue) o;
                return name.CompareTo(wc.name);
        }

        public string getName()
        {
                return name;
        }

        public string getValue()
        {
                return value;
        }
}

}
