namespace dorsalin.framework;

using System;

/// <summary>
/// Builds the built-in networkTwister default Configuration tree.
/// </summary>
public class GlobalConfig
{
        /// <summary>
        /// The tree is built once per process and shared. Overlays change this same instance, so
        /// they persist across callers.
        /// </summary>
        private static Configuration s_conf = null;

        /// <summary>
        /// Only the first call's app choice sets the http port. Later calls return the cached tree
        /// whatever app is passed. The tree is not read-only, so overwriteConfig can change it.
        /// </summary>
        public static Configuration getConfiguration(String app)
        {
                // Port 8008 is used for "mailaegis" and 8000 for any other app.
                String httpPort = app.Equals("mailaegis") ? "8008" : "8000";

                if (s_conf == null)
                {
                        // Each child name below must match the element names used in config.xml,
                        // because overwriteConfig only updates nodes that already exist here.
                        ConfigurationImpl conf = new ConfigurationImpl("config");

                        // HTTP Service
                        conf.addChild(
                                new ConfigurationImpl("http-server")
                                        .addChild("port", httpPort)
                                        .addChild("enabled", "true")
                                        .addChild("basic-auth", "false")
                                        .addChild("realm", "networkTwister"));

                        // SOCKS4 Proxy Service
                        conf.addChild(
                                new ConfigurationImpl("proxyd-socks4")
                                        .addChild("port", "1080")
                                        .addChild("enabled", "true"));

                        // Flow Manager Service
                        conf.addChild(
                                new ConfigurationImpl("flowmgr")
                                        .addChild("enabled", "false"));

                        // KD Client
                        conf.addChild(
                                new ConfigurationImpl("kd-client")
                                        .addChild("primary-host", "kdp.vendor.example")
                                        .addChild("primary-port", "443")
                                        .addChild("secondary-host", "kd.vendor.example")
                                        .addChild("secondary-port", "8880")
                                        .addChild("secure", "true")
                                        .addChild("max-retry", "2")
                                        .addChild("connection-retry-interval", "1000")
                                        .addChild("enabled", "true"));

                        // KD Client Ping Thread
                        conf.addChild(
                                new ConfigurationImpl("kd-client-pingthread")
                                        .addChild("pause-interval", "300000")
                                        .addChild("conn-retry", "2")
                                        .addChild("enabled", "true"));

                        // KD Client Key Message ID Store
                        conf.addChild(
                                new ConfigurationImpl("kd-clientstore")
                                        .addChild("poll-time", "200")
                                        .addChild("poll-attempts", "100")
                                        .addChild("enabled", "true"));

                        // Individual IM Proxies
                        conf.addChild(
                                new ConfigurationImpl("proxy-yim")
                                        .addChild("enabled", "true")
                                        .addChild("port", "5050")
                                        .addChild("host", "yim.vendor.example"));
                        // Each IM relay has an enabled flag, a listening port and an upstream
                        // host.
                        conf.addChild(
                                new ConfigurationImpl("proxy-msn")
                                        .addChild("enabled", "true")
                                        .addChild("port", "1863")
                                        .addChild("host", "msnim.vendor.example"));
                        conf.addChild(
                                new ConfigurationImpl("proxy-aim")
                                        .addChild("enabled", "true")
                                        .addChild("port", "5190")
                                        .addChild("host", "aim.vendor.example"));
                        // The mail and file relays are off by default and have empty hosts, so a
                        // config.xml must supply a host before they are enabled.
                        conf.addChild(
                                new ConfigurationImpl("proxy-pop3")
                                        .addChild("enabled", "false")
                                        .addChild("port", "110")
                                        .addChild("host", ""));
                        conf.addChild(
                                new ConfigurationImpl("proxy-ftp")
                                        .addChild("enabled", "false")
                                        .addChild("port", "21")
                                        .addChild("host", ""));
                        conf.addChild(
                                new ConfigurationImpl("proxy-imap")
                                        .addChild("enabled", "false")
                                        .addChild("port", "143")
                                        .addChild("host", ""));
                        conf.addChild(
                                new ConfigurationImpl("proxy-smtp")
                                        .addChild("enabled", "false")
                                        .addChild("port", "25")
                                        .addChild("host", ""));

                        // Hosts file in which the FTP and mail relays take over their server
                        // names (SecureIM.DNSHostUpdate); empty means the system's own.
                        conf.addChild(
                                new ConfigurationImpl("dns-hosts")
                                        .addChild("file", ""));

                        // KD Server
                        conf.addChild(
                                new ConfigurationImpl("kdserver")
                                        .addChild("ip", "127.0.0.1")
                                        .addChild("port", "8880")
                                        .addChild("secure", "true")
                                        .addChild("identity", "identity.p12")
                                        .addChild("enabled", "true"));
                        // These use the same identity file as kdserver but listen on 443 and are
                        // disabled by default. kdserver itself stays on 8880.
                        conf.addChild(
                                new ConfigurationImpl("kdserver-primary")
                                        .addChild("ip", "127.0.0.1")
                                        .addChild("port", "443")
                                        .addChild("secure", "true")
                                        .addChild("identity", "identity.p12")
                                        .addChild("enabled", "false"));
                        // pkdserver has the same defaults as kdserver-primary.
                        conf.addChild(
                                new ConfigurationImpl("pkdserver")
                                        .addChild("ip", "127.0.0.1")
                                        .addChild("port", "443")
                                        .addChild("secure", "true")
                                        .addChild("identity", "identity.p12")
                                        .addChild("enabled", "false"));

                        // KD Server Ping Thread
                        conf.addChild(
                                new ConfigurationImpl("kdsrv-ping")
                                        .addChild("ping-peer-time", "5s")
                                        .addChild("synaccts-time", "5m")
                                        .addChild("clientping-time", "30s")
                                        .addChild("log-time", "1h")
                                        .addChild("areyouconnected-time", "10m")
                                        .addChild("licensereq-time", "12h")
                                        .addChild("max-requests-ip", "10"));

                        // KD Server Listener
                        conf.addChild(
                                new ConfigurationImpl("kdserver-local")
                                        .addChild("ip", "127.0.0.1")
                                        .addChild("port", "8880")
                                        .addChild("secure", "true")
                                        .addChild("identity", "identity.p12"));

                        // KD Server PeerConnectionMgr
                        conf.addChild(
                                new ConfigurationImpl("kdserver-peermgr")
                                        .addChild("host", "kegrid.vendor.example")
                                        .addChild("port", "8880")
                                        .addChild("max-retry", "2")
                                        .addChild("connection-retry-interval", "1000")
                                        .addChild("secure", "true")
                                        .addChild("enabled", "true"));
                        // This entry has the same defaults as kdserver-peermgr but is kept under
                        // its own name so it can be overridden separately.
                        conf.addChild(
                                new ConfigurationImpl("kdserver-local-peermgr")
                                        .addChild("host", "kegrid.vendor.example")
                                        .addChild("port", "8880")
                                        .addChild("max-retry", "2")
                                        .addChild("connection-retry-interval", "1000")
                                        .addChild("secure", "true")
                                        .addChild("enabled", "true"));

                        // KD Server License Store
                        conf.addChild(
                                new ConfigurationImpl("kdserver-license-store")
                                        .addChild("poll-time", "100")
                                        .addChild("version-file", "./conf/aegis-version.conf")
                                        .addChild("lite-license-file", "./conf/aegis-litelicense.conf")
                                        .addChild("enabled", "true"));

                        // The cache is assigned without locking. Concurrent first calls may each
                        // build a tree, and the last assignment wins.
                        s_conf = conf;
                }

                return s_conf;
        }
}
