/*
 * Updates one row of a Google worksheet. oC uses rowlink when it is given; otherwise it requires
 * row and either id or both name and sheetname, and finds the link through the inherited s. It
 * then fetches the row with A, builds a column map from the map:* inputs and, when the reply is an
 * entry, fills the remaining columns from the row. The map goes through R into a body that S sends
 * with an If-Match header to the same link. On an XML reply the request gets the new edit link and
 * success.
 */
using System;

namespace dlo150T {
    internal class GSh : GFN, yU {
        public GSh() {
        }

        /// <summary>
        /// p holds the text 'sheetupdaterow'.
        /// </summary>
        public static String p = "sheetupdaterow";

        public void oC(SaO request) {
            if (SKh.m()) {
                SKh.Fs(request, null);
            }

            ((SLy)this).C = request;

            String authToken = l(request, GFN.O);

            String row = request.ph("row");
            String rowLink = request.ph("rowlink");
            String name = request.ph("name");
            String sheetName = request.ph("sheetname");
            String id = request.ph("id");
            String link = "";

            if (!SKh.KO(rowLink)) {
                link = rowLink;
            } else {
                // Example: row 3 with id passes; row 3 with name but neither sheetname nor id
                // throws; a missing row throws whatever else is set.
                if (SKh.KO(row) || (SKh.KO(id) && (SKh.KO(name) || SKh.KO(sheetName)))) {
                    throw new SKO("You must specify either rowlink or specify row and either both name, sheetname or id.");
                }
                // An empty link from s means the spreadsheet, worksheet or row could not be
                // resolved, and the operation stops with SKO.
                link = s(request, authToken);
                if (SKh.KO(link)) {
                    throw new SKO("Specified spreadsheet, worksheet or row was not found.");
                }
            }

            String response = null;
            try {
                // The current row is fetched first so the existing column values can be kept in
                // the update body.
                response = A(SNM.k, null, authToken, link, "3.0");
            } catch (Sah e) {
                if (!SKh.KO(response)) {
                    throw new SKO(response);
                }
                throw new SKO(e);
            }

            GGy xml = new GGy(request, response);
            String body = null;
            // When q() in lower case is not 'entry', only the map:* inputs go into the body.
            if (!xml.q().ToLower().Equals("entry")) {
                SJC columns = new SJC();
                String[] attrs = request.dL().ListAttrs("map:*");
                for (int i = 0; i < attrs.Length; i++) {
                    // Each map: input holds a column header as its value, and Substring(4) strips
                    // 'map:' to read the new value. Example: map:price='Price' with price='10'
                    // maps price to '10'.
                    String column = request.ph(attrs[i]).ToLower();
                    String value = request.ph(attrs[i].Substring(4));
                    columns.e(column, value);
                }
                body = R(columns);
            } else {
                SJC columns = new SJC();
                String[] attrs = request.dL().ListAttrs("map:*");
                xml.Vf("/entry");
                for (int i = 0; i < attrs.Length; i++) {
                    String column = request.ph(attrs[i]).ToLower();
                    // A column named _id is matched against the name id instead.
                    if (column.Equals("_id")) {
                        column = "id";
                    }

                    String value = request.ph(attrs[i].Substring(4));
                    // The j loop runs from 1 to xml.y() and reads child j-1; child names with no
                    // ':' are skipped.
                    for (int j = 1; j <= xml.y(); j++) {
                        String childName = xml.VQ(j - 1);
                        if (childName.IndexOf(":") == -1) {
                            continue;
                        }

                        String localName = xml.y(xml.VQ(j - 1));
                        // A matching column takes the new input value; a non-matching one keeps
                        // the row's current value, but only if that column is not already in the
                        // map.
                        if (localName.Equals(column)) {
                            columns.e(localName, value);
                        } else {
                            if (!columns.ContainsKey(localName)) {
                                columns.e(localName, xml.VC(j - 1));
                            }
                        }
                    }
                }
                body = R(columns);
            }

            response = "";
            try {
                SJC headers = new SJC();
                // Without an etag, If-Match '*' is sent; with one, the header carries that value,
                // so the update is tied to that version of the row.
                if (SKh.KO(request.ph("etag"))) {
                    headers.e("If-Match", "*");
                } else {
                    headers.e("If-Match", request.ph("etag"));
                }
                response = S(SNM.W, body, authToken, link, headers);
            } catch (Sah e) {
                if (!SKh.KO(response)) {
                    throw new SKO(response);
                }
                throw new SKO(e);
            }

            // Only a reply starting with '<?xml' counts as success; any other text becomes the SKO
            // message.
            if (response.StartsWith("<?xml")) {
                xml = new GGy(request, response);
                // rowlink is the href of the entry link whose rel is 'edit', so it can be passed
                // to a later update or delete.
                request.EA("rowlink", xml.f("/entry/link[@rel='edit']", "href"));
                request.EA("success", "true");
                request.EC("Row updated.", null);
            } else {
                throw new SKO(response);
            }
        }

        public String uQ() {
            SID b = new SID();
            // The map:* input is declared required, and oC reads every input named map:*.
            b.Xp("<rsb:info desc='Update an exisitng row in a Google worksheet. Note that this only works with worksheets containing column headers.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp("<input name=rowlink     desc='The link for the row to be updated. If you know the rowlink, enter it to avoid extra requests to the server. This can be obtained by a call to googleSheetsQuery. If left empty, the spreadsheet, worksheet and row are required.'/>");
            b.Xp("<input name=name        desc='The spreadsheet name.' />");
            b.Xp("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
            b.Xp("<input name=id          desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;. Otherwise, if you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; are required.'/>");
            b.Xp("<input name=row         desc='The row # of data to be updated. The column headers cannot be deleted so the first row of data is row 1.'/>");
            b.Xp("<input name=etag        desc='The ETag value for the row to be deleted. If provided, this will ensure that the row has not been subsequently updated. This can be obtained from the googleSheetQuery operation.' />");
            b.Xp("<input name=map:*       desc='The column values to be updated.' required='true' />");
            b.Xp(SNM.G);
            b.Xp("<output name=rowlink    desc='The link for the updated row. This can be used for updating/deleting the row.'/>");
            b.Xp("<output name=success    desc='Indicates the success of the operation.' />");
            b.Xp("</rsb:info>");
            return b.ToString();
        }
    }
}
