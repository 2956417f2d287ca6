/*
 * Runs a named SharePoint operation and pushes its rows to the output. CreateOperation maps an
 * operation name such as 'spsListItems' to a new activity object. Execute prepares Request and
 * rewrites a 'library' input that names a document library into the folder name taken from its
 * default view URL. It also resolves a 'list' display name to its internal name, then executes the
 * chosen activity with this object as the row receiver. Each step clears Rows first because
 * HandleRow appends to it, and ProcessPaging then copies the final Rows into output rows.
 */
using System;

namespace SharePointProvider
{
    /// <summary>
    /// <code>OperationRunner</code> implements the ListLists, ListDocuments, ListUsers, and ListRoles
    /// operations on a <code>Connection</code>.
    /// </summary>
    class OperationRunner : SharePointOperation, ActivityBase, IMetadataProvider
    {
        /// <summary>
        /// Returns the <code>ActivityBase</code> object
        /// for the incoming operation.
        /// </summary>
        /// <param name="opname">The operation.</param>
        /// <returns>The <code>ActivityBase</code> for the operation, or <code>null</code> if
        /// one does not exist based on the operation name.</returns>
        public static ActivityBase CreateOperation(string opname)
        {
            // Matching is exact and case-sensitive. Any name not listed throws, so the method
            // never returns null, and a null name fails at the first Equals call.
            ActivityBase hret = null;
            if (opname.Equals("spsListDocuments"))
            {
                hret = new LibraryItemsOperation();
            }
            else if (opname.Equals("spsListItems"))
            {
                hret = new ListItemsOperation();
            }
            else if (opname.Equals("spsAddFolder"))
            {
                hret = new AddFolderAction();
            }
            else if (opname.Equals("spsDescribeList"))
            {
                hret = new ListColumnsAction();
            }
            else if (opname.Equals("spsListLists"))
            {
                hret = new ListsOperation();
            }
            else if (opname.Equals("spsListRoles"))
            {
                hret = new RolesOperation();
            }
            else if (opname.Equals("spsAddRoles"))
            {
                hret = new AddRolesAction();
            }
            else if (opname.Equals("spsUpdateRole"))
            {
                hret = new UpdateRoleAction();
            }
            else if (opname.Equals("spsDeleteRole"))
            {
                hret = new DeleteRoleNamedAction();
            }
            else if (opname.Equals("spsUpdateItem"))
            {
                hret = new UpdateItemCall();
            }
            else if (opname.Equals("spsUploadDocument"))
            {
                hret = new UploadDocumentAction();
            }
            else if (opname.Equals("spsDownloadDocument"))
            {
                hret = new DownloadDocumentAction();
            }
            else if (opname.Equals("spsCheckInDocument"))
            {
                hret = new CheckInDocumentAction();
            }
            else if (opname.Equals("spsCheckOutDocument"))
            {
                hret = new CheckOutDocument();
            }
            else if (opname.Equals("spsCopyDocument"))
            {
                hret = new CopyDocument();
            }
            else if (opname.Equals("spsDeleteDocument"))
            {
                hret = new DeleteDocumentAction();
            }
            else if (opname.Equals("spsListUsers"))
            {
                hret = new UsersOperation();
            }
            else if (opname.Equals("spsAddUsersToGroup"))
            {
                hret = new AddUsersToGroupAction();
            }
            else if (opname.Equals("spsAddUsersToRole"))
            {
                hret = new AddUsersToRoleAction();
            }
            else if (opname.Equals("spsUpdateUser"))
            {
                hret = new UpdateUserAction();
            }
            else if (opname.Equals("spsDeleteUser"))
            {
                hret = new DeleteUserAction();
            }
            else if (opname.Equals("spsDeleteUserFromGroup"))
            {
                hret = new RemoveUserFromGroupAction();
            }
            else if (opname.Equals("spsDeleteUserFromRole"))
            {
                hret = new RemoveUserFromRoleAction();
            }
            else if (opname.Equals("spsAddAttachment"))
            {
                hret = new AddAttachmentAction();
            }
            else if (opname.Equals("spsListAttachments"))
            {
                hret = new AttachmentsOperation();
            }
            else if (opname.Equals("spsDeleteAttachment"))
            {
                hret = new DeleteAttachmentAction();
            }
            else if (opname.Equals("spsDiscardCheckOutDocument"))
            {
                hret = new DiscardCheckOutAction();
            }
            else if (opname.Equals("spsListVersions"))
            {
                hret = new VersionsOperation();
            }
            else if (opname.Equals("spsGetOnlineCookie"))
            {
                hret = new CookieQuery();
            }
            else if (opname.Equals("spsListGroups"))
            {
                hret = new GroupsOperation();
            }
            else if (opname.Equals("spsAddGroups"))
            {
                hret = new AddGroupsAction();
            }
            else if (opname.Equals("spsUpdateGroup"))
            {
                hret = new UpdateGroupAction();
            }
            else if (opname.Equals("spsDeleteGroup"))
            {
                hret = new DeleteRoleAction();
            }
            else
            {
                throw new ErrorBase("operation", "The operation [" + opname + "] has not been mapped.");
            }
            return hret;
        }

