/*
 * Adapts table-style requests into named Google operations: each script class maps an action
 * string (Get, Post, Merge, Delete) or an Operation input to one operation name and a new
 * operation object, checks the inputs each case requires, renames inputs, and hands the operation,
 * the input set and itself to the Tpp given to tn. Each result then comes back through tZ, which
 * renames result fields and calls qV on the context stored by tn, so tn must run before tZ.
 * StoredProcedureScript picks from a fixed name list and offers two empty hooks that its
 * subclasses fill for Documents inputs and Geocode results. DelegatingProvider forwards both its
 * members to a private TRF.
 */
#region

using System;
using System.ComponentModel;
using System.Data.Common;

#endregion

namespace rgo150m
{
    #region

    #endregion

    /// <summary>
    /// Handles the Documents table: tn turns the action into a Documents operation with its inputs,
    /// and tZ reshapes each returned entry using the field-name arrays below.
    /// </summary>
    internal class GoogleDocumentsScript : az, Hw

    {
        /// <summary>
        /// Set by tn and read by tZ, which calls qV on it; it stays null until tn has run once.
        /// </summary>
        protected internal Tpp context;
        /// <summary>
        /// Reset to an empty string at the start of every tn call and then set to the chosen
        /// operation's name; a call that throws leaves it empty or holding the name set before the
        /// failing check.
        /// </summary>
        protected internal string operationName;
        /// <summary>
        /// Replaced by a new instance on each accepted branch of tn and passed to wg.
        /// </summary>
        protected internal az operation;

        /// <summary>
        /// Returns the same fixed rsb:info description on every call; nothing in it depends on the
        /// request.
        /// </summary>
        public string tO()
        {
            TuY TuYObj = new TuY();
            TuYObj.SK("<rsb:info                     desc='Perform an operation on Google Documents.'>");
            TuYObj.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
            TuYObj.SK("<output name='id'             desc='Id of the returned entity.' />");
            TuYObj.SK("<output name='*'              desc='Entities may be returned with many values.' />");
            TuYObj.SK("</rsb:info>");

            string XmlInfoString = TuYObj.ToString();

            return XmlInfoString;
        }

        /// <summary>
        /// Result field names paired by position with sourceNames below, e.g. author_name with
        /// AuthorName and kind with DocumentType; both arrays have five entries and are passed
        /// together to TRO.j in tZ.
        /// </summary>
        protected internal string[] columnNames = new[]
            {"AuthorName", "AuthorEmail", "DocumentType", "LastModifiedByName", "LastModifiedByEmail"};

        protected internal string[] sourceNames = new[]
            {"author_name", "author_email", "kind", "lastmodifiedby_name", "lastmodifiedby_email"};

        /// <summary>
        /// Single-entry pair, label with Labels, given to TRO.T on the input side in tn and to
        /// TRO.c on the result side in tZ.
        /// </summary>
        protected internal string[] labelSourceNames = new[] {"label"};
        protected internal string[] labelColumnNames = new[] {"Labels"};

