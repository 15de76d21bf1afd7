/*
 * Starts and stops the program's components as a group. initialize reads the optional config file,
 * merges it over the shared GlobalConfig defaults and applies any local IP address. It then wraps
 * each entry from Assembly.getComponents in a ComponentLoader and lets every loader resolve
 * dependencies against the whole array. start runs four startup phases across all loaders, stop
 * shuts them down in reverse, and reconfigure re-reads the file and passes the merged tree to each
 * loader.
 */
namespace dorsalin.framework;

using System;
using System.Collections;
using System.Xml;
using dorsalin.log;

/// <summary>
/// Uses GlobalConfig.getConfiguration(app) to build the networkTwister Configuration
/// (port, socks, flowmgr, kd-client, etc.), overlays the location config.xml,
/// then ComponentLoader startup.
/// </summary>
public partial class ServiceManager : LogCapability, Initializable, Startable, Stopable, Reconfigurable
{
        private String location;
        private String arg;
        private ComponentLoader[] node = null;

        public ServiceManager(String location, string argInp)
        {
                this.location = location;
                // arg is both the prefix of the file name and the app name passed to GlobalConfig.
                // For arg "x" the file is xconfig.xml. Null becomes "", so app.Equals there never
                // sees null.
                this.arg      = argInp == null ? "" : argInp;
                ComponentRegistry.setLocation(location);
        }

        public ServiceManager(String location)
        {
                this.location = location;
                this.arg      = "";
                ComponentRegistry.setLocation(location);
        }

        public void initialize()
        {
                Configuration serviceManagerConfig = null;
                try
                {
                        // Any failure, such as a missing file or malformed XML, leaves the
                        // variable null. overwriteConfig returns at once for null, so the defaults
                        // stand.
                        serviceManagerConfig = getConfiguration(location, arg + "config.xml");
                }
                catch (Exception )
                {
                        // ignore missing config — GlobalConfig provides defaults
                }

                Configuration globalConfig = GlobalConfig.getConfiguration(arg);
                globalConfig.overwriteConfig(serviceManagerConfig);
                // getChild creates an empty detached element when the name is absent, so this
                // reads "" instead of throwing; only a non-empty address is passed on.
                String localIP = globalConfig.getChild("local-ip-address").getValue().getString();
                if (localIP.Length > 0)
                        ComponentRegistry.setLocalIPAddress(localIP);

                ArrayList components   = Assembly.getComponents(arg);
                // This local array shadows the field, which is assigned only after all loaders are
                // built and wired.
                ComponentLoader[] node = new ComponentLoader[components.Count];
                for (int x = 0; x < node.Length; x++)
                {
                        try
                        {
                                // Each entry must be an object[] of name and instance. A malformed
                                // entry or a throwing ComponentLoader constructor is logged and
                                // leaves a null slot, which the later loops skip.
                                object[] component = (object[])components[x];
                                String name     = (String)component[0];
                                object obj      = (object)component[1];
                                node[x]         = new ComponentLoader(name, obj, globalConfig);
                        }
                        catch (Exception exc)
                        {
                                log().error(exc.Message);
                        }
                }
                for (int x = 0; x < node.Length; x++)
                {
                        if (node[x] != null)
                                node[x].mkDependencies(node);
                }

                this.node = node;
        }

        public void start()
        {
                if (node == null)
                        initialize();

                // Runs phase by phase: every loader completes Composable before any starts
                // Configurable. With loaders A and B the calls go A-Composable, B-Composable,
                // A-Configurable, B-Configurable, and so on through Startable.
                String[] phases = {"Composable", "Configurable", "Initializable", "Startable"};
                for (int phase = 0; phase < phases.Length; phase++)
                {
                        for (int x = 0; x < node.Length; x++)
                        {
                                if (node[x] != null)
                                        node[x].startupPhase(phases[phase]);
                        }
                }
        }

        public void reconfigure()
        {
                // Reads "<arg>config.xml" as at startup and merges it over the defaults. Throws if
                // start or initialize has not run, because node is null.
                Configuration globalConfig = GlobalConfig.getConfiguration(arg);
                // Unlike in initialize, a missing or unreadable file here propagates as an
                // exception.
                globalConfig.overwriteConfig(getConfiguration(this.location, arg + "config.xml"));
                reconfigure(globalConfig);
        }

        public void reconfigure(Configuration config)
        {
                for (int x = 0; x < node.Length; x++)
                        if (node[x] != null)
                                node[x].reconfigure(config);
        }

        public void stop()
        {
                // Walks the array backwards, so components shut down in the reverse of their
                // startup order.
                for (int x = node.Length - 1; x >= 0; x--)
                {
                        if (node[x] != null)
                                node[x].shutdownPhase();
                }
        }

        private Configuration getConfiguration(String location, String filename)
        {
                XmlDocument doc = new XmlDocument();
                doc.Load(location + "\\" + filename);
                return buildConfiguration(location, doc.DocumentElement);
        }
}
