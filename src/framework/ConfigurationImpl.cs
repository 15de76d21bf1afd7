/*
 * Represents one element of a configuration tree: a name, a text value that may be null, string
 * attributes in a Hashtable and an ordered list of children. Trees come from XML through the
 * static loaders, which wrap the document root and mark that root read-only. They can also be
 * built in code by chaining setValue, setAttribute and addChild, each of which returns this
 * element. getValue and getAttribute either throw or fall back to a default when nothing is
 * stored. overwriteConfig merges another tree into this one, and toXML and ToString write the tree
 * back out.
 */
namespace dorsalin.framework;

using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Text;
using dorsalin.log;
using dorsalin.util;

public partial class ConfigurationImpl : LogCapability, Configuration
{
	private String                m_name;
	private String                m_location;
	private String                m_value;
	private Hashtable             m_attributes = new Hashtable();
	/// <summary>
	/// Kept in insertion order, which getChild, getChildren and toXML follow. Duplicate names are
	/// allowed, and getChild returns the first of them.
	/// </summary>
	private ArrayList             m_children   = new ArrayList();
	/// <summary>
	/// Checked by every mutator through checkWriteable. It guards this element only, not its
	/// children.
	/// </summary>
	private bool                  m_readOnly       = false;

	public ConfigurationImpl(String name) {
		m_name       = name;
		m_location   = "";
	}

	public ConfigurationImpl(String location, String name) {
		m_name       = name;
		m_location   = location;
	}

	public ConfigurationImpl(String location, String name, String value) {
		m_name       = name;
		m_location   = location;
		m_value      = value;
	}
        
	public static Configuration load(String buf) {
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(buf);
		ConfigurationImpl config = new ConfigurationImpl("", doc.DocumentElement);
		config.makeReadOnly();
		return config;
	}
        
	public static Configuration loadFromXML(String location, String file) {
		return loadFromXML(location + System.IO.Path.DirectorySeparatorChar + file);
	}

	public static Configuration loadFromXML(String file) {
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		ConfigurationImpl config   = new ConfigurationImpl("", doc.DocumentElement);
		config.makeReadOnly();
		return config;
	}

	public String toXML(bool nl) {
		StringBuilder buf = new StringBuilder();
		toXML(buf, nl);
		return buf.ToString();
	}

	/// <summary>
	/// Children are written before the element's text, so an element that has both is not written
	/// back in its original order. Attribute values and text are XML-escaped when appended.
	/// </summary>
	public void toXML(StringBuilder buf, bool newline) {
		buf.Append("<" + m_name);
		// Attributes come out in Hashtable enumeration order, which need not match the order in
		// which they were set or parsed. Element and attribute names are appended as they are.
		String[] attribNames   = getAttributeNames();
		for (int x = 0; x < attribNames.Length; x++)
			buf.Append(" " + attribNames[x] + "=\"" + System.Security.SecurityElement.Escape(getAttribute(attribNames[x]).getString()) + "\"");
		buf.Append(">");
		Configuration[] children   = getChildren();
		foreach (var config in children) {
			config.toXML(buf, newline);
		}
		if (m_value != null && m_value.Length > 0)
			buf.Append(System.Security.SecurityElement.Escape(m_value));
		buf.Append("</" + m_name + ">");
		if (newline)
			buf.Append("\r\n");
	}

	public String getName() {
		return m_name;
	}

	public String getLocation() {
		return m_location;
	}

	public byte[] getDigest() {
		return new byte[16];
	}

	public ConfigurationValue getValue(String defaultValue) {
		// Only null falls back to the default: an element whose value is "" returns "" even when
		// defaultValue is "x".
		if (m_value == null)
			return new ConfigurationValue(defaultValue);
		return new ConfigurationValue(m_value);
	}

	public ConfigurationValue getValue() {
		if (m_value == null)
			throw new Exception("No value is associated with the configuration element '" + getName() + "'");
		return new ConfigurationValue(m_value);
	}

	public String[] getAttributeNames() {
		String[] names = new String[m_attributes.Count];
		m_attributes.Keys.CopyTo(names, 0);
		return names;
	}

	public Configuration[] getChildren() {
		Configuration[] children = new Configuration[m_children.Count];
		m_children.CopyTo(children, 0);
		return children;
	}

	public ConfigurationValue getAttribute(String name, String defaultValue) {
		// A missing key reads as null from the Hashtable, so an absent attribute takes
		// defaultValue, which may itself be null.
		String value = (String)m_attributes[name];
		if (value == null)
			value = defaultValue;
		return new ConfigurationValue(value);
	}