        /// <summary>
        /// Builds the input set pc1 from sp, chooses an operation from the action string, checks
        /// and renames inputs, then hands everything to wg; every rejected case throws a
        /// DocumentsException before wg is reached.
        /// </summary>
        public void tn(Tpp sp)
        {
            operationName = "";
            context = sp;
            TMY pc1 = sp.qt();
            pc1.YM(sp.qw());

            // Compared with Equals, so the match is case-sensitive, and a null action throws
            // NullReferenceException at the first comparison rather than reaching the
            // unsupported-action branch.
            string action = sp.qC("action");

            TRp.N(sp, pc1);

            // Passes the names maxresults, query and orderby under the Documents label; this runs
            // for every action, before the branch below.
            TRz.e(sp, pc1, "Documents", new[] {"maxresults", "query", "orderby"});

            if (action.Equals("Get"))
            {
                operationName = "googleDocsListDocs";
                operation = new DTu();
                // DocumentType is copied to doctype only when TIw.Ou is false for it.
                if (!TIw.Ou(pc1.Yf("DocumentType")))
                    pc1.JP("doctype", pc1.Yf("DocumentType"));

                // Listing refuses an Id input and points the caller to DownloadDocument or a title
                // search instead.
                if (!TIw.Ou(pc1.Yf("Id")))
                {
                    throw DTg.k("DocumentsException",
                        "You cannot list a document by Id. If you want to download a document, please use the DownloadDocument stored procedure. If you are searching for a specific document, you can search by title.",
                        new object[0]);

                }

            }
            else if (action.Equals("Post"))
            {
                operationName = "googleDocsCreate";
                operation = new DTM();
                // A new document needs a Title; when present it is copied to the name input, and
                // DocumentType, when present, to type.
                if (TIw.Ou(pc1.Yf("Title")))
                {
                    throw DTg.k("DocumentsException", "You must specify a title for the new document.",
                        new object[0]);
                }
                else
                    pc1.JP("name", pc1.Yf("Title"));

                if (!TIw.Ou(pc1.Yf("DocumentType")))
                    pc1.JP("type", pc1.Yf("DocumentType"));

            }
            else if (action.Equals("Merge"))
            {
                // Rename needs Title, Id and ETag, checked in that order, so a request lacking all
                // three reports the title message first; the operation is created only after all
                // three checks pass.
                if (TIw.Ou(pc1.Yf("Title")))
                {
                    throw DTg.k("DocumentsException", "You must specify a title to rename the document.",
                        new object[0]);
                }
                else
                    pc1.JP("newname", pc1.Yf("title"));

                if (TIw.Ou(pc1.Yf("Id")))
                {
                    throw DTg.k("DocumentsException", "You must specify a document Id.", new object[0]);
                }

                if (TIw.Ou(pc1.Yf("ETag")))
                {
                    throw DTg.k("DocumentsException", "You must specify a document ETag.", new object[0]);
                }

                operationName = "googleDocsRename";
                operation = new DTS();

            }
            else if (action.Equals("Delete"))
            {
                operationName = "googleDocsDelete";
                operation = new DTv();

                // Delete accepts either Id or Title: it throws only when TIw.Ou is true for both,
                // and a present Title is then also passed as name.
                if ((TIw.Ou(pc1.Yf("Id"))) && (TIw.Ou(pc1.Yf("Title"))))
                {
                    throw DTg.k("DocumentsException", "You must specify a document Id.", new object[0]);
                }

                if (!(TIw.Ou(pc1.Yf("Title"))))
                    pc1.JP("name", pc1.Yf("Title"));

            }
            else
            {
                // Any other action, including a different letter case such as get, ends here.
                throw DTg.k("DocumentsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.",
                    new object[0]);
            }

            // Runs after the branch for every accepted action: a present Id is replaced by the
            // TRO.s result, with Id as the second argument.
            if (!(TIw.Ou(pc1.Yf("Id"))))
            {
                pc1.JP("Id", TRO.s(pc1.Yf("Id"), "Id"));
            }

            if (!(TIw.Ou(pc1.Yf("FolderId"))))
            {
                pc1.JP("folderid", TRO.a(pc1.Yf("FolderId")));
                pc1.JP("folderid", TIw.Oc(pc1.Yf("folderId")));
            }

            // Applies the label pairing to the inputs before the call.
            TRO.T(pc1, labelSourceNames, labelColumnNames);

            // Hands over the chosen operation, the prepared inputs and this script; tZ later
            // relies on the context saved at the start of tn.
            sp.wg(operation, pc1, this);
        }

        /// <summary>
        /// Processes one result entry: copies Id, parentid and parentname through TRO.a into Id,
        /// FolderId and FolderName when present, applies both field-name pairings, then calls qV on
        /// the stored context.
        /// </summary>
        public void tZ(TMY ec)
        {
            if (!(TIw.Ou(ec.Yf("Id"))))
            {
                ec.JP("Id", TRO.a(ec.Yf("Id")));
            }

            if (!(TIw.Ou(ec.Yf("parentid"))))
            {
                ec.JP("FolderId", TRO.a(ec.Yf("parentid")));
            }

            if (!(TIw.Ou(ec.Yf("parentname"))))
            {
                ec.JP("FolderName", TRO.a(ec.Yf("parentname")));
            }
            TRO.j(ec, sourceNames, columnNames);
            TRO.c(ec, labelSourceNames, labelColumnNames);

            // Depends on the context set in tn; on an instance where tn never ran this throws
            // NullReferenceException.
            context.qV();
        }
    }