        // The maximum results to return.
        private int maxResults = -1;
        
        public void Execute(ActivityContext context)
        {
            // Sets Context and Request, which every later step and ProcessPaging rely on.
            Initialize(context);
            ILanguageService lservice = (ILanguageService)context.GetService("language.service");
            IRequestParams query = lservice.GetScope("_query");
            IRequestParams qGlobal = lservice.GetScope("_connection");
            // A missing library input becomes empty, which skips the library lookup below.
            string tempListname = context.GetValue("library") == null ?
                    "" : context.GetValue("library");
            string rpath = "";

            // Splits 'Lib/sub/path' into list 'Lib' and rpath 'sub/path'. A slash at position 0 or
            // at the end leaves the value whole, so 'Lib/' stays 'Lib/'.
            if (tempListname.IndexOf("/") > 0 &&
                tempListname.IndexOf("/") < (tempListname.Length - 1))
            {
                rpath = tempListname.Substring(tempListname.IndexOf("/") + 1);
                tempListname = tempListname.Substring(0, tempListname.IndexOf("/"));
            }

            // Determine if the library is actually a defaultviewurl.
            if (!PlatformHelper.IsEmpty(tempListname))
            {
                this.Request.Set("connectionobject", qGlobal.Get("connectionobject"));

                // Cleared because HandleRow appends every list returned by the lookup to Rows.
                Rows.Clear();
                ((ICommandHost)context).Execute(new ListTableVisitor(), this.Request, this);
                for (int j = 0; j < Rows.Size(); j++)
                {
                    IRow list = (IRow)Rows.Get(j);
                    string name = list.Get("tablename");
                    if (name.ToLower().Equals(tempListname.ToLower()))
                    {
                        // Only a document library with a default view URL is rewritten; any other
                        // matching list leaves the library value in Request as it was.
                        if ("DocumentLibrary".Equals(list.Get("basetemplate")) &&
                                !(PlatformHelper.IsEmpty(list.Get("defaultviewurl"))))
                        {
                            string durl = list.Get("defaultviewurl");
                            // Takes the text between the first character and '/Forms', then keeps
                            // its last segment. '/sites/a/Shared Documents/Forms/AllItems.aspx'
                            // gives 'sites/a/Shared Documents' and then 'Shared Documents', and
                            // any rpath split off above is appended back after a slash.
                            if (durl.IndexOf("/Forms/") > 0)
                            {
                                // Each forms directory is represented by 
                                // a virtual table.
                                tempListname = durl.Substring(1, durl.IndexOf("/Forms") - 1);
                                if (tempListname.IndexOf("/") > -1
                                         && !tempListname.EndsWith("/"))
                                {
                                    tempListname = tempListname.Substring(
                                            tempListname.LastIndexOf("/") + 1);
                                }
                                if (rpath.Length > 0)
                                {
                                    tempListname = tempListname + "/" + rpath;
                                }
                                this.Request.Set("library", tempListname);
                            }
                        } // defaultviewurl != null && !.equals("")
                        // Stops at the first name match, whether or not that list was rewritten.
                        break;
                    }
                } // for
            } // isEmpty(library)

            // Determine if the /listname/filepath contains the actual list name.
            string listname = context.GetValue("list");
            if (!(PlatformHelper.IsEmpty(listname)))
            {
                this.Request.Set("connectionobject", qGlobal.Get("connectionobject"));
                // The 'table' value set here stays in Request, so the operation executed below
                // also sees it.
                this.Request.Set("table", listname);
                Rows.Clear();
                ((ICommandHost)context).Execute(new ListTableVisitor(), this.Request, this);

                // The first case-insensitive match sets 'list' to the internal name; with no
                // match, 'list' keeps whatever value Request already had.
                for (int fgf = 0; fgf < Rows.Size(); fgf++)
                {
                    IRow list = (IRow)Rows.Get(fgf);
                    if (list.Get("tablename").ToLower().Equals(listname.ToLower()))
                    {
                        this.Request.Set("list", list.Get("internaltablename"));
                        break;
                    }//if
                }//for
            }//if

            // Execute the operation.
            string stage = context.GetValue("operationname");
            // Passes the paging token from the 'rows@next' input to the operation as 'nextpage'.
            this.Request.Set("nextpage", this.Request.Get("rows@next"));
            Rows.Clear();
            ((ICommandHost)context).Execute(OperationRunner.CreateOperation(stage), this.Request, this);

            // The limit is read after the operation has run and is used only by ProcessPaging;
            // with no limit, maxResults stays -1 and never matches.
            if (query != null && !(PlatformHelper.IsEmpty(query.Get("limit"))))
            {
                this.maxResults = (int)PlatformHelper.ParseInt(query.Get("limit"));
            }

            // Populate the output store.
            ProcessPaging();
        }

