/*
 * Listens for an FTP data connection to a fixed remote host and port, with no factory creator.
 * setUpload stores the upload flag, and isServerGreetingOnConnect returns it. The flag is also
 * pushed to m_flow whenever one is set.
 */
using dorsalin.proxy.core;

namespace dorsalin.proxy.ftp
{
    public class FTPDataConnectionListener : ListenerImpl
    {
        FTPDataConnectionProxyFlow m_flow = null;
        bool m_upload = false;

        public FTPDataConnectionListener(int port, string remoteHost, int remotePort)
            : base(port, remoteHost, remotePort, null) { }

        public void setUpload(bool upload)
        {
            m_upload = upload;
            if (m_flow != null)
                m_flow.setServerGreetingOnConnect(upload);
        }

        public override bool isServerGreetingOnConnect()
        {
            return m_upload;
        }
    }
}
