/*
 * Message catalog behind hB.Q for log and warning text. The constructor fills a map whose keys are
 * the exact strings callers pass as format. s swaps a key for its mapped text only when the
 * language equals EE.s, and otherwise returns the key itself. Q passes the shared instance M, the
 * format and the args to EE.v, so callers write hB.Q(key, args).
 */
using System;

namespace dwo240f
{
    internal class hB : W
    {
        /// <summary>
        /// Shared instance, built when the type is first used; Q always passes this one to EE.v.
        /// </summary>
        public static hB M = new hB();
        /// <summary>
        /// Keys are the exact strings callers pass; values are the text to show, often the key with
        /// a trailing period, comma or space added.
        /// </summary>
        private DPL<string, string> messages = null;
        /// <summary>
        /// Registers each key and text pair through messages.e: the info keys first, then the error
        /// and warning keys.
        /// </summary>
        protected internal hB()
        {
            this.messages = new DPL<string, string>();

            // Info Messages
            this.messages.e("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
            this.messages.e("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
            this.messages.e("Success: ({0} ms)", "Success: ({0} ms).");
            this.messages.e("NextPage: [{0}]", "NextPage: [{0}]. ");
            this.messages.e("Executed query: [{0}]", "Executed query: [{0}].");
            this.messages.e("Executing query: [{0}]", "Executing query: [{0}].");
            this.messages.e("Normalized query: [{0}]", "Normalized query: [{0}]");
            this.messages.e("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
            // The mapped text begins with a space, unlike its key.
            this.messages.e("Mode: [Schema Only]", " Mode: [Schema Only].");
            this.messages.e("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
            this.messages.e("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
            this.messages.e("Edition: [{0}].", "Edition: [{0}].");
            this.messages.e("Connection String: {0}", "Connection String: {0}");
            // Keys beginning "Executed  " contain two spaces and map to text with one, so a caller
            // must pass the double-spaced key exactly for the mapping to apply.
            this.messages.e("Executed  catalog query", "Executed catalog query,");
            this.messages.e("Executing catalog query", "Executing catalog query.");
            this.messages.e("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
            this.messages.e("Executing schema query: [{0}]", "Executing schema query: [{0}].");
            this.messages.e("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
            this.messages.e("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
            this.messages.e("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
            this.messages.e("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
            this.messages.e("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
            this.messages.e("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
            this.messages.e("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
            this.messages.e("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
            this.messages.e("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
            this.messages.e("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
            this.messages.e("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
            this.messages.e("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
            this.messages.e("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
            this.messages.e("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");
            this.messages.e("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
            this.messages.e("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
            this.messages.e("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
            this.messages.e("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
            this.messages.e("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
            this.messages.e("Args: [{0}].", "Args: [{0}].");

            // Error Messages
            this.messages.e("Error: {0}", "Error: {0}");
            this.messages.e("Cache failed: {0}", "Cache failed: {0}");

            this.messages.e("Warning: {0}", "Warning: {0}");
            this.messages.e("Invalid object name '{0}'", "Invalid object name '{0}'.");
            this.messages.e("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            this.messages.e("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            // The key is a whole sentence with no placeholder, so callers pass it as format with
            // no args.
            this.messages.e("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
            this.messages.e("Packet parsing error", "Packet parsing error");
            this.messages.e("Connection: PreLogin", "Connection: PreLogin");
            this.messages.e("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
            this.messages.e("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
            this.messages.e("Connection: Application Data", "Connection: Application Data");
            this.messages.e("Connection: Login", "Connection: Login");
            this.messages.e("SQL Batch: {0}", "SQL Batch: {0}");
            this.messages.e("System Query: {0}", "System query: {0}");
            this.messages.e("RPCBatch: {0}", "RPCBatch: {0}");
            this.messages.e("Parameter: {0}", "Parameter: {0}");
            this.messages.e("Parameter: {0} - {1}", "Parameter: {0} - {1}");
            this.messages.e("SMP Request Raw: ", "SMP Request Raw: ");
            this.messages.e("SMP Request: {0}", "SMP Request: {0}");
            this.messages.e("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
            this.messages.e("TDS Request Raw:", "TDS Request Raw: ");
            this.messages.e("TDS Request: {0}", "TDS Request: {0} ");
            this.messages.e("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
            // Key and text differ in layout but keep the same three placeholders, so callers
            // supply column, data type and value in that order.
            this.messages.e("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
            this.messages.e("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
            this.messages.e("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
            this.messages.e("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
            this.messages.e("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
        }

        /// <summary>
        /// Returns the mapped text only when language equals EE.s and the map yields a non-null
        /// entry; in every other case the key comes back as given. For example, s(EE.s, "Success:
        /// ({0} ms)") gives "Success: ({0} ms).".
        /// </summary>
        public string s(string language, string key)
        {
            string result = key;
            // language must not be null, since Equals is called on it.
            if (language.Equals(EE.s))
            {
                string defaultMessage = this.messages.S(key);
                if (defaultMessage != null)
                {
                    result = defaultMessage;
                }
            }
            return result;
        }

        /// <summary>
        /// Callers pass a catalog key as format, for example hB.Q("Warning: {0}", text) in hV.
        /// </summary>
        public static string Q(string format, params object[] args)
        {
            return EE.v(hB.M, format, args);
        }
    }
}
