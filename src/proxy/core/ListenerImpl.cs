/*
 * Accepts client sockets and connects each one upstream, trying the configured hosts in order. It
 * then starts a ProxyFlow that relays between the two sockets, using a packet factory taken from
 * the creator. The host list and port come from the constructors, from setRemoteHost or from
 * configure, and one of these must run before handleConnection. In single-accept mode, a close
 * callback stops the listener when the flow ends.
 */
namespace dorsalin.proxy.core {
	using dorsalin.net;
	using dorsalin.util;
	using dorsalin.framework;
	using System;
	using System.Net.Sockets;

	public class ListenerImpl : AbstractListener
	{
        protected FactoryCreator m_createFactory;
		private string[] remoteHost = null;
		private int remotePort = 0; 
		/// <summary>
		/// 900000 ms is 15 minutes. This class only stores the value; subclasses such as
		/// AIMListener assign it.
		/// </summary>
		public int closeTimeMSec=900000;
		protected ProxyFlow m_singleFlow = null;
		protected bool serverGreetingOnConnect = false;

		public ListenerImpl(dorsalin.util.FactoryCreator createFactory)
		{
            m_createFactory = createFactory;
		}
		public ListenerImpl(int port, string remoteHost, int remotePort, 
                            dorsalin.util.FactoryCreator createFactory){
			m_port = port;
			setRemoteHost(remoteHost, remotePort);
            m_createFactory = createFactory;
		}
		public ListenerImpl(int port, string[] remoteHost, int remotePort, 
                            dorsalin.util.FactoryCreator createFactory){
			m_port = port;
			setRemoteHost(remoteHost, remotePort);
            m_createFactory = createFactory;
		}

		/// <summary>
		/// Stores the caller's array itself, so later changes the caller makes to it are visible
		/// here.
		/// </summary>
		public ListenerImpl setRemoteHost(string[] remoteHost, int remotePort){
			this.remoteHost = remoteHost;
			this.remotePort = remotePort;
			return this;
		}
		/// <summary>
		/// Wraps the single host in a one-element array, so that handleConnection can loop the same
		/// way for one host or many.
		/// </summary>
		public ListenerImpl setRemoteHost(string remoteHost, int remotePort){
			this.remoteHost = new string[]{remoteHost};
			this.remotePort = remotePort;
			return this;
		}

		/// <summary>
		/// The remote port becomes the listen port, and each "host" child becomes one entry, in
		/// order. With no children the array is empty, and every incoming socket is then closed.
		/// </summary>
		public override void configure(Configuration conf){
			base.configure(conf);
			remotePort=m_port;
			Configuration[] vals=conf.getChildren("host");
			this.remoteHost = new string[vals.Length];
			for(int i=0; i<remoteHost.Length; i++){
				this.remoteHost[i]=vals[i].getValue().getString();
			}
		}

		public override void handleConnection(Socket incoming)
		{
			Connection upconn = null;
			// Stops at the first host that yields a connection. An entry is skipped when its name
			// is empty or the port is not positive. For hosts {"", "a", "b"}, "a" is tried first
			// and "b" only if "a" fails.
			for(int i=0; (upconn==null)&&(i<remoteHost.Length); i++){
				if( (remoteHost[i].Length > 0)
					&&(remotePort > 0) )
				{
					if(LookupCapability.cUpstreamProxy().isEnabled()){
						upconn = LookupCapability.cUpstreamProxy().connect(remoteHost[i], remotePort);
					}
					else{
						Socket outgoing = Helper.newSocket( remoteHost[i], remotePort, this, isBlockingConnection());
						if(outgoing != null)
						{
							// If building the Connection throws, upconn stays null and the loop
							// moves on to the next host.
							try{
								upconn = new Connection(outgoing,"outgoing",false);
							}
							catch(Exception){
							}
						}
					}
				}
			}
			// When no host connected, the client socket is closed and no flow is created.
			if(upconn == null)
			{   Helper.close(incoming);
				return;
			}

			// Builds a label such as "8080->" followed by the upstream socket description. The
			// factory receives it below.
			string connInfo = m_port+"->"+upconn.sockdesc;
			if( isInfoEnabled() ){
				log().info("Connected "+connInfo);
			}

			// The callback exists only in single-accept mode; otherwise the flow gets null.
			ProxyCloseCallback closecb = isSingleConnAccept() ? new StopOnProxyClose(this): null;

			// The creator is asked once per connection. When there is no creator, or it returns
			// null, the flow receives a null factory.
			PacketFactory pf = m_createFactory==null? null : m_createFactory.getFactory();
			if(pf != null)
                pf.setConnInfo(connInfo);

			ProxyFlow flow = new ProxyFlow(incoming,upconn,pf,closecb,isBlockingConnection(), isServerGreetingOnConnect());
			flow.start();			
		}


		public FactoryCreator getFactoryCreator(){
			return m_createFactory;
		}

		/// <summary>
		/// Always true. The same value chooses blocking mode for both the outgoing socket and the
		/// flow.
		/// </summary>
		public override bool isBlockingConnection(){
			return true;
		}

		/// <summary>
		/// Virtual so that subclasses can answer differently; AIMListener returns true.
		/// </summary>
		public virtual bool isServerGreetingOnConnect(){
			return serverGreetingOnConnect;
		}
		public virtual void setServerGreetingOnConnect(bool b){
			serverGreetingOnConnect=b;
		}

	}
}
