/*
 * Runs a named SharePoint operation. HF prepares Parameters by resolving a library input, which
 * may carry a subfolder after the first '/', and a list input against the tables St reports. It
 * then builds the procedure for operationname with CreateOperation and runs it with itself as the
 * callback. Rows the procedure pushes land in Results through Hd. PushResults copies each one into
 * a row from the context and passes its nextpage value as rows@next, stopping once a page number
 * in that token equals the query limit.
 */
using System;

namespace bratania
{
	#region spsUpdate
    internal class SpsExecuteOperation : SpsUniversalProcedure, SS, Um
    {
        /// <summary>
        /// Holds the query's limit, or -1 when the query sets none.
        /// </summary>
        private int limit = -1;

        /// <summary>
        /// Maps each supported operationname to a new procedure instance, so every call returns a
        /// fresh object. Matching uses string.Equals, so it is exact and case-sensitive, and a
        /// differently cased name is rejected with ilc.
        /// </summary>
        public static SS CreateOperation(string operationName)
        {
            SS operation = null;
            // A null operationName throws here, because Equals is called on it before any mapping
            // is tried.
            if (operationName.Equals("spsListDocuments"))
            {
                operation = new itU();
            }
            else if (operationName.Equals("spsListItems"))
            {
                operation = new itd();
            }
            else if (operationName.Equals("spsAddFolder"))
            {
                operation = new ifO();
            }
            else if (operationName.Equals("spsDescribeList"))
            {
                operation = new itk();
            }
            else if (operationName.Equals("spsListLists"))
            {
                operation = new itw();
            }
            else if (operationName.Equals("spsListRoles"))
            {
                operation = new iXi();
            }
            else if (operationName.Equals("spsAddRoles"))
            {
                operation = new ife();
            }
            else if (operationName.Equals("spsUpdateRole"))
            {
                operation = new iXO();
            }
            else if (operationName.Equals("spsDeleteRole"))
            {
                operation = new itP();
            }
            else if (operationName.Equals("spsUpdateItem"))
            {
                operation = new iXk();
            }
            else if (operationName.Equals("spsUploadDocument"))
            {
                operation = new iXQ();
            }
            else if (operationName.Equals("spsDownloadDocument"))
            {
                operation = new itg();
            }
            else if (operationName.Equals("spsCheckInDocument"))
            {
                operation = new ift();
            }
            else if (operationName.Equals("spsCheckOutDocument"))
            {
                operation = new ifX();
            }
            else if (operationName.Equals("spsCopyDocument"))
            {
                operation = new ifw();
            }
            else if (operationName.Equals("spsDeleteDocument"))
            {
                operation = new itB();
            }
            else if (operationName.Equals("spsListUsers"))
            {
                operation = new iXl();
            }
            else if (operationName.Equals("spsAddUsersToGroup"))
            {
                operation = new ifS();
            }
            else if (operationName.Equals("spsAddUsersToRole"))
            {
                operation = new ifd();
            }
            else if (operationName.Equals("spsUpdateUser"))
            {
                operation = new iXg();
            }
            else if (operationName.Equals("spsDeleteUser"))
            {
                operation = new itV();
            }
            else if (operationName.Equals("spsDeleteUserFromGroup"))
            {
                operation = new itc();
            }
            else if (operationName.Equals("spsDeleteUserFromRole"))
            {
                operation = new itN();
            }
            else if (operationName.Equals("spsAddAttachment"))
            {
                operation = new ifk();
            }
            else if (operationName.Equals("spsListAttachments"))
            {
                operation = new itS();
            }
            else if (operationName.Equals("spsDeleteAttachment"))
            {
                operation = new iti();
            }
            else if (operationName.Equals("spsDiscardCheckOutDocument"))
            {
                operation = new itO();
            }
            else if (operationName.Equals("spsListVersions"))
            {
                operation = new iXV();
            }
            else if (operationName.Equals("spsGetOnlineCookie"))
            {
                operation = new itQ();
            }
            else if (operationName.Equals("spsListGroups"))
            {
                operation = new itf();
            }
            else if (operationName.Equals("spsAddGroups"))
            {
                operation = new ifg();
            }
            else if (operationName.Equals("spsUpdateGroup"))
            {
                operation = new iXm();
            }
            else if (operationName.Equals("spsDeleteGroup"))
            {
                operation = new ity();
            }
            else
            {
                // Unmapped names fail here with ilc naming the operation, so the method never
                // returns null.
                throw new ilc("operation", "The operation [" + operationName + "] has not been mapped.");
            }

            return operation;
        }


