/*
 * Decides whether two sets of MongoDB data connection properties describe the same connection. It
 * reads a fixed list of named keys from both sets and compares them one by one. Most keys are
 * compared as text without regard to case, and a few are converted to booleans first. The first
 * key that differs ends the check with false, so keys after it are never read. Properties outside
 * the list play no part, so two sets that differ only there count as equivalent.
 */
using System;
using System.Data.Common;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using System.Collections.Generic;

namespace System.Data.CData.MongoDB {
    /// <summary>
    /// Only AreEquivalent is overridden; every other part of the comparison is inherited from
    /// DataConnectionEquivalencyComparer.
    /// </summary>
    public class MongoDBConnectionEquivalencyComparer : DataConnectionEquivalencyComparer {
        /// <summary>
        /// Each check reads the same key from both arguments through a cast to
        /// IDictionary&lt;String, object&gt;, so both arguments must implement that interface or
        /// the cast throws InvalidCastException before any key is compared.
        /// </summary>
        protected override bool AreEquivalent(IVsDataConnectionProperties connectionProperties1, IVsDataConnectionProperties connectionProperties2) {
            // Text keys use the 'as string' pattern, so a value that isn't a string becomes null.
            // string.Compare treats two nulls as equal but treats null as less than any string,
            // including the empty one. So 'admin' and 'ADMIN' match, null and null match, but null
            // and "" do not.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Auth Database"] as string, ((IDictionary<String, object>)connectionProperties2)["Auth Database"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Auth Mechanism"] as string, ((IDictionary<String, object>)connectionProperties2)["Auth Mechanism"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Boolean keys go through Convert.ToBoolean, which maps null to false and parses
            // strings such as "True" or "false". A null and an explicit false are therefore
            // treated alike, while a string that isn't a boolean word throws FormatException
            // instead of returning false.
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Auto Cache"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Auto Cache"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Cache Connection"] as string, ((IDictionary<String, object>)connectionProperties2)["Cache Connection"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Cache Location"] as string, ((IDictionary<String, object>)connectionProperties2)["Cache Location"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Cache Metadata"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Cache Metadata"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Cache Provider"] as string, ((IDictionary<String, object>)connectionProperties2)["Cache Provider"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Cache Query Result"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Cache Query Result"])) return false;
            // Database names are compared ignoring case, so 'Sales' and 'sales' count as the same
            // database here.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Database"] as string, ((IDictionary<String, object>)connectionProperties2)["Database"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // The four Firewall keys are checked one after another, and any one of them differing
            // is enough to return false.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Firewall Port"] as string, ((IDictionary<String, object>)connectionProperties2)["Firewall Port"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Firewall Server"] as string, ((IDictionary<String, object>)connectionProperties2)["Firewall Server"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Firewall Type"] as string, ((IDictionary<String, object>)connectionProperties2)["Firewall Type"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Firewall User"] as string, ((IDictionary<String, object>)connectionProperties2)["Firewall User"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Flatten Arrays is compared as text, while Flatten Objects on the next line is
            // converted to a boolean. "True" against "true" passes either way, but "1" against
            // "true" fails here as differing text.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Flatten Arrays"] as string, ((IDictionary<String, object>)connectionProperties2)["Flatten Arrays"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Flatten Objects"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Flatten Objects"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Generate Schema Files"] as string, ((IDictionary<String, object>)connectionProperties2)["Generate Schema Files"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Location"] as string, ((IDictionary<String, object>)connectionProperties2)["Location"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Logfile"] as string, ((IDictionary<String, object>)connectionProperties2)["Logfile"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Max Log File Size"] as string, ((IDictionary<String, object>)connectionProperties2)["Max Log File Size"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Offline is one of the boolean keys, so once both values parse, only their truth
            // value matters and not how they were stored.
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Offline"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Offline"])) return false;
            // Other is compared as a single string, so the same settings written in a different
            // order or with different spacing count as different.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Other"] as string, ((IDictionary<String, object>)connectionProperties2)["Other"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // The three Pool keys are compared as text too, so '60' and '60 ' with a trailing
            // space differ.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Pool Idle Timeout"] as string, ((IDictionary<String, object>)connectionProperties2)["Pool Idle Timeout"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Pool Max Size"] as string, ((IDictionary<String, object>)connectionProperties2)["Pool Max Size"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Pool Wait Time"] as string, ((IDictionary<String, object>)connectionProperties2)["Pool Wait Time"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Port is compared as text, not as a number, so '8080' and '08080' differ. A port held
            // as a boxed integer becomes null through 'as string', so two integer ports compare
            // equal whatever their values.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Port"] as string, ((IDictionary<String, object>)connectionProperties2)["Port"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Pseudo Columns"] as string, ((IDictionary<String, object>)connectionProperties2)["Pseudo Columns"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Query Passthrough"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Query Passthrough"])) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Readonly"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Readonly"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Read Preference"] as string, ((IDictionary<String, object>)connectionProperties2)["Read Preference"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Replica Set"] as string, ((IDictionary<String, object>)connectionProperties2)["Replica Set"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Row Scan Depth"] as string, ((IDictionary<String, object>)connectionProperties2)["Row Scan Depth"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["RTK"] as string, ((IDictionary<String, object>)connectionProperties2)["RTK"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Server"] as string, ((IDictionary<String, object>)connectionProperties2)["Server"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Slave OK"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Slave OK"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["SSL Server Cert"] as string, ((IDictionary<String, object>)connectionProperties2)["SSL Server Cert"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Support Enhanced SQL"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Support Enhanced SQL"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Tables"] as string, ((IDictionary<String, object>)connectionProperties2)["Tables"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Timeout"] as string, ((IDictionary<String, object>)connectionProperties2)["Timeout"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Type Detection Scheme"] as string, ((IDictionary<String, object>)connectionProperties2)["Type Detection Scheme"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Use Connection Pooling"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Use Connection Pooling"])) return false;
            // User is compared ignoring case, so 'Admin' and 'admin' count as the same user for
            // this comparison.
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["User"] as string, ((IDictionary<String, object>)connectionProperties2)["User"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Use SSL is converted to a boolean, so 'True' and 'true' match, and null on one side
            // matches false on the other.
            if (Convert.ToBoolean(((IDictionary<String, object>)connectionProperties1)["Use SSL"]) != Convert.ToBoolean(((IDictionary<String, object>)connectionProperties2)["Use SSL"])) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Verbosity"] as string, ((IDictionary<String, object>)connectionProperties2)["Verbosity"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            if (0 != string.Compare(((IDictionary<String, object>)connectionProperties1)["Views"] as string, ((IDictionary<String, object>)connectionProperties2)["Views"] as string, StringComparison.OrdinalIgnoreCase)) return false;
            // Reached only when every listed key matched, so true means equivalent for exactly
            // these keys and nothing more.
            return true;
        }
    }
}
