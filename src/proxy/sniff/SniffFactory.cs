namespace dorsalin.proxy.sniff {
	using System;
	using System.Collections;
	using dorsalin.db;
	using dorsalin.framework;
	using dorsalin.util;
	using dorsalin.proxy.aim;
	using dorsalin.proxy.core;
	using dorsalin.proxy.pdu.secpdu;

	/// <summary>
	/// Builds, for every sniffed IM flow, the packet factory of its protocol (found by the server
	/// port of the protocol's listener, as the listeners do) and feeds it the flow's payloads, so
	/// that with the proxy switch off the factories archive and announce what they see. Accounts
	/// seen this way are announced to KD as SNIFFACCT.
	/// </summary>
	public class SniffFactory : LookupCapability {
		private static string[] LISTENERS = {"proxy-msn", "proxy-aim", "proxy-yim"};
		private static string[] PROTOCOLS = {Constants.PROTO_MSN, Constants.PROTO_AIM, Constants.PROTO_YIM};

		private const byte TH_FIN = 0x01;
		private const byte TH_RST = 0x04;

		/// <summary>
		/// Open flows, keyed "client host:port->server host:port".
		/// </summary>
		private Hashtable m_flows = new Hashtable();
		/// <summary>
		/// BOS "host:port" to the user whose login named it; taken by the next flow to it.
		/// </summary>
		private Hashtable m_aimSessions = Hashtable.Synchronized(new Hashtable());
		private Hashtable m_sniffAccts = Hashtable.Synchronized(new Hashtable());

		public void setAIMSessionID(SockAddress bos, string userid) {
			m_aimSessions[bos.ToString()] = userid;
		}

		/// <summary>
		/// One TCP segment from src to dst; flags are the TCP header flags.
		/// </summary>
		public void handle(SockAddress src, SockAddress dst, uint seq, byte flags, byte[] payload) {
			lock (m_flows) {
				bool client = true;
				SniffFlow flow = (SniffFlow)m_flows[src + "->" + dst];
				if (flow == null) {
					flow = (SniffFlow)m_flows[dst + "->" + src];
					client = false;
				}
				if (flow == null) {
					if (payload.Length == 0)
						return;
					client = true;
					flow = createFlow(src, dst);
					if (flow == null) {
						client = false;
						flow = createFlow(dst, src);
					}
					if (flow == null)
						return;
					m_flows[flow.key] = flow;
				}

				bool open = false;
				try {
					open = flow.feed(client, seq, payload);
				}
				catch (Exception e) {
					log().warn("processing failed: " + e.Message);
				}
				announce(flow);
				if (!open || (flags & (TH_FIN | TH_RST)) != 0) {
					m_flows.Remove(flow.key);
					flow.close();
				}
			}
		}

		private SniffFlow createFlow(SockAddress clientAddr, SockAddress server) {
			string key = clientAddr + "->" + server;
			string userid = (string)m_aimSessions[server.ToString()];
			if (userid != null) {
				m_aimSessions.Remove(server.ToString());
				AIMPacketFactory pf = (AIMPacketFactory)newFactory("proxy-aim", clientAddr, key);
				pf.setUserID(userid);
				return new SniffFlow(key, Constants.PROTO_AIM, pf);
			}
			for (int i = 0; i < LISTENERS.Length; i++) {
				ListenerImpl l = ComponentRegistry.get(LISTENERS[i]) as ListenerImpl;
				if (l != null && l.getLocalPort() == server.port) {
					return new SniffFlow(key, PROTOCOLS[i], newFactory(LISTENERS[i], clientAddr, key));
				}
			}
			return null;
		}

		private PacketFactory newFactory(string listener, SockAddress clientAddr, string connInfo) {
			PacketFactory pf = ((ListenerImpl)ComponentRegistry.get(listener)).getFactoryCreator().getFactory();
			pf.setConnInfo(connInfo);
			pf.setRemoteAddr(clientAddr.host);
			return pf;
		}

		/// <summary>
		/// Once per account: tells KD that the account is seen here.
		/// </summary>
		private void announce(SniffFlow flow) {
			string userid = flow.factory.getUserID();
			if (userid == null || flow.announced)
				return;
			flow.announced = true;
			string k = AccountID.getKey(flow.protocol, userid);
			if (m_sniffAccts[k] != null)
				return;
			m_sniffAccts[k] = userid;
			if (isInfoEnabled())
				log().info("sniffed account " + k);
			cKDClient().send(new SNIFFACCT().setProtocol(flow.protocol).setUserid(userid));
		}
	}
}
