/*
 * Filters messages by a priority threshold and writes them either to the console or to the Windows
 * event log, under a source made of PREFIX plus the category name. Every public overload passes
 * into one of the log methods, which compare priorities against m_level before any formatting, so
 * disabled levels build no message. PROXY_DEBUG and PREFIX are read only at construction.
 * CONSOLE_OUTPUT is read on every write, so changing it redirects all later output at once.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace dorsalin.log
{
    public class Category : Logger
    {
        public static Boolean PROXY_DEBUG = false;

        public static Boolean CONSOLE_OUTPUT = false;

        public static String PREFIX = "";

        private EventLog m_eventLog;
        /// <summary>
        /// Threshold: a message is written only when its priority is greater than or equal to this
        /// value.
        /// </summary>
        private Priority m_level;
        private string m_name;

        public Category(Priority p, String name)
        {
            init(p, name);
        }

        /// <summary>
        /// The default threshold is DEBUG if PROXY_DEBUG was set before construction, and WARN
        /// otherwise. Later changes to the flag leave existing instances unchanged.
        /// </summary>
        public Category(String name)
        {
            init(PROXY_DEBUG ? Priority.DEBUG : Priority.WARN, name);
        }

        /// <summary>
        /// Uses the fixed name "improxy" with the same default threshold.
        /// </summary>
        public Category()
        {
            init(PROXY_DEBUG ? Priority.DEBUG : Priority.WARN, "improxy");
        }


        public Priority getPriority()
        {
            return m_level;
        }

        /// <summary>
        /// Uses the same comparison as log, so it is true exactly when a debug message would be
        /// written.
        /// </summary>
        public Boolean isDebugEnabled()
        {
            return Priority.DEBUG.isGreaterOrEqual(m_level);
        }

        public Boolean isInfoEnabled()
        {
            return Priority.INFO.isGreaterOrEqual(m_level);
        }

        public void setPriority(Priority p)
        {
            m_level = p;
        }

        /// <summary>
        /// Both the event log source and m_name use the prefixed name, so console lines show the
        /// prefix too.
        /// </summary>
        private void init(Priority p, String name)
        {
            name = PREFIX + name;
            m_level = p;
            m_eventLog = new EventLog();
            m_eventLog.Source = name;
            m_name = name;
        }

        /// <summary>
        /// Console mode prints local time, thread name and category, and skips the event log
        /// entirely; an unnamed thread adds nothing to the line. Otherwise the entry type comes
        /// from the priority, and any failure to write the event log is swallowed, so this method
        /// never throws from there.
        /// </summary>
        private void writeln(Priority p, String msg)
        {
            DateTime now = DateTime.Now;

            if (CONSOLE_OUTPUT)
            {
                Console.WriteLine(now.ToLongTimeString() + ": "
                    + Thread.CurrentThread.Name + ": " + m_name + " : " + msg);
                return;
            }

            try
            {
                this.m_eventLog.WriteEntry(msg, p.getEventLogEntryType());
            }
            catch (Exception)
            {
            }
        }

        public void debug(Object msg)
        {
            this.log(Priority.DEBUG, msg);
        }

        public void debug(String format, params Object[] args)
        {
            this.log(Priority.DEBUG, format, args);
        }

        public void debug(String format, Object o1, Object o2)
        {
            this.log(Priority.DEBUG, format, o1, o2);
        }

        public void debug(Object msg, Exception ex)
        {
            this.log(Priority.DEBUG, msg, ex);
        }

        public void info(Object msg)
        {
            this.log(Priority.INFO, msg);
        }

        public void info(String format, params Object[] args)
        {
            this.log(Priority.INFO, format, args);
        }

        public void info(Object msg, Exception ex)
        {
            this.log(Priority.INFO, msg, ex);
        }

        public void warn(Object msg)
        {
            this.log(Priority.WARN, msg);
        }

        public void warn(String format, params Object[] args)
        {
            this.log(Priority.WARN, format, args);
        }

        public void warn(Object msg, Exception ex)
        {
            this.log(Priority.WARN, msg, ex);
        }

        public void warn(String format, Object o1, Object o2, Exception ex)
        {
            this.log(Priority.WARN, format, o1, o2, ex);
        }

        public void error(Object msg)
        {
            this.log(Priority.ERROR, msg);
        }

        public void error(String format, params Object[] args)
        {
            this.log(Priority.ERROR, format, args);
        }

        public void error(Object msg, Exception ex)
        {
            this.log(Priority.ERROR, msg, ex);
        }

        public void fatal(Object msg)
        {
            this.log(Priority.FATAL, msg);
        }

        public void fatal(String format, params Object[] args)
        {
            this.log(Priority.FATAL, format, args);
        }

        public void fatal(Object msg, Exception ex)
        {
            this.log(Priority.FATAL, msg, ex);
        }

        public void log(Priority p, Object msg)
        {
            if (p.isGreaterOrEqual(m_level))
            {
                writeln(p, msg.ToString());
            }
        }

        /// <summary>
        /// On a mismatched format, each argument is followed by ", " and the exception message is
        /// appended, so something is still logged. Format "{1}" with one argument "x" logs "x, "
        /// and then the error text.
        /// </summary>
        public void log(Priority p, String format, params Object[] args)
        {
            if (p.isGreaterOrEqual(m_level))
            {
                try
                {
                    writeln(p, String.Format(format, args));
                }
                catch (FormatException e)
                {
                    // if format exception is thrown, simply concatenate the
                    // arguments and print it out.
                    StringBuilder b = new StringBuilder();
                    for (int i = 0; i < args.Length; i++)
                    {
                        b.Append(args[i]);
                        b.Append(", ");
                    }
                    writeln(p, b.ToString() + e.Message);
                }
            }
        }

        /// <summary>
        /// A null exception adds nothing after the trailing space.
        /// </summary>
        public void log(Priority p, object msg, Exception ex)
        {
            if (p.isGreaterOrEqual(m_level))
            {
                writeln(p, msg.ToString() + " " + (ex == null ? "" : ex.ToString()));
            }
        }

        /// <summary>
        /// Passes exactly two arguments to String.Format. Unlike the params overload, a
        /// FormatException from this format reaches the caller.
        /// </summary>
        public void log(Priority p, String format, object o1, object o2, Exception ex)
        {
            if (p.isGreaterOrEqual(m_level))
                this.log(p, (object)String.Format(format, o1, o2), ex);
        }
    }
}
