namespace dorsalin.framework;

using System;
using System.Xml;

public partial class ServiceManager
{
        private Configuration buildConfiguration(String location, XmlElement element)
        {
                return new ConfigurationImpl(location, element);
        }
}
