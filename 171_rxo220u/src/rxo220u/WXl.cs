/*
 * Shared base for the worksheet operations. A subclass sets J to the call context, and T then
 * reads the connection and query from it and fills the options map for the Excel operation. T
 * finds the workbook from ExcelFile or else from a URI, which is either downloaded to a temporary
 * .xlsx or used as a local path. It then copies connection settings into options, derives
 * RowScanDepth and headerlocation, translates the query's criteria, order and limit, and, when
 * buffering is on, gets or reuses a file handle. R closes a stream given as ExcelFile, and G
 * checks whether a sheet exists.
 */
using System;
using System.IO;
using System.Threading;
using evdefen.excel.db;

namespace rxo220u
{
    internal class WXl
    {
        /// <summary>
        /// Call context; it must be set before T, which reads the connection, query, table name and
        /// temporary file from it.
        /// </summary>
        protected internal cef J = null;
        /// <summary>
        /// dzy, dzz, C and eaa are all reassigned by T on every call, so they are only valid after
        /// T has run.
        /// </summary>
        protected internal tB dzy = null;
        protected internal IR C;
        protected internal JMV dzz;
        protected internal WXI eaa;

        public static string i = "RowId";

        /// <summary>
        /// Key under which ParseSetting stores an entry with no "name=" part; GetHeaderLocation
        /// falls back to it for names that have no entry of their own.
        /// </summary>
        private const string DefaultKey = "default_property_key_name";

        /// <summary>
        /// Static, so it is shared by every instance and thread; R only touches it while holding
        /// streamLock.
        /// </summary>
        private static cut streamCache = new cut();

        private static object streamLock = new object();

