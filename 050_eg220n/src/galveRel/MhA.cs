/*
 * Reads calendar data page by page. Eu fills the request settings in b and sorts the table's
 * columns into comma-joined, aggregate and renamed groups. It then runs an MQg reader with itself
 * as row receiver, or with a ColorsHandler for the colors table, and fetches further pages while
 * the reader reports a token. Each row reaching EA is finished in order: indexes built once, comma
 * values joined, all-day fields and mirror values set, unparsable dates dropped, then the row
 * emitted.
 */
using System;



using EvdeFen.Raldebex;

namespace galveRel {
    internal class MhA : MhO, JBg, JZI {
        private MQg calendarReader;

        /// <summary>
        /// Assigns new indexes to mirror columns, starting from indexes.m(). A column marked
        /// other:mirrorvalue takes its value from the query, or else from the inputs row, and is
        /// skipped when both are empty. If m() gives 7, two such columns get 7 and 8, each stored
        /// in indexes by lowercased name and in values by index.
        /// </summary>
        private static void AddMirrorColumns(RZh indexes, RBZ inputs, JBv table, gOv query, RZh values) {
            int index = indexes.m();
            foreach (gCR column in table.V()) {
                string name = column.a();
                string value = JkR.CO((guM)query.QH(), name);
                if (JhI.JF(value)) {
                    value = inputs.AR(name);
                }
                if (JhI.Ji(column.OP("other:mirrorvalue"), false) && !JhI.JF(value)) {
                    indexes.k(name.ToLower(), (object)index);
                    values.k((object)index, value);
                    index++;
                }
            }
        }

        public string Ez() {
            string connectionString = "";
            return connectionString;
        }

        public void Eu(RyO context) {
            JvA connection = (JvA)context.Av("connection");
            this.L(context, (glh)1);

            string calendarId = q.OP("calendarid");
            if (calendarId != null) {
                b.fz("CalendarId", q.OP("calendarid"));
            }

            // rows@next holds count|token as written by MQg.SS. For 250|abc, 250 becomes
            // resultsSoFar and abc becomes a pageToken parameter.
            string nextPageToken = context.jW("rows@next");
            if (!JhI.JF(nextPageToken)) {
                string[] nextTokens = JhI.dJ(nextPageToken, "|");
                b.fz("resultsSoFar", nextTokens[0]);
                this.B.d(new JhN("pageToken", nextTokens[1]));
            }

            string tableName = q.c();
            string urlPath = this.B.U();
            bool isEventsTable = JhI.Jd(q.OP("other:isEventsTable"), false);

            // singleEvents set to the lowercased SingleEvents value is appended only for
            // EventInstances or tables flagged other:isEventsTable. It is skipped if the path
            // already carries it.
            if (!JhI.JF(connection.fP("SingleEvents")) && (JhI.JL(tableName, "EventInstances") || isEventsTable)) {
                if (!urlPath.Contains("singleEvents") && !JhI.JF(connection.fP("SingleEvents"))) {
                    urlPath += (JhI.r(urlPath, "?", true) ? "&" : "?") + "singleEvents=" + connection.fP("SingleEvents").ToLower();
                }
            }

            b.fz("limit", "" + Q.d().s());
            b.fz("url", "https://www.googleapis.com/calendar/v3" + urlPath);
            b.fz("requestType", "GET");
            b.fz("tableName", tableName);

            // An explicit repeatElementXPath wins. Otherwise B.n() chooses between the whole /json
            // object and its items array.
            string repeatElementXPath = context.jW("repeatElementXPath");
            if (JhI.JF(repeatElementXPath)) {
                repeatElementXPath = this.B.n() ? "/json" : "/json/items";
            }

            if (JhI.Jd(a.fP("SingleEvents"), false) && Q.h().QG().Equals("EventInstances")) {
                repeatElementXPath = "json/";
            }

            b.fz("repeatElementXPath", repeatElementXPath);

            // Each column lands in one group. Comma columns are remembered for JoinCommaValues,
            // aggregates get XPath and name entries in b, and other columns with an internal name
            // are recorded in internalNames. Types 5 and 6 are also listed as dates.
            foreach (gCR column in k.V()) {
                string columnName = column.a();
                string internalColumnName = column.OP("other:internalcolumnname");
                if (!JhI.JF(column.OP("other:commavalue"))) {
                    commaColumns.Add(columnName);
                    this.w(column, repeatElementXPath);
                } else if (!JhI.JF(column.OP("other:isAggregate"))) {
                    JkR.f(column, b, "other:internalcolumnname", "aggregatexpaths#", "aggregatenames#", repeatElementXPath);
                } else {
                    if (!JhI.JF(internalColumnName)) {
                        JkR.n(column, this.internalNames, "other:internalcolumnname");
                    }
                }

                if (column.h() == 6 || column.h() == 5) {
                    dateColumns.Add(columnName);
                }
            }

            calendarReader = new MQg();
            if (JhI.JL(Q.h().QG(), "colors")) {
                base.f.yi((JBg)calendarReader, b, (JZI)new ColorsHandler(context));
            } else {
                base.f.yi((JBg)calendarReader, b, (JZI)this);
            }

            // The first follow-up page is requested whenever the reader has a token; later pages
            // are requested only while calendarReader.t() stays true. An empty token ends paging.
            // Each time, any earlier pageToken parameter is cut from the URL and the new token is
            // appended.
            do {
                string token = calendarReader.k();
                if (JhI.JF(token)) {
                    break;
                }
                string url = b.AR("url");
                int queryParamIndex = url.IndexOf("pageToken");
                if (queryParamIndex != -1) {
                    url = RZl.U(url, 0, queryParamIndex - 1);
                }
                url += (url.Contains("?") ? "&" : "?") + "pageToken=" + token;
                b.fz("url", url);
                base.f.yi((JBg)calendarReader, b, (JZI)this);
            } while (calendarReader.t());
        }

