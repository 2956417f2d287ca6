/*
 * Supplies the driver's message texts, plus helpers that format them or wrap them into rr errors
 * through LI. The constructor fills a table that maps each message key to its text, and u looks up
 * a key for one language. The static instance y is what K and h pass to LI.
 */
using evdefen.tds;
using System;

namespace fensato
{
    internal class EUU : W
    {
        /// <summary>
        /// Key-to-text table. Most entries map a key to an identical string, so the lookup changes
        /// the output only where the two differ.
        /// </summary>
        private OJM<string, string> messages = null;

        protected internal EUU()
        {
            this.messages = new OJM<string, string>();
            this.messages.n("The stream Id reached the maximum value.", "The stream Id reached the maximum value.");
            this.messages.n("The OpCode '{0}' is not supported.", "The OpCode '{0}' is not supported.");
            this.messages.n("The connection failed, Error is '{0}'.", "The connection failed, Error is '{0}'.");
            this.messages.n("The connection is not open.", "The connection is not open.");
            this.messages.n("No response received from the server.", "No response received from the server.");
            this.messages.n("Unknown response.", "Unknown response.");
            this.messages.n("Unknown response type: {0}.", "Unknown response type: {0}.");
            this.messages.n("Unsupported type code: {0}.", "Unsupported type code: {0}.");
            this.messages.n("The connection Id '{0}' doesn't exist.", "The connection Id '{0}' doesn't exist.");
            this.messages.n("The connection '{0}' query failed to execute query '{1}': {2}.", "The connection '{0}' query failed to execute query '{1}': {2}.");
            this.messages.n("The connection '{0}' close failed: {1}.", "The connection '{0}' close failed: {1}.");
            this.messages.n("The stream mode is not supported in the response type: {0}.", "The stream mode is not supported in the response type: {0}.");
            this.messages.n("The column name '{0}' is unknown.", "The column name '{0}' is unknown.");
            // Here the stored text differs from the key, so u returns a reworded sentence with the
            // same three placeholders.
            this.messages.n("The connection '{0}' failed to get the table metadata for '{1}': {2}.", "The connection '{0}' fails to get '{1}' tables metadata , the error is '{2}'.");
            this.messages.n("The schema change failed.", "The schema change failed.");
            this.messages.n("Unsupported event: {0}.", "Unsupported event: {0}.");
            this.messages.n("Unknown event target: {0}.", "Unknown event target: {0}.");
            this.messages.n("The CQL error message is '{0}'.", "The CQL error message is '{0}'.");
            this.messages.n("CQL query: [{0}].", "CQL query: [{0}].");
            this.messages.n("CQL batch queries: [{0}].", "CQL batch queries: [{0}].");
            this.messages.n("The current ResultSet must be closed before executing a new query.", "The current ResultSet must be closed before executing a new query.");
            this.messages.n("No Cluster node is available.", "No Cluster node is available.");
            this.messages.n("LDAP bind failed!", "LDAP bind failed!");
            // Callers must use the key exactly as it is spelled here; the stored text reads
            // 'search'.
            this.messages.n("LDAP serach failed!", "LDAP search failed!");
            this.messages.n("Batch Query Error, {0}, {1}.", "Batch Query Error, {0}, {1}.");
            this.messages.n("Request Next Page, Page State {0}.", "Request Next Page, Page State {0}.");
            this.messages.n("Response Page Row {0}, Page State {1}.", "Response Page Row {0}, Page State {1}.");
            this.messages.n("The server setting '{0}' is invalid.", "The server setting '{0}' is invalid.");
            this.messages.n("Unsupported Flag: {0}.", "Unsupported Flag: {0}.");
        }

        /// <summary>
        /// Returns the table text only when language equals LI.S and the lookup yields a value that
        /// PP.sz does not reject. In every other case the key itself comes back, so an unknown key
        /// is shown as written. A null language throws from Equals.
        /// </summary>
        public string u(string language, string key)
        {
            string result = key;
            if (language.Equals(LI.S))
            {
                string localized = this.messages.m(key);
                if (!PP.sz(localized))
                {
                    result = localized;
                }
            }
            return result;
        }

        /// <summary>
        /// Single shared instance built when the type is initialised; K and h depend on it.
        /// </summary>
        public static EUU y = new EUU();

        /// <summary>
        /// Delegates to LI.V with y, passing the message key and its arguments, such as the code in
        /// "Unsupported type code: {0}.".
        /// </summary>
        public static string K(string message, params object[] args)
        {
            string text = LI.V(EUU.y, message, args);
            return text;
        }

        /// <summary>
        /// Builds an rr carrying source, message and arguments without throwing it; EUg throws the
        /// result to report a bad server entry.
        /// </summary>
        public static rr h(string source, string message, params object[] args)
        {
            rr error = LI.n(EUU.y, source, message, args);
            return error;
        }
    }
}
