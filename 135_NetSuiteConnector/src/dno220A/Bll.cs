/*
 * Reads custom segment definitions and writes their label, record type, field type and flag
 * properties through q, one row per segment. Yq either loads the request's internalid and scriptid
 * conditions into l and calls WriteCustomSegments once, or lists every active custom segment with
 * a Boo query and passes the references on in batches of 1000. WriteCustomSegments runs a BoC
 * query and maps each result row. dhu, filled by gc, is cleared before every X call.
 */
using System.Linq;
using System.Data.Common;
using EvdeFen.ODBCm.NetSuite;
using NetSuite;
using NetSuite.Services;

namespace dno220A {
  class Bll : BMq, Wl, Gi {

    public string gS() // TestConnection
    {
      string result = "";
      return result;
    }

    public void Yq(UJv context) // GetCustomSegment
    {
      A(context);
      string internalid = CR.dq(dhw.M().Ol(), "internalid");
      yRi[] internalids = BMq.N(dhw.M().Ol(), "internalid");
      string scriptid = CR.dq(dhw.M().Ol(), "scriptid");
      yRi[] scriptids = BMq.N(dhw.M().Ol(), "scriptid");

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
          // count is the number of listed internalids, including skipped entries. For example, two
          // entries with one lacking a value give count 2 and one internalid value.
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
          for (int i = 0; i < scriptids.Length; ++i) {
            if ((scriptids[i] is yNN) && ((yNN)scriptids[i]).On().L(null) != null) {
              l.tn("scriptid", ((yNN)scriptids[i]).On().L(null));
            }
          }
        }

        // An empty internalids array leaves count at 0; raising it to 1 ensures one
        // basereftype/type pair is still added.
        if (count == 0) { // reset to 1 in situation whereby no values are returned but cfk sends search request.
          count = 1;
        }
        for (int i = 0; i < count; ++i) {
          l.tn("basereftype", "CustomizationRef");
          l.tn("type", "customSegment");
        }
        //call data
        WriteCustomSegments();
      }
      else {
        l.tg("customizationtype", "customSegment");
        l.tg("includeinactives", "false");
        dhu.Clear();
        X(new Boo(), context, l, this);
        l.Ja("basereftype");
        l.Ja("type");
        l.Ja("internalid");
        l.Ja("scriptid");
        // A flush happens at every 1000th row. For example, 1500 rows flush once at i = 999 and
        // leave 500 for the check after the loop.
        for (int i = 0; i < dhu.E(); ++i) {
          UHE row = dhu.K(i);
          l.tg("basereftype#", "CustomizationRef");
          l.tg("type#", "customSegment");
          l.tg("internalid#", row.JD("customizationref_internalid"));
          l.tg("scriptid#", row.JD("customizationref_scriptid"));
          if ((i + 1) % 1000 == 0) {
            WriteCustomSegments();
            l.Ja("basereftype");
            l.Ja("type");
            l.Ja("internalid");
            l.Ja("scriptid");
          }
        }
        if (l.Jq("basereftype") > 0) {
          WriteCustomSegments();
        }
      }
    } // GetCustomSegment

    /// <summary>
    /// Lower-case source keys are mapped to the output columns, with Label read from label and
    /// internalid from searchrow_internalid.
    /// </summary>
    private void WriteCustomSegments() {
      dhu.Clear();
      X(new BoC(), q, this.l, this);
      for (int i = 0; i < dhu.E(); ++i) {
        UHE row = dhu.K(i);
        q.ne("internalid", row.JD("searchrow_internalid"));
        q.ne("scriptid", row.JD("scriptid"));
        q.ne("Label", row.JD("label"));
        q.ne("RecordType_InternalId", row.JD("recordtype_internalid"));
        q.ne("RecordType_Name", row.JD("recordtype_name"));
        q.ne("recordscriptid", row.JD(""));
        q.ne("fieldtype", row.JD("fieldtype"));
        q.ne("isinactive", row.JD("isinactive"));
        q.ne("showinlist", row.JD("showinlist"));
        q.ne("hasglimpact", row.JD("hasglimpact"));
        q.ne("ismandatory", row.JD("ismandatory"));
        q.Fx();
      }
    } // WriteCustomSegments

    public void gc(UHE row) {
      dhu.Add(row);
    }
  }
} // dno
