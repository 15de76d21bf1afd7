namespace dorsalin.proxy.sniff {
	using System;
	using dorsalin.util;
	using Buffer = dorsalin.util.Buffer;

	/// <summary>
	/// One sniffed TCP connection and its packet factory. Payloads are fed per direction the way
	/// ProxyFlow feeds a relayed stream; what the factory writes back is dropped, since nothing is
	/// relayed.
	/// </summary>
	internal class SniffFlow {
		public readonly string key;
		public readonly string protocol;
		public readonly PacketFactory factory;
		public bool announced = false;

		private Ref m_flowArg = new Ref();
		private BoolRef m_forwardPDU = new BoolRef(true);
		// per direction: [0] client to server, [1] server to client
		private byte[][] m_pending = new byte[2][];
		private uint[] m_nextSeq = new uint[2];
		private bool[] m_seqKnown = new bool[2];

		public SniffFlow(string key, string protocol, PacketFactory factory) {
			this.key = key;
			this.protocol = protocol;
			this.factory = factory;
		}

		/// <summary>
		/// Returns false once the factory is done with the connection.
		/// </summary>
		public bool feed(bool client, uint seq, byte[] payload) {
			int d = client ? 0 : 1;
			if (m_seqKnown[d]) {
				// a retransmission repeats bytes already fed; after a gap the partial PDU is lost
				int skip = (int)(m_nextSeq[d] - seq);
				if (skip >= payload.Length)
					return true;
				if (skip > 0) {
					byte[] rest = new byte[payload.Length - skip];
					Array.Copy(payload, skip, rest, 0, rest.Length);
					payload = rest;
					seq += (uint)skip;
				}
				else if (skip < 0)
					m_pending[d] = null;
			}
			m_seqKnown[d] = true;
			m_nextSeq[d] = seq + (uint)payload.Length;

			byte[] data = m_pending[d] == null ? payload : Helper.cat(m_pending[d], payload);
			m_pending[d] = null;
			while (data.Length > 0) {
				Buffer input = Buffer.wrap(data, 0, data.Length);
				try {
					m_forwardPDU.set(true);
					factory.createProtocolPacket(input, client, m_flowArg, m_forwardPDU);
				}
				catch (BufferUnderflowException) {
					// not enough data yet, wait for the next segment
					m_pending[d] = data;
					return true;
				}
				factory.postWritePDU();
				while (factory.hasPendingPackets())
					factory.getPendingPacket(m_forwardPDU);
				if (factory.isProcessingDone())
					return false;
				if (input.position() == 0)
					return true;
				data = input.getBytes(input.remaining());
			}
			return true;
		}

		public void close() {
			try { factory.dispose(); }
			catch (Exception) { }
		}
	}
}
