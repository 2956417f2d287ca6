/*
 * Updates one worksheet row through the spreadsheets feed. Execute locates the row's edit URL and
 * downloads the current row entry. It then merges the caller's new:* values over the row's
 * existing column values and sends the merged entry back with g under an If-Match header. The row
 * is given directly as rowlink, or found with FindRowEditUrl from row plus either id or both name
 * and sheetname. On success, the reply's edit link is returned as rowlink.
 */
namespace App.Messaging {

internal class SheetRowUpdate : SheetsOperationBase,IOperation {

    public void Execute(OperationContext context) {
        if (FormatHelpers.Y()) {
            FormatHelpers.li(context, null);
        }
        base.cfh = context;

        // Get url for spreadsheets feed
        string feedurl = base.i(context, SheetsOperationBase.ServiceName);

        // If the row link hasn't been provided, then try to find it by using other parameters
        string row = context.we("row");
        string rowlink = context.we("rowlink");
        string name = context.we("name");
        string sheetname = context.we("sheetname");
        string id = context.we("id");
        string url = "";
        if (!FormatHelpers.jY(rowlink)) {
            url = rowlink;
        } else {
            // The lookup route needs row and a way to name the worksheet: id alone, or name and
            // sheetname together. For example, row with only name set fails here.
            if (FormatHelpers.jY(row) || (FormatHelpers.jY(id) && (FormatHelpers.jY(name) || FormatHelpers.jY(sheetname)))) {
                throw new ConnectorException("You must specify either rowlink or specify row and either both name, sheetname or id.");
            }
            // A URL that fails the jY check means the lookup found nothing, and the operation
            // stops before reading or writing the row.
            url = FindRowEditUrl(context, feedurl);
            if(FormatHelpers.jY(url)) {
                throw new ConnectorException("Specified spreadsheet, worksheet or row was not found.");
            }
        }

        // Get current row
        string result = null;
        try {
            // The current entry is read before writing so that columns the caller does not name
            // can keep their present values in the merged body.
            result = base.n(ConnectorBase.o,null, feedurl, url, "3.0");;
        } catch(ConnectorException2 e) {
            if (!(FormatHelpers.jY(result))) {
                throw new ConnectorException(result);
            } else {
                throw new ConnectorException(e);
            }
        }
        AtomFeedReader xml = new AtomFeedReader(context, result);

        // Populate data from input parameters
        string postdata = null;
        // The root name from xml.S() is compared case-insensitively. When it is not entry, the
        // body is built from the new:* inputs alone, with no values taken from the row.
        if (!xml.S().ToLower().Equals("entry")) {
            QueryParameters list = new QueryParameters();
            string[] parms = context.CB().ListAttrs("new:*");
            for (int j = 0; j < parms.Length; j++) {
                string param = parms[j];
                list.D(StringHelper.W(param, 4), context.we(param));
            }
            postdata = BuildRowEntryXml(list);

        } else {
            QueryParameters list = new QueryParameters();
            string[] parms = context.CB().ListAttrs("new:*");
            // In the merge, every new:* attribute is compared against every node under /entry.
            // Only nodes whose path contains a colon are treated as column cells, and colname is
            // taken from that path with xml.j.
            xml.wA("/entry");
            for (int j = 0; j < parms.Length; j++) {
                string param = parms[j];
                for (int i = 1; i <= xml.i(); i++) {
                    string xpath = xml.wY(i - 1);
                    if (xpath.IndexOf(":") == -1) {
                        continue;
                    }
                    string colname = xml.j(xml.wY(i - 1));

                    // Each input attribute is keyed by StringHelper.W(param, 4), and that same key
                    // is compared with colname. A matching column takes the input value. Any other
                    // column takes its current value from xml.wH, but only if the list has no
                    // entry for it yet, so later passes over the same nodes do not add it again.
                    if (colname.Equals(StringHelper.W(param, 4))) {
                        list.D(colname, context.we(param));
                    } else if (!list.ContainsKey(colname)) {
                        list.D(colname, xml.wH(i - 1));
                    }
                }
            }
            postdata = BuildRowEntryXml(list);
        }

        // Update the google row values
        result = "";

        try {

            QueryParameters xheaders = new QueryParameters();

            // If-Match * tells the server to apply the update whatever the row's current version.
            // With an etag, the server applies it only if the row still has that version, so a row
            // changed since it was read is not overwritten.
            if (FormatHelpers.jY(context.we("etag"))) {
                xheaders.D("If-Match", "*");
            } else {
                xheaders.D("If-Match", context.we("etag"));
            }

            result = g(ConnectorBase.q,postdata, feedurl, url, xheaders);

        } catch(ConnectorException2 e) {
            if (!(FormatHelpers.jY(result))) {
                throw new ConnectorException(result);
            } else {
                throw new ConnectorException(e);
            }
        }

        // Only a reply starting with an XML declaration counts as success; any other reply text
        // becomes the exception message.
        if (result.StartsWith("<?xml")) {
            xml = new AtomFeedReader(context, result);
            // The returned rowlink is the href of the reply entry's edit link, which the rowlink
            // input accepts on a later call so the lookup can be skipped.
            context.vL("rowlink", xml.F("/entry/link[@rel='edit']", "href"));
            context.vL("success", "true");
            context.vI("Row updated.", null as ITalkCallbacks);
        } else {
            throw new ConnectorException(result);
        }
    }

    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();

        sb.wN("<rsb:info desc='Update an exisitng row in a Google worksheet. Note that this only works with worksheets containing column headers.'>");
        sb.wN(ConnectorBase.P);
        sb.wN(ConnectorBase.cfk);
        sb.wN(ConnectorBase.F);
        sb.wN(ConnectorBase.cfl);
        sb.wN(ConnectorBase.L);
        sb.wN("<input name=rowlink     desc='The link for the row to be updated. If you know the rowlink, enter it to avoid extra requests to the server. This can be obtained by a call to googleSheetsQuery. If left empty, the spreadsheet, worksheet and row are required.'/>");
        sb.wN("<input name=name        desc='The spreadsheet name.' />");
        sb.wN("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
        sb.wN("<input name=id          desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;. Otherwise, if you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; are required.'/>");
        sb.wN("<input name=row         desc='The row # of data to be updated. The column headers cannot be deleted so the first row of data is row 1.'/>");
        sb.wN("<input name=etag        desc='The ETag value for the row to be deleted. If provided, this will ensure that the row has not been subsequently updated. This can be obtained from the googleSheetQuery operation.' />");
        sb.wN("<input name=new:*       desc='The column values to be updated.' required='true' />");
        sb.wN(ConnectorBase.X);
        sb.wN("<output name=rowlink    desc='The link for the updated row. This can be used for updating/deleting the row.'/>");
        sb.wN("<output name=success    desc='Indicates the success of the operation.' />");
        sb.wN("</rsb:info>");

        return sb.ToString();
    }

    // Class to handle "sheets-update-row" operation
    
    // Constants
    public static string OperationName = "sheetupdaterow";
}

}
