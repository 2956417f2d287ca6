/*
 * Updates one row of a Google worksheet. It finds the row URL from rowlink, or from row together
 * with either id or both name and sheetname. It fetches the row and builds a new set of column
 * values. It then sends the update with an If-Match header and returns the row's edit link. When
 * the fetched document's current node is an entry, the columns already present in the row are
 * kept. Columns named through map:* inputs are overwritten with the values given in the request.
 */
using System;
using System.Net.Mail;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
namespace GmailConnector {
internal class SheetUpdateRowOperation : GoogleSheetOperationBase, IOperation {
  public void Execute(IRequestContext e) {
    if (OperationHelper.S()) OperationHelper.KT(e, null);
    w = e;
    string cul = c(e,  GoogleSheetOperationBase.cul);
    string row = e.tE("row");
    string rowlink = e.tE("rowlink");
    string name = e.tE("name");
    string sheetname = e.tE("sheetname");
    string id = e.tE("id");
    string url = "";
    // rowlink wins over the other inputs. Without it, row is required, plus id or both name and
    // sheetname. For example, row=3 with only name set and id empty falls through to the
    // exception.
    if (!OperationHelper.Bh(rowlink)) url = rowlink;
    else if (!(OperationHelper.Bh(row) || (OperationHelper.Bh(id) && (OperationHelper.Bh(name) || OperationHelper.Bh(sheetname))))) {
      url = this.i(e, cul);
      if (OperationHelper.Bh(url)) throw new OperationException("Specified spreadsheet, worksheet or row was not found.");
    }
    else throw new OperationException("You must specify either rowlink or specify row and either both name, sheetname or id.");
    string sr = null;
    try {
      sr = W(DocsConstants.P, null, cul, url, "3.0");
    } catch (GoogleApiException e1) {
      if (!OperationHelper.Bh(sr)) throw new OperationException(sr);
      else throw new OperationException(e1);
    }

    XPathRowReader xd = new XPathRowReader(e, sr);

    string cs = null;
    // When the fetched document's current node is not "entry", only the mapped columns are sent.
    if (!xd.GetCurrentName().ToLower().Equals("entry")) {
      JsonObject cp = new JsonObject();
      string[] attrs = e.lA().ListAttrs("map:*");
      for (int i = 0; i < attrs.Length; i++) {
        // For an input map:amount="Amount" and amount="42", the key is "amount" and the value is
        // "42". Substring(4) drops the four-character "map:" prefix to find the input that holds
        // the value.
        string name1 = e.tE(attrs[i]).ToLower();
        string value = e.tE(attrs[i].Substring(4));
        cp.g(name1, value);
      }
      cs = b(cp);
    } else {
      JsonObject cp = new JsonObject();
      string[] attrs = e.lA().ListAttrs("map:*");
      xd.SetXPath("/entry");
      for (int i = 0; i < attrs.Length; i++) {
        string name1 = e.tE(attrs[i]).ToLower();
        // A column mapped as "_id" is written under the key "id".
        if (name1.Equals("_id")) name1 = "id";
        string value = e.tE(attrs[i].Substring(4));
        for (int j = 1; j <= xd.GetNodeCount(); j++) {
          string s = xd.GetNamespaceAt(j - 1);
          // Nodes whose names contain ':' are skipped, so only unprefixed entry children become
          // columns.
          if (s.IndexOf(":") !=-1) continue;
          string v1 = xd.StripPrefix(xd.GetNamespaceAt(j - 1));
          // A column matching the current mapping is overwritten. Any other column keeps the first
          // value stored for it, whether that came from the row or from an earlier mapping.
          if (v1.Equals(name1)) cp.g(v1, value);
          else if (!cp.ContainsKey(v1)) cp.g(v1, xd.GetQueryAt(j - 1));
        }
      }
      cs = b(cp);
    }

    sr = "";
    try {
      JsonObject h = new JsonObject();
      // Without an etag the update uses If-Match "*". With an etag, the update carries that etag
      // instead.
      if (OperationHelper.Bh(e.tE("etag"))) h.g("If-Match", "*");
      else h.g("If-Match", e.tE("etag"));
      sr = s(DocsConstants.ctc, cs, cul, url, h);
    } catch (GoogleApiException e1) {
      if (!OperationHelper.Bh(sr)) throw new OperationException(sr);
      else throw new OperationException(e1);
    }

    // Only a reply that starts with an XML declaration counts as success. Any other reply text
    // becomes the exception message.
    if (sr.StartsWith("<?xml"))
    {
      xd = new XPathRowReader(e, sr);
      // The returned rowlink is the href of the entry's link whose rel is 'edit'.
      e.ps("rowlink", xd.ReadValue("/entry/link[@rel='edit']", "href"));
      e.ps("success", "true");
      e.pv("Row updated.", null);
    }
    else throw new OperationException(sr);
  }

  public string GetDescription() {
    DescriptionBuilder sb = new DescriptionBuilder();
    sb.Dt("<rsb:info desc='Update an exisitng row in a Google worksheet. Note that this only works with worksheets containing column headers.'>");
    sb.Dt(DocsConstants.g);
    sb.Dt(DocsConstants.J);
    sb.Dt(DocsConstants.F);
    sb.Dt(DocsConstants.l);
    sb.Dt(DocsConstants.y);
    sb.Dt("<input name=rowlink     desc='The link for the row to be updated. If you know the rowlink, enter it to avoid extra requests to the server. This can be obtained by a call to googleSheetsQuery. If left empty, the spreadsheet, worksheet and row are required.'/>");
    sb.Dt("<input name=name        desc='The spreadsheet name.' />");
    sb.Dt("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
    sb.Dt("<input name=id          desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;. Otherwise, if you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; are required.'/>");
    sb.Dt("<input name=row         desc='The row # of data to be updated. The column headers cannot be deleted so the first row of data is row 1.'/>");
    sb.Dt("<input name=etag        desc='The ETag value for the row to be deleted. If provided, this will ensure that the row has not been subsequently updated. This can be obtained from the googleSheetQuery operation.' />");
    sb.Dt("<input name=map:*       desc='The column values to be updated.' required='true' />");
    sb.Dt(DocsConstants.csz);
    sb.Dt("<output name=rowlink    desc='The link for the updated row. This can be used for updating/deleting the row.'/>");
    sb.Dt("<output name=success    desc='Indicates the success of the operation.' />");
    sb.Dt("</rsb:info>");
    string s = sb.ToString();
    return s;
  }

  /// <summary>
  /// A public static name string, set to "sheetupdaterow".
  /// </summary>
  public static string OperationName = "sheetupdaterow";
}
}
