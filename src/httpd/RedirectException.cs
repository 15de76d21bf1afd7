/*
 * Handlers throw these to make the HTTP handler send a 302 to the message text. The login variant
 * carries the user id to issue a token for, and the logout variant makes the current token be
 * dropped.
 */
using System;

namespace dorsalin.httpd
{
    public class RedirectException : Exception
    {
        public RedirectException(string msg)
            : base(msg)
        {
        }
    }

    public class LoginSuccessRedirectException : RedirectException
    {
        private string m_userid;

        public LoginSuccessRedirectException(string msg, string userid)
            : base(msg)
        {
            m_userid = userid;
        }

        public string getUserid()
        {
            return m_userid;
        }
    }

    public class LogoutRedirectException : RedirectException
    {
        public LogoutRedirectException(string msg)
            : base(msg)
        {
        }
    }
}
