/*
 * Reads the change history of one record by reusing the request and parse flow of Sii. De builds a
 * resource/id/history URL, and Sii.fx calls kB to give each history entry an id.
 */
using System;
using NtIo;
using Fmh;



namespace dxo220r {

internal class SiT : Sii, Jr, SY{
  private int dateCount = 0; 
  private String lastDate = ""; 

  protected internal override String De(XWG data, String resourceId, DCO<String> queryParams) {
    String resource = M.Replace("History", ""); 

    K(resourceId);

    String url = "https://api.xero.com/";
    if (L == Snf.Xo.xxpOps) 
      url += "payroll.xro/1.0/" + resource + "/" + resourceId + "/history";
    else if (L == Snf.Xo.defaultOps) 
      url += "api.xro/2.0/" + resource + "/" + resourceId + "/history";
    return url;
  }


  protected internal override void kB(XWG data) {
    XAX row = data.kB();
    if (row.nS("Date").Equals(lastDate)) {
      dateCount++;
    }
    else { 
      dateCount = 1;
      lastDate = row.nS("Date");
    }
    // Entries that share a date are numbered in arrival order, so the second entry on date D for
    // resource R gets '2|D/R'; the counter resets when the date changes.
    data.SH("Id", ("" + dateCount) + "|" + lastDate + "/" + data.mA("ResourceId"));
    data.SH(data.mA("XeroKeyAttr"), data.mA("ResourceId"));
  }

}
}
