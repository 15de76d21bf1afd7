/*
 * Packet capture interface with start, stop and a list of adapter names.
 */
namespace dorsalin.proxy.sniff {
	public interface Sniffer {
		void startCapture();

		void stopCapture();

		string[] getAdapters();
	}
}
