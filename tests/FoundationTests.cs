using System;
using System.IO;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.util;
using Xunit;

namespace SecureIM.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void ConfigOverlayChangesOnlyKnownElements()
        {
            ConfigurationImpl defaults = new ConfigurationImpl("config");
            defaults.addChild(new ConfigurationImpl("http-server").addChild("port", "8000").addChild("enabled", "true"));
            Configuration overlay = ConfigurationImpl.load(
                "<config><http-server secure=\"false\"><port>18000</port><enabled/></http-server><unknown>1</unknown></config>");

            defaults.overwriteConfig(overlay);

            Configuration http = defaults.getChild("http-server");
            Assert.Equal("18000", http.getChild("port").getValue().getString());
            Assert.Equal("true", http.getChild("enabled").getValue().getString());
            Assert.Equal("false", http.getAttribute("secure").getString());
            Assert.Null(defaults.getChild("unknown", false));
        }

        [Fact]
        public void ConfigFromXmlRoundTripsThroughToXml()
        {
            string xml = "<config><kd-client><primary-host>127.0.0.1</primary-host></kd-client></config>";
            Assert.Equal(xml, ConfigurationImpl.load(xml).toXML(false));
        }

        [Fact]
        public void ChainedComparatorUsesNextFieldOnTieAndHonoursDirection()
        {
            DBConversation[] convs = {
                conv("msn", 5), conv("aim", 5), conv("aim", 9)
            };
            Array.Sort(convs, new DBConversationComparator().add("messageCount", false).add("protocol", true));
            Assert.Equal(new[] { "aim:9", "aim:5", "msn:5" },
                Array.ConvertAll(convs, c => c.getProtocol() + ":" + c.getMessageCount()));
        }

        private static DBConversation conv(string proto, int count)
        {
            return new DBConversation(null, new DBWObject(null, null, 0), 0, null).setProtocol(proto).setMessageCount(count);
        }

        [Fact]
        public void TypeConvReadsEmptyAsFalseAndZero()
        {
            Assert.False(TypeConv.toBoolean(""));
            Assert.False(TypeConv.toBoolean((string)null));
            Assert.True(TypeConv.toBoolean("True"));
            Assert.Equal(0, TypeConv.toInt(""));
            Assert.Equal(42, TypeConv.toInt(" 42 "));
            Assert.Equal("", TypeConv.toString((string)null));
            Assert.Throws<FormatException>(() => TypeConv.toInt("x"));
        }
    }
}
