using System.Diagnostics;

namespace dorsalin.log
{
    /// <summary>
    /// A logging level. FATAL > ERROR > WARN > INFO > DEBUG.
    /// </summary>
    public class Priority
    {
        public static readonly Priority DEBUG = new Priority(0, "DEBUG", EventLogEntryType.Information);
        public static readonly Priority INFO = new Priority(1, "INFO", EventLogEntryType.Information);
        public static readonly Priority WARN = new Priority(2, "WARN", EventLogEntryType.Warning);
        public static readonly Priority ERROR = new Priority(3, "ERROR", EventLogEntryType.Error);
        public static readonly Priority FATAL = new Priority(4, "FATAL", EventLogEntryType.Error);

        private int m_level;
        private string m_name;
        private EventLogEntryType m_entryType;

        private Priority(int level, string name, EventLogEntryType entryType)
        {
            m_level = level;
            m_name = name;
            m_entryType = entryType;
        }

        public bool isGreaterOrEqual(Priority p)
        {
            return m_level >= p.m_level;
        }

        public EventLogEntryType getEventLogEntryType()
        {
            return m_entryType;
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
