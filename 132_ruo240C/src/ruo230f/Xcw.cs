/*
 * Holds a table from message keys to display texts and looks up the text for a key, returning the
 * key itself when no entry applies. The constructor fills the table for each instance, and the
 * static c is the instance that C passes to BV.t. f consults the table only when the requested
 * language equals BV.i. Many texts differ from their keys only by a trailing period, comma or
 * space, or by a doubled space collapsed to one.
 */
using System;
namespace ruo230f {
    internal class Xcw : p {
        /// <summary>
        /// C passes this instance, so the entries added in the constructor are the ones C works
        /// with.
        /// </summary>
        public static Xcw c=new Xcw();
        /// <summary>
        /// Written only by the constructor and read only by f.
        /// </summary>
        private dYw<string, string> messages=null;
        protected internal Xcw() {
            // Each M call pairs a key (first argument) with its text (second). A caller must pass
            // the key exactly, including double spaces such as "Executed  catalog query", or f
            // returns the key unchanged.
            messages=new dYw<string, string>();
            messages.M("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
            messages.M("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
            messages.M("Success: ({0} ms)", "Success: ({0} ms).");
            messages.M("NextPage: [{0}]", "NextPage: [{0}]. ");
            messages.M("Executed query: [{0}]", "Executed query: [{0}].");
            messages.M("Executing query: [{0}]", "Executing query: [{0}].");
            messages.M("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
            // The text gains a leading space that the key lacks.
            messages.M("Mode: [Schema Only]", " Mode: [Schema Only].");
            messages.M("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
            // The text drops the Git part and its {2} placeholder, so a third argument appears
            // nowhere in it.
            messages.M("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
            messages.M("Edition: [{0}].", "Edition: [{0}].");
            messages.M("Connection String: {0}", "Connection String: {0}");
            // Keys with two spaces after "Executed" map to texts with one space, and several of
            // those texts end in a comma.
            messages.M("Executed  catalog query", "Executed catalog query,");
            messages.M("Executing catalog query", "Executing catalog query.");
            messages.M("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
            messages.M("Executing schema query: [{0}]", "Executing schema query: [{0}].");
            messages.M("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
            messages.M("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
            messages.M("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
            messages.M("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
            messages.M("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
            messages.M("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
            messages.M("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
            messages.M("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
            messages.M("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
            messages.M("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
            // These four keys repeat the procedure keys above with function texts. Which text f
            // returns for them depends on how M treats a key that is already present.
            messages.M("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
            messages.M("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
            messages.M("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
            messages.M("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");
            messages.M("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
            messages.M("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
            messages.M("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
            messages.M("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
            // Key and text are identical here, doubled spaces included, so a hit and a miss give
            // the same string.
            messages.M("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
            messages.M("Args: [{0}].", "Args: [{0}].");
            messages.M("Error: {0}", "Error: {0}");
            messages.M("Cache failed: {0}", "Cache failed: {0}");
            messages.M("Warning: {0}", "Warning: {0}");
            messages.M("Invalid object name '{0}'", "Invalid object name '{0}'.");
            messages.M("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            messages.M("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            messages.M("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
            messages.M("Packet parsing error", "Packet parsing error");
            messages.M("Connection: PreLogin", "Connection: PreLogin");
            messages.M("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
            messages.M("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
            messages.M("Connection: Application Data", "Connection: Application Data");
            messages.M("Connection: Login", "Connection: Login");
            messages.M("SQL Batch: {0}", "SQL Batch: {0}");
            // Only the case changes: "System Query" becomes "System query".
            messages.M("System Query: {0}", "System query: {0}");
            messages.M("RPCBatch: {0}", "RPCBatch: {0}");
            messages.M("Parameter: {0}", "Parameter: {0}");
            messages.M("Parameter: {0} - {1}", "Parameter: {0} - {1}");
            messages.M("SMP Request Raw: ", "SMP Request Raw: ");
            messages.M("SMP Request: {0}", "SMP Request: {0}");
            messages.M("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
            messages.M("TDS Request Raw:", "TDS Request Raw: ");
            messages.M("TDS Request: {0}", "TDS Request: {0} ");
            messages.M("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
            // The brackets go, the first value gets an @ prefix and a period is added, so with id,
            // int and 5 as values the text reads "Param @id: DataType: int, Value: 5.".
            messages.M("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
            messages.M("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
            messages.M("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
            messages.M("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
            messages.M("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
        }
        /// <summary>
        /// The stored text is returned only when language equals BV.i and the key is found; in
        /// every other case key comes back. Example: f(BV.i, "Success: ({0} ms)") gives "Success:
        /// ({0} ms).", while any other language gives the key. A null language throws
        /// NullReferenceException at Equals.
        /// </summary>
        public string f(string language, string key) {
            string text=key;
            bool check = language.Equals(BV.i);
            if(check) {
                string found = messages.g(key);
                check = found!=null;
                if(check) {
                    text=found;
                }
            }
            string result=text;
            return result;
        }
        /// <summary>
        /// Passes the shared c, the key and args to BV.t and returns its result unchanged.
        /// </summary>
        public static string C(string key, params  object[] args) {
            string text=BV.t(c, key, args);
            return text;
        }
    }
}
