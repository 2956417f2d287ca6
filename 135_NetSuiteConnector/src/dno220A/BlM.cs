/*
 * Reads custom record type definitions and writes a fixed set of their properties through q, one
 * row per record type. When the request's conditions name internalid or scriptid values, Yq loads
 * those into l and calls WriteCustomRecordTypes once. Otherwise it lists every active custom
 * record type with a Boo query and feeds their references to WriteCustomRecordTypes in batches of
 * 1000. WriteCustomRecordTypes runs a BoC query on what l holds and maps each result row to output
 * columns. dhu, filled by gc, is cleared before each X call, so each query's rows are read before
 * the next query starts.
 */
using System.Linq;
using System.Data.Common;
using EvdeFen.ODBCm.NetSuite;
using NetSuite;
using NetSuite.Services;

namespace dno220A {
  class BlM : BMq, Wl, Gi {

    public string gS() // TestConnection
    {
      string result = "";
      return result;
    }

    public void Yq(UJv context) // GetCustomRecordType
    {
      A(context);

      string internalid = CR.dq(dhw.M().Ol(), "internalid");
      yRi[] internalids = BMq.N(dhw.M().Ol(), "internalid");
      string scriptid = CR.dq(dhw.M().Ol(), "scriptid");
      yRi[] scriptids = BMq.N(dhw.M().Ol(), "scriptid");

      // Any single or listed internalid or scriptid condition selects the direct lookup. A side
      // with no condition is set to an empty value rather than left out.
      if (internalid != null || internalids != null || scriptid != null || scriptids != null) {
        int count = 1;
        if (internalid == null && internalids == null) {
          //no value to assign to internalid search from others...treat as blank.
          l.tg("internalid", "");
        }
        else if (internalid != null) {
          l.tg("internalid", internalid);
        }
        else {
          // count becomes the number of listed internalids, including entries skipped because they
          // are not yNN or carry no value. For example, three entries with one skipped give count
          // 3 but only two internalid values.
          count = 0;
          for (int i = 0; i < internalids.Length; ++i) {
            count++; //allows for the null value assigned.
            if ((internalids[i] is yNN) && ((yNN)internalids[i]).On().L(null) != null) {
              l.tn("internalid", ((yNN)internalids[i]).On().L(null));
            }
          }
        }

        if (scriptid == null && scriptids == null) {
          //no value to assign to scriptid search from others...treat as blank.
          l.tg("scriptid", "");
        }
        else if (scriptid != null) {
          l.tg("scriptid", scriptid);
        }
        else {
          for(int i = 0; i < scriptids.Length; ++i) {
            if((scriptids[i] is yNN) && ((yNN)scriptids[i]).On().L(null) != null) {
              l.tn("scriptid", ((yNN)scriptids[i]).On().L(null));
            }
          }
        }

        // count is 0 here only when internalids is an empty array; raising it to 1 ensures one
        // basereftype/type pair is still added.
        if(count == 0) { // reset to 1 in situation whereby no values are returned but cfk sends search request.
          count = 1;
        }
        // One basereftype/type pair is added per counted internalid, so a single internalid, or
        // scriptids alone, add exactly one pair.
        for(int i = 0; i < count; ++i) {
          l.tn("basereftype", "CustomizationRef");
          l.tn("type", "customRecordType");
        }
        //call data
        WriteCustomRecordTypes();
      }
      else {
        this.l.tg("customizationtype", "customRecordType");
        this.l.tg("includeinactives", "false");
        dhu.Clear();
        X(new Boo(), context, this.l, this);
        this.l.Ja("basereftype");
        this.l.Ja("type");
        this.l.Ja("internalid");
        this.l.Ja("scriptid");
        // References accumulate and are flushed at every 1000th row. For example, 2500 rows flush
        // at i = 999 and at i = 1999, and the last 500 are left for the check after the loop.
        for (int i = 0; i < dhu.E(); ++i) {
          UHE row = dhu.K(i);
          this.l.tg("basereftype#", "CustomizationRef");
          this.l.tg("type#", "customRecordType");
          this.l.tg("internalid#", row.JD("customizationref_internalid"));
          this.l.tg("scriptid#", row.JD("customizationref_scriptid"));
          if ((i + 1) % 1000 == 0) {
            WriteCustomRecordTypes();
            // The same four Ja calls made before the loop run again after each flush, so every
            // batch begins from the same state as the first.
            this.l.Ja("basereftype");
            this.l.Ja("type");
            this.l.Ja("internalid");
            this.l.Ja("scriptid");
          }
        }
        if (this.l.Jq("basereftype") > 0) {
          WriteCustomRecordTypes();
        }
      }
    } // GetCustomRecordType

