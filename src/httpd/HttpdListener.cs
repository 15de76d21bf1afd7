/*
 * Hands each accepted socket to a new HttpdConnectionHandler, so requests share no per-connection
 * state. It also reads two extra settings: whether Basic authentication is required, and the realm
 * named in the challenge.
 */
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using System;
using System.Net.Sockets;

namespace dorsalin.httpd
{
    public class HttpdListener : AbstractListener
    {
        private bool m_basicAuth = false;

        private String m_realm = "";

        public HttpdListener()
        {
        }

        public override void handleConnection(Socket socket)
        {
            new HttpdConnectionHandler().handleConnection(socket);
        }

        public override void configure(Configuration conf)
        {
            base.configure(conf);
            m_basicAuth = conf.getChild("basic-auth").getValue().getBoolean();
            m_realm = conf.getChild("realm").getValue().getString();
        }

        public Boolean isBasicAuth()
        {
            return m_basicAuth;
        }

        public String getRealm()
        {
            return m_realm;
        }
    }
}