        /// <summary>
        /// Rows are processed only while calendarReader.t() is true. Indexes are built on the first
        /// such row because they depend on the output row's columns.
        /// </summary>
        public void EA(RBZ row) {
            if (calendarReader.t()) {
                if (columnIndexes == null) {
                    this.InitColumnIndexes();
                }

                JoinCommaValues(row);
                this.SetAllDayEvent(row);
                RemoveInvalidDates(row);
                base.f.Du();
            }
        }

        /// <summary>
        /// Drops any date column whose non-empty value makes JII.c throw. The enumerator is
        /// disposed even if a removal fails.
        /// </summary>
        private void RemoveInvalidDates(RBZ row) {
            RZF<string> names = dateColumns.c();
            try {
                while (names.MoveNext()) {
                    string name = names.Current;
                    string value = row.AR(name);
                    if (!JhI.JF(value)) {
                        try {
                            JII.c(value);
                        } catch (Exception) {
                            row.AN(name);
                        }
                    }
                }
            } finally {
                if (names != null) {
                    ((IDisposable)names).Dispose();
                }
            }
        }

        /// <summary>
        /// Starts from the output row's own column map and adds the mirror columns. Any table
        /// column not yet mapped is then handled: comma columns get a fresh index, and renamed
        /// columns reuse their public name's index. alldayevent is cleared afterwards.
        /// </summary>
        private void InitColumnIndexes() {
            columnIndexes = (RZh)(object)base.f.CW().DG();
            AddMirrorColumns(columnIndexes, b, k, Q.h(), this.mirrorValues);
            for (int i = 0; i < k.V().Length; i++) {
                gCR column = k.F(i);
                string internalName = column.a().ToLower();
                string publicName = this.internalNames.Y(internalName);
                bool aggregate = !JhI.JF(column.OP("other:commavalue"));
                if (!columnIndexes.ContainsKey(internalName)) {
                    if (aggregate) {
                        columnIndexes.k(internalName, (object)columnIndexes.m());
                    } else if (!JhI.JF(publicName) && columnIndexes.ContainsKey(publicName)) {
                        columnIndexes.k(internalName, columnIndexes.a(publicName));
                    }
                }
            }
            base.f.fK("alldayevent", null);
        }