    /// <summary>
    /// Handles access control lists of documents with the same flow as the Documents script, where
    /// DocumentId names the document and Id names the list entry.
    /// </summary>
    internal class GoogleDocumentsAclScript : az, Hw

    {
        protected internal Tpp context;
        protected internal string operationName;
        protected internal az operation;

        /// <summary>
        /// Same fixed rsb:info block as the other scripts, differing only in its desc text.
        /// </summary>
        public string tO()
        {
            TuY TuYObj = new TuY();
            TuYObj.SK(
                "<rsb:info                     desc='Perform an operation on Documents action control groups.'>");
            TuYObj.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
            TuYObj.SK("<output name='id'             desc='Id of the returned entity.' />");
            TuYObj.SK("<output name='*'              desc='Entities may be returned with many values.' />");
            TuYObj.SK("</rsb:info>");

            string XmlInfoString = TuYObj.ToString();

            return XmlInfoString;
        }

        public void tn(Tpp sp)
        {
            operationName = "";
            context = sp;
            TMY pc1 = sp.qt();
            pc1.YM(sp.qw());

            string action = sp.qC("action");
            TRp.N(sp, pc1);
            // Assigned only when DocumentId is present.
            string id;

            // Get and Post need DocumentId, while Merge and Delete need Id; each check throws
            // DocumentsACLException before the operation is created.
            if (action.Equals("Get"))
            {
                if (TIw.Ou(pc1.Yf("DocumentId")))
                {
                    throw DTg.k("DocumentsACLException",
                        "You must specify a document Id for the document or folder you are trying to get access control lists for.",
                        new object[0]);
                }

                operationName = "googleDocsACLList";
                operation = new DTp();

            }
            else if (action.Equals("Post"))
            {
                if (TIw.Ou(pc1.Yf("DocumentId")))
                {
                    throw DTg.k("DocumentsACLException",
                        "You must specify a document Id for the document or folder you are trying to get access control lists for.",
                        new object[0]);
                }

                operationName = "googleDocsACLAdd";
                operation = new DTL();

            }
            else if (action.Equals("Merge"))
            {
                if (TIw.Ou(pc1.Yf("Id")))
                {
                    throw DTg.k("DocumentsACLException",
                        "You must specify a document Id for the document or folder you are trying to add an access control list for.",
                        new object[0]);
                }

                operationName = "googleDocsACLUpdate";
                operation = new DTJ();

            }
            else if (action.Equals("Delete"))
            {
                if (TIw.Ou(pc1.Yf("Id")))
                {
                    throw DTg.k("DocumentsACLException",
                        "You must specify a document Id for the document or folder you are trying to add an access control list for.",
                        new object[0]);
                }

                operationName = "googleDocsACLDelete";
                operation = new DTe();

            }
            else
            {
                throw DTg.k("DocumentsACLException",
                    "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.",
                    new object[0]);
            }

            // After the branch, Id is copied to aclid, and DocumentId, passed through TRO.s with
            // Id, to id; both copies run for every accepted action whose source value is present.
            if (!(TIw.Ou(pc1.Yf("Id"))))
            {
                pc1.JP("aclid", pc1.Yf("Id"));
            }

            if (!(TIw.Ou(pc1.Yf("DocumentId"))))
            {
                id = TRO.s(pc1.Yf("DocumentId"), "Id");
                pc1.JP("id", id);
            }
            sp.wg(operation, pc1, this);
        }

        /// <summary>
        /// Copies aclid back to Id and takes DocumentId from the request held in context rather
        /// than from the entry, then calls qV.
        /// </summary>
        public void tZ(TMY ec)
        {
            if (!(TIw.Ou(ec.Yf("aclid"))))
            {
                ec.JP("Id", ec.Yf("aclid"));
            }

            if (!(TIw.Ou(context.qC("DocumentId"))))
            {
                ec.JP("DocumentId", TRO.a(context.qC("DocumentId")));
            }

            context.qV();
        }
    }

    /// <summary>
    /// Runs a procedure chosen by name: tn looks up the Operation input among fourteen fixed names,
    /// creates the matching operation, then runs TRp.N, the PrepareParameters hook and wg in that
    /// order; tZ runs the ProcessResult hook before qV.
    /// </summary>
    internal class StoredProcedureScript : az, Hw

    {
        protected internal az operation;
        protected internal string operationName;
        protected internal Tpp context;

