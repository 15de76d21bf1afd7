/*
 * Gives subclasses a logger named after their runtime class, created on first use and cached. A
 * static factory also builds a new Category for any name on every call.
 */
using dorsalin.util;

namespace dorsalin.log {
    public class LogCapability {
        private Logger m_logger = null;

        public static Logger log(string name) {
            return new Category(name);
        }

        public Logger log() {
            if(m_logger == null) {
                m_logger = new Category(this.GetType().Name);
            }
            return m_logger;
        }
    
        public virtual bool isDebugEnabled() {
            return log().isDebugEnabled();
        }

        public virtual bool isInfoEnabled() {
            return log().isInfoEnabled();
        }

    }
}
