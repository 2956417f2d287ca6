/*
 * Shared base for Exchange statements, and Initialize must run before anything else. It captures
 * the context, its connection and query, builds the Request bag, applies connection settings and
 * fault XPaths, and parses the query into table name, schema and statement. Static helpers map
 * column type codes to Edm type names and table names to item XPaths. Three lookup methods each
 * build a separate request and run it through Context.gI to fetch an item change key, an item id
 * or a folder change key, throwing OW when the server result lacks it. ApplyPseudoColumns and
 * GetCriteriaValue move pseudo-column values from the parsed statement into Request.
 */
using System;
using System.Data;
using System.Runtime.Remoting.Lifetime;

namespace belmelia {
    internal class ExchangeStatementBase {
        /// <summary>
        /// Base XPaths for each folder kind, set once by the static constructor; the lookup methods
        /// add ItemId or FolderId attribute suffixes to them.
        /// </summary>
        private static string MessageItemPath;
        private static string ContactItemPath;
        private static string CalendarItemPath;
        private static string TaskItemPath;
        private static string FolderPath;
        /// <summary>
        /// SOAP fault locations registered on the Request in Initialize.
        /// </summary>
        private static string[] FaultStringPaths;
        private static string[] FaultCodePaths;

        protected internal vUl StatementType;

        protected internal string TableName;

        protected internal pd TableSchema;

        protected internal QON ResultBuffer = new QON();

        protected internal er Connection = null;

        protected internal Hzr Query = null;

        protected internal QQU Context = null;

        protected internal QdM Request = null;

        protected internal AUr Statement = null;

        /// <summary>
        /// Names that are never written as fields on insert; their values reach Request through
        /// ApplyPseudoColumns instead, which also handles sharedmailboxemail.
        /// </summary>
        protected internal string[] PseudoColumns = new string[4] {
            "ImpersonationUser",
            "ImpersonationType",
            "ParentFolderName",
            "SendMeetingInvitations"
        };

        static ExchangeStatementBase() {
            MessageItemPath = "/Items/Message";
            ContactItemPath = "/Items/Contact";
            CalendarItemPath = "/Items/CalendarItem";
            TaskItemPath = "/Items/Task";
            FolderPath = "/Folders/Folder";
            FaultStringPaths = new string[1] { "/Envelope/Body/Fault/faultstring" };
            FaultCodePaths = new string[1] { "/Envelope/Body/Fault/faultcode" };
        }

        /// <summary>
        /// Order matters: Connection and Query must be set before ParseStatement reads them, and
        /// Request is created before rH.sr and ExchangeConnectionSettings.Apply work on it, so
        /// connection-derived values are written after rH.sr runs.
        /// </summary>
        protected internal void Initialize(QQU context, bool option) {
            Context = context;
            Connection = (er)context.Ox("connection");
            Query = (Hzr)Context.Ox("query");
            Request = context.mU();
            rH.sr(context.mT(), Request, false);
            ExchangeConnectionSettings.Apply(context, Request);
            rH.CH(Request, FaultStringPaths, FaultCodePaths);
            ParseStatement();
        }