    private void WriteCustomRecordTypes() {
      // These ten names are the same ten source keys that are read into the Aggregate columns at
      // the end of each output row.
      this.l.tg("listnames", "childrenList,formsList,linksList,managersList,onlineFormsList,parentsList,permissionsList,sublistsList,tabsList,translationsList");
      dhu.Clear();
      X(new BoC(), q, this.l, this);
      // Output names do not always match source keys: Name comes from recordName,
      // enableInlineEditing from enableDle, and internalid from searchrow_internalid.
      for (int i = 0; i < dhu.E(); ++i) {
        UHE row = dhu.K(i);
        this.q.ne("internalid", row.JD("searchrow_internalid"));
        this.q.ne("scriptid", row.JD("scriptid"));
        this.q.ne("Name", row.JD("recordName"));
        this.q.ne("accessType", row.JD("accessType"));
        this.q.ne("allowAttachments", row.JD("allowAttachments"));
        this.q.ne("allowNumberingOverride", row.JD("allowNumberingOverride"));
        this.q.ne("allowQuickSearch", row.JD("allowQuickSearch"));
        this.q.ne("description", row.JD("description"));
        this.q.ne("disclaimer", row.JD("disclaimer"));
        this.q.ne("enableInlineEditing", row.JD("enableDle"));
        this.q.ne("enableMailMerge", row.JD("enableMailMerge"));
        this.q.ne("enableNameTranslation", row.JD("enableNameTranslation"));
        this.q.ne("enableNumbering", row.JD("enableNumbering"));
        this.q.ne("includeName", row.JD("includeName"));
        this.q.ne("isAvailableOffline", row.JD("isAvailableOffline"));
        this.q.ne("isInactive", row.JD("isInactive"));
        this.q.ne("isNumberingUpdateable", row.JD("isNumberingUpdateable"));
        this.q.ne("isOrdered", row.JD("isOrdered"));
        this.q.ne("numberingCurrentNumber", row.JD("numberingCurrentNumber"));
        this.q.ne("numberingInit", row.JD("numberingInit"));
        this.q.ne("numberingMinDigits", row.JD("numberingMinDigits"));
        this.q.ne("numberingPrefix", row.JD("numberingPrefix"));
        this.q.ne("numberingSuffix", row.JD("numberingSuffix"));
        this.q.ne("owner_internalid", row.JD("owner_internalid"));
        this.q.ne("owner_name", row.JD("owner_name"));
        this.q.ne("showCreationDate", row.JD("showCreationDate"));
        this.q.ne("showCreationDateOnList", row.JD("showCreationDateOnList"));
        this.q.ne("showId", row.JD("showId"));
        this.q.ne("showLastModified", row.JD("showLastModified"));
        this.q.ne("showLastModifiedOnList", row.JD("showLastModifiedOnList"));
        this.q.ne("showNotes", row.JD("showNotes"));
        this.q.ne("showOwner", row.JD("showOwner"));
        this.q.ne("childrenListAggregate", row.JD("childrenList"));
        this.q.ne("formsListAggregate", row.JD("formsList"));
        this.q.ne("linksListAggregate", row.JD("linksList"));
        this.q.ne("managersListAggregate", row.JD("managersList"));
        this.q.ne("onlineFormsListAggregate", row.JD("onlineFormsList"));
        this.q.ne("parentsListAggregate", row.JD("parentsList"));
        this.q.ne("permissionsListAggregate", row.JD("permissionsList"));
        this.q.ne("sublistsListAggregate", row.JD("sublistsList"));
        this.q.ne("tabsListAggregate", row.JD("tabsList"));
        this.q.ne("translationsListAggregate", row.JD("translationsList"));
        this.q.Fx();
      }
    } // WriteCustomRecordTypes

    public void gc(UHE row) {
      dhu.Add(row);
    }

  } // BlM
} // dno