        public string tO()
        {
            TuY TuYObj = new TuY();
            TuYObj.SK("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
            TuYObj.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
            TuYObj.SK("<output name='id'             desc='Id of the returned entity.' />");
            TuYObj.SK("<output name='*'              desc='Entities may be returned with many values.' />");
            TuYObj.SK("</rsb:info>");

            string XmlInfoString = TuYObj.ToString();

            return XmlInfoString;
        }

        public void tn(Tpp sp)
        {
            operationName = "";
            this.context = sp;
            TMY pc1 = sp.qt();
            pc1.YM(sp.qw());

            // Unlike the table scripts, the name comes straight from the Operation input; each
            // name below is tested with Tup.G and the first match creates its operation.
            operationName = sp.qC("Operation");

            if (Tup.G(operationName, "googleauthGetOAuthAccessToken"))
            {
                operation = new DKF();

            }
            else if (Tup.G(operationName, "googlecalColorGet"))
            {
                operation = new DBv();

            }
            else if (Tup.G(operationName, "googleDataDelete"))
            {
                operation = new Dcz();

            }
            else if (Tup.G(operationName, "googledriveDownloadFile"))
            {
                operation = new DKM();

            }
            else if (Tup.G(operationName, "googleDistance"))
            {
                operation = new DTK();

            }
            else if (Tup.G(operationName, "googleGeocode"))
            {
                operation = new DTI();

            }
            else if (Tup.G(operationName, "googleauthGetOAuthAuthorizationURL"))
            {
                operation = new DKa();

            }
            else if (Tup.G(operationName, "googleTalkBuddies"))
            {
                operation = new DDI();

            }
            else if (Tup.G(operationName, "googleSearchWeb"))
            {
                operation = new DDT();
            }
            else if (Tup.G(operationName, "googleDataSearch"))
            {
                operation = new DTT();
            }
            else if (Tup.G(operationName, "googleTalkSend"))
            {
                operation = new DDN();
            }
            else if (Tup.G(operationName, "googleContactList"))
            {
                operation = new DcO();
            }
            else if (Tup.G(operationName, "googleDataUpdate"))
            {
                operation = new DTD();
            }
            else if (Tup.G(operationName, "googledriveUploadFile"))
            {
                operation = new DKg();
            }
            else
            {
                // An unmatched name throws before any input is prepared, with the name passed as
                // the {0} argument.
                throw DTg.k("StoredProceduresException", "The operation '{0}' defined in the script cannot be found.",
                    new object[] {operationName});
            }

            // Runs only after an operation has been chosen, so an unknown name never reaches it,
            // and PrepareParameters sees pc1 after this step.
            TRp.N(sp, pc1);

            PrepareParameters(pc1);

            sp.wg(operation, pc1, this);
        }

        /// <summary>
        /// Hook first, then qV, so changes a subclass makes to the entry are done before qV is
        /// called.
        /// </summary>
        public void tZ(TMY ec)
        {
            ProcessResult(ec);
            context.qV();
        }

        /// <summary>
        /// Empty here; subclasses override it to rename result fields before qV is called.
        /// </summary>
        protected internal virtual void ProcessResult(TMY ec)
        {
        }

        /// <summary>
        /// Empty here; subclasses override it to adjust inputs after TRp.N and before wg.
        /// </summary>
        protected internal virtual void PrepareParameters(TMY pc2)
        {
        }
    }

    /// <summary>
    /// Documents procedures: adds format, Id and name inputs before the base class calls wg.
    /// </summary>
    internal class DocumentsStoredProcedureScript : StoredProcedureScript
    {
        protected internal override void PrepareParameters(TMY pc2)
        {

            if (!(TIw.Ou(pc2.Yf("DocumentType"))))
            {
                // format receives DocumentType upper-cased with the current culture, e.g. pdf
                // becomes PDF.
                pc2.JP("format", pc2.Yf("DocumentType").ToUpper());
            }
            if (!(TIw.Ou(pc2.Yf("Id"))))
            {
                // Only googleDocsExport passes Id through TRO.s; every other operation writes the
                // Id back as it was.
                if (pc2.Yf("operation").Equals("googleDocsExport"))
                {
                    pc2.JP("Id", TRO.s(pc2.Yf("Id"), "Id"));
                }
                else
                {
                    pc2.JP("Id", pc2.Yf("Id"));
                }
            }
            // Title is copied to name when present.
            if (!(TIw.Ou(pc2.Yf("Title"))))
            {
                pc2.JP("name", pc2.Yf("Title"));
            }
        }
    }

