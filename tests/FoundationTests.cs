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
    }
}
