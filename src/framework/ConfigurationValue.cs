/*
 * Holds one string, possibly null, that never changes after construction. It hands the string out
 * as it is or converted by Helper to an int, long, bool or a number of seconds, so parse rules and
 * failures are Helper's.
 */
namespace dorsalin.framework;

using System;
using dorsalin.util;

/// <summary>
/// Wraps a single string value with typed accessors.
/// </summary>
public class ConfigurationValue
{
        private readonly String m_value;

        public ConfigurationValue(String value)
        {
                m_value = value;
        }

        public String getString() {
                return m_value;
        }

        public int getInt() {
                return Helper.toInt(m_value);
        }

        public long getLong() {
                return Helper.toLong(m_value);
        }

        public bool getBoolean() {
                return Helper.toBoolean(m_value);
        }

        public int getTimeSecs() {
                return Helper.toTimeSecs(m_value);
        }
}