    /// <summary>
    /// Handles Drive permissions: maps actions to list, add, update and delete permission
    /// operations, carries the page token between rows@next and NextPageToken, and counts rows in
    /// tZ.
    /// </summary>
    internal class GoogleDriveAclScript : az, Hw

    {
        protected internal Tpp context;
        protected internal string operationName;
        protected internal az operation;

        public string tO()
        {
            TuY TuYObj = new TuY();
            TuYObj.SK("<rsb:info                     desc='Perform an operation on Google Drive resources.'>");
            TuYObj.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
            TuYObj.SK("<output name='id'             desc='Id of the returned entity.' />");
            TuYObj.SK("<output name='*'              desc='Entities may be returned with many values.' />");
            TuYObj.SK("</rsb:info>");

            string XmlInfoString = TuYObj.ToString();

            return XmlInfoString;
        }

        /// <summary>
        /// Counted up in tZ; when maxRows is above zero, entries after that many are skipped, and
        /// zero means no limit.
        /// </summary>
        protected internal int rowCount = 0;
        protected internal int maxRows = 0;

        public void tn(Tpp sp)
        {
            operationName = "";
            context = sp;
            TMY pc1 = sp.qt();
            pc1.YM(context.qw());

            string action = context.qC("action");
            TRp.N(context, pc1);

            TRz.e(context, pc1, "GDriveACL", new[] {"maxresults", "maxitems", "orderby"});

            // rows@next and NextPageToken are mapped into each other: here from the input to
            // NextPageToken, and in tZ from the result back to rows@next.
            if (!TIw.Ou(pc1.Yf("rows@next")))
            {
                pc1.JP("NextPageToken", pc1.Yf("rows@next"));
            }

            if (action.Equals("Get"))
            {
                operationName = "googledriveListPermissions";
                operation = new DKY();

            }
            else if (action.Equals("Post"))
            {
                // Adding needs all four of ResourceId, Role, Type and Value; it throws when TIw.Ou
                // is true for any of them. These checks read sp directly rather than pc1.
                if (!(!(TIw.Ou(sp.qC("ResourceId"))) && (!(TIw.Ou(sp.qC("Role")))) &&
                    (!(TIw.Ou(sp.qC("Type")))) && (!(TIw.Ou(sp.qC("Value"))))))
                {
                    throw DTg.k("GDriveACLException",
                        "To add a new permission, you must specify the ResourceId, Role, Type, and Value.",
                        new object[0]);
                }

                operationName = "googledriveAddPermission";
                operation = new DKL();

            }
            else if (action.Equals("Merge"))
            {
                // Update needs ResourceId, PermissionId and Type; this check throws TpY directly
                // rather than going through DTg.k.
                if (!(!(TIw.Ou(sp.qC("ResourceId"))) && (!(TIw.Ou(sp.qC("PermissionId")))) &&
                    (!(TIw.Ou(sp.qC("Type"))))))
                {
                    throw new TpY("GDriveACLException",
                        "To update a permission, you must specify the ResourceId, PermissionId, and Type.");
                }

                if (!(TIw.Ou(sp.qC("Role")) && TIw.Ou(sp.qC("Value"))))
                {
                    throw DTg.k("GDriveACLException",
                        "To add a new permission, you must specify the ResourceId, Role, Type, and Value.",
                        new object[0]);
                }
                operationName = "googledriveUpdatePermission";
                operation = new DKI();

            }
            else if (action.Equals("Delete"))
            {
                if (!(TIw.Ou(sp.qC("ResourceId")) && TIw.Ou(sp.qC("PermissionId"))))
                {
                    operationName = "googledriveDeletePermission";
                    operation = new DKp();
                }
                else
                {
                    throw DTg.k("GDriveACLException",
                        "You must specify the ResourceId and the PermissionId of the permission you wish to delete.",
                        new object[0]);
                }

            }
            sp.wg(operation, pc1, this);
        }

