/*
 * Picks which of three WXX operation sets handles a request. WXt is returned when pO.YF holds for
 * both ExcelFile and URI. WXn is returned when Orientation matches "Horizontal" or holds a comma,
 * when Header holds a comma, or when a query column carries an RTF marker. WXh is returned
 * otherwise. The checks run in that order, so the file check takes precedence over the layout
 * checks.
 */
using System;
using evdefen.excel.db;

namespace rxo220u
{
    internal sealed class WXI
    {
        private readonly Xl connection;

        private readonly JMV query;

        public WXI(Xl connection, JMV query)
        {
            this.connection = connection;
            this.query = query;
        }

        public WXX E()
        {
            var excelFile = connection.DJ("ExcelFile");
            var uri = connection.DJ("URI");

            if (pO.YF(excelFile) && pO.YF(uri))
            {
                return new WXt();
            }

            var orientation = connection.DJ("Orientation");
            // A comma marks a per-name list such as "Sheet1=horizontal,Sheet2=vertical", the form
            // WXl.ParseSetting reads entry by entry.
            if (pO.QN("Horizontal", orientation) || (orientation != null && orientation.IndexOf(",") != -1))
            {
                return new WXn();
            }

            var header = connection.DJ("Header");
            if (header != null && header.IndexOf(",") != -1)
            {
                return new WXn();
            }

            if (query != null)
            {
                var columns = query.O().oX();
                if (Du.x(columns))
                {
                    return new WXn();
                }
            }

            return new WXh();
        }

        internal static class Du
        {
            private const string RtfSuffix = "!RTF";

            /// <summary>
            /// Stops at the first column that is a JnB (the node WXf builds for a name!RTF token)
            /// or whose G() name ends in "!RTF", so a column "Notes!RTF" returns true. The
            /// enumerator is disposed in finally even when enumeration throws.
            /// </summary>
            public static bool x(Jhp<JhX> columns)
            {
                var found = false;
                var enumerator = columns.m();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var column = enumerator.Current;
                        if (column is JnB)
                        {
                            found = true;
                            break;
                        }

                        var name = column.G();
                        if (name.EndsWith(RtfSuffix))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return found;
            }
        }
    }
}
