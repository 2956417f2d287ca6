/*
 * Keeps static per-family catalogs of table and view rows plus name aliases, and hands out
 * instances bound to one family's data; it also declares an abstract command base with disposal
 * that is protected against exceptions and finalizer reruns. ForNamespaceFamily upper-cases the
 * family, finds it in the shared alias map and, when present, points the new instance at that
 * family's alias dictionary and row list from MD. ResolveName, IsValidTable, GetTableNames and
 * GetProcList then read those shared collections, not copies of them. InitializeTableLists fills
 * MD under the keys EXCHANGE, EWS and MSGRAPH.
 */
namespace belmelia {
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    internal partial class HI {
        /// <summary>
        /// Maps an upper-cased family name to that family's alias dictionary; HasFamily and
        /// ForNamespaceFamily upper-case their argument before lookup, so keys must be stored
        /// upper-case to match.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> NamespaceAlias = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>();
        /// <summary>
        /// Maps an upper-cased family name to its catalog rows; ForNamespaceFamily indexes MD only
        /// after finding the family in NamespaceAlias, and that index throws KeyNotFoundException
        /// if the family is missing here.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, List<string[]>> MD = new Dictionary<string, List<string[]>>();

        /// <summary>
        /// Refers to the same dictionary held in NamespaceAlias; stays null for an instance made
        /// for an unknown family.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> aliasArray;
        private List<string[]> tableArray;

        /// <summary>
        /// Returns the alias value for a name, or null when the name is null, empty or not a key;
        /// since the name is upper-cased first, "inbox" and "Inbox" both look up the key "INBOX".
        /// </summary>
        public string ResolveName(string name) {
            string result = null;
            if (string.IsNullOrEmpty(name))
                return result;
            string rawName = name.ToUpper();
            if (!aliasArray.ContainsKey(rawName))
                return result;
            result = aliasArray[rawName];
            return result;
        }

        /// <summary>
        /// Returns the family's shared list itself, so a caller's changes are seen by every
        /// instance of that family; each row starts with TABLE or VIEW, followed by alternating
        /// attribute names and values.
        /// </summary>
        public List<string[]> GetProcList() {
            return tableArray;
        }

        /// <summary>
        /// A name counts as valid only when it resolves to a non-null value, so a key mapped to
        /// null is treated as invalid too.
        /// </summary>
        public bool IsValidTable(string name) {
            return ResolveName(name) != null;
        }

        /// <summary>
        /// Copies the alias keys, not their mapped values, into an array sized to Count; the order
        /// is the dictionary's enumeration order.
        /// </summary>
        public string[] GetTableNames() {
            System.Collections.Generic.Dictionary<string, string>.KeyCollection tableNames = aliasArray.Keys;
            string[] result = new string[aliasArray.Count];
            System.Collections.Generic.Dictionary<string, string>.KeyCollection.Enumerator enumNames = tableNames.GetEnumerator();
            int i = 0;
            while (enumNames.MoveNext())
                result[i++] = enumNames.Current;
            return result;
        }

        /// <summary>
        /// The family name is upper-cased inside ForNamespaceFamily, so this looks up EXCHANGE.
        /// </summary>
        public static HI DefaultNamespace() {
            return ForNamespaceFamily("Exchange");
        }

        /// <summary>
        /// Throws NullReferenceException on a null family because ToUpper is called on it.
        /// </summary>
        public static bool HasFamily(string family) {
            string rawFamily = family.ToUpper();
            return NamespaceAlias.ContainsKey(rawFamily);
        }

        /// <summary>
        /// Always returns a new instance, even for an unknown family, in which case aliasArray and
        /// tableArray stay null; HasFamily tells the two cases apart beforehand.
        /// </summary>
        public static HI ForNamespaceFamily(string family) {
            string rawFamily = family.ToUpper();
            HI info = new HI();
            if (NamespaceAlias.ContainsKey(rawFamily)) {
                info.aliasArray = NamespaceAlias[rawFamily];
                info.tableArray = MD[rawFamily];
            }
            return info;
        }

        /// <summary>
        /// Must run only once, because Dictionary.Add throws ArgumentException on a repeated key;
        /// the EXCHANGE list is added before it is filled, which works because MD holds the same
        /// list reference, and a new list is created for each family so no rows are shared.
        /// </summary>
        private static void InitializeTableLists() {
            List<string[]> exchangeTableArray = new List<string[]>();
            MD.Add("Exchange".ToUpper(), exchangeTableArray);
            ExchangeEntitiesSetAlias(exchangeTableArray);
            exchangeTableArray = new List<string[]>();
            ExchangeEwsEntitiesSetAlias(exchangeTableArray);
            MD.Add("EWS", exchangeTableArray);
            exchangeTableArray = new List<string[]>();
            ExchangeMsGraphEntitiesSetAlias(exchangeTableArray);
            MD.Add("MSGRAPH", exchangeTableArray);
        }

        /// <summary>
        /// Adds no rows, so the EXCHANGE family's list stays empty.
        /// </summary>
        private static void ExchangeEntitiesSetAlias(List<string[]> tableArray) {
        }

        /// <summary>
        /// Each row is its kind followed by title and desc pairs; the attendee rows note that an
        /// ItemId must be given when querying them.
        /// </summary>
        private static void ExchangeEwsEntitiesSetAlias(List<string[]> tableArray) {
            tableArray.Add(new string[] { "TABLE", "title", "Calendar", "desc", "Create, update, delete, and query Calendar items." });
            tableArray.Add(new string[] { "VIEW", "title", "Calendar_ModifiedOccurrences", "desc", "Query the modified occurrences of calendar items." });
            tableArray.Add(new string[] { "TABLE", "title", "Calendar_OptionalAttendees", "desc", "The optional attendees for a particular event. An ItemId must be specified when querying this view." });
            tableArray.Add(new string[] { "TABLE", "title", "Calendar_RequiredAttendees", "desc", "The required attendees for a particular event. An ItemId must be specified when querying this view." });
            tableArray.Add(new string[] { "TABLE", "title", "Contacts", "desc", "Create, update, delete, and query Contacts items." });
            tableArray.Add(new string[] { "TABLE", "title", "DeletedItems", "desc", "Create, update, delete, and query Deleted Items." });
            tableArray.Add(new string[] { "TABLE", "title", "Drafts", "desc", "Create, update, delete, and query Drafts items." });
            tableArray.Add(new string[] { "TABLE", "title", "Folders", "desc", "Create, update, delete, and query subfolders for a given folder." });
            tableArray.Add(new string[] { "TABLE", "title", "Inbox", "desc", "Create, update, delete, and query Inbox items." });
            tableArray.Add(new string[] { "TABLE", "title", "JunkEmail", "desc", "Create, update, delete, and query Junk Email items." });
            tableArray.Add(new string[] { "TABLE", "title", "Outbox", "desc", "Create, update, delete, and query Outbox items." });
            tableArray.Add(new string[] { "TABLE", "title", "SentItems", "desc", "Create, update, delete, and query Sent Items." });
            tableArray.Add(new string[] { "TABLE", "title", "Tasks", "desc", "Create, update, delete, and query Tasks items." });
        }

        /// <summary>
        /// Rows here are mostly views; ExtendedProperties adds other:entity and other:TableKind
        /// pairs, GroupMembers adds an other:ExpansionUrl pair and labels its text description
        /// rather than desc, so readers must find attributes by name rather than by fixed position.
        /// </summary>
        private static void ExchangeMsGraphEntitiesSetAlias(List<string[]> tableArray) {
            tableArray.Add(new string[] { "VIEW", "title", "EmailActivityUserDetail", "desc", "Get details about email activity users have performed." });
            tableArray.Add(new string[] { "VIEW", "title", "EmailAppUsageUserDetail", "desc", "Get details about which activities users performed on the various email apps" });
            tableArray.Add(new string[] { "TABLE", "title", "ExtendedProperties", "desc", "Create, update, delete, and query Contacts items.", "other:entity", "extendedProperties", "other:TableKind", "Singleton" });
            tableArray.Add(new string[] { "VIEW", "title", "GroupMembers", "description", "Group Members table for Exchange data provider.", "other:ExpansionUrl", "members" });
            tableArray.Add(new string[] { "VIEW", "title", "M365AppUserDetail", "desc", "Get a report that provides the details about which apps and platforms users have used" });
            tableArray.Add(new string[] { "VIEW", "title", "MailboxUsageDetails", "desc", "Get details about mailbox usage" });
            tableArray.Add(new string[] { "VIEW", "title", "Office365ActivationsUserDetail", "desc", "Get details about users who have activated Microsoft 365" });
            tableArray.Add(new string[] { "VIEW", "title", "Office365ActiveUserDetail", "desc", "Get details about Microsoft 365 active users" });
            tableArray.Add(new string[] { "VIEW", "title", "Office365GroupsActivityDetail", "desc", "Get details about Microsoft 365 groups activity by group" });
            tableArray.Add(new string[] { "VIEW", "title", "OneDriveActivityUserDetail", "desc", "Get details about OneDrive activity by user" });
            tableArray.Add(new string[] { "VIEW", "title", "OneDriveUsageAccountDetail", "desc", "Get details about OneDrive usage by account" });
            tableArray.Add(new string[] { "VIEW", "title", "SharePointActivityUserDetail", "desc", "Get details about SharePoint activity by user" });
            tableArray.Add(new string[] { "VIEW", "title", "SharePointSiteUsageDetail", "desc", "Get details about SharePoint site usage" });
            tableArray.Add(new string[] { "VIEW", "title", "SkypeForBusinessActivityUserDetail", "desc", "Get details about Skype for Business activity by user." });
            tableArray.Add(new string[] { "VIEW", "title", "SkypeForBusinessDeviceUsageUserDetail", "desc", "Get details about Skype for Business device usage by user." });
            tableArray.Add(new string[] { "VIEW", "title", "TeamsDeviceUsageUserDetail", "desc", "Get details about Microsoft Teams device usage by user." });
            tableArray.Add(new string[] { "VIEW", "title", "TeamsUserActivityUserDetail", "desc", "Get details about Microsoft Teams user activity by user" });
            tableArray.Add(new string[] { "VIEW", "title", "YammerActivityUserDetail", "desc", "Get details about Yammer activity by user" });
            tableArray.Add(new string[] { "VIEW", "title", "YammerDeviceUsageUserDetail", "desc", "Get details about Yammer device usage by use" });
            tableArray.Add(new string[] { "VIEW", "title", "YammerGroupsActivityDetail", "desc", "Get details about Yammer groups activity by group" });
        }
    }