        /// <summary>
        /// Returns without calling qV once the row limit is reached; otherwise counts the entry,
        /// maps NextPageToken to rows@next and calls qV.
        /// </summary>
        public void tZ(TMY ec)
        {
            if ((maxRows > 0) && (rowCount >= maxRows))
            {
                return;
            }
            rowCount++;
            if (!TIw.Ou(ec.Yf("NextPageToken")))
            {
                ec.JP("rows@next", ec.Yf("NextPageToken"));
            }

            context.qV();
        }
    }

    /// <summary>
    /// Handles Drive files and folders: lists them, moves them to or from the trash, deletes them,
    /// and refuses inserts.
    /// </summary>
    internal class GoogleDriveScript : az, Hw

    {
        /// <summary>
        /// The list-valued fields keep the same names on both sides, yet the two arrays are still
        /// passed as a pair to TRO.T and TRO.c.
        /// </summary>
        protected internal string[] listSourceNames = new[] {"ParentIds", "ParentIsRoot", "ChildIds", "ChildLinks"};
        protected internal string[] listColumnNames = new[] {"ParentIds", "ParentIsRoot", "ChildIds", "ChildLinks"};
        protected internal int rowCount = 0;
        protected internal int maxRows = 0;
        protected internal Tpp context;
        protected internal string operationName;
        protected internal az operation;

        public string tO()
        {
            TuY TuYObj = new TuY();
            TuYObj.SK("<rsb:info                     desc='Perform an operation on Google Drive resources.'>");
            TuYObj.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
            TuYObj.SK("<output name='id'             desc='Id of the returned entity.' />");
            TuYObj.SK("<output name='*'              desc='Entities may be returned with many values.' />");
            TuYObj.SK("</rsb:info>");

            string XmlInfoString = TuYObj.ToString();

            return XmlInfoString;
        }

        public void tn(Tpp sp)
        {
            operationName = "";
            context = sp;
            TMY pc1 = sp.qt();
            pc1.YM(context.qw());

            string action = context.qC("action");
            TRp.N(context, pc1);

            // Same as the ACL script apart from the extra query name and the GDrive label.
            TRz.e(context, pc1, "GDrive", new[] {"maxresults", "maxitems", "query", "orderby"});

            if (!TIw.Ou(pc1.Yf("rows@next")))
            {
                pc1.JP("NextPageToken", pc1.Yf("rows@next"));
            }

            if (action.Equals("Get"))
            {
                operationName = "googledriveListResources";
                operation = new DKu();

            }
            else if (action.Equals("Post"))
            {
                // Inserts are always refused; files and folders are created through the
                // CreateFolder or UploadFile procedures.
                throw DTg.k("GDriveException",
                    "To add new files or folders, you must use the CreateFolder or UploadFile stored procedure.",
                    new object[0]);

            }
            else if (action.Equals("Merge"))
            {
                // Merge supports only Trashed: without it the request throws, and with it every
                // other listed field must satisfy TIw.Ou or the request throws.
                if (!(TIw.Ou(context.qC("Trashed"))))
                {
                    if (!((TIw.Ou(context.qC("Title"))) &&
                           (TIw.Ou(context.qC("Description"))) &&
                           (TIw.Ou(context.qC("MIMEType"))) &&
                           (TIw.Ou(context.qC("ModifiedDate"))) &&
                           (TIw.Ou(context.qC("Starred"))) &&
                           (TIw.Ou(context.qC("Restricted"))) &&
                           (TIw.Ou(context.qC("Hidden"))) &&
                           (TIw.Ou(context.qC("Viewed"))) &&
                           (TIw.Ou(context.qC("ParentIds"))) &&
                           (TIw.Ou(context.qC("ChildIds")))))
                    {
                        throw DTg.k("GDriveException", "You cannot make additional changes when trashing or restoring a resource.",
                            new object[0]);
                    }

                    // The TIw.HH result on Trashed, with false as second argument, sets the
                    // direction: true picks googledriveMoveToTrash, false picks
                    // googledriveRestoreFromTrash.
                    if (TIw.HH(context.qC("Trashed"), false))
                    {
                        operationName = "googledriveMoveToTrash";
                        operation = new DKS();
                    }
                    else
                    {
                        operationName = "googledriveRestoreFromTrash";
                        operation = new DKw();
                    }
                }
                else
                {
                    throw DTg.k("GDriveException", "Only the Trashed value of a resource can be updated.",
                        new object[0]);
                }

            }
            else if (action.Equals("Delete"))
            {
                // Delete needs Id; it throws when TIw.Ou is true for Id.
                if (!TIw.Ou(context.qC("Id")))
                {
                    operationName = "googledriveDeleteResource";
                    operation = new DKJ();
                }
                else
                {
                    throw DTg.k("GDriveException", "You must specify the Id of the resource you wish to delete.",
                        new object[0]);
                }
            }

            // Applied for every action that gets this far, including trash, restore and delete.
            TRO.T(pc1, listSourceNames, listColumnNames);

            sp.wg(operation, pc1, this);
        }

