using System;

namespace draleRex {
  class CnS : CnE, Rt, EQ {
    /// <summary>
    /// A value of -1 means no limit; a() changes it only when q.l().o() is non-null, and H()
    /// compares it with page numbers.
    /// </summary>
    private int rowLimit = -1;

    /// <summary>
    /// Maps an operation name to a new action instance with exact, case-sensitive Equals tests,
    /// checked in order. An unmapped name throws KP naming the "operation" input. A null name
    /// throws NullReferenceException at the first Equals, before KP can be raised.
    /// </summary>
    public static Rt l(string operation) {
      Rt action = null;

      if (operation.Equals("spsListDocuments")) {
        action = new CxF();
      }
      else if (operation.Equals("spsListItems")) {
        action = new Coz();
      }
      else if (operation.Equals("spsAddFolder")) {
        action = new CyM();
      }
      else if (operation.Equals("spsDescribeList")) {
        action = new Coh();
      }
      else if (operation.Equals("spsListLists")) {
        action = new CxV();
      }
      else if (operation.Equals("spsListRoles")) {
        action = new CxE();
      }
      else if (operation.Equals("spsAddRoles")) {
        action = new CyE();
      }
      else if (operation.Equals("spsUpdateRole")) {
        action = new CtR();
      }
      else if (operation.Equals("spsDeleteRole")) {
        action = new CoL();
      }
      else if (operation.Equals("spsUpdateItem")) {
        action = new Cxz();
      }
      else if (operation.Equals("spsUploadDocument")) {
        action = new CtK();
      }
      else if (operation.Equals("spsDownloadDocument")) {
        action = new CoD();
      }
      else if (operation.Equals("spsCheckInDocument")) {
        action = new Cyn();
      }
      else if (operation.Equals("spsCheckOutDocument")) {
        action = new Cyy();
      }
      else if (operation.Equals("spsCopyDocument")) {
        action = new Cyo();
      }
      else if (operation.Equals("spsDeleteDocument")) {
        action = new CoR();
      }
      else if (operation.Equals("spsListUsers")) {
        action = new Cxg();
      }
      else if (operation.Equals("spsAddUsersToGroup")) {
        action = new Cyw();
      }
      else if (operation.Equals("spsAddUsersToRole")) {
        action = new CyD();
      }
      else if (operation.Equals("spsUpdateUser")) {
        action = new CtC();
      }
      else if (operation.Equals("spsDeleteUser")) {
        action = new CoV();
      }
      else if (operation.Equals("spsDeleteUserFromGroup")) {
        action = new CoU();
      }
      else if (operation.Equals("spsDeleteUserFromRole")) {
        action = new CoM();
      }
      else if (operation.Equals("spsAddAttachment")) {
        action = new CyL();
      }
      else if (operation.Equals("spsListAttachments")) {
        action = new CoB();
      }
      else if (operation.Equals("spsDeleteAttachment")) {
        action = new CoF();
      }
      else if (operation.Equals("spsDiscardCheckOutDocument")) {
        action = new CoE();
      }
      else if (operation.Equals("spsListVersions")) {
        action = new Cxy();
      }
      else if (operation.Equals("spsGetOnlineCookie")) {
        action = new Coo();
      }
      else if (operation.Equals("spsListGroups")) {
        action = new CxC();
      }
      else if (operation.Equals("spsAddGroups")) {
        action = new CyP();
      }
      else if (operation.Equals("spsUpdateGroup")) {
        action = new CxB();
      }
      else if (operation.Equals("spsDeleteGroup")) {
        action = new CoC();
      }
      else if (operation.Equals("spsDownloadAttachment")) {
        action = new Cow();
      }
      else if (operation.Equals("spsListSubSites")) {
        action = new CxD();
      }
      else if (operation.Equals("spsAddList")) {
        action = new CyJ();
      }
      else if (operation.Equals("spsListPermissions")) {
        action = new CxQ();
      }
      else if (operation.Equals("spsGetOAuthAuthorizationURL")) {
        action = new Coy();
      }
      else if (operation.Equals("spsGetOAuthAccessToken")) {
        action = new Con();
      }
      else if (operation.Equals("spsRefreshOAuthAccessToken")) {
        action = new Cxx();
      }
      else {
        throw new KP("operation", "The operation [" + operation + "] has not been"
            + " mapped.");
      }

      return action;
    }