        public void HF(ilr context)
        {
            base.Initialize(context);

            iyw languageService = (iyw)context.Sn("language.service");
            iVc query = languageService.nq("_query");
            iVc connection = languageService.nq("_connection");

            // A missing library is treated as empty, which skips the library lookup below.
            string library = (context.Sg("library") == null ? "" : context.Sg("library"));
            string subFolder = "";
            // A library such as 'Docs/Sub/Deep' is split at its first '/': library becomes 'Docs'
            // and subFolder 'Sub/Deep'. A slash at index 0 or as the last character leaves the
            // value unsplit.
            if (library.IndexOf("/") > 0 && library.IndexOf("/") < (library.Length - 1))
            {
                subFolder = imB.B(library, library.IndexOf("/") + 1);
                library = imB.B(library, 0, library.IndexOf("/"));
            }

            // Results is reused as the lookup buffer, so it is cleared before St runs.
            if (!iOc.UM(library))
            {
                //retrieve the information for the actual library
                this.Parameters.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                this.Results.Clear();
                ((ill)(object)context).YU(new St(), this.Parameters, this);
                for (int i = 0; i < this.Results.V(); i++)
                {
                    ilJ table = (ilJ)this.Results.V(i);
                    string tableName = table.r("tablename");
                    // The match is case-insensitive, and the loop stops at the first table with
                    // that name whether or not it is a document library.
                    if (tableName.ToLower().Equals(library.ToLower()))
                    {
                        // Only document libraries that have a defaultviewurl get their library
                        // parameter rewritten.
                        if ("DocumentLibrary".Equals(table.r("basetemplate")) && !iOc.UM(table.r("defaultviewurl")))
                        {
                            string viewUrl = table.r("defaultviewurl");
                            // The library name is derived from the default view URL before
                            // '/Forms' and reduced to the segment after its last '/'. The
                            // subFolder split off earlier is then appended again.
                            if (viewUrl.IndexOf("/Forms/") > 0)
                            {
                                library = imB.B(viewUrl, 1, viewUrl.IndexOf("/Forms"));
                                if (library.IndexOf("/") > -1 && !library.EndsWith("/"))
                                {
                                    library = imB.B(library, library.LastIndexOf("/") + 1);
                                }
                                if (subFolder.Length > 0)
                                {
                                    library = library + "/" + subFolder;
                                }
                                this.Parameters.SetAttr("library", library);
                            }
                        }
                        break;
                    }
                }
            }

            // A list input is matched the same way, but only its internaltablename is kept, as
            // list.
            string list = context.Sg("list");
            if (!iOc.UM(list))
            {
                this.Parameters.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                this.Parameters.SetAttr("table", list);
                this.Results.Clear();
                ((ill)(object)context).YU(new St(), this.Parameters, this);
                for (int i = 0; i < this.Results.V(); i++)
                {
                    ilJ table = (ilJ)this.Results.V(i);
                    if (table.r("tablename").ToLower().Equals(list.ToLower()))
                    {
                        this.Parameters.SetAttr("list", table.r("internaltablename"));
                        break;
                    }
                }
            }

            string operationName = context.Sg("operationname");
            // nextpage is taken from rows@next, which lets a caller pass back the token
            // PushResults handed to Context.gv on the previous call.
            this.Parameters.SetAttr("nextpage", this.Parameters.GetAttr("rows@next"));

            //call the internal procedure
            this.Results.Clear();
            ((ill)(object)context).YU(CreateOperation(operationName), this.Parameters, this);

            // The limit is read after the operation has run and is used only by PushResults.
            if (query != null && !iOc.UM(query.GetAttr("limit")))
            {
                this.limit = iOc.Uy(query.GetAttr("limit"));
            }

            this.PushResults();
        }

        /// <summary>
        /// Copies each result's values into a row from Context.nY() and calls Context.nL(). When
        /// iOc.dg splits nextpage on '\n' into exactly two parts and the second part's number from
        /// iOc.Uy equals limit, the loop ends after that row's nL() and before rows@next is set for
        /// it.
        /// </summary>
        public void PushResults()
        {
            for (int i = 0; i < this.Results.V(); i++)
            {
                ilJ result = (ilJ)this.Results.V(i);
                ilJ row = ((iVN)(object)this.Context.nY()).s();
                row.A(result.B());
                if (!iOc.UM(result.r("nextpage")))
                {
                    string[] pageParts = iOc.dg(result.r("nextpage"), "\n");
                    if (pageParts.Length == 2)
                    {
                        int pageNumber = iOc.Uy(pageParts[1]);
                        if (pageNumber == this.limit)
                        {
                            this.Context.nL();
                            break;
                        }
                    }
                }
                this.Context.gv("rows@next", result.r("nextpage"));
                this.Context.nL();
            }
        }

        /// <summary>
        /// Returns the rsb:info block: operationname is required, and inputs and outputs otherwise
        /// vary by operation.
        /// </summary>
        public string gc()
        {
            imP info = new imP();
            info.Sc("<rsb:info                     desc='Executes a stored procedure.'>");
            info.Sc("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            info.Sc("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Sc("<output name='id'             desc='Id of the returned entity.' />");
            info.Sc("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Sc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        /// <summary>
        /// Appends each item pushed by the called procedure, converted by s(), to Results for
        /// PushResults.
        /// </summary>
        public void Hd(iVc item)
        {
            ilJ row = ((iVN)(object)item).s();
            this.Results.Add(row);
        }
    }
	#endregion
}