        /// <summary>
        /// Populate the output store.
        /// </summary>
        public void ProcessPaging()
        {
            // Each entry in Rows is copied into a row taken from the context's current row, its
            // nextpage value is set as the 'rows@next' output, and the row is pushed. A nextpage
            // of two newline-separated parts whose second part equals maxResults, such as
            // 'token\n100' with limit 100, pushes that row without setting rows@next here and ends
            // the loop, so later rows are dropped.
            for (int fsk = 0; fsk < Rows.Size(); fsk++)
            {
                IRow cur = (IRow)Rows.Get(fsk);
                IRow mk = ((IRowFactory)Context.CurrentRow()).ToRow();
                mk.CopyFrom(cur.GetValues());
                if (!PlatformHelper.IsEmpty(cur.Get("nextpage")))
                {
                    string[] sp = PlatformHelper.Split(cur.Get("nextpage"), "\n");
                    if (sp.Length == 2)
                    {
                        int iii = (int)PlatformHelper.ParseInt(sp[1]);
                        if (iii == maxResults)
                        {
                            Context.PushRow();
                            break;
                        }
                    }
                }
                // Add the URL to the column.

                Context.SetOutput("rows@next", cur.Get("nextpage"));
                Context.PushRow();
            }
        }

        // Metadata operation overrides.
        public string GetDescription()
        {
            // Returns the metadata markup for this operation; operationname is the only input
            // marked required.
            CamlBuilder x = new CamlBuilder();
            x.Append("<rsb:info                     desc='Executes a stored procedure.'>");
            x.Append("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            x.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            x.Append("<output name='id'             desc='Id of the returned entity.' />");
            x.Append("<output name='*'              desc='Entities may be returned with many values.' />");
            x.Append("</rsb:info>");
            return x.ToString();
        }

        /// <summary>
        /// Receiver for rows from every activity run with this object; rows accumulate in Rows
        /// until a caller clears it.
        /// </summary>
        public void HandleRow(IRequestParams qj)
        {
            IRow cur = ((IRowFactory)qj).ToRow();
            Rows.Add(cur);
        }
    }//OperationRunner
}//namespace SharePointProvider