        /// <summary>
        /// Joins each comma column's repeated values into one string and keeps empty values, so a,
        /// missing, c gives a,,c. The result is written only when it is non-empty.
        /// </summary>
        private void JoinCommaValues(RBZ row) {
            for (int i = 0; i < commaColumns.MP(); i++) {
                RZB sb = new RZB();
                string name = commaColumns.NP(i).ToLower();
                for (int j = 0; j < row.AE(name); j++) {
                    string value = JhI.JF(row.fW(name, j)) ? "" : row.fW(name, j);
                    sb.CT(j == 0 ? value : "," + value);
                }

                if (sb.DC() > 0) {
                    base.f.fK(name, sb.ToString());
                    sb.k(0);
                }
            }
        }

        /// <summary>
        /// When start_date or end_date is present and ShowAllDayEventTime is not false (the default
        /// is true), both are copied into the datetime columns. alldayevent records whether a date
        /// was present, and mirror values are then written.
        /// </summary>
        private void SetAllDayEvent(RBZ row) {
            string start = row.AR("start_date");
            string end = row.AR("end_date");
            bool hasDate = !JhI.JF(start) || !JhI.JF(end);
            bool showAllDayEventTime = JhI.Ji(b.AR("ShowAllDayEventTime"), true);
            if (hasDate && showAllDayEventTime) {
                row.fz("startdatetime", start);
                row.fz("enddatetime", end);
            }
            base.f.fK("alldayevent", JhI.Jy(hasDate));

            JkR.p(columnIndexes, (RZJ)(object)row.Df(), this.mirrorValues);
        }

        private RFJ<string, string> internalNames = new RFJ<string, string>();
        private RZh mirrorValues = new RZh();
        private gTR<string> commaColumns = new gTR<string>();
        private RZh columnIndexes = null;
        private gTR<string> dateColumns = new gTR<string>();

        /// <summary>
        /// Splits the colors response row into one output row per calendar or event color id. The
        /// fixed columns are id, entitytype, colorbackground, colorforeground and updated, at
        /// indexes 0 to 4.
        /// </summary>
        private sealed class ColorsHandler : JZI {
            private RyO context;

            private RZh columns;

            public ColorsHandler(RyO context) {
                this.context = context;
                columns = new RZh();
                columns.k("id", (object)0);
                columns.k("entitytype", (object)1);
                columns.k("colorbackground", (object)2);
                columns.k("colorforeground", (object)3);
                columns.k("updated", (object)4);

                this.context.CW().AM(true);
            }

            public void EA(RBZ row) {
                this.WriteColors(row);
            }

            /// <summary>
            /// Copies the incoming row and clears the output. The part of a name like
            /// calendar_7_background between its first and last underscore gives the key
            /// calendar|7, listed once even when both background and foreground appear.
            /// </summary>
            private void WriteColors(RBZ row) {
                RBZ values = this.context.DH();
                values.AM(true);
                JhI.TI(row, values, false);

                this.context.CW().AN("*");

                gTR<string> entities = new gTR<string>();

                string[] names = values.Di();
                for (int i = 0; i < names.Length; i++) {
                    string name = names[i];
                    if (name.StartsWith("calendar_") || name.StartsWith("event_")) {
                        string entityType = name.StartsWith("calendar_") ? "calendar" : "event";
                        string key = entityType + "|" + RZl.U(name, name.IndexOf("_") + 1, name.LastIndexOf("_"));

                        if (!entities.Contains(key)) {
                            entities.Add(key);
                        }
                    }
                }

                string[] keys = new string[entities.MP()];
                for (int i = 0; i < entities.MP(); i++)
                {
                    keys[i] = entities.NP(i);
                }

                keys = JhI.id(keys);

                // For each key, rebuilds names like calendar_7_background from the key's two parts
                // to fetch the colors, then emits the row with Du.
                for (int i = 0; i < keys.Length; i++)
                {
                    RZJ colorRow = (RZJ)(object)this.context.CW().Df();

                    colorRow.d(columns.m());
                    string[] entity = JhI.dJ(keys[i], "|");

                    colorRow.U(0, entity[1]);
                    colorRow.U(1, entity[0]);
                    colorRow.U(2, values.AR(entity[0] + "_" + entity[1] + "_background"));
                    colorRow.U(3, values.AR(entity[0] + "_" + entity[1] + "_foreground"));
                    colorRow.U(4, values.AR("updated"));

                    this.context.CW().AQ(columns);
                    this.context.CW().Ax(colorRow);
                    this.context.Du();
                }
            }
        }
    }
}
