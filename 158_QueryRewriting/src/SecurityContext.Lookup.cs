/*
 * Serves table metadata from two static caches keyed by upper-cased table name: columnCache maps
 * each table to a map of column values, and rowCache maps each table to its list of rows.
 * GetTable, and GetActiveDirectory through it, upper-case the requested name and return a fresh
 * SecurityContext. When the column cache holds that key, the instance's columns and rows are
 * copied from both caches. The instance methods then read only those two fields. Initialize fills
 * rowCache with a schema list of directory object classes and a DYNAMIC list, so both static maps
 * must exist before any static method runs.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    internal partial class SecurityContext {
        /// <summary>
        /// Shared by every instance; keys are upper-cased table names, and each value maps
        /// upper-cased column names to their values.
        /// </summary>
        static KeyValueMap<string, KeyValueMap<string, string>> columnCache;
        /// <summary>
        /// Shared row lists per table, read by GetTable under the same upper-cased key that it
        /// checks in columnCache.
        /// </summary>
        static KeyValueMap<string, List<string[]>> rowCache;
        /// <summary>
        /// Set only by GetTable when the table key is found in columnCache; otherwise it stays
        /// null. Keys are expected to be upper case, because GetColumnValue upper-cases the name
        /// before looking it up.
        /// </summary>
        KeyValueMap<string, string> columns;
        /// <summary>
        /// Holds whatever rowCache returned for this instance's table; it stays null when GetTable
        /// found no entry.
        /// </summary>
        List<string[]> rows;

        /// <summary>
        /// Null or empty names skip the lookup and return null. Any other name is upper-cased
        /// first, so "title" and "Title" both look up "TITLE". A non-empty name needs columns to be
        /// set, which only happens when GetTable found the table.
        /// </summary>
        public string GetColumnValue(string name) {
            string value = null;
            string result;
            string key;
            if (!String.IsNullOrEmpty(name)) {
                key = name.ToUpperInvariant();
                // The ContainsKey check leaves value as null for unknown columns, so a missing
                // column and an empty name give the same result.
                if (columns.ContainsKey(key)) {
                    value = columns.t(key);
                }

                result = value;
            } else {
                result = value;
            }

            return result;
        }

        /// <summary>
        /// Returns the field itself rather than a new list, so the result is whatever list GetTable
        /// took from rowCache, or null if the table was not found.
        /// </summary>
        public List<string[]> GetRows() {
            List<string[]> result = rows;
            return result;
        }

        /// <summary>
        /// Relies on GetColumnValue, so this is false for null or empty names, for unknown columns,
        /// and also for a column that exists but is stored with a null value.
        /// </summary>
        public bool HasColumn(string name) {
            bool found = GetColumnValue(name) != null;
            return found;
        }

        /// <summary>
        /// Builds an array with the length that columns.JO() gives and fills it in the order the
        /// source yields items, casting each item to string. The source must not yield more items
        /// than that length, or the write past the end of the array throws.
        /// </summary>
        public string[] GetValues() {
            IStreamSource source = columns.Jn();
            string[] values = new string[columns.JO()];
            int index = 0;
            // index advances once per item, so after the loop it equals the number of values
            // copied; any slots beyond that stay null.
            while (source.cb()) {
                values[index++] = (string)source.cI();
            }

            return values;
        }

        /// <summary>
        /// Uses the same name that Initialize uses for the schema rows; GetTable upper-cases it to
        /// "ACTIVEDIRECTORY" before the lookup.
        /// </summary>
        public static SecurityContext GetActiveDirectory() {
            SecurityContext context = GetTable("ActiveDirectory");
            return context;
        }

        /// <summary>
        /// Checks only columnCache, so a table present only in rowCache reports false here. A null
        /// name throws when ToUpperInvariant is called.
        /// </summary>
        public static bool HasTable(string name) {
            string key = name.ToUpperInvariant();
            bool found = columnCache.ContainsKey(key);
            return found;
        }

        /// <summary>
        /// Always returns a new instance, even when the table is unknown. On a miss, columns and
        /// rows keep their default null, and later GetColumnValue calls with a non-empty name
        /// dereference that null map.
        /// </summary>
        public static SecurityContext GetTable(string name) {
            string key = name.ToUpperInvariant();
            SecurityContext context = new SecurityContext();
            // Only columnCache decides whether the table exists; the row list is then read from
            // rowCache under the same key without its own check.
            if (columnCache.ContainsKey(key)) {
                context.columns = columnCache.t(key);
                context.rows = rowCache.t(key);
            }

            return context;
        }

        /// <summary>
        /// Fills rowCache only, with two lists: the schema list under the key that StringUtil.GB
        /// produces from "ActiveDirectory", and the DYNAMIC list.
        /// </summary>
        static void Initialize() {
            // The list is created as a RowList, which the assignment shows is a List<string[]>. It
            // is registered in rowCache before AddSchemaRows fills it.
            List<string[]> rowList = new RowList<string[]>();
            rowCache.j(StringUtil.GB("ActiveDirectory"), rowList);
            AddSchemaRows(rowList);
            // A fresh list is needed here so that the DYNAMIC entry does not share the schema
            // list.
            rowList = new RowList<string[]>();
            AddDynamicRows(rowList);
            // The key is already upper case, so GetTable("dynamic") and GetTable("DYNAMIC") both
            // produce the same lookup key.
            rowCache.j("DYNAMIC", rowList);
        }

        /// <summary>
        /// Adds 42 rows: 40 marked TABLE and 2 marked VIEW. Every row has 11 strings: the kind
        /// first, followed by name/value pairs for title, description, other:isInsertable,
        /// other:isUpdateable and other:isDeletable. The flags are stored as the strings "true" or
        /// "false", not as booleans.
        /// </summary>
        static void AddSchemaRows(List<string[]> rowList) {
            // Row layout, for example: [0] "TABLE", [1]-[2] "title" and the class name, [3]-[4]
            // "description" and its text, [5]-[10] the three write flags paired with their values.
            rowList.Add(new string[] { "TABLE", "title", "Account", "description", "The account object class is used to define entries that represent computer accounts.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ApplicationEntity", "description", "X.500 base class for applications: Directory Service only uses subclass MSFT-DSA.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ApplicationProcess", "description", "X.500 base class for applications: Exchange only uses subclass DSA-Application.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ApplicationSettings", "description", "Base class for server-specific application settings.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ApplicationSiteSettings", "description", "Contains all site-specific settings.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ApplicationVersion", "description", "Can be used by application developers to store version information about their application or its schema.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "BuiltinDomain", "description", "The container that holds the default groups for a domain.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "CertificationAuthority", "description", "Represents a process that issues public key certificates, for example, a Certificate Server.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Computer", "description", "This class represents a computer account in the domain.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Contact", "description", "This class contains information about a person or company that you may need to contact on a regular basis.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "CRLDistributionPoint", "description", "The object holding Certificate, Authority, and Delta Revocation lists.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DHCPClass", "description", "Represents a DHCP Server (or set of servers).", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DnsNode", "description", "Holds the DNS resource records for a single host.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DnsZone", "description", "The container for DNS Nodes. Holds zone metadata.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Domain", "description", "Contains information about a domain.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DomainDNS", "description", "Windows NT domain with DNS-based (DC=) naming.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DomainPolicy", "description", "Defines the local security authority policy for one or more domains.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "DomainRelatedObject", "description", "The domainRelatedObject object class is used to define an entry that represents a series of documents.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "ForeignSecurityPrincipal", "description", "The Security Principal from an external source.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Group", "description", "Stores a list of user names.  Used to apply security principals on resources.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "GroupOfNames", "description", "Used to define entries that represent an unordered set of names that represent individual objects or other groups of names.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "GroupOfUniqueNames", "description", "Defines the entries for a group of unique names. In general, used to store account objects.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "GroupPolicyContainer", "description", "This represents the Group Policy Object. It is used to define group polices.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            // One of the two VIEW rows. Both have all three write flags set to "false", while
            // every TABLE row has them set to "true". Per its description, this view returns one
            // row per member of a group.
            rowList.Add(new string[] { "VIEW", "title", "Group_Membership", "description", "Stores a list of user names.  Used to apply security principals on resources. This view returns one row for each Member of the Group.", "other:isInsertable", "false", "other:isUpdateable", "false", "other:isDeletable", "false" });
            rowList.Add(new string[] { "TABLE", "title", "IpHost", "description", "Represents an abstraction of a host or other IP device.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "IpNetwork", "description", "Represents an abstraction of a network. The distinguished name value of the Common-Name attribute denotes the canonical name of the network.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Organization", "description", "Stores information about a company or organization.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "OrganizationalPerson", "description", "This class is used for objects that contain organizational information about a user, such as the employee number, department, manager, title, office address, and so on.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "OrganizationalRole", "description", "This class is used for objects that contain information that pertains to a position or role within an organization, such as a system administrator, manager, and so on. It can also be used for a nonhuman identity in an organization.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "OrganizationalUnit", "description", "A container for storing users, computers, and other account objects.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Person", "description", "Contains personal information about a user.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "PosixAccount", "description", "Represents an abstraction of an account with Portable Operating System Interface (POSIX) attributes.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "PosixGroup", "description", "Represents an abstraction of a group of accounts.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "PrintQueue", "description", "Contains information about a print queue.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "SecurityObject", "description", "This is an auxiliary class that is used to identify security principals.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "SecurityPrincipal", "description", "Contains the security information for an object.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Server", "description", "This class represents a server computer in a site.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Site", "description", "A container for storing server objects. Represents a physical location that contains computers. Used to manage replication.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "Top", "description", "The top level class from which all classes are derived.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "TrustedDomain", "description", "An object that represents a domain trusted by (or trusting)  the local domain.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            rowList.Add(new string[] { "TABLE", "title", "User", "description", "This class is used to store information about an employee or contractor who works for an organization.  It is also possible to apply this class to long term visitors.", "other:isInsertable", "true", "other:isUpdateable", "true", "other:isDeletable", "true" });
            // The second VIEW row; per its description, it returns one row for each group the user
            // belongs to, and all of its write flags are "false".
            rowList.Add(new string[] { "VIEW", "title", "User_Membership", "description", "This class is used to store information about an employee or contractor who works for an organization.  It is also possible to apply this class to long term visitors. This view returns one row for each Group the User is a member of.", "other:isInsertable", "false", "other:isUpdateable", "false", "other:isDeletable", "false" });
        }

        /// <summary>
        /// Adds no rows, so the DYNAMIC entry in rowCache holds an empty list.
        /// </summary>
        static void AddDynamicRows(List<string[]> rowList) {
        }
    }
}