    /// <summary>
    /// A missing "library" input becomes "", so the slash tests below never see null.
    /// </summary>
    public void a(RSM input) {
      this.J(input);

      string library = (input.cQ("library") == null) ? "" : input.cQ("library");
      string folder = "";

      nn lists;
      string viewUrl;
      Exception error;
      string listName, operationName;

      // The split happens only when a slash sits after the first character and before the last. A
      // leading or trailing slash, as in "/Docs" or "Docs/", leaves library whole and folder
      // empty. Otherwise RxL.o takes folder from just past the first slash, and RxL.i takes
      // library from index 0 up to that slash.
      if (library.IndexOf("/") > 0 && library.IndexOf("/") < library.Length - 1) {
        folder = RxL.o(library, library.IndexOf("/") + 1);
        library = RxL.i(library, 0, library.IndexOf("/"));
      }

      if (!LE.yp(library)) {
        try {
          lists = new nn(this.F.Wj(null, null, null));

          // The rewrite needs three things: the list is found under its lowercased name, its
          // basetemplate is exactly "DocumentLibrary", and it has a non-empty defaultviewurl.
          if (lists.F(library.ToLower())
              && "DocumentLibrary".Equals(lists.OB(library, "basetemplate"))
              && !LE.yp(lists.OB(library, "defaultviewurl"))) {

            viewUrl = lists.OB(library, "defaultviewurl");

            // The name is taken from the view URL only when "/Forms/" appears after index 0. It is
            // cut from index 1 up to "/Forms", and if a slash remains that is not the last
            // character, only the part after the last slash is kept.
            if (viewUrl.IndexOf("/Forms/") > 0) {
              library = RxL.i(viewUrl, 1, viewUrl.IndexOf("/Forms"));

              if (library.IndexOf("/") > -1 && !library.EndsWith("/")) {
                library = RxL.o(library, library.LastIndexOf("/") + 1);
              }

              // Any folder that was split off earlier is added back after the resolved library
              // name, so "library" keeps its library/folder form.
              if (folder.Length > 0) {
                library = library + "/" + folder;
              }

              I.fM("library", library);
            }
          }
        }

        catch (Exception ex) {
          error = ex;
          // Any failure while listing or reading list metadata is wrapped through Cxt.d and CRg.J,
          // so callers see one error type.
          throw Cxt.d(
            "SharePoint Exception",
            CRg.J(error));
        }
      }

      listName = input.cQ("list");

      // "table" receives the list name exactly as given. "list" is replaced with the internal
      // table name only when the lowercased name is found; if it is not found, "list" keeps
      // whatever value it already held.
      if (!LE.yp(listName)) {
        I.fM("table", listName);

        try {
          lists = new nn(this.F.Wj(null, null, null));

          if (lists.F(listName.ToLower())) {
            I.fM("list", lists.OB(listName.ToLower(), "internaltablename"));
          }
        }

        catch (Exception ex) {
          error = ex;
          throw Cxt.d(
            "SharePoint Exception",
            CRg.J(error));
        }
      }

      operationName = input.cQ("operationname");

      // The paging marker returned by an earlier call under rows@next is passed on to the action
      // as nextpage.
      I.fM("nextpage", I.jj("rows@next"));

      // Rows that reach ff are added to base.H, so it is emptied here so that rows from an earlier
      // call are not emitted again by H().
      base.H.Clear();
      input.OG(l(operationName), I, this);

      // Each link of the chain is checked for null before rowLimit is read.
      if (q != null && q.l() != null && q.l().o() != null) {
        rowLimit = q.l().N();
      }

      this.H();
    }

    /// <summary>
    /// Emits each collected row through P. A new P row is made, given the source's r() values
    /// through w, and sent with P.ja, with rows@next copied from the source's nextpage.
    /// </summary>
    public void H() {
      int index = 0;
      while (index < base.H.H()) {
        RSn source = (RSn) base.H.g(index);
        RSn row = P.jT().N();

        row.w(source.r());

        string[] parts;
        int pageNumber;

        if (!LE.yp(source.k("nextpage"))) {
          parts = LE.OV(source.k("nextpage"), "\n");

          // nextpage is read as two newline-separated parts, with the page number in the second.
          // For example, "marker\n5" with rowLimit 5 sends this row without rows@next and stops,
          // so no later rows are emitted.
          if (parts.Length == 2) {
            pageNumber = LE.yO(parts[1]);

            if (pageNumber == rowLimit) {
              P.ja();
              break;
            }
          }
        }

        P.KG("rows@next", source.k("nextpage"));
        P.ja();
        index++;
      }
    }

    /// <summary>
    /// Builds the operation's description markup one MO call at a time and returns it as text.
    /// </summary>
    public string y() {
      RxP info = new RxP();

      info.MO("<rsb:info                     " +
        "desc='Executes a stored procedure.'>");
      info.MO("<input name='operationname'   " +
        "desc='The name of the operation being executed.' required='true' />");
      info.MO("<input name='*'               " +
        "desc='Inputs may vary for various operations.' />");
      info.MO("<output name='id'             " +
        "desc='Id of the returned entity.' />");
      info.MO("<output name='*'              " +
        "desc='Entities may be returned with many values.' />");
      info.MO("</rsb:info>");

      string text = info.ToString();
      return text;
    }

    /// <summary>
    /// Collects each result row in base.H so that H() can emit it after input.OG returns.
    /// </summary>
    public void ff(RnJ result) {
      RSn row = result.N();
      base.H.Add(row);
    }
  }
}