	public ConfigurationValue getAttribute(String name) {
		String value = (String)m_attributes[name];
		if (value == null)
			throw new Exception("No attribute named '" + name + "' is associated with the configuration element '" + getName() + "'");
		return new ConfigurationValue(value);
	}

	public Configuration getChild(String name) {
		return getChild(name, true);
	}

	/// <summary>
	/// Matches by exact, case-sensitive name. When nothing matches and createNew is true, the
	/// result is a new writable element with this element's location and an empty value. It is not
	/// added to m_children, so it never shows up in getChildren or toXML.
	/// </summary>
	public Configuration getChild(String name, bool createNew) {
                int cnt    = m_children.Count;
		for (int x = 0; x < cnt; x++) {
			Configuration config = (Configuration)m_children[x];
			if (name.Equals(config.getName()))
				return config;
		}
		if (!createNew)
			return null;
		return new ConfigurationImpl(m_location, name, "");
	}

	public Configuration[] getChildren(String name) {
		ArrayList children = new ArrayList();
		for (int x = 0; x < m_children.Count; x++) {
			var config = (Configuration)m_children[x];
			if (name.Equals(config.getName()))
				children.Add(config);
		}
		Configuration[] result = new Configuration[children.Count];
		children.CopyTo(result, 0);
		return result;
	}

	public ConfigurationImpl setValue(String value) {
		checkWriteable();
		m_value = value;
		return this;
	}

	public ConfigurationImpl setAttribute(String name, String value) {
		checkWriteable();
		m_attributes[name] = value;
		return this;
	}

	public ConfigurationImpl addChild(String name, String value) {
		// The new child gets an empty location, unlike getChild's placeholders. The method returns
		// this parent, not the child, so chained calls add siblings.
		return addChild(new ConfigurationImpl("", name, value));
	}

	public ConfigurationImpl addChild(ConfigurationImpl configuration) {
		checkWriteable();
		m_children.Add(configuration);
		return this;
	}

	public ConfigurationImpl removeChild(ConfigurationImpl configuration) {
		checkWriteable();
		m_children.Remove(configuration);
		return this;
	}

	public int getChildCount() {
		return m_children.Count;
	}

	public ConfigurationImpl makeReadOnly() {
		m_readOnly = true;
		return this;
	}

	protected void checkWriteable() {
		if (m_readOnly)
			throw new Exception("Configuration is read only and can not be modified");
	}

	public override String ToString() {
		return ToString(true);
	}

	public String ToString(bool recursive) {
		StringWriter str = new StringWriter();
		WriteLine(str, recursive, "");
		return str.ToString();
	}

	public void WriteLine(StringWriter str, bool recursive, String prefix) {
		String[] names   = getAttributeNames();
		StringBuilder buf = new StringBuilder();
		// For an element "port" with value "8000" and attribute a="b", the line reads port=8000
		// [a=b]. A null value prints as port=.
		buf.Append(m_name + "=" + m_value);
		for (int x = 0; x < names.Length; x++)
			buf.Append(" [" + names[x] + "=" + getAttribute(names[x]).getString() + "]");
		str.WriteLine(buf.ToString());
		if (recursive) {
			// Children are cast to ConfigurationImpl, so every child must be of this class for a
			// recursive dump.
			for (int x = 0; x < m_children.Count; x++)
				((ConfigurationImpl)m_children[x]).WriteLine(str, recursive, prefix + "  ");
		}
	}

	/// <summary>
	/// Copies each attribute of conf, and its value when it has one; getValue() throws for a null
	/// value, and that case is skipped. Children are paired with this element's first child of the
	/// same name and merged recursively, so elements found only in conf are never added.
	/// setAttribute on a read-only element throws, but a refused setValue is swallowed by the
	/// catch.
	/// </summary>
	public void overwriteConfig(Configuration conf) {
		if (conf == null)
			return;

                String[] names = conf.getAttributeNames();
		for (int i = 0; i < names.Length; i++) {
			ConfigurationValue cv = conf.getAttribute(names[i]);
			this.setAttribute(names[i], cv.getString());
		}
		try {
                        ConfigurationValue val = conf.getValue();
			this.setValue(val.getString());
		} catch (Exception) {
		}

		Configuration[] childs = conf.getChildren();
		for (int i = 0; i < childs.Length; i++) {
			Configuration config = this.getChild(childs[i].getName(), false);
			if (config != null)
				config.overwriteConfig(childs[i]);
		}
	}
}
