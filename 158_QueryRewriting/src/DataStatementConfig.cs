/*
 * Holds statement settings read once from a ConfigReader: key-not-found handling, metadata error
 * mode, query pass-through, a thread limit and an optional timeout. A Builder made by
 * CreateBuilder reads and normalizes the settings, and Build copies them into a config whose
 * fields are readonly. ToBuilder copies a config back into a new Builder, so one setting can be
 * changed and a fresh config built. A null reader is accepted and gives the builder's fallback
 * values.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Immutable statement settings read from the connection configuration.
    /// </summary>
    public class DataStatementConfig {
        public bool GetIgnoreKeyNotFound() {
            return this.ignoreKeyNotFound;
        }
        public MetadataExceptionMode GetMetadataMode() {
            return this.metadataMode;
        }
        public bool GetQueryPassThrough() {
            return this.queryPassThrough;
        }
        public int GetMaxThreads() {
            return this.maxThreads;
        }
        public bool HasTimeout() {
            return this.hasTimeout;
        }
        public int GetTimeoutOr(int defaultTimeout) {
            // Uses the stored timeout only when one was parsed; with no Timeout setting,
            // GetTimeoutOr(30) returns 30.
            int result = this.hasTimeout ? this.timeout : defaultTimeout;
            return result;
        }
        public DataStatementConfig.Builder ToBuilder() {
            DataStatementConfig.Builder builder = new DataStatementConfig.Builder(this);
            return builder;
        }public override string ToString() {
            string text;
            // Eleven parts alternate label and value; Concat calls ToString on each, so booleans
            // print as True or False and the enum prints its name.
            object[] parts = new object[11];
            parts[0] = "DataStatementConfig{ignoreKeyNotFoundExceptions=";
            parts[1] = this.ignoreKeyNotFound;
            parts[2] = ", reportMetadataExceptionMode=";
            parts[3] = this.metadataMode;
            parts[4] = ", queryPassThrough=";
            parts[5] = this.queryPassThrough;
            parts[6] = ", maxThreads=";
            parts[7] = this.maxThreads;
            parts[8] = ", timeout=";
            // Prints "not set" instead of the default 0 when no timeout was parsed.
            parts[9] = this.hasTimeout ? this.timeout.ToString() : "not set";
            parts[10] = '}';
            text = string.Concat(parts);
            return text;
        }public static DataStatementConfig.Builder CreateBuilder(ConfigReader reader) {
            DataStatementConfig.Builder builder = new DataStatementConfig.Builder(reader);
            return builder;
        }
        /// <summary>
        /// Collects the settings and creates the immutable configuration.
        /// </summary>
        public sealed class Builder {
            internal Builder(ConfigReader reader) {
                this.ignoreKeyNotFound = !Builder.ReadBool(reader, "IgnoreKeyNotFoundExceptions", false);
                // With a null reader the mode is the enum's default value; otherwise
                // DataTypeConverter.W takes it from the reader.
                this.metadataMode = ((reader != null) ? DataTypeConverter.W(reader) : default(MetadataExceptionMode));
                this.queryPassThrough = Builder.ReadBool(reader, "QueryPassthrough", false);
                // Defaults to 5 and is clamped to at least 1, so a setting of 0 or -3 gives 1.
                this.maxThreads = Math.Max(Builder.ReadInt(reader, "MaxThreads", 5), 1);
                string timeoutText = (reader != null) ? reader.ym("Timeout") : null;
                // Text that StringUtil.uu treats as empty leaves hasTimeout false and timeout 0.
                bool isEmpty = StringUtil.uu(timeoutText);
                if (!isEmpty) {
                    try {
                        this.timeout = StringUtil.nJ(timeoutText, 0);
                        // Set only after the conversion returns, so a CodedException from
                        // StringUtil.nJ leaves the timeout unset.
                        this.hasTimeout = true;
                    } catch (CodedException) {
                    }
                }
            }
            /// <summary>
            /// Copies every field, so ToBuilder followed by Build gives the same settings.
            /// </summary>
            internal Builder(DataStatementConfig config) {
                this.ignoreKeyNotFound = config.ignoreKeyNotFound;
                this.metadataMode = config.metadataMode;
                this.queryPassThrough = config.queryPassThrough;
                this.maxThreads = config.maxThreads;
                this.hasTimeout = config.hasTimeout;
                this.timeout = config.timeout;
            }
            private static bool ReadBool(ConfigReader reader, string name, bool defaultValue) {
                bool value;
                // A null reader yields the default without reading any setting.
                bool isMissing = reader == null;
                if (isMissing) {
                    value = defaultValue;
                } else {
                    value = StringUtil.nO(reader.ym(name), defaultValue);
                }
                return value;
            }
            private static int ReadInt(ConfigReader reader, string name, int defaultValue) {
                int value;
                bool isMissing = reader == null;
                if (isMissing) {
                    value = defaultValue;
                } else {
                    // Integer settings go through StringUtil.nb, while the timeout uses nJ.
                    value = StringUtil.nb(reader.ym(name), defaultValue);
                }
                return value;
            }
            public bool GetIgnoreKeyNotFound() {
                bool value = this.ignoreKeyNotFound;
                return value;
            }
            public MetadataExceptionMode GetMetadataMode() {
                MetadataExceptionMode value = this.metadataMode;
                return value;
            }
            /// <summary>
            /// The only setter; it returns the same builder so calls can be chained before Build.
            /// </summary>
            public DataStatementConfig.Builder SetQueryPassThrough(bool value) {
                this.queryPassThrough = value;
                DataStatementConfig.Builder builder = this;
                return builder;
            }
            public bool GetQueryPassThrough() {
                bool value = this.queryPassThrough;
                return value;
            }
            public int GetMaxThreads() {
                int value = this.maxThreads;
                return value;
            }
            public bool HasTimeout() {
                bool value = this.hasTimeout;
                return value;
            }
            public int GetTimeout() {
                int value = this.timeout;
                return value;
            }
            public DataStatementConfig Build() {
                // The config copies the builder's values, so later setter calls on the builder do
                // not change it.
                DataStatementConfig config = new DataStatementConfig(this);
                return config;
            }
            private bool ignoreKeyNotFound;
            private MetadataExceptionMode metadataMode;
            private bool queryPassThrough;
            private int maxThreads;
            private bool hasTimeout;
            private int timeout;
        }
        /// <summary>
        /// Private, so instances come only from Builder.Build.
        /// </summary>
        private DataStatementConfig(DataStatementConfig.Builder builder) {
            this.ignoreKeyNotFound = builder.GetIgnoreKeyNotFound();
            this.metadataMode = builder.GetMetadataMode();
            this.queryPassThrough = builder.GetQueryPassThrough();
            this.maxThreads = builder.GetMaxThreads();
            this.hasTimeout = builder.HasTimeout();
            this.timeout = builder.GetTimeout();
        }
        private readonly bool ignoreKeyNotFound;
        private readonly MetadataExceptionMode metadataMode;
        private readonly bool queryPassThrough;
        private readonly int maxThreads;
        private readonly bool hasTimeout;
        private readonly int timeout;
    }
}
