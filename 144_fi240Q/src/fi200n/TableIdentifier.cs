/*
 * Stores a table's name parts as strings and checks whether a given name refers to that table.
 * GetFullName builds a slash-joined path from FullTableName and Table, and Matches compares the
 * input with the qualified identifier, the bare table and that path, each through iOs.O.
 */
#pragma warning disable
namespace fi200n {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Resources;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.Win32;

internal sealed class TableIdentifier {
        public String Table;
        public String Schema;
        public String FullTableName;
        public String QualifiedIdentifier;
        
        public TableIdentifier() {
                Table = "";
                Schema = "";
                FullTableName = "";
                QualifiedIdentifier = "";
        }

        /// <summary>
        /// The single name serves as both Table and QualifiedIdentifier, and Schema and
        /// FullTableName stay empty.
        /// </summary>
        public TableIdentifier(String cataForXdn) {
                Table = cataForXdn;
                Schema = "";
                FullTableName = "";
                QualifiedIdentifier = cataForXdn;
        }
        
        public TableIdentifier(String schemaForXdn, String tableForXdn, String fullTableNameForXdn, String qualifiedIdentifierForXdn) {
                Table = tableForXdn;
                Schema = schemaForXdn;
                FullTableName = fullTableNameForXdn;
                QualifiedIdentifier = qualifiedIdentifierForXdn;
        }
        
        /// <summary>
        /// For example, prefix "db" with table "t" gives "db/t", prefix "db/" also gives "db/t",
        /// and an empty prefix returns just "t".
        /// </summary>
        public string GetFullName() {
                string text = Table;
                if (FullTableName.Length > 0 && !FullTableName.EndsWith("/")) {
                        text = "/" + text;
                }

                text = FullTableName + text;
                string result = text;
                return result;
        }

 public bool Matches(string name) {
                // The checks stop at the first success, so the full name is built only if the
                // first two fail.
                bool result = (iOs.O(QualifiedIdentifier, name) || iOs.O(Table, name) || iOs.O(name, GetFullName()));
                return result;
 }
}
}
