/*
 * Wraps a ConfigReader to read settings as raw text, booleans or integers with fallback values,
 * and to write string settings. Every typed read goes through ReadRaw.
 */
using System;
using System.Transactions;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Reads and writes settings through a configuration reader.
    /// </summary>
    internal class ConfigurationAccessor : SettingsBase {
        private ConfigReader reader;

        public string ReadRaw(string name) {
            string value = this.reader.ym(name);
            return value;
        }

        public bool ReadBool(string name, bool defaultValue) {
            // StringUtil.nO maps the raw text to a boolean; unlike ReadInt, nothing here catches
            // an exception.
            bool value = StringUtil.nO(this.ReadRaw(name), defaultValue);
            return value;
        }

        public int ReadInt(string name, int defaultValue) {
            try {
                // Any exception from reading or converting yields the default value.
                return StringUtil.nJ(this.ReadRaw(name), defaultValue);
            } catch (System.Exception) {
                return defaultValue;
            }
        }

        public void WriteString(string name, string value) {
            try {
                // Exceptions from the write are caught and dropped, so the caller gets no signal
                // either way.
                this.reader.dO(name, value);
            } catch (System.Exception) {
            }
        }

        public ConfigReader GetSource() {
            ConfigReader source = this.reader;
            return source;
        }
    }
}
