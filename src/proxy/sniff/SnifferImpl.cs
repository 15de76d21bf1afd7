namespace dorsalin.proxy.sniff {
	using System;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Threading;
	using SharpPcap;
	using PacketDotNet;
	using dorsalin.framework;
	using dorsalin.util;
	using dorsalin.proxy.core;

	/// <summary>
	/// Captures on the adapter that the property snifferInterfaceIdx names (its index in
	/// getAdapters) while the proxy switch is off or sniff-config is on, decodes IPv4/TCP and hands
	/// every segment to the sniff factory. A watch thread follows changes of the switches and of
	/// the chosen adapter.
	/// </summary>
	public class SnifferImpl : LookupCapability, Sniffer, Runnable, Startable, Stopable {
		private const int CHECK_MSEC = 3000;
		private const int READ_TIMEOUT_MSEC = 1000;

		private ICaptureDevice m_device = null;
		// index the capture was started for, null while not capturing
		private string m_deviceIdx = null;
		private Thread m_thread = null;
		private bool m_end = false;

		public void start() {
			m_end = false;
			m_thread = Helper.startThread("sniffer", this);
		}

		public void stop() {
			m_end = true;
			if (m_thread != null)
				m_thread.Interrupt();
			m_thread = null;
			stopCapture();
		}

		public void run() {
			while (!m_end) {
				try {
					bool on = !cProxyConf().isEnabled() || cSniffConf().isEnabled();
					string idx = on ? cArchive().getProperty(Constants.SNIFFER_INTERFACE_IDX_NAME) : null;
					if (!Equals(idx, m_deviceIdx)) {
						stopCapture();
						if (idx != null)
							startCapture();
					}
					Thread.Sleep(CHECK_MSEC);
				}
				catch (ThreadInterruptedException) {
					break;
				}
				catch (Exception e) {
					log().warn("sniffer: " + e.Message);
				}
			}
		}

		public void startCapture() {
			lock (this) {
				stopCapture();
				m_deviceIdx = cArchive().getProperty(Constants.SNIFFER_INTERFACE_IDX_NAME);
				try {
					ICaptureDevice dev = CaptureDeviceList.Instance[TypeConv.toInt(m_deviceIdx)];
					dev.OnPacketArrival += new PacketArrivalEventHandler(packetArrival);
					m_device = dev;
					dev.Open(DeviceModes.Promiscuous, READ_TIMEOUT_MSEC);
					dev.Filter = "ip and tcp";
					dev.StartCapture();
					log().info("capture started on " + dev.Name);
				}
				catch (Exception e) {
					log().error("capture failed on adapter " + m_deviceIdx + ": " + e.Message);
				}
			}
		}

		public void stopCapture() {
			lock (this) {
				m_deviceIdx = null;
				if (m_device == null)
					return;
				m_device.OnPacketArrival -= new PacketArrivalEventHandler(packetArrival);
				try {
					if (m_device.Started)
						m_device.StopCapture();
					m_device.Close();
				}
				catch (Exception e) {
					log().warn("capture stop failed: " + e.Message);
				}
				m_device = null;
			}
		}

		/// <summary>
		/// Adapter names in libpcap's order; empty when there is no capture library.
		/// </summary>
		public string[] getAdapters() {
			try {
				CaptureDeviceList list = CaptureDeviceList.Instance;
				string[] ret = new string[list.Count];
				for (int i = 0; i < ret.Length; i++)
					ret[i] = list[i].Description == null ? list[i].Name
						: list[i].Name + " (" + list[i].Description + ")";
				return ret;
			}
			catch (Exception e) {
				log().warn("no capture library: " + e.Message);
				return new string[0];
			}
		}

		private void packetArrival(object sender, PacketCapture e) {
			RawCapture raw = e.GetPacket();
			byte[] data = raw.Data;
			int offset = -1;
			switch (raw.LinkLayerType) {
				case LinkLayers.Ethernet:
					if (data.Length > 14 && data[12] == 0x08 && data[13] == 0x00)
						offset = 14;
					break;
				case LinkLayers.LinuxSll:
					if (data.Length > 16 && data[14] == 0x08 && data[15] == 0x00)
						offset = 16;
					break;
				case LinkLayers.Null:
					offset = 4;
					break;
				case LinkLayers.Raw:
				case LinkLayers.RawLegacy:
					offset = 0;
					break;
			}
			if (offset < 0)
				return;
			try {
				handlePacket(data, offset);
			}
			catch (Exception ex) {
				log().warn("packet dropped: " + ex.Message);
			}
		}

		/// <summary>
		/// Decodes the IPv4 packet at offset and gives its TCP segment to the sniff factory; other
		/// packets and fragments are left out.
		/// </summary>
		public void handlePacket(byte[] data, int offset) {
			if (data.Length - offset < 20)
				return;
			IPHeader ip = (IPHeader)read(data, offset, typeof(IPHeader));
			int iphl = (ip.ip_vhl & 0x0f) * 4;
			int iplen = ntohs(ip.ip_len);
			if ((ip.ip_vhl >> 4) != 4 || ip.ip_p != 6 || (ntohs(ip.ip_off) & 0x3fff) != 0
				|| iplen > data.Length - offset || iphl + 20 > iplen)
				return;

			int tcpoff = offset + iphl;
			TCPHeader tcp = (TCPHeader)read(data, tcpoff, typeof(TCPHeader));
			int start = tcpoff + (tcp.th_offx2 >> 4) * 4;
			int len = offset + iplen - start;
			if (len < 0)
				return;
			byte[] payload = new byte[len];
			Array.Copy(data, start, payload, 0, len);

			SockAddress src = new SockAddress(new IPAddress(ip.ip_src).ToString(), ntohs(tcp.th_sport));
			SockAddress dst = new SockAddress(new IPAddress(ip.ip_dst).ToString(), ntohs(tcp.th_dport));
			cSniffFactory().handle(src, dst, (uint)IPAddress.NetworkToHostOrder((int)tcp.th_seq),
								   tcp.th_flags, payload);
		}

		private static object read(byte[] data, int offset, Type t) {
			GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
			try {
				return Marshal.PtrToStructure(IntPtr.Add(h.AddrOfPinnedObject(), offset), t);
			}
			finally {
				h.Free();
			}
		}

		private static int ntohs(ushort v) {
			return (ushort)IPAddress.NetworkToHostOrder((short)v);
		}
	}
}
