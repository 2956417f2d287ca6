/*
 * Holds a plain column description with string defaults, and a receiver that asks the QuickBooks
 * host for its supported qbXML version. GetSupportedVersion hands this instance to BY, LA appends
 * every row it is given to rows, and the method then reads its answer from the first stored row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Holds the description of a single column.
  /// </summary>  
  sealed class CQuickBooksColumn {

    public string Name = "";
    public string Alias = "";
    public string DataType = "string";
    public string NativeType = "string";
    public int Size = 0;

  }

  class CQuickBooksHostVersion : lWR {

    #region Constructor

    private ljh rows = new ljh();

    public CQuickBooksHostVersion() {
      
    }

    #endregion Constructor

    #region Implementation of lWR

    /// <summary>
    /// Before sending the host query, saves rawxml, objecttype and maxresults on rs, overwrites
    /// them and empties maxresults. It restores all three afterwards so the caller's rs keeps its
    /// settings.
    /// </summary>
    public string GetSupportedVersion(lty s, lUl rs) {
      string orgMaxResults = rs.SA("maxresults");
      rs.HS("maxresults", "");

      string qbXML = "<?xml version=\"1.0\" ?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><HostQueryRq/></QBXMLMsgsRq></QBXML>";

      // Query the host to learn which qbXML versions it supports.
      string orgQBXML = rs.SA("rawxml");
      string orgObjectType = rs.SA("objecttype");
      rs.HS("rawxml", qbXML);
      rs.HS("objecttype", "List");
      ((lti)s).BY(new WDo(), rs, this);
      rs.HS("rawxml", orgQBXML);
      rs.HS("objecttype", orgObjectType);
      rs.HS("maxresults", orgMaxResults);

      //Just return the version
      if (rows.r() > 0) {
        lUl row = (lUl) rows.h(0);
        int verIdx = row.SL("");
        if (verIdx > -1) {
          return row.HY("qb:supportedqbxmlversion", verIdx-1); 
        }
      }

      // Falls back to '8.0' when no row was received or the index lookup returns below zero.
      return "8.0";

    }

    public void LA(lUl b) {
      rows.Add(b);
    }

    #endregion Implementation of lWR

  }

  #endregion ServiceOperation
}