        /// <summary>
        /// Same row limit and token mapping as the ACL script, plus the list-field pairing applied
        /// to each entry before qV.
        /// </summary>
        public void tZ(TMY ec)
        {
            if ((maxRows > 0) && (this.rowCount >= maxRows))
                return;
            this.rowCount++;
            TRO.c(ec, listSourceNames, listColumnNames);

            if (!TIw.Ou(ec.Yf("NextPageToken")))
            {
                ec.JP("rows@next", ec.Yf("NextPageToken"));
            }
            context.qV();
        }
    }

    /// <summary>
    /// Geocode results: ProcessResult copies each known result field to a display name and then
    /// calls Yr with the ggl: prefixed original name; PrepareParameters stays empty.
    /// </summary>
    internal class GeocodeStoredProcedureScript : StoredProcedureScript
    {
        protected internal override void ProcessResult(TMY ec)
        {
            if (!(TIw.Ou(ec.Yf("area_level_1"))))
            {
                ec.JP("area", ec.Yf("area_level_1"));
                ec.Yr("ggl:area_level_1");
            }
            if (!(TIw.Ou(ec.Yf("country_code"))))
            {
                ec.JP("CountryCode", ec.Yf("country_code"));
                ec.Yr("ggl:country_code");
            }

            if (!(TIw.Ou(ec.Yf("country_name"))))
            {
                ec.JP("CountryName", ec.Yf("country_name"));
                ec.Yr("ggl:country_name");
            }

            if (!(TIw.Ou(ec.Yf("lat_north"))))
            {
                ec.JP("LatitudeNorth", ec.Yf("lat_north"));
                ec.Yr("ggl:lat_north");
            }

            if (!(TIw.Ou(ec.Yf("lat_south"))))
            {
                ec.JP("LatitudeSouth", ec.Yf("lat_south"));
                ec.Yr("ggl:lat_south");
            }

            if (!(TIw.Ou(ec.Yf("lon_east"))))
            {
                ec.JP("LongitudeEast", ec.Yf("lon_east"));
                ec.Yr("ggl:lon_east");
            }

            if (!(TIw.Ou(ec.Yf("lon_west"))))
            {
                ec.JP("LongitudeWest", ec.Yf("lon_west"));
                ec.Yr("ggl:lon_west");
            }


            if (!(TIw.Ou(ec.Yf("postal_code"))))
            {
                ec.JP("PostalCode", ec.Yf("postal_code"));
                ec.Yr("ggl:postal_code");
            }

            // ThoroughFare is built in two steps: street_number first, then route appended with no
            // separator, e.g. 12 and Main St give 12Main St; the route step reads ThoroughFare
            // back, so this order matters.
            if (!(TIw.Ou(ec.Yf("street_number"))))
            {
                ec.JP("ThoroughFare", ec.Yf("street_number"));
                ec.Yr("ggl:street_number");
            }

            if (!(TIw.Ou(ec.Yf("route"))))
            {
                ec.JP("ThoroughFare", ec.Yf("ThoroughFare") + ec.Yf("route"));
                ec.Yr("ggl:route");
            }
        }
    }


    /// <summary>
    /// Forwards tB and wn unchanged to one private TRF and returns its results; appProvider is
    /// passed through as given.
    /// </summary>
    internal class DelegatingProvider : RF
    {
        /// <summary>
        /// Created once per instance and shared by both forwarding members.
        /// </summary>
        private TRF inner = new TRF();

        public override TYz<string> tB()
        {
            TYz<string> wR = inner.tB();
            return wR;
        }

        public override string wn(string value, HT appProvider)
        {
            string wR = inner.wn(value, appProvider);
            return wR;
        }
    }
}