        /// <summary>
        /// Compares the name of each table returned by sg(null, null, null) with tableName through
        /// pO.QN. A null array gives false, and any exception during the scan is rethrown wrapped
        /// in an Af labelled TableExistException.
        /// </summary>
        public static bool G(tB connection, string tableName)
        {
            try
            {
                var tables = connection.sg(null, null, null);
                if (tables != null)
                {
                    for (var index = 0; index < tables.Length; index++)
                    {
                        if (pO.QN(tables[index].C(), tableName))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Af("TableExistException", "", ex);
            }
            return false;
        }

        protected internal void T(cOA options)
        {
            // C is created fresh on each call and is later used to translate the query's criteria,
            // order and limit.
            C = new IR();
            dzy = (tB)J.kX("connection");
            dzz = (JMV)J.kX("query");
            eaa = new WXI(dzy, dzz);
            // ExcelFile takes precedence; the URI branch below runs only when pO.YF holds for it.
            var excelFile = dzy.DJ("ExcelFile");
            if (!pO.YF(excelFile))
            {
                dzy.A(On.s, "ReadingLocalFile");
                options.NI("file", excelFile);
            }
            else
            {
                if (!pO.YF(SRJ.d(dzy, options)))
                {
                    excelFile = SRJ.d(dzy, options);
                    // A uriType of 0 ends in the unsupported-URI error below. For any other value,
                    // the extension, passed through pO.Wg, must be listed in SkS.X.
                    var uriType = SeM.d(excelFile, dzy);
                    if (uriType != 0)
                    {
                        var extension = pO.V(excelFile);
                        if (!pO.Qs(SkS.X, pO.Wg(extension)))
                        {
                            throw Skh.Y("ExecuteOperationException", "You must specify an Excel file: Set the URI property to an .xlsx file.");
                        }
                        // The URI goes into options before excelFile may be replaced by a download
                        // path.
                        options.NI("URI", excelFile);
                        // Kinds other than Sec.z are fetched to a temporary file by DownloadFile.
                        // Sec.z is used in place, after cuZ.l with 7 is applied when the value
                        // contains "://".
                        if (uriType != Sec.z)
                        {
                            excelFile = DownloadFile(options);
                        }
                        else
                        {
                            if (excelFile.Contains("://"))
                            {
                                excelFile = cuZ.l(excelFile, 7);
                            }
                            dzy.A(On.s, "ReadingLocalFile");
                        }
                        options.NI("file", excelFile);
                    }
                    else
                    {
                        throw Skh.Y("ExecuteOperationException", pO.rr("The value \"{0}\" is not supported in the URI.", new string[] { excelFile }));
                    }
                }
            }
            // Both branches reach this check, so the operation stops here whenever neither
            // ExcelFile nor the URI left a usable excelFile.
            if (pO.YF(excelFile))
            {
                throw Skh.Y("ExecuteOperationException", "You must specify an Excel file: Set the URI property to an .xlsx file.");
            }
            // From here on, optional settings are put into options only when pO.YF does not hold
            // for them.
            var allowFormula = dzy.DJ("AllowFormula");
            if (!pO.YF(allowFormula))
            {
                options.NI("AllowFormula", allowFormula);
            }
            var crossSheetReferences = dzy.DJ("HasCrossSheetReferences");
            if (!pO.YF(crossSheetReferences))
            {
                options.NI("HasCrossSheetReferences", crossSheetReferences);
            }
            var logFile = dzy.DJ("LogFile");
            if (!pO.YF(logFile))
            {
                options.NI("LogFile", logFile);
            }
            var readOnly = pO.QH(dzy.DJ("ReadOnly"), false);
            if (readOnly)
            {
                options.NI("ReadOnly", "true");
            }
            // BufferChanges has true as its fallback and is sent inverted as CloseFile, so true
            // gives CloseFile "false". The same flag decides at the end whether a file handle is
            // needed.
            var bufferChanges = pO.QH(dzy.DJ("BufferChanges"), true);
            if (bufferChanges)
            {
                options.NI("CloseFile", "false");
            }
            else
            {
                options.NI("CloseFile", "true");
            }
            var userConnection = dzy.DJ("_userconnection");
            if (!pO.YF(userConnection))
            {
                options.NI("ConnectionId", userConnection);
            }
            // PageSize is passed under the key "Count".
            var pageSize = dzy.DJ("PageSize");
            if (!pO.YF(pageSize))
            {
                options.NI("Count", pageSize);
            }
            var tempDb = dzy.DJ("TempDb");
            if (!pO.YF(tempDb))
            {
                options.NI("TempDb", tempDb);
            }
            var emptyValueReadMode = dzy.DJ("EmptyValueReadMode");
            if (!pO.YF(emptyValueReadMode))
            {
                options.NI("EmptyValueReadMode", emptyValueReadMode);
            }
            var nullValueReadMode = dzy.DJ("NullValueReadMode");
            if (!pO.YF(nullValueReadMode))
            {
                options.NI("NullValueReadMode", nullValueReadMode);
            }
            var showEmptyRows = pO.QH(dzy.DJ("ShowEmptyRows"), false);
            if (showEmptyRows)
            {
                options.NI("showemptyrows", "true");
            }
            var includeCustomNames = pO.QH(dzy.DJ("includecustomnames"), true);
            if (!includeCustomNames)
            {
                options.NI("includecustomnames", "true");
            }
            else
            {
                options.NI("includecustomnames", "false");
            }
            var nullValues = dzy.DJ("NullValues");
            if (!pO.YF(nullValues))
            {
                options.NI("nullvalues", nullValues);
            }
            // A DefineTables entry is kept only when its "=" split gives exactly two parts and
            // pO.YF fails for both. The lowercased name is mapped to the value after pO.fM with
            // "!" and "#". index is the entry's position in the list, so a skipped entry leaves a
            // gap in the DefineTableName/DefineTableValue numbering.
            var defineTables = dzy.DJ("DefineTables");
            var tableMap = new clp<string, string>();
            if (!pO.YF(defineTables))
            {
                var definitions = pO.a(defineTables, true, ",", true);
                for (var index = 0; index < definitions.Length; index++)
                {
                    var pair = pO.a(definitions[index], false, "=", true);
                    if (pair.Length == 2 && !pO.YF(pair[0]) && !pO.YF(pair[1]))
                    {
                        pair[1] = pO.fM(pair[1], "!", "#");
                        var key = pair[0].ToLower();
                        tableMap.HJ(key, pair[1]);
                        options.Iy("DefineTableName", key, index);
                        options.Iy("DefineTableValue", pair[1], index);
                    }
                }
            }
            // Table takes precedence over TableName. Because tableMap keys are lowercased, a name
            // matching a DefineTables entry in any letter case is replaced by that entry's value
            // before it is sent as "sheet".
            var table = J.kc("Table");
            if (pO.YF(table))
            {
                table = J.kc("TableName");
            }
            if (!pO.YF(table))
            {
                var key = table.ToLower();
                if (tableMap.ContainsKey(key))
                {
                    table = tableMap.m(key);
                }
                options.NI("sheet", table);
            }
            var enhancedSql = dzy.DJ("SupportEnhancedSQL");
            if (!pO.YF(enhancedSql))
            {
                options.NI("SupportEnhancedSQL", enhancedSql);
            }
            // TypeDetectionScheme is compared in lowercase. Unset or "none" gives RowScanDepth
            // "0"; "rowscan" and "columnstyle" give the number pO.Qw reads from RowScanDepth;
            // "columnformat" gives "-1"; any other text throws an Af.
            var detectionScheme = dzy.DJ("TypeDetectionScheme");
            var rowScanDepth = pO.Qw(dzy.DJ("RowScanDepth"), 0);
            if (pO.YF(detectionScheme) || detectionScheme.ToLower().Equals("none"))
            {
                options.NI("RowScanDepth", "0");
            }
            else
            {
                if (detectionScheme.ToLower().Equals("rowscan"))
                {
                    options.NI("RowScanDepth", string.Concat(rowScanDepth));
                }
                else
                {
                    if (detectionScheme.ToLower().Equals("columnformat"))
                    {
                        options.NI("RowScanDepth", "-1");
                    }
                    else
                    {
                        if (detectionScheme.ToLower().Equals("columnstyle"))
                        {
                            options.NI("RowScanDepth", string.Concat(rowScanDepth));
                        }
                        else
                        {
                            throw new Af("Excel Exception", "Unknown TypeDetectionScheme [" + detectionScheme + "]");
                        }
                    }
                }
            }
            var emptyTextMode = dzy.DJ("EmptyTextMode");
            if (!pO.YF(emptyTextMode))
            {
                options.NI("EmptyTextMode", emptyTextMode);
            }
            // Recalculate falls back to "true" and IgnoreCalcError to "false", so both keys are
            // set on every call.
            var recalculate = dzy.DJ("Recalculate");
            if (!pO.YF(recalculate))
            {
                options.NI("Recalculate", recalculate);
            }
            else
            {
                options.NI("Recalculate", "true");
            }
            var ignoreCalcError = dzy.DJ("IgnoreCalcError");
            if (!pO.YF(ignoreCalcError))
            {
                options.NI("IgnoreCalcError", ignoreCalcError);
            }
            else
            {
                options.NI("IgnoreCalcError", "false");
            }
            var formulaExtension = dzy.DJ("FormulaExtension");
            if (!pO.YF(formulaExtension))
            {
                options.NI("FormulaExtension", formulaExtension);
            }
            // TypeDetectionScheme and RowScanDepth are passed again in raw form after the mapping
            // above, RowScanDepth only when the connection sets it.
            var typeDetection = dzy.DJ("TypeDetectionScheme");
            if (!pO.YF(typeDetection))
            {
                options.NI("TypeDetectionScheme", typeDetection);
            }
            var rowScanDepthValue = dzy.DJ("RowScanDepth");
            if (!pO.YF(rowScanDepthValue))
            {
                options.NI("RowScanDepth", rowScanDepthValue);
            }
            var header = dzy.DJ("Header");
            if (pO.YF(header))
            {
                header = "false";
            }
            var orientation = dzy.DJ("Orientation");
            if (pO.YF(orientation))
            {
                orientation = "vertical";
            }
            var headers = ParseSetting(header);
            var orientations = ParseSetting(orientation);
            // columns is the union of the names in both settings, header names first, each passed
            // through pO.Wg. It includes DefaultKey when a bare value was given, and an
            // orientation name already present is not added twice.
            var columns = new JQl<string>();
            var iterator = headers.U();
            while (iterator.Ft())
            {
                var key = (string)iterator.FB();
                columns.Add(pO.Wg(key));
            }
            iterator = orientations.U();
            while (iterator.Ft())
            {
                var key = (string)iterator.FB();
                if (!columns.Contains(pO.Wg(key)))
                {
                    columns.Add(pO.Wg(key));
                }
            }
            // headerlocation holds one name=location& item per column, with the name passed
            // through pO.YL and the location taken from GetHeaderLocation. Every item, the last
            // included, ends in "&".
            var location = new ckS();
            for (var index = 0; index < columns.oc(); index++)
            {
                var column = columns.Nu(index);
                var position = GetHeaderLocation(column, headers, orientations);
                location.Mg(pO.YL(column)).Mg("=");
                location.Mg(position);
                location.Mg("&");
            }
            options.NI("headerlocation", location.ToString());
            // Only a query with an O() part contributes criteria, OrderBy and limit, and each is
            // added only when pO.YF fails for the translated text.
            if (dzz != null && dzz.O() != null)
            {
                var source = C.f(dzz.O());
                var tableRef = dzz.O().og();
                var catalogName = tableRef.f();
                var schemaName = tableRef.A();
                // If fetching the column info through IV.i or building the criteria throws, no
                // criteria option is set and T carries on to OrderBy and limit.
                try
                {
                    var columnInfo = new OY(IV.i(dzy, catalogName, schemaName, source));
                    var criteria = C.E(dzz.O(), columnInfo, true);
                    if (!pO.YF(criteria))
                    {
                        options.NI("criteria", criteria);
                    }
                }
                catch (Exception)
                {
                }
                var orderBy = C.K(dzz.O(), true);
                if (!pO.YF(orderBy))
                {
                    options.NI("OrderBy", orderBy);
                }
                var limit = C.m(dzz.O());
                if (!pO.YF(limit))
                {
                    options.NI("limit", limit);
                }
            }
            // With buffering on, a handle already stored on the connection as _excelFileHandle is
            // reused. Otherwise SZl opens the file, WXV captures the handle, and sX stores it back
            // on the connection so later operations reuse it. A missing handle and a failing sX
            // are both reported as a failed open.
            if (bufferChanges)
            {
                var handle = dzy.DJ("_excelFileHandle");
                if (pO.YF(handle))
                {
                    var result = new WXV();
                    J.Is(new SZl(), options, result);
                    if (pO.YF(result.n))
                    {
                        throw Skh.Y("ExcelException", "The open operation failed.");
                    }
                    options.NI("handle", result.n);
                    try
                    {
                        dzy.sX("_excelFileHandle", result.n);
                    }
                    catch (Exception ex)
                    {
                        throw Skh.Y("ExcelException", "The open operation failed.", ex);
                    }
                }
                else
                {
                    options.NI("handle", handle);
                }
            }
        }

        /// <summary>
        /// Acts only when the connection's ExcelFile object is a Stream. Under streamLock it closes
        /// and removes any cached stream keyed by the source's hash code, then closes the source
        /// itself, ignoring errors from either Close. lockTaken makes Monitor.Exit run only if
        /// Enter actually took the lock.
        /// </summary>
        protected internal void R()
        {
            var source = dzy.Y("ExcelFile");
            if (source is Stream)
            {
                var key = "" + source.GetHashCode();
                var lockTaken = false;
                try
                {
                    Monitor.Enter(streamLock, ref lockTaken);
                    if (streamCache.ContainsKey(key))
                    {
                        var cached = (Stream)streamCache.U(key);
                        try
                        {
                            cached.Close();
                        }
                        catch (Exception)
                        {
                        }
                        streamCache.Remove(key);
                    }
                    try
                    {
                        ((Stream)source).Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(streamLock);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the column's own header and orientation values, falling back to the DefaultKey
        /// entry and then to "". If the header passes pO.QH with true as its second argument, the
        /// result is Left when pO.YF holds for the orientation or it matches "vertical", and Top
        /// otherwise. A header that fails pO.QH gives NoneVertical or None under the same
        /// orientation test.
        /// </summary>
        private string GetHeaderLocation(string column, clp<string, string> headers, clp<string, string> orientations)
        {
            var header = "";
            if (headers.ContainsKey(column))
            {
                header = headers.m(column);
            }
            else
            {
                header = headers.ContainsKey(DefaultKey) ? headers.m(DefaultKey) : "";
            }
            var orientation = "";
            if (orientations.ContainsKey(column))
            {
                orientation = orientations.m(column);
            }
            else
            {
                orientation = orientations.ContainsKey(DefaultKey) ? orientations.m(DefaultKey) : "";
            }
            if (pO.QH(header, true))
            {
                if (!pO.YF(orientation) && !pO.QN(orientation, "vertical"))
                {
                    return "Top";
                }
                return "Left";
            }
            if (!pO.YF(orientation) && !pO.QN(orientation, "vertical"))
            {
                return "None";
            }
            return "NoneVertical";
        }

        /// <summary>
        /// Splits on ',' and then each entry on '='. One part is stored under DefaultKey, two parts
        /// under the name passed through pO.Wg, and a null or longer result is skipped. So
        /// "true,Sheet2=false" gives a DefaultKey entry "true" and a Sheet2 entry "false".
        /// </summary>
        private clp<string, string> ParseSetting(string value)
        {
            var result = new clp<string, string>();
            if (!pO.YF(value))
            {
                var entries = pO.m(value, true, ',', true, true);
                if (entries != null)
                {
                    for (var index = 0; index < entries.Length; index++)
                    {
                        var parts = pO.m(entries[index], true, '=', true, true);
                        if (parts == null)
                        {
                            continue;
                        }
                        if (parts.Length == 1)
                        {
                            result.HJ(DefaultKey, parts[0]);
                        }
                        else
                        {
                            if (parts.Length == 2)
                            {
                                result.HJ(pO.Wg(parts[0]), parts[1]);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A path already recorded under TemporaryExcelFile on J is returned unchanged, so a
        /// context that has downloaded once reuses that file.
        /// </summary>
        private string DownloadFile(cOA options)
        {
            var path = (string)SVd.w(J, "TemporaryExcelFile");
            if (pO.YF(path))
            {
                // The request starts from J.JZ(), takes the options through pO.KK and the
                // connection settings through IV.f and SRJ.U. The file is written to a new .xlsx
                // path built from pO.T and pO.w().
                var request = J.JZ();
                pO.KK(options, request, false);
                IV.f(request, dzy);
                SRJ.U(J, request, dzy);
                var download = new Seh(J, request);
                path = pO.T(pO.T(), pO.w() + ".xlsx");
                SMS stream = null;
                SMQ response = null;
                try
                {
                    stream = new SMA(path, false);
                    download.Y(stream);
                    response = SeX.f().w(download);
                    response.Fr(new SeS(download.Y(), download.T()));
                }
                catch (Exception ex)
                {
                    throw Skh.Y("ExecuteOperationException", "Downloading the excel file failed. Error: {0}", pO.Fh(ex));
                }
                finally
                {
                    if (stream != null)
                    {
                        try
                        {
                            stream.yI();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (response != null)
                    {
                        response.yI();
                    }
                }
                // The path is recorded only after a successful download, because failures throw
                // above. WXQ.HQ later passes it to pO.WO.
                SVd.R(J, "TemporaryExcelFile", path);
            }
            return path;
        }
    }
}
