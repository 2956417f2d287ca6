/*
 * Shared request builder for the insert, update, delete, test-connection and execute operations.
 * Initialize must run first on each call: it stores the context, loads the "_connection" and
 * "_query" property sets from the language service and prepares requestProps, which the other
 * instance helpers read or write. BuildJsonBody turns the current row into a JSON body using
 * column metadata from GetColumns, with FormatValue and GetJsonType shaping each value.
 * BuildConversationBody writes a group conversation payload by hand. ApplyDefaults is static, so
 * operations with other base classes, such as select and search, use it too.
 */
using System;

using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class GraphOperationBase
    {
        /// <summary>
        /// Created on the first Initialize call and kept, not recreated, on later calls on the same
        /// instance.
        /// </summary>
        protected internal Fxq requestProps;
        protected internal Fxq connectionProps;
        protected internal Fxq queryProps;

        protected internal Fia context;

        /// <summary>
        /// Fills only keys that FKy.Ov reports as unset: the Graph beta base URL, OData 4.0, OAuth
        /// 2.0, the Azure common-tenant endpoints and JSON format.
        /// </summary>
        protected internal static void ApplyDefaults (Fia a, Fxq b)
        {
            if (FKy.Ov (b.GetAttr ("url")))
                b.SetAttr ("url", "https://graph.microsoft.com/beta/");

            if (FKy.Ov (b.GetAttr ("odataversion")))
                b.SetAttr ("odataversion", "4.0");

            if (FKy.Ov (b.GetAttr ("version")))
                b.SetAttr ("version", "2.0");

            if (FKy.Ov (b.GetAttr ("OAuthAuthorizationUrl")))
                b.SetAttr ("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/authorize");

            if (FKy.Ov (b.GetAttr ("OAuthAccessTokenUrl")))
                b.SetAttr ("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/token");

            if (FKy.Ov (b.GetAttr ("format")))
                b.SetAttr ("format", "JSON");
        }

        protected internal void Initialize (Fia a)
        {
            FJv language;

            context = a;
            language = (FJv) a.jK ("language.service");
            connectionProps = language.sw ("_connection");
            queryProps = language.sw ("_query");
            if (requestProps == null)
                requestProps = a.sj ();

            // The row values are merged in before Map runs, so for any key both of them set, Map's
            // write comes last.
            FKy.KN (a.si (), requestProps, false);
            ConnectionPropertyMapper.Map (a, connectionProps, requestProps);
        }

        /// <summary>
        /// Sets the table, sysresults and connectionobject keys on requestProps itself. They are
        /// therefore still present when the same object is later sent with the request.
        /// </summary>
        protected internal Fxq[] GetColumns (string a)
        {
            requestProps.SetAttr ("query:table", a);
            requestProps.SetAttr ("sysresults", "TRUE");
            requestProps.SetAttr ("connectionobject", connectionProps.GetAttr("connectionobject"));
            Fxq[] b;
            b = context.uH (new cH(), requestProps);

            return b;
        }

        /// <summary>
        /// Example: a writable "Subject" column of datatype "string" with row value "Hi" gives the
        /// writer path "/json/Subject", value "Hi" and FsH.cow.
        /// </summary>
        protected internal string BuildJsonBody (string a)
        {
            Fxq[] columns;
            Fsu writer;
            string json;

            columns = this.GetColumns (a);
            writer = new Fsu ();
            writer.g (false);

            for (int i = 0; i < columns.Length; i++) {
                string value;

                value = context.se (columns[i].GetAttr ("columnname"));
                // Read-only columns and columns with no value in the row are skipped, so only
                // supplied writable fields reach the body.
                if (FKy.YI (columns[i].GetAttr ("isreadonly"), false) || FKy.Ov (value))
                    continue;

                string path, dataType;
                int jsonType;

                path = columns[i].GetAttr ("columnname");
                dataType = columns[i].GetAttr ("datatype");
                // A set other:aggregate forces the aggregate JSON type, and a set other:xpath
                // replaces the column name as the JSON path. The row value is still read by column
                // name.
                if (!FKy.Ov (columns[i].GetAttr ("other:aggregate")))
                    dataType = "aggregate";

                if (!FKy.Ov (columns[i].GetAttr ("other:xpath")))
                    path =  columns[i].GetAttr ("other:xpath");

                jsonType = GetJsonType (dataType);
                value = this.FormatValue (value, dataType);

                if (FKy.Yb (a, "files") && FKy.Yb (path, "/parentreference/id"))
                    continue;

                if (FKy.Yb (path, "Name") && FKy.Yb (a, "Files"))
                    path = path.ToLower ();

                writer.g ("/json/" + path, value, jsonType, false);
            }

            json = writer.ToString ();
            return json;
        }

        protected internal string BuildConversationBody ()
        {
            FDx body;
            string content, participants, topic;
            string[] entries;
            string entry;
            string[] parts;
            string json;

            body = new FDx ();
            content = context.se ("content");
            participants = context.se ("newparticipants");
            topic = context.se ("topic");
            entries = null;
            entry = null;
            parts = null;

            if (FKy.Ov (topic))
                throw FbW.U ("500", "Column {0} is required", new object[] {"Topic"});

            body.jO ("{\n\"topic\": \"" + EscapeJsonString (topic) + "\"");

            if (!FKy.Ov (content) || !FKy.Ov (participants)) {
                body.jO (",\n\"threads\": [{\n \"posts\": [{");

                if (!FKy.Ov (content)) {
                    // The comma after the body object is written only when a participants array
                    // follows it.
                    body.jO ("\n \"body\": {\n  \"content\": \"" + EscapeJsonString (content) + "\"\n  }" +
                            (FKy.Ov (participants) ? "" : ","));
                }

                if (!FKy.Ov (participants)) {
                    body.jO ("\n \"newParticipants\": [");

                    // Participants are split on ';' and each entry on ','. So "A,a1;B,b1" gives
                    // two emailAddress objects: name A with address a1, and name B with address
                    // b1.
                    entries = FKy.Yz (participants, ";");
                    foreach (string t in entries) {
                        // entry is null only on the first pass, so the comma is written before
                        // every entry except the first.
                        if (entry != null)
                            body.jO (",");
                        entry = t;
                        parts = FKy.Yz (entry, ",");

                        body.jO ("{\n  \"emailAddress\": {\n\t\"name\": \"" + EscapeJsonString (parts [0]) +
                                "\", \n\t \"address\": \"" + EscapeJsonString (parts [1]) + "\"\n\t}\n  }");
                    }

                    // Participants are separated by commas, with none after the last one.
                    body.jO ("]");
                }

                body.jO ("\n  }]\n }]");
            }

            body.jO ("\n}");
            json = body.ToString ();

            return json;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again: a"b becomes a\"b, and a\b becomes a\\b. A null input is returned as
        /// null.
        /// </summary>
        private static string EscapeJsonString (string s)
        {
            if (s == null)
                return s;
            return s.Replace ("\\", "\\\\").Replace ("\"", "\\\"");
        }

        /// <summary>
        /// Only the "boolean" type changes the value, to the literal true or false from FKy.YI with
        /// false as its fallback. Every other value passes through unchanged.
        /// </summary>
        protected internal string FormatValue (string a, string b)
        {
            string c;

            if (b.Equals ("boolean")) {
                a = FKy.YI (a, false) ? "true" : "false";
            }

            c = a;
            return c;
        }

        /// <summary>
        /// Comparisons use exact, case-sensitive string equality. So "Boolean", or any unknown
        /// type, gets FsH.cow, the same value that datetime and date get.
        /// </summary>
        protected internal int GetJsonType (string a)
        {
            int fs = FsH.cow;

            if (a.Equals ("aggregate")) {
                fs = FsH.R;
            }
            else if (a.Equals ("boolean")) {
                fs = FsH.G;
            }
            else if (a.Equals ("decimal") || a.Equals ("double") ||
                     a.Equals ("integer") || a.Equals ("long")) {
                fs = FsH.P;
            }
            else if (a.Equals ("datetime") || a.Equals ("date")) {
                fs = FsH.cow;
            }

            return fs;
        }
    }
}
