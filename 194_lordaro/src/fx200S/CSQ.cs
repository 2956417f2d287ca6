/*
 * Adds a worksheet to a workbook. QQ copies the inputs into a request item and requires workbookid
 * and title. It then posts a JSON body named after the title to the worksheets/add path of the
 * chosen drive, runs the request with a CSZ parser and reports Success as true.
 */
using System;


namespace fx200S {
    internal class CSQ: EF {
        public void QQ(dmn context) {
            djC item = context.wd();
            item.KK(context.wV());
            CSX.W(context, item);
            String workbookId = context.Nx("workbookid");
            // workbookid and title each go through lQ.my, and a true result throws wG with code
            // 500 naming the parameter before any request is built.
            bool missing = lQ.my(workbookId);
            if (missing) {
                throw new wG("500", "[{0}] parameter is required to perform this operation.", "WorkbookId");
            }
            String title = context.Nx("title");
            missing = lQ.my(title);
            if (missing) {
                throw new wG("500", "[{0}] parameter is required to perform this operation.", "title");
            }
            vI body = new vI();
            body.Y("/json/name", title, Ct<CF>.aiw);
            CSZ parser = new CSZ();
            String url = lQ.Hl(CSX.O + DrivePath(item) + "/items/{0}/workbook/worksheets/add", new String[] {workbookId});
            item.dy("url", url);
            item.dy("usevectoritem", "true");
            item.dy("requesttype", "POST");
            item.dy("postdata", body.ToString());
            context.ux(parser, item);
            context.wQ().KN("*");
            context.uS("Success", "true");
            context.wp();
        }

        /// <summary>
        /// A Drive value flagged by lQ.my, or a wG thrown while reading it, falls back to me/drive;
        /// a drive id X gives drives/X.
        /// </summary>
        private String DrivePath(djC item) {
            try {
                string drive = item.KJ("Drive");
                return lQ.my(drive) ? "me/drive" : "drives/" + drive;
            }
            catch (wG) {
                return "me/drive";
            }
        }

        public String Ql() {
            string text = null;
            return text;
        }
    }
}
