/*
 * Shared helpers for the request processors that derive from this class. They turn request items
 * into WqR settings and check that the requested file kind is supported. They also resolve sheet
 * names and ranges, map column names to indexes and write one row of values. Processors call c
 * first, then r to build settings, open a workbook, and resolve the target worksheet through V. V
 * relies on F to split "sheet#range" text or to look up a defined name. The static WAW instance i
 * is shared by every subclass.
 */
using System;
using System.IO;
using System.Globalization;

using EvdeFen.ODBCDriver.Common;
using System.Runtime.InteropServices;

namespace rxo200P
{
    internal class Wqy
    {
        private static string[] SupportedExtensions = new string[] { ".xlsx", ".xlsm" };
        protected static WAW i = new WAW();
        
        /// <summary>
        /// A recognized handle or a stream source passes at once. Otherwise an extension is
        /// required, even when a version is given. Version "2007" passes and any other explicit
        /// version fails. The default "AUTO" passes only when the lowercased extension matches
        /// .xlsx or .xlsm.
        /// </summary>
        protected static bool c(iVj item)
        {
            String handle = item.Lu("handle");
            if (!LF.Sk(handle) && Wgg.X(handle)) {
               return true;
            }

            if (e(item))
            {
                return true;
            }

            String version = U(item, "version", "AUTO");
            String extension = LF.Y(item.Lu("file"));


            if (LF.Sk(extension))
            {
                throw WqA.X("ExcelException", "You must specify an Excel file: Set the ExcelFile property to an .xlsx file.");
            }

            bool isVersion2007 = version.CompareTo("2007") == 0;
            if (isVersion2007 || version.CompareTo("AUTO") != 0)
            {
               return isVersion2007;
            }

            return extension != null && Array.IndexOf(SupportedExtensions, extension.ToLower()) > -1;
        }

        protected static bool e(iVj item)
        {
            return item.bf("file") is System.IO.Stream;
        }
        
        /// <summary>
        /// Makes names unique by their lowercase form and writes the results back into the same
        /// array it returns. A clashing name gets the lowest numeric suffix whose lowered key is
        /// free, so "Id","id","ID" become "Id","id1","ID2".
        /// </summary>
        protected static String[] d(String[] names)
        {
            Wgy<string, String> seen = new Wgy<string, String>();
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                string key = name.ToLower();
                int suffix = 0;
                while (seen.m(key))
                {
                    key = name.ToLower() + (++suffix);
                }
                if (suffix > 0)
                {
                    name = name + suffix;
                }
                names[index] = name;
                seen.n(name.ToLower(), "");
            }
            return names;
        }

        /// <summary>
        /// Header location and type detection are read into the settings before the source and the
        /// modes.
        /// </summary>
        protected static WqR r(iVj item)
        {
            WqR settings = new WqR();
            ReadHeaderLocation(item, settings);
            ReadTypeDetectionScheme(item, settings);

            object file = item.bf("file");
            // A stream in "file" sets X and keeps the stream in W with no path; any other value is
            // read as a path string.
            if (file is System.IO.Stream){
                settings.X = true;
                settings.dic = null;
                settings.W = file;
            } else {
                settings.X = false;
                settings.dic = item.Lu("file");
                settings.W = null;
            }
            settings.r = item.Lu("handle");
            // CloseFile defaults to true here, and Wqq sends its negation to the engine as
            // DeleteOnSave.
            settings.P = LF.Cf(item.Lu("CloseFile"), true);
            settings.V = U(item, "logfile", "");
            settings.S = LF.Cf(item.Lu("overwrite"), false);

            settings.q = false;
            settings.I = false;
            // Both modes start off and are switched on only by the words readasnull and
            // readasempty, compared after lowercasing.
            string emptyValueMode = item.Lu("emptyvaluemode");
            if (!LF.Sk(emptyValueMode) && emptyValueMode.ToLower().Equals("readasnull"))
            {
                settings.q = true;
            }
            string nullValueMode = item.Lu("nullvaluemode");
            if (!LF.Sk(nullValueMode) && nullValueMode.ToLower().Equals("readasempty"))
            {
                settings.I = true;
            }

            settings.y = LF.Cf(item.Lu("ignorecalcerror"), false);
            settings.b = false;
            if (LF.Cf(item.Lu("hascrosssheetreferences"), false))
            {
                settings.b = true;
            }
            
            // ResolveCulture is given the literal "Current", so no item parameter chooses the
            // culture.
            settings.t = ResolveCulture("Current", CultureInfo.InvariantCulture);
            settings.die=item.Lu("Dimension");
            settings.dif = LF.Df(item.Lu("NullValues"), ',');
            return settings;
        }


        /// <summary>
        /// Parses a key/value parameter string with LF.PN. An entry with no value is stored under
        /// "default_property_key_name" with its key as the value, so a bare "top" becomes the
        /// default header location.
        /// </summary>
        protected static iii<string, string> I(String value)
        {
            iii<string, string> result = new iii<string, string>();
            if (LF.Sk(value))
            {
                return result;
            }

            iTg keys = new iTg();
            iTg values = new iTg();

            LF.PN(value, keys, values);

            for (int index = 0; index < keys.n(); index++)
            {
                string key = LF.Sj((string)keys.c(index));
                string entry = (string)values.c(index);
                if (LF.Sk(entry))
                {
                    result.d("default_property_key_name", key);
                }
                else
                {
                    result.d(key, entry);
                }
            }


            return result;
        }

