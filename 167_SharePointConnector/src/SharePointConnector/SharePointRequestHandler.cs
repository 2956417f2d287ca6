/*
 * Dispatches requests by operation name and prepares the shared Row before running them.
 * CreateOperation maps each 'sps' name to a new operation instance and throws for any name it does
 * not know. Process sends 'spsListPermissions' with an 'itemid' to RoleAssignmentReader. For every
 * other request it rewrites 'library' and 'list' in Row, copies 'rows@next' into 'nextpage',
 * writes query column values through ApplyColumnValues, and runs the mapped operation with this as
 * the IFeedCallback. ReceiveRow passes each row's 'nextpage' on to Request as 'rows@next' unless
 * its second part matches lastPageNumber, which Process records after the run.
 */
using System;

namespace SharePointConnector {
    internal class SharePointRequestHandler : BulkOperationBase, IOperation, IFeedCallback
    {
        /// <summary>
        /// Compares the name against 44 names in turn; the first match wins and an unmapped name
        /// throws, so the result is never null. Every match builds a fresh instance, so no
        /// operation object is shared between calls.
        /// </summary>
        public static IOperation CreateOperation(string operationName)
        {
            // Starts null, but every path through the chain either assigns it or reaches the final
            // throw.
            IOperation operation = null;
            IOperation result;
            // Equals is an instance call, so a null operationName throws NullReferenceException on
            // this first test. The match is ordinal and case-sensitive: 'SPSListDocuments' matches
            // nothing and ends at the final throw.
            bool notMatched = !operationName.Equals("spsListDocuments");
            if (!notMatched)
            {
                // Like every other branch except the role-membership pair, this calls a
                // parameterless constructor. The instance gets its inputs only from the Row and
                // callback passed when it is run.
                operation = new ListDocumentsOperation();
            }
            else
            {
                // Names are tried from top to bottom and are all distinct, so the order only sets
                // the cost: this name takes 2 comparisons and the last mapped name takes 44.
                notMatched = !operationName.Equals("spsListItems");
                if (!notMatched)
                {
                    operation = new ListItemsOperation();
                }
                else
                {
                    // This string alone selects CreateLibraryOperation. Renaming it changes which
                    // requests reach that class.
                    notMatched = !operationName.Equals("spsAddFolder");
                    if (!notMatched)
                    {
                        operation = new CreateLibraryOperation();
                    }
                    else
                    {
                        notMatched = !operationName.Equals("spsDescribeList");
                        if (!notMatched)
                        {
                            operation = new DescribeListOperation();
                        }
                        else
                        {
                            // 'spsListLists' is the fifth comparison. No branch passes
                            // operationName itself to the constructor, so operations that share a
                            // class cannot tell which name selected them.
                            notMatched = !operationName.Equals("spsListLists");
                            if (!notMatched)
                            {
                                operation = new ListListsOperation();
                            }
                            else
                            {
                                notMatched = !operationName.Equals("spsListRoles");
                                if (!notMatched)
                                {
                                    operation = new ListRolesOperation();
                                }
                                else
                                {
                                    notMatched = !operationName.Equals("spsAddRoles");
                                    if (!notMatched)
                                    {
                                        operation = new AddRolesOperation();
                                    }
                                    else
                                    {
                                        notMatched = !operationName.Equals("spsUpdateRole");
                                        if (!notMatched)
                                        {
                                            operation = new UpdateRoleOperation();
                                        }
                                        else
                                        {
                                            notMatched = !operationName.Equals("spsDeleteRole");
                                            if (!notMatched)
                                            {
                                                operation = new DeleteRoleOperation();
                                            }
                                            else
                                            {
                                                // One of three names that build UpdateItemOperation.
                                                // 'spsRenameAttachmentOrDocument' and
                                                // 'spsMoveAttachmentOrDocument' near the end build
                                                // the same type, and this factory gives them nothing
                                                // to tell them apart.
                                                notMatched = !operationName.Equals("spsUpdateItem");
                                                if (!notMatched)
                                                {
                                                    operation = new UpdateItemOperation();
                                                }
                                                else
                                                {
                                                    // The document names from here through
                                                    // 'spsDeleteDocument' are tried 11th to 16th, so a
                                                    // request for 'spsDeleteDocument' costs 16
                                                    // comparisons.
                                                    notMatched = !operationName.Equals("spsUploadDocument");
                                                    if (!notMatched)
                                                    {
                                                        operation = new UploadDocumentOperation();
                                                    }
                                                    else
                                                    {
                                                        notMatched = !operationName.Equals("spsDownloadDocument");
                                                        if (!notMatched)
                                                        {
                                                            operation = new DownloadDocumentOperation();
                                                        }
                                                        else
                                                        {
                                                            notMatched = !operationName.Equals("spsCheckInDocument");
                                                            if (!notMatched)
                                                            {
                                                                operation = new CheckInDocumentOperation();
                                                            }
                                                            else
                                                            {
                                                                notMatched = !operationName.Equals("spsCheckOutDocument");
                                                                if (!notMatched)
                                                                {
                                                                    operation = new CheckOutDocumentOperation();
                                                                }
                                                                else
                                                                {
                                                                    notMatched = !operationName.Equals("spsCopyDocument");
                                                                    if (!notMatched)
                                                                    {
                                                                        operation = new CopyDocumentOperation();
                                                                    }
                                                                    else
                                                                    {
                                                                        notMatched = !operationName.Equals("spsDeleteDocument");
                                                                        if (!notMatched)
                                                                        {
                                                                            operation = new DeleteDocumentOperation();
                                                                        }
                                                                        else
                                                                        {
                                                                            // The user names run from 17th ('spsListUsers') to
                                                                            // 23rd ('spsDeleteUserFromRole'), with the two
                                                                            // role-membership names among them.
                                                                            notMatched = !operationName.Equals("spsListUsers");
                                                                            if (!notMatched)
                                                                            {
                                                                                operation = new ListUsersOperation();
                                                                            }
                                                                            else
                                                                            {
                                                                                notMatched = !operationName.Equals("spsAddUsersToGroup");
                                                                                if (!notMatched)
                                                                                {
                                                                                    operation = new AddUsersToGroupOperation();
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Both role-membership names build
                                                                                    // UserRoleMembershipOperation: true here for
                                                                                    // 'spsAddUsersToRole' and false for
                                                                                    // 'spsDeleteUserFromRole'. That constructor argument
                                                                                    // is the only difference the factory makes between
                                                                                    // them.
                                                                                    notMatched = !operationName.Equals("spsAddUsersToRole");
                                                                                    if (!notMatched)
                                                                                    {
                                                                                        operation = new UserRoleMembershipOperation(true);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        notMatched = !operationName.Equals("spsUpdateUser");
                                                                                        if (!notMatched)
                                                                                        {
                                                                                            operation = new UpdateUserOperation();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            notMatched = !operationName.Equals("spsDeleteUser");
                                                                                            if (!notMatched)
                                                                                            {
                                                                                                operation = new DeleteUserOperation();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                notMatched = !operationName.Equals("spsDeleteUserFromGroup");
                                                                                                if (!notMatched)
                                                                                                {
                                                                                                    operation = new DeleteUserFromGroupOperation();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    notMatched = !operationName.Equals("spsDeleteUserFromRole");
                                                                                                    if (!notMatched)
                                                                                                    {
                                                                                                        // Same type as the 'spsAddUsersToRole' branch,
                                                                                                        // differing only in the false argument. Swapping the
                                                                                                        // two literals swaps which name gets which mode.
                                                                                                        operation = new UserRoleMembershipOperation(false);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // The attachment names are tried 24th to 26th;
                                                                                                        // 'spsDownloadAttachment' comes much later, 34th.
                                                                                                        notMatched = !operationName.Equals("spsAddAttachment");
                                                                                                        if (!notMatched)
                                                                                                        {
                                                                                                            operation = new AddAttachmentOperation();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            notMatched = !operationName.Equals("spsListAttachments");
                                                                                                            if (!notMatched)
                                                                                                            {
                                                                                                                operation = new ListAttachmentsOperation();
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                notMatched = !operationName.Equals("spsDeleteAttachment");
                                                                                                                if (!notMatched)
                                                                                                                {
                                                                                                                    operation = new DeleteAttachmentOperation();
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    notMatched = !operationName.Equals("spsDiscardCheckOutDocument");
                                                                                                                    if (!notMatched)
                                                                                                                    {
                                                                                                                        operation = new DiscardCheckOutOperation();
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // 'spsListVersions' is the 28th comparison.
                                                                                                                        notMatched = !operationName.Equals("spsListVersions");
                                                                                                                        if (!notMatched)
                                                                                                                        {
                                                                                                                            operation = new ListVersionsOperation();
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            notMatched = !operationName.Equals("spsGetCookie");
                                                                                                                            if (!notMatched)
                                                                                                                            {
                                                                                                                                operation = new GetCookieOperation();
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                // The group names are tried 30th to 33rd.
                                                                                                                                notMatched = !operationName.Equals("spsListGroups");
                                                                                                                                if (!notMatched)
                                                                                                                                {
                                                                                                                                    operation = new ListGroupsOperation();
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    notMatched = !operationName.Equals("spsAddGroups");
                                                                                                                                    if (!notMatched)
                                                                                                                                    {
                                                                                                                                        operation = new CreateWebOperation();
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        notMatched = !operationName.Equals("spsUpdateGroup");
                                                                                                                                        if (!notMatched)
                                                                                                                                        {
                                                                                                                                            operation = new UpdateGroupOperation();
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            notMatched = !operationName.Equals("spsDeleteGroup");
                                                                                                                                            if (!notMatched)
                                                                                                                                            {
                                                                                                                                                operation = new DeleteGroupOperation();
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                notMatched = !operationName.Equals("spsDownloadAttachment");
                                                                                                                                                if (!notMatched)
                                                                                                                                                {
                                                                                                                                                    operation = new DownloadAttachmentOperation();
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    notMatched = !operationName.Equals("spsListSubSites");
                                                                                                                                                    if (!notMatched)
                                                                                                                                                    {
                                                                                                                                                        operation = new ListSubSitesOperation();
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        // The list-structure names from 'spsAddList' to
                                                                                                                                                        // 'spsDeleteListColumn' are tried 36th to 41st.
                                                                                                                                                        notMatched = !operationName.Equals("spsAddList");
                                                                                                                                                        if (!notMatched)
                                                                                                                                                        {
                                                                                                                                                            operation = new AddListOperation();
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            notMatched = !operationName.Equals("spsAddListColumn");
                                                                                                                                                            if (!notMatched)
                                                                                                                                                            {
                                                                                                                                                                operation = new AddListColumnOperation();
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                notMatched = !operationName.Equals("spsUpdateList");
                                                                                                                                                                if (!notMatched)
                                                                                                                                                                {
                                                                                                                                                                    operation = new UpdateListOperation();
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    notMatched = !operationName.Equals("spsUpdateListColumn");
                                                                                                                                                                    if (!notMatched)
                                                                                                                                                                    {
                                                                                                                                                                        operation = new UpdateListColumnOperation();
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        notMatched = !operationName.Equals("spsDeleteList");
                                                                                                                                                                        if (!notMatched)
                                                                                                                                                                        {
                                                                                                                                                                            operation = new DeleteListOperation();
                                                                                                                                                                        }
                                                                                                                                                                        else
                                                                                                                                                                        {
                                                                                                                                                                            notMatched = !operationName.Equals("spsDeleteListColumn");
                                                                                                                                                                            if (!notMatched)
                                                                                                                                                                            {
                                                                                                                                                                                operation = new DeleteListColumnOperation();
                                                                                                                                                                            }
                                                                                                                                                                            else
                                                                                                                                                                            {
                                                                                                                                                                                // Reached with this name only when hY flagged Row's
                                                                                                                                                                                // 'itemid' in Process. Otherwise Process runs
                                                                                                                                                                                // RoleAssignmentReader and never calls
                                                                                                                                                                                // CreateOperation.
                                                                                                                                                                                notMatched = !operationName.Equals("spsListPermissions");
                                                                                                                                                                                if (!notMatched)
                                                                                                                                                                                {
                                                                                                                                                                                    operation = new ListPermissionsOperation();
                                                                                                                                                                                }
                                                                                                                                                                                else
                                                                                                                                                                                {
                                                                                                                                                                                    // Builds the same UpdateItemOperation as
                                                                                                                                                                                    // 'spsUpdateItem'.
                                                                                                                                                                                    notMatched = !operationName.Equals("spsRenameAttachmentOrDocument");
                                                                                                                                                                                    if (!notMatched)
                                                                                                                                                                                    {
                                                                                                                                                                                        operation = new UpdateItemOperation();
                                                                                                                                                                                    }
                                                                                                                                                                                    else
                                                                                                                                                                                    {
                                                                                                                                                                                        // The 44th and last mapped name, also building
                                                                                                                                                                                        // UpdateItemOperation.
                                                                                                                                                                                        notMatched = !operationName.Equals("spsMoveAttachmentOrDocument");
                                                                                                                                                                                        if (!notMatched)
                                                                                                                                                                                        {
                                                                                                                                                                                            operation = new UpdateItemOperation();
                                                                                                                                                                                        }
                                                                                                                                                                                        else
                                                                                                                                                                                        {
                                                                                                                                                                                            // Every name that reaches here has failed all 44
                                                                                                                                                                                            // comparisons. For 'spsFoo' the message reads 'The
                                                                                                                                                                                            // operation [spsFoo] has not been mapped.', with
                                                                                                                                                                                            // "operation" as the first argument.
                                                                                                                                                                                            throw new ConnectorException("operation", "The operation [" + operationName + "] has not been mapped.");
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Always non-null here, because the only path that leaves operation unassigned throws.
            result = operation;
            return result;
        }

        /// <summary>
        /// The order of steps matters: 'library' and 'list' are rewritten before ApplyColumnValues
        /// reads 'list', and Rows is cleared just before the mapped operation runs with this as the
        /// IFeedCallback.
        /// </summary>
        public void Process(RequestContext context)
        {
            Initialize(context);
            // Read once here; the required-input check further down reads the context again
            // instead of using this variable.
            string operationName = context.YY("operationname");
            // The first branch is taken only for 'spsListPermissions' when hY does not flag Row's
            // 'itemid'. Every other name, and 'spsListPermissions' without an itemid, goes through
            // the general path and CreateOperation.
            bool flag = !operationName.Equals("spsListPermissions") || StringHelper.hY(Row.vR("itemid"));
            if (!flag)
            {
                ((IOperationRunner) (object) context).Re((IOperation) new RoleAssignmentReader(), Row, (IFeedCallback) this);
            }
            else
            {
                // A null 'library' input becomes '', so the IndexOf calls below always have a
                // string to work on.
                string library = context.YY("library") == null ? "" : context.YY("library");
                string subPath = "";
                // Splits only at the first '/', and only when it is neither the first nor the last
                // character. 'Docs/Reports/Q1' (index 4, length 15, 4 < 14) is split. 'Docs/'
                // (index 4 equals length 5 minus 1) and '/Docs' (index 0) are left whole.
                flag = library.IndexOf("/") <= 0 || context.YY("library").IndexOf("/") >= library.Length - 1;
                if (!flag)
                {
                    // subPath is computed before library is reassigned because both calls read the
                    // original value. Reversing the two lines would compute subPath from the
                    // already-shortened text.
                    subPath = StringUtil.G(library, library.IndexOf("/") + 1);
                    library = StringUtil.H(library, 0, library.IndexOf("/"));
                }
                // When hY flags the name, the whole library step is skipped and Row's 'library'
                // and 'libraryDisplayValue' stay as they were.
                flag = StringHelper.hY(library);
                if (!flag)
                {
                    try
                    {
                        // Each lookup block builds its own ClientSession; the list block below
                        // creates another.
                        ClientSession session = new ClientSession(Connection.TD((string) null, (string) null, (string) null));
                        // Session lookups use the lowercased name, while displayName keeps the
                        // caller's casing.
                        string libraryKey = library.ToLower();
                        string displayName = library;
                        // There are two cases. A known table that IsDocumentLibrary accepts is
                        // treated as a library name and replaced by its 'libraryPathValue'.
                        // Anything else is treated as a path and looked up the other way by
                        // FindTableNameByPath.
                        flag = !session.C(libraryKey) || !BulkOperationBase.IsDocumentLibrary(session.W(libraryKey));
                        if (!flag)
                        {
                            // From here on library holds a path while displayName still holds the
                            // name the caller gave. With 'Docs' and subPath 'Q1', displayName
                            // becomes 'Docs/Q1' and library becomes the path value followed by
                            // '/Q1'.
                            library = session.W(libraryKey).jm("libraryPathValue");
                            flag = subPath.Length <= 0;
                            if (!flag)
                            {
                                displayName = displayName + "/" + subPath;
                                library = library + "/" + subPath;
                            }
                        }
                        else
                        {
                            // Returns null when no library matches. Appending subPath to null
                            // gives '/' followed by subPath, because C# treats a null string
                            // operand as empty in concatenation.
                            displayName = FindTableNameByPath(session, library);
                            flag = subPath.Length <= 0;
                            if (!flag)
                            {
                                library = library + "/" + subPath;
                                displayName = displayName + "/" + subPath;
                            }
                        }
                        // Falls back to library whenever hY flags displayName. displayName can be
                        // null here when FindTableNameByPath found nothing and subPath was empty.
                        Row.bl("libraryDisplayValue", !StringHelper.hY(displayName) ? displayName : library);
                        Row.bl("library", library);
                    }
                    catch (Exception ex)
                    {
                        // A failure in either session lookup is rethrown as the exception
                        // ErrorFactory.x builds from the 'SharePoint Exception' label and
                        // ExceptionFormatter.k's text of the original.
                        throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(ex));
                    }
                }
                string listName = Row.vR("list");
                flag = StringHelper.hY(listName);
                if (!flag)
                {
                    // 'table' keeps the list name as given, before 'list' may be replaced by the
                    // internal table name.
                    Row.bl("table", listName);
                    try
                    {
                        ClientSession listSession = new ClientSession(Connection.TD((string) null, (string) null, (string) null));
                        // When the session does not know the list, 'list' stays as given and
                        // 'ListDisplayName' is not set.
                        flag = !listSession.C(listName.ToLower());
                        if (!flag)
                        {
                            Row.bl("list", listSession.Oc(listName.ToLower(), "internaltablename"));
                            Row.bl("ListDisplayName", listName);
                        }
                    }
                    catch (Exception ex2)
                    {
                        throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(ex2));
                    }
                }
                // Checked only after both lookups, so a failing lookup surfaces before this
                // missing-input error.
                flag = !StringHelper.hY(context.YY("operationname"));
                if (!flag)
                {
                    throw ErrorFactory.x("SharePointException", "The input, '{0}' must be specified.", "operationname");
                }
                // 'nextpage' carries the incoming 'rows@next' into the operation about to run.
                Row.bl("nextpage", Row.vR("rows@next"));
                // Receives 'list' after the rewrite above, so columns are looked up by the
                // internal table name whenever the session knew the list.
                ApplyColumnValues(Row.vR("list"), Row);
                // Emptied before the run; this class's own ReceiveRow does not add to Rows.
                this.Rows.Clear();
                ((IOperationRunner) (object) context).Re(CreateOperation(operationName), Row, (IFeedCallback) this);
                // lastPageNumber changes only when Query, d() and d().x() are all non-null, and
                // only after Re has returned. Otherwise it keeps its previous value, which is -1
                // on a fresh instance.
                flag = Query == null || Query.d() == null || Query.d().x() == null;
                if (!flag)
                {
                    lastPageNumber = Query.d().C();
                }
            }
        }

        public string GetSourceName()
        {
            string name = "";
            return name;
        }

        /// <summary>
        /// Calls Request.hs() for every row, whether or not a paging value was forwarded.
        /// </summary>
        public void ReceiveRow(BatchPart row)
        {
            bool flag = StringHelper.hY(row.vR("nextpage"));
            if (!flag)
            {
                // The value is withheld only when Lh returns exactly two parts and PL of the
                // second part equals lastPageNumber. With one part, three parts, or a mismatched
                // number, it is passed to bA under 'rows@next'. While lastPageNumber is -1, only a
                // second part that PL turns into -1 is withheld.
                string[] parts = StringHelper.Lh(row.vR("nextpage"), "\n");
                flag = parts.Length == 2 && StringHelper.PL(parts[1]) == lastPageNumber;
                if (!flag)
                {
                    Request.bA("rows@next", row.vR("nextpage"));
                }
            }
            Request.hs();
        }

        /// <summary>
        /// Writes values for the list's columns into values, which is Row in Process, keyed by each
        /// column's internal name. Columns named in the comma-separated text from
        /// ServerEditionResolver.a get ''. Others get whatever Capabilities.sp finds among the
        /// selected query columns, and columns with no value are left alone.
        /// </summary>
        private void ApplyColumnValues(string listName, BatchPart values)
        {
            // Returns without writing when Query is null or when both Z() and pp() are null.
            // Either one being non-null is enough to continue.
            bool flag = Query == null || Query.Z() == null && Query.pp() == null;
            if (!flag)
            {
                string str = ServerEditionResolver.a(Query.p()).ToLower();
                // The text is lowercased before splitting, so its entries are compared against
                // columnName.ToLower() below regardless of their original case.
                ValueList<string> clearedColumns = StringHelper.QB(StringUtil.y(str, ","));
                ColumnDefinition[] columns = Capabilities.n((IDataContext) Connection, (string) null, (string) null, listName);
                ColumnSet<ColumnInfo> selectedColumns = Query.p().Xb();
                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnDefinition column = columns[i];
                    string columnName = column.k();
                    // Columns for which t() is true are skipped and neither cleared nor set.
                    flag = column.t();
                    if (!flag)
                    {
                        string value = Capabilities.sp(selectedColumns, columnName);
                        // Falls back to the display name when hY flags 'internalcolumnname'.
                        string internalName = StringHelper.hY(column.jm("internalcolumnname")) ? columnName : column.jm("internalcolumnname");
                        // Being listed wins over any selected value. For a column 'Title' with
                        // internal name 'Title0', when 'title' is among the entries, 'Title0' is
                        // set to '' even if a value for Title was selected.
                        flag = clearedColumns.IndexOf(columnName.ToLower()) == -1;
                        if (!flag)
                        {
                            values.bl(internalName, "");
                        }
                        else
                        {
                            // A null value leaves any existing entry untouched, so Row keeps what
                            // earlier steps put there under that key.
                            flag = value == null;
                            if (!flag)
                            {
                                values.bl(internalName, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the session's tables in index order. It returns the 'internaltablename' of the
        /// first table that IsDocumentLibrary accepts and whose 'libraryPathValue' Ko matches
        /// against libraryPath, and null when no table qualifies.
        /// </summary>
        private string FindTableNameByPath(ClientSession session, string libraryPath)
        {
            for (int i = 0; i < session.G(); i++)
            {
                BatchRequest table = session.k(i);
                bool flag = !BulkOperationBase.IsDocumentLibrary(table) || !StringHelper.Ko(table.jm("libraryPathValue"), libraryPath);
                if (!flag)
                {
                    return table.jm("internaltablename");
                }
            }
            return null;
        }

        /// <summary>
        /// Holds -1 until Process records a value after an operation run, and keeps that value
        /// across later Process calls on the same instance.
        /// </summary>
        private int lastPageNumber = -1;
    }
}
