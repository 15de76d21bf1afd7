/*
 * Stored object describing a remote proxy: host name, address, remote and local ports, an accounts
 * string, and encrypt and decrypt flags. Every setter returns the interface type, so several
 * settings can be chained in one expression.
 */
namespace dorsalin.db {
	// Remote proxy...
	public interface DBIProxyServer : AppDBObject {
		string getRemoteHostname();		 DBIProxyServer setRemoteHostname(string remoteHostname);
		string getRemoteAddress();		 DBIProxyServer setRemoteAddress(string remoteAddress);
		int getRemotePort();			 DBIProxyServer setRemotePort(int remotePort);
		int getLocalPort();				 DBIProxyServer setLocalPort(int localPort);
		string getAccounts();			 DBIProxyServer setAccounts(string accounts);
		
		bool isEncrypt();
		bool getEncrypt();				 DBIProxyServer setEncrypt(bool encrypt);
		bool isDecrypt();
		bool getDecrypt();				 DBIProxyServer setDecrypt(bool decrypt);
	}
}
