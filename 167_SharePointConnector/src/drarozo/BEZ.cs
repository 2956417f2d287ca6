/*
 * Runs a SharePoint operation chosen by name. Xv first rewrites the inputs held in T: it splits a
 * "library/folder" value, resolves a document library from its default view URL, and swaps a
 * list's display name for its internal table name. It then rejects batch queries, copies the
 * column values into T and dispatches the operation built by o, passing this as the third
 * argument. qu, which receives rows, decides whether to pass a "rows@next" continuation on by
 * comparing the row's page number with the one recorded after the dispatch.
 */
namespace drarozo
{
    internal class BEZ : BEu, yB, GGf
    {
        /// <summary>
        /// Maps an operation name to a new operation instance; spsUpdateItem,
        /// spsRenameAttachmentOrDocument and spsMoveAttachmentOrDocument all return a BOq. A null
        /// or unknown name falls to default and throws Jy.
        /// </summary>
        public static yB o(string operationName)
        {
            switch (operationName)
            {
                case "spsListDocuments":
                    return new Bww();
                case "spsListItems":
                    return new BwN();
                case "spsAddFolder":
                    return new BNs();
                case "spsDescribeList":
                    return new Bwc();
                case "spsListLists":
                    return new BOT();
                case "spsListRoles":
                    return new BOx();
                case "spsAddRoles":
                    return new BNh();
                case "spsUpdateRole":
                    return new BOK();
                case "spsDeleteRole":
                    return new BwT();
                case "spsUpdateItem":
                    return new BOq();
                case "spsUploadDocument":
                    return new BOw();
                case "spsDownloadDocument":
                    return new Bwl();
                case "spsCheckInDocument":
                    return new BNI();
                case "spsCheckOutDocument":
                    return new BNE();
                case "spsCopyDocument":
                    return new BNK();
                case "spsDeleteDocument":
                    return new BNN();
                case "spsListUsers":
                    return new BOl();
                case "spsAddUsersToGroup":
                    return new BNd();
                case "spsAddUsersToRole":
                    return new BNv();
                case "spsUpdateUser":
                    return new BOu();
                case "spsDeleteUser":
                    return new BwG();
                case "spsDeleteUserFromGroup":
                    return new BwA();
                case "spsDeleteUserFromRole":
                    return new BwB();
                case "spsAddAttachment":
                    return new BNG();
                case "spsListAttachments":
                    return new Bwu();
                case "spsDeleteAttachment":
                    return new BNu();
                case "spsDiscardCheckOutDocument":
                    return new Bwf();
                case "spsListVersions":
                    return new BOd();
                case "spsGetCookie":
                    return new Bwd();
                case "spsListGroups":
                    return new BwO();
                case "spsAddGroups":
                    return new BNx();
                case "spsUpdateGroup":
                    return new BOr();
                case "spsDeleteGroup":
                    return new BNw();
                case "spsDownloadAttachment":
                    return new Bwh();
                case "spsListSubSites":
                    return new BOc();
                case "spsAddList":
                    return new BNJ();
                case "spsAddListColumn":
                    return new BNf();
                case "spsUpdateList":
                    return new BOI();
                case "spsUpdateListColumn":
                    return new BOE();
                case "spsDeleteList":
                    return new BNy();
                case "spsDeleteListColumn":
                    return new BNZ();
                case "spsListPermissions":
                    return new BOA();
                case "spsRenameAttachmentOrDocument":
                    return new BOq();
                case "spsMoveAttachmentOrDocument":
                    return new BOq();
                default:
                    throw new Jy("operation", "The operation [" + operationName + "] has not been mapped.");
            }
        }