        /// <summary>
        /// Reads the column list of one sheet. The workbook opened here through Wgg.t is closed in
        /// every case, even when Wgg.X would recognize its handle.
        /// </summary>
        protected static iTX<Wge> h(iVj item, string sheet)
        {
            Wgq workbook = null;
            try
            {
                WqR settings = r(item);

                workbook = Wgg.t(settings, false);
                workbook.W();
                WgP worksheet = V(workbook, sheet);
                return worksheet.n();
            }
            finally
            {
                if (workbook != null)
                {
                    workbook.X();
                }
            }
        }

        /// <summary>
        /// Aligns semicolon-separated name and value lists to the given column order. Columns with
        /// no name stay null, and names matching no column are dropped. For example, columns
        /// {A,B,C} with names "C;A" and values "3;1" give {1,null,3}.
        /// </summary>
        protected static String[] l(string[] columns, string names, string values)
        {
            String[] result = new String[columns.Length];

            if (!LF.Sk(names))
            {
                String[] nameList = LF.Dn(names, ";");
                String[] valueList = LF.Dn(values, ";");
                if (nameList == null)
                {
                    return result;
                }
                for (int index = 0; index < nameList.Length; index++)
                {
                    String name = nameList[index];
                    for (int column = 0; column < columns.Length; column++)
                    {
                        if (LF.CY(name, columns[column]))
                        {
                            result[column] = valueList[index];
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A null name array yields an empty result. Otherwise each name is looked up in the
        /// sheet's column list; because the inner loop does not break, the last matching column
        /// wins. A name with no match falls back to worksheet.o.
        /// </summary>
        protected static int[] m(WgP worksheet, string[] names)
        {
            if (names == null)
            {
                return new int[0];
            }

            iTX<Wge> columns = worksheet.n();
            int[] indexes = new int[names.Length];

            bool found;
            for (int index = 0; index < names.Length; index++)
            {
                found = false;

                for (int position = 0; position < columns.c(); position++)
                {
                    Wge column = columns.e(position);
                    if (LF.CY(column.F, names[index]))
                    {
                        indexes[index] = column.e;
                        found = true;
                    }
                }

                if (!found)
                {
                    indexes[index] = worksheet.o(names[index]);
                }
            }

            return indexes;
        }

        /// <summary>
        /// The id is the hexadecimal text of a new GUID's hash code.
        /// </summary>
        protected static String Q()
        {
            string id = Guid.NewGuid().GetHashCode().ToString("x");

            return id;
        }


        /// <summary>
        /// Collects every value of a repeated parameter in order. A slot whose value is the very
        /// WHX.b instance is left null.
        /// </summary>
        protected static String[] J(iVj item, String name)
        {
            iBq parameters = item.Ky();
            int count = parameters.bG(name);

            String[] result = new String[count];
            for (int index = 0; index < count; index++)
            {
                String value = parameters.PK(name, index);

                if (!object.ReferenceEquals(WHX.b, value))
                {
                    result[index] = parameters.PK(name, index);
                }
            }

            return result;
        }

        /// <summary>
        /// Text containing '#' is split there, so "Data#A1:C9" gives "Data" and "A1:C9". Otherwise
        /// the name goes to workbook.t. A reference like "Data!$A$1:$C$9" gives its sheet part
        /// through WAe.c and its range with "$" passed to LF.Xf. When neither case applies, the
        /// whole name is the sheet and the range is empty.
        /// </summary>
        protected static String[] F(Wgq workbook, string name)
        {
            string sheetName = name;
            string range = "";
            int position = -1;
            if ((position = name.IndexOf('#')) > -1)
            {
                sheetName = iPV.A(name, 0, position);
                range = iPV.V(name, position + 1);
            }
            else
            {
                string reference = workbook.t(name);
                if (!LF.Sk(reference))
                {
                    position = reference.IndexOf("!");
                    // A '!' at position 0 leaves no sheet name, so such a reference is ignored.
                    if (position > 0)
                    {
                        sheetName = iPV.A(reference, 0, position);
                        sheetName = WAe.c(sheetName);
                        range = LF.Xf(iPV.V(reference, position + 1), "$", "");
                    }
                }
            }
            return new String[2] { sheetName, range };
        }

        protected static WgP V(Wgq workbook, string name)
        {
            string[] parts = F(workbook, name);

            string sheetName = parts[0];

            // A range is applied to the worksheet only when F produced a non-empty one.
            WgP worksheet = workbook.m(sheetName);
            if (!LF.Sk(parts[1]))
            {
                worksheet.I(parts[1]);
            }
            return worksheet;
        }

        /// <summary>
        /// k and l convert between one-based and zero-based positions: k(4) is 5 and l(5) is 4.
        /// </summary>
        protected static int k(int value)
        {
            return value + 1;
        }

        protected static int l(int value)
        {
            return value - 1;
        }

        /// <summary>
        /// Columns marked -1 are skipped. When allowFormulas is set, values starting with "=" are
        /// written as formulas without the sign. Every other value gets a type from formats by
        /// position, or "string" when no format exists for that position.
        /// </summary>
        protected void m(Wgi cells, int row, int[] columns, string[] values, string[] formats, bool allowFormulas)
        {
            cells.vR(row);
            for (int index = 0; index < columns.Length; index++)
            {
                if (columns[index] == -1)
                {
                    continue;
                }
                cells.vD(columns[index]);
                if (values[index] != null && values[index].StartsWith("=") && allowFormulas)
                {
                    cells.vE(values[index].Substring(1));
                    continue;
                }

                String dataType;
                if (formats != null && formats.Length > index)
                {
                    // A format LF.Ch cannot read falls back to 0x10, which maps to "string".
                    int format = LF.Ch(formats[index], 0x10);
                    dataType = MapFormatType(format);
                }
                else
                {
                    dataType = "string";
                }
                cells.vG(dataType);
                cells.vP(values[index]);
            }
        }

        protected static string U(iVj item, string name, string defaultValue)
        {
            string value = item.Lu(name);
            if (LF.Sk(value))
            {
                value = defaultValue;
            }
            return value;
        }

        private static void ReadHeaderLocation(iVj item, WqR settings)
        {
            // The default "NONE" yields a vertical layout with no header row.
            iii<string, string> locations = I(U(item, "headerlocation", "NONE"));

            iTU keys = locations.m();
            settings.u = "vertical";
            settings.f = false;
            settings.k = new iii<string, bool>();
            settings.did = new iii<string, string>();
            while (keys.NH())
            {
                String key = LF.oQ((string)keys.Nf());
                // Keys that LF.oQ changes so they no longer match a stored key are skipped.
                if (!locations.ContainsKey(key))
                {
                    continue;
                }

                String location = locations.F(key).ToLower();
                bool hasHeader = false;
                String direction = "vertical";
                // "top" gives vertical with a header, "none" vertical without, "left" horizontal
                // with a header, and "nonevertical" horizontal without. Any other word keeps
                // vertical without a header.
                if (location.CompareTo("top") == 0)
                {
                    direction = "vertical";
                    hasHeader = true;
                }
                else if (location.CompareTo("none") == 0)
                {
                    direction = "vertical";
                    hasHeader = false;
                }
                else if (location.CompareTo("left") == 0)
                {
                    direction = "horizontal";
                    hasHeader = true;
                }
                else if (location.CompareTo("nonevertical") == 0)
                {
                    direction = "horizontal";
                    hasHeader = false;
                }

                // The bare entry sets the workbook-wide defaults; named keys get their own header
                // and direction entries.
                if (LF.CY("default_property_key_name", key))
                {
                    settings.u = direction;
                    settings.f = hasHeader;
                } else {
                    settings.k.d(key, hasHeader);
                    settings.did.d(key, direction);
                }
            }
        }

        private static void ReadTypeDetectionScheme(iVj item, WqR settings)
        {
            // -1 selects column-format typing in Wqq and "none" gives 0. "rowscan" takes
            // rowScandepth, whose -1 fallback also means column-format typing.
            settings.n = -1;

            string scheme = U(item, "typedetectionscheme", "");
            if (!LF.Sk(scheme))
            {
                if (LF.CY(scheme, "none"))
                {
                    settings.n = 0;
                }
                else if (LF.CY(scheme, "rowscan"))
                {
                    settings.n = LF.Ch(item.Lu("rowScandepth"), -1);
                }
                else if (LF.CY(scheme, "columnformat"))
                {
                    settings.n = -1;
                }
            }
        }

        /// <summary>
        /// Accepts "Current" as checked by iPV.n, "invariant" in any letter case, or a culture name
        /// for GetCultureInfo. An empty name returns the default.
        /// </summary>
        private static System.Globalization.CultureInfo ResolveCulture(string name, CultureInfo defaultCulture)
        {
            if (!LF.Sk(name))
            {
                if (iPV.n(name, "Current"))
                {
                    return CultureInfo.CurrentCulture;
                }
                else if (name.ToLowerInvariant().Equals("invariant"))
                {
                    return CultureInfo.InvariantCulture;
                }
                else
                {
                    return CultureInfo.GetCultureInfo(name);
                }
            }
            return defaultCulture;
        }

        /// <summary>
        /// Maps numeric format codes to the type names used when writing cells, and unlisted codes
        /// map to "string". For example, 2 gives "double", 3 gives "bool" and 0x11 gives
        /// "datetime".
        /// </summary>
        private static string MapFormatType(int format)
        {
            switch (format)
            {
                case 0x10:
                    return "string";
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    return "double";
                case 3:
                    return "bool";
                case 5:
                case 6:
                case 0x11:
                    return "datetime";
            }
            return "string";
        }
    }
}