    /// <summary>
    /// Adds to DbCommand a disposal path that swallows cleanup exceptions and a Close hook;
    /// subclasses supply the four internal abstract members.
    /// </summary>
    public abstract class HO : System.Data.Common.DbCommand {
        internal System.Data.Common.DbDataReader reader;

        /// <summary>
        /// Runs only if disposal did not already suppress finalization; passes false and swallows
        /// any exception so none escapes on the finalizer thread.
        /// </summary>
        ~HO() {
            try {
                this.Dispose(false);
            } catch { }
        }

        /// <summary>
        /// Sealed so subclasses put their cleanup in Close; an exception from Close is swallowed so
        /// base disposal and SuppressFinalize still run.
        /// </summary>
        protected sealed override void Dispose(bool disposing) {
            try {
                if (disposing) this.Close();
            } catch { }
            // The disposing flag is passed on, so the finalizer path skips managed cleanup.
            base.Dispose(disposing);
            // After an explicit Dispose this keeps the finalizer from running and disposing a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty by default; called only on the disposing path, never from the finalizer.
        /// </summary>
        protected virtual void Close() {
        }

        internal abstract vQO DeriveParameters();
        internal abstract Hzr GetSqlParser(string connectionString);
        internal abstract HxS GetEvdeFenStatement();
        internal abstract System.Collections.Hashtable GetContextVariables();
    }
}
