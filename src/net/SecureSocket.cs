namespace dorsalin.net {
	/**
	 * A wrapper-enclosure for sockets that follow the SSL/TLS (or whatever it is
	 * today) exchanges.
	 */
	public interface SecureSocket {
		void close();

		bool isConnected();

		/// <summary>
		/// read returns an int count, while write returns nothing; both take a buffer, offset and
		/// length.
		/// </summary>
		int read(byte[] buffer, int offset, int length);

		void write(byte[] buffer, int offset, int length);
	}
}
