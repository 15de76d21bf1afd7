namespace dorsalin.framework {
	using System.Text;

	/**
	 * Interface associated with an object that can be
	 * configured. This interface is implemented by classes whose instances
	 * can be configured and the configuration can be interrogated.
	 */
	public interface Configuration {
		/// <summary>
		/// Element name of this node.
		/// </summary>
		string getName();

		string getLocation();

		// get first child of this name
		Configuration getChild(string child);

		/**
		 * Get a named child of this element or create it.
		 * @param child the name of the child
		 * @param createNew create a new child?
		 * @return the child element
		 */
		Configuration getChild(string child, bool createNew);

		/// <summary>
		/// All children regardless of name; getChildren(name) filters, and getChild returns only
		/// the first match.
		/// </summary>
		Configuration[] getChildren();

		Configuration[] getChildren(string name);

		// get an array of attribute names
		string[] getAttributeNames();

		// retrieves the value of a attribute name/value pair.
		ConfigurationValue getAttribute(string paramName);

		/// <summary>
		/// defaultValue stands in when the attribute is not set.
		/// </summary>
		ConfigurationValue getAttribute(string name, string defaultValue);

		ConfigurationValue getValue();

		/// <summary>
		/// Same default rule, applied to the element's own value.
		/// </summary>
		ConfigurationValue getValue(string defaultValue);

		// return XML digest of this object
		byte[] getDigest();

		// used to create configuration manually
		void overwriteConfig(Configuration conf);

		// return this object in XML string representation
		// whitespace: true to include newlines
		string toXML(bool newline);

		// return this object in XML string representation
		// whitespace: true to include newlines
		void toXML(StringBuilder buf, bool newline);
	}
}
