/*
 * Tracks running listeners so they can be shut down together. add starts a listener and then
 * records it in a synchronized list. stop calls stop on each recorded listener in order and then
 * clears the list.
 */
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;

namespace dorsalin.proxy.core
{
    public class Controller : LogCapability, ListenerController, Stopable
    {
        private ArrayList m_listenerList = ArrayList.Synchronized(new ArrayList());

        public Controller()
        {
        }

        public void add(Listener listener)
        {
            // Starting first means a listener whose start throws is never recorded.
            listener.start();
            m_listenerList.Add(listener);
        }

        public void stop()
        {
            for (int i = 0; i < m_listenerList.Count; i++)
            {
                Listener l = (Listener)m_listenerList[i];
                l.stop();
            }
            m_listenerList.Clear();
        }
    }
}
