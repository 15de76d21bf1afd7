namespace dorsalin.framework;

using System;
using System.Xml;

public partial class ConfigurationImpl
{
	/// <summary>
	/// Builds the tree of an XML element in the shape toXML writes: the tag is the name, attributes
	/// stay attributes, child elements become children and the element's own text its value. An
	/// element without text has no value.
	/// </summary>
	public ConfigurationImpl(String location, XmlElement element) {
		m_name       = element.Name;
		m_location   = location;
		foreach (XmlAttribute attr in element.Attributes)
			m_attributes[attr.Name] = attr.Value;
		foreach (XmlNode node in element.ChildNodes) {
			if (node is XmlElement)
				m_children.Add(new ConfigurationImpl(location, (XmlElement)node));
			else if (node is XmlText || node is XmlCDataSection)
				m_value = m_value + node.Value;
		}
	}
}