        public void Xv(AyI context)
        {
            // R runs before context or T is read.
            R(context);
            string operationName = context.kj("operationname");
            // A permissions listing with an item id is handled by its own operation and skips all
            // library and list resolution below.
            if ("spsListPermissions".Equals(operationName) && !lT.ks(T.jW("itemid")))
            {
                ((AyE)(object)context).Wf(new BKf(), T, this);
                return;
            }

            // A missing library input becomes "", so the IndexOf checks below never see null.
            string library = context.kj("library") == null ? "" : context.kj("library");
            string folder = "";
            // Splits only when the first slash is neither the first nor the last character. For
            // "Docs/Sub" the first slash is at 4, so folder is taken from index 5 and library from
            // indices 0 up to 4; "/Docs" and "Docs/" stay whole.
            if (library.IndexOf("/") > 0 && library.IndexOf("/") < library.Length - 1)
            {
                folder = BBN.L(library, library.IndexOf("/") + 1);
                library = BBN.L(library, 0, library.IndexOf("/"));
            }

            if (!lT.ks(library))
            {
                try
                {
                    GpM tables = new GpM(a.tY(null, null, null));
                    // The lookup uses the lowercased name, but the HO reads that follow use the
                    // name as given.
                    if (tables.V(library.ToLower())
                        && "DocumentLibrary".Equals(tables.HO(library, "basetemplate"))
                        && !lT.ks(tables.HO(library, "defaultviewurl")))
                    {
                        string defaultViewUrl = tables.HO(library, "defaultviewurl");
                        if (defaultViewUrl.IndexOf("/Forms/") > 0)
                        {
                            // For "/sites/x/Shared Documents/Forms/AllItems.aspx" this takes index
                            // 1 up to "/Forms", giving "sites/x/Shared Documents", and the next
                            // step keeps "Shared Documents".
                            library = BBN.L(defaultViewUrl, 1, defaultViewUrl.IndexOf("/Forms"));
                            if (library.IndexOf("/") > -1 && !library.EndsWith("/"))
                            {
                                library = BBN.L(library, library.LastIndexOf("/") + 1);
                            }

                            if (folder.Length > 0)
                            {
                                library = library + "/" + folder;
                            }

                            // T's "library" is rewritten only when a "/Forms/" URL was found; in
                            // every other case T keeps the input, and the folder split above has
                            // no effect on it.
                            T.YY("library", library);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    throw BOp.o("SharePoint Exception", Bsu.x(ex), new object[0]);
                }
            }

            string list = T.jW("list");
            if (!lT.ks(list))
            {
                // "table" keeps the name as given, before "list" may be replaced by the internal
                // table name.
                T.YY("table", list);
                try
                {
                    GpM tables = new GpM(a.tY(null, null, null));
                    if (tables.V(list.ToLower()))
                    {
                        T.YY("list", tables.HO(list.ToLower(), "internaltablename"));
                        T.YY("ListDisplayName", list);
                    }
                }
                catch (System.Exception ex)
                {
                    throw BOp.o("SharePoint Exception", Bsu.x(ex), new object[0]);
                }
            }

            if (IsBatchOperation())
            {
                string tableName = this.K.o().e();
                throw BOp.o("SharePoint Exception", BOp.R("The batch operation is not supported for the '{0}' table.", new object[] { tableName }), new object[0]);
            }

            // Checked before o is called, so a missing name is reported as missing instead of
            // reaching the switch default.
            if (lT.ks(context.kj("operationname")))
            {
                throw BOp.o("SharePointException", "The input, '{0}' must be specified.", new object[] { "operationname" });
            }

            T.YY("nextpage", T.jW("rows@next"));
            // Runs after the list substitution, so columns are looked up by the internal table
            // name when one was found.
            SetColumnInputs(T.jW("list"), T);
            // Clears i before each dispatch.
            i.Clear();
            ((AyE)(object)context).Wf(o(operationName), T, this);
            if (this.K != null && this.K.A() != null && this.K.A().K() != null)
            {
                // Recorded only after the dispatch, so qu compares against the page number known
                // at that point; until then it is -1.
                lastPageNumber = this.K.A().T();
            }
        }

        public string qf()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Decides whether to pass the row's "nextpage" value on as "rows@next". The value is split
        /// on a newline; with exactly two parts and a second part equal to lastPageNumber, the page
        /// is the last one. For "token\n5" with lastPageNumber 5 nothing is passed on, while
        /// "token\n4" is. M.ub runs in every case.
        /// </summary>
        public void qu(BGA row)
        {
            if (!lT.ks(row.jW("nextpage")))
            {
                string[] parts = lT.ss(row.jW("nextpage"), "\n");
                bool isLastPage = parts.Length == 2 && lT.tv(parts[1]) == lastPageNumber;
                if (!isLastPage)
                {
                    this.M.IC("rows@next", row.jW("nextpage"));
                }
            }

            this.M.ub();
        }

        /// <summary>
        /// Only the first non-null of qo(), L() and z() is checked, in that order. The answer is
        /// whether its F() or D() is non-null. A null K means no batch.
        /// </summary>
        private bool IsBatchOperation()
        {
            if (this.K == null)
            {
                return false;
            }

            if (this.K.qo() != null)
            {
                return this.K.qo().F() != null;
            }

            if (this.K.L() != null)
            {
                return this.K.L().D() != null;
            }

            if (this.K.z() != null)
            {
                return this.K.z().F() != null;
            }

            return false;
        }

        private void SetColumnInputs(string listName, BGA input)
        {
            // && binds tighter than ||, so this returns when K is null or when both z() and qo()
            // are null.
            if (this.K == null || this.K.z() == null && this.K.qo() == null)
            {
                return;
            }

            string emptyColumnNames = U.D(this.K.o()).ToLower();
            BBx<string> emptyColumns = lT.He(BBN.D(emptyColumnNames, ","));
            GZw[] columns = NB.A((rE)a, (string)null, (string)null, listName);
            GIf<GIM> values = this.K.o().av();
            foreach (GZw column in columns)
            {
                string columnName = column.F();
                // Columns for which vO() is true are skipped entirely.
                if (!column.vO())
                {
                    string value = NB.z(values, columnName);
                    // Falls back to the display name when no internal column name is set.
                    string internalName = lT.ks(column.br("internalcolumnname")) ? columnName : column.br("internalcolumnname");
                    // A column named in the empty-column list is written as "" even when a value
                    // exists. A column that is neither listed nor given a value leaves T
                    // untouched.
                    if (emptyColumns.IndexOf(columnName.ToLower()) != -1)
                    {
                        input.YY(internalName, "");
                    }
                    else if (value != null)
                    {
                        input.YY(internalName, value);
                    }
                }
            }
        }

        private int lastPageNumber = -1;
    }
}
