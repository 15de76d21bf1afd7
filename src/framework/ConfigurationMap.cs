/*
 * Wraps a caller-supplied Hashtable whose entries are either a single string or an ArrayList of
 * strings. Readers get them back as ConfigurationValue objects or as typed arrays built from
 * getValues. get with addIfNotExists can also write a default back into the map.
 */
namespace dorsalin.framework;

using System;
using System.Collections;

/// <summary>
/// Holds parameter name → string / ArrayList(of string) values; getValues(param)
/// returns ConfigurationValue[] (empty if absent).
/// </summary>
public class ConfigurationMap
{
        private Hashtable m_map;

        /// <summary>
        /// Keeps the caller's Hashtable itself, so add and get with addIfNotExists write into it
        /// and the caller sees those writes.
        /// </summary>
        public ConfigurationMap(Hashtable map) {
                m_map = map;
        }

        public void add(String k, String v) {
                m_map[k] = v;
        }

        public object getObject(String k) {
                return m_map[k];
        }

        public ConfigurationValue get(String k) {
                return get(k, null);
        }

        public bool isExists(String k) {
                // True for any non-null entry, whether a string or a list.
                return null != m_map[k];
        }

        public ConfigurationValue get(String k, String defaultValue) {
                return get(k, defaultValue, false);
        }

        /// <summary>
        /// Reads only single-string entries; a list entry fails the String cast with
        /// InvalidCastException. For a missing key it returns defaultValue, and stores it too if
        /// addIfNotExists is set and the default is non-null. With no entry and a null default, the
        /// result is null.
        /// </summary>
        public ConfigurationValue get(String k, String defaultValue, bool addIfNotExists) {
                String value = (String)m_map[k];
                if (value == null) {
                        if (addIfNotExists && defaultValue != null) {
                                m_map[k] = defaultValue;
                        }
                }
                if (value == null) value = defaultValue;
                if (value != null) {
                        return new ConfigurationValue(value);
                }
                return null;
        }

        public int[] getIntValues(String param) {
                ConfigurationValue[] values = getValues(param);
                int[] ret = new int[values.Length];
                for (int i = 0; i < values.Length; i++) {
                        ret[i] = values[i].getInt();
                }
                return ret;
        }

        public String[] getStringValues(String param) {
                ConfigurationValue[] values = getValues(param);
                String[] ret = new String[values.Length];
                for (int i = 0; i < values.Length; i++) {
                        ret[i] = values[i].getString();
                }
                return ret;
        }

        /// <summary>Returns an array of ConfigurationValue from a single string or
        /// a multi item list (ArrayList of strings) under the given parameter name.</summary>
        public ConfigurationValue[] getValues(String param) {
                Object obj = m_map[param];
                if (obj == null) {
                        return new ConfigurationValue[0];
                }
                Object objb = obj as String;
                if (objb != null) {
                        ConfigurationValue[] err = new ConfigurationValue[1];
                        err[0] = new ConfigurationValue((String)objb);
                        return err;
                }
                // Any entry that is not a String is taken to be an ArrayList, and any other type
                // fails this cast.
                ArrayList list = (ArrayList)obj;
                String[] strs = dorsalin.util.Helper.toStringArray(list);
                ConfigurationValue[] ret = new ConfigurationValue[strs.Length];
                for (int i = 0; i < strs.Length; i++) {
                        ret[i] = new ConfigurationValue(strs[i]);
                }
                return ret;
        }
}