        private void ParseStatement() {
            // With no query, or when Query.c() is true, parsing is skipped, and TableName,
            // TableSchema and Statement keep their earlier values, which are unset after
            // construction.
            bool flag = Query == null || Query.c();

            checked {
                if (!flag) {
                    StatementType = Query.o();
                    // Only these four statement types are accepted; any other type throws OW,
                    // naming the type through ez.D.
                    bool supported = StatementType == vUl.Select || StatementType == vUl.Update || StatementType == vUl.Delete || StatementType == vUl.Insert;

                    if (supported) {
                        TableName = Query.s().Y();
                        TableSchema = ez.sT(Context, TableName);
                        // The statement wrapper is built from the same parsed query and resolved
                        // schema, with the connection's SupportEnhancedSQL option read through TC,
                        // using true as its second argument.
                        Statement = new AUr(Query.s(), TableSchema, StatementType, Connection.TC("SupportEnhancedSQL", true));
                    } else {
                        throw new OW("Invalid Statement", "Unsupported operation " + ez.D(StatementType));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the numeric code from column.Y() to an Edm type name by checking the codes in turn;
        /// for example 6 yields Edm.DateTime, and any code not listed, such as 4, falls back to
        /// Edm.String.
        /// </summary>
        public static string GetEdmType(vvU column) {
            string result = "";
            bool flag = column.Y() == 8;
            string result2;

            if (flag) {
                result = "Edm.Double";
            } else {
                flag = column.Y() == 7;
                if (flag) {
                    result = "Edm.Decimal";
                } else {
                    flag = column.Y() == 3;
                    if (flag) {
                        result = "Edm.Boolean";
                    } else {
                        flag = column.Y() == 17;
                        if (flag) {
                            result = "Edm.Time";
                        } else {
                            flag = (column.Y() == 5 || column.Y() == 6);
                            if (flag) {
                                result = "Edm.DateTime";
                            } else {
                                flag = column.Y() == 11;
                                if (flag) {
                                    result = "Edm.Int32";
                                } else {
                                    flag = column.Y() == 12;
                                    if (flag) {
                                        result = "Edm.Int64";
                                    } else {
                                        result = "Edm.String";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            result2 = result;
            return result2;
        }

        /// <summary>
        /// The first four names are compared lower-cased and whole, so calendar, contacts, tasks
        /// and folders match in any casing. A name that rH.Dm matches with
        /// Calendar_ModifiedOccurrences yields /Items/CalendarItem/ModifiedOccurrences/Occurrence,
        /// while Inbox falls through to /Items/Message.
        /// </summary>
        public static string GetItemXPath(string table) {
            bool flag = table.ToLower().Equals("calendar");
            string result;

            if (flag) {
                result = CalendarItemPath;
            } else {
                flag = table.ToLower().Equals("contacts");
                if (flag) {
                    result = ContactItemPath;
                } else {
                    flag = table.ToLower().Equals("tasks");
                    if (flag) {
                        result = TaskItemPath;
                    } else {
                        flag = table.ToLower().Equals("folders");
                        if (flag) {
                            result = FolderPath;
                        } else {
                            flag = rH.Dm(table, "Calendar_ModifiedOccurrences");
                            if (flag) {
                                result = CalendarItemPath + "/ModifiedOccurrences/Occurrence";
                            } else {
                                result = MessageItemPath;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A linear scan that returns the first index whose lower-cased entry equals the
        /// lower-cased value, or -1 when none does, including for an empty array; values, its
        /// entries and value must not be null.
        /// </summary>
        public static int IndexOfIgnoreCase(string[] values, string value) {
            checked {
                int num = values.Length - 1;

                for (int i = 0; i <= num; i++) {
                    bool flag = values[i].ToLower().Equals(value.ToLower());

                    if (flag) {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Starts a fresh request from Context.mU() and applies the connection settings again. It
        /// then overrides the server, credential and logging keys from the connection and points
        /// fieldotherxpath at the change key attribute, for example /Items/Task/ItemId@ChangeKey
        /// for tasks.
        /// </summary>
        public string GetItemChangeKey(string table, string itemId) {
            string result = "";
            QdM lookup = Context.mU();
            ExchangeConnectionSettings.Apply(Context, lookup);
            lookup.gx("foldername", table.ToLower());
            lookup.gx("connectionobject", Connection.aI("connectionobject"));
            lookup.gx("fieldname", "itemchangekey");
            lookup.gx("__httptestfile", Request.BI(""));
            lookup.gx("__genhttptestfile", Request.BI(""));
            lookup.gx("server", Connection.aI("server"));
            lookup.gx("platform", Connection.aI("platform"));
            lookup.gx("user", Connection.aI("user"));
            lookup.gx("password", Connection.aI("password"));
            lookup.gx("logfile", Connection.aI("logfile"));
            lookup.gx("verbosity", Connection.aI("verbosity"));
            lookup.gx("fieldotherxpath", GetItemXPath(table) + "/ItemId@ChangeKey");
            lookup.gx("url", Context.OO("server"));
            lookup.gx("ImpersonationUser", Request.BI("ImpersonationUser"));
            // Impersonation is carried over from the main Request, with PrincipalName used when no
            // type is present.
            string impersonationType = rH.Le(Request.BI("ImpersonationType")) ? "PrincipalName" : Request.BI("ImpersonationType");
            lookup.gx("ImpersonationType", impersonationType);
            lookup.gx("itemid", itemId);
            lookup.gx("select", "");
            QdM[] array = Context.gI(new AvW(), lookup);
            // Only the first returned row is inspected, so the response must hold at least one
            // row; a missing key throws OW.
            bool flag = !rH.Le(array[0].BI("ItemChangeKey"));

            checked {
                string result2;

                if (flag) {
                    result = array[0].BI("ItemChangeKey");
                } else {
                    throw new OW("ExchangeError", "Server did not return ItemChangeKey.");
                }

                result2 = result;
                return result2;
            }
        }

        public string GetItemId(string table, string filter) {
            string text = "";
            QdM lookup = Context.mU();
            // Unlike GetItemChangeKey, this lookup is seeded from the main Request through rH.sr
            // rather than by applying the connection settings again, and it adds the caller's
            // filter.
            rH.sr(Request, lookup, false);
            lookup.gx("foldername", table.ToLower());
            lookup.gx("filter", filter);
            lookup.gx("connectionobject", Connection.aI("connectionobject"));
            lookup.gx("fieldname", "itemid");
            lookup.gx("server", Connection.aI("server"));
            lookup.gx("platform", Connection.aI("platform"));
            lookup.gx("user", Connection.aI("user"));
            lookup.gx("password", Connection.aI("password"));
            lookup.gx("logfile", Connection.aI("logfile"));
            lookup.gx("fieldotherxpath", GetItemXPath(table) + "/ItemId@Id");
            lookup.gx("select", "");
            QdM[] array = Context.gI(new AvB(), lookup);
            string keyName = "";
            checked {
                // The id is read from the second returned row, so at least two rows are required.
                // That row's column names are scanned for the first one ending in itemid@id,
                // compared with case.
                int num = array[1].mP().Length - 1;

                for (int index = 0; index <= num; index++) {
                    string column = array[1].mP()[index];
                    bool flag = column.EndsWith("itemid@id");

                    if (flag) {
                        keyName = column;
                        break;
                    }
                }

                // Throws OW when the located column holds no value.
                bool found = !rH.Le(array[1].BI(keyName));
                string result;

                if (found) {
                    text = array[1].BI(keyName);
                } else {
                    throw new OW("ExchangeError", "Server did not return ItemId.");
                }

                result = text;
                return result;
            }
        }

        public string GetFolderChangeKey(string table, string folderId) {
            string text = "";
            QdM lookup = Context.mU();
            rH.sr(Request, lookup, false);
            lookup.gx("foldername", table.ToLower());
            lookup.gx("folderid", folderId);
            lookup.gx("connectionobject", Connection.aI("connectionobject"));
            lookup.gx("fieldname", "folderchangekey");
            lookup.gx("server", Connection.aI("server"));
            lookup.gx("platform", Connection.aI("platform"));
            lookup.gx("user", Connection.aI("user"));
            lookup.gx("password", Connection.aI("password"));
            lookup.gx("logfile", Connection.aI("logfile"));
            lookup.gx("fieldotherxpath", GetItemXPath(table) + "/FolderId@ChangeKey");
            lookup.gx("url", Request.BI("server"));
            lookup.gx("select", "");
            QdM[] array = Context.gI(new AvM(), lookup);
            checked {
                // Every returned row is scanned, and each FolderChangeKey that passes the rH.Le
                // check replaces the previous one, so the last such row wins; if no row has one,
                // OW is thrown.
                QdM[] rows = array;
                int num = rows.Length - 1;
                QdM row;

                for (int i = 0; i <= num; i++) {
                    row = rows[i];
                    bool flag = !rH.Le(row.BI("FolderChangeKey"));

                    if (flag) {
                        text = row.BI("FolderChangeKey");
                    }
                }

                bool missing = rH.Le(text);
                string result;

                if (missing) {
                    throw new OW("ExchangeError", "Server did not return FolderChangeKey.");
                }

                result = text;
                return result;
            }
        }

        /// <summary>
        /// Each value is copied into Request only when it passes the rH.Le check, so an absent
        /// pseudo column leaves that Request key as it was.
        /// </summary>
        protected internal void ApplyPseudoColumns() {
            string sharedMailbox = GetCriteriaValue("sharedmailboxemail");
            checked {
                bool flag = !rH.Le(sharedMailbox);

                if (flag) {
                    Request.gx("sharedmailboxemail", sharedMailbox);
                }

                string impersonationUser = GetCriteriaValue("ImpersonationUser");
                bool hasImpersonationUser = !rH.Le(impersonationUser);

                if (hasImpersonationUser) {
                    Request.gx("ImpersonationUser", impersonationUser);
                }

                string impersonationType = GetCriteriaValue("ImpersonationType");
                bool hasImpersonationType = !rH.Le(impersonationType);

                if (hasImpersonationType) {
                    Request.gx("ImpersonationType", impersonationType);
                }

                string parentFolderName = GetCriteriaValue("ParentFolderName");
                bool hasParentFolderName = !rH.Le(parentFolderName);

                if (hasParentFolderName) {
                    Request.gx("ParentFolderName", parentFolderName);
                }
            }
        }

        /// <summary>
        /// Chooses the source by statement type: Select and Delete read through ez.sB on
        /// Query.s().PS(), and Insert reads through ez.sY on Query.s().Pg(). Update tries the first
        /// source and falls back to the second when rH.Le rejects the first result, and any other
        /// type yields null.
        /// </summary>
        private string GetCriteriaValue(string name) {
            bool flag = StatementType == vUl.Select || StatementType == vUl.Delete;
            string result;

            if (flag) {
                result = ez.sB(Query.s().PS(), name);
            } else {
                flag = StatementType == vUl.Insert;
                checked {
                    if (flag) {
                        result = ez.sY(Query.s().Pg(), name);
                    } else {
                        flag = StatementType == vUl.Update;

                        if (flag) {
                            string whereValue = ez.sB(Query.s().PS(), name);
                            result = (rH.Le(whereValue) ? ez.sY(Query.s().Pg(), name) : whereValue);
                        } else {
                            result = null;
                        }
                    }
                }
            }

            return result;
        }
    }
}
