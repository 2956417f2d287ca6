/*
 * Wraps an HVj spreadsheet engine behind the WqT/WqP members. It keeps a current row and column
 * cursor and turns calls into engine operations and text commands sent through engine.c. The WqR
 * settings decide the source. When settings.X is set, the workbook comes from the stream in
 * settings.W and every guarded write throws through EnsureWritable; otherwise the path in
 * settings.dic is opened and saved. The sheet list and the named ranges are each read once and
 * cached for the instance. OS and vP turn raw cell text into result values by applying
 * calculation-error, null, empty and type handling in that order.
 */
using System;
using System.IO;

using EvdeFen.ODBCm.Devart;
using EvdeFen.ODBCDriver.Common;

namespace rxo200P
{
    internal class Wqq : WqT, WqP
    {
        private HVj engine;
        private WqR settings;
        /// <summary>
        /// Filled on the first vw call and reused for this instance's lifetime.
        /// </summary>
        private WgM[] sheets;
        private int column;
        private int row;
        private iii<string, string> namedRanges;
        /// <summary>
        /// True when settings.n is -1, which covers the columnformat scheme, no scheme, and rowscan
        /// whose depth falls back to -1. Reads then type values by the column's format rather than
        /// the cell's own format.
        /// </summary>
        private bool useColumnFormat;

        public Wqq(HVj engine, WqR settings)
        {
            this.engine = engine;
            this.settings = settings;
            this.useColumnFormat = settings.n == -1;
            Initialize();
        }

        public void vf()
        {
            // A stream source is handed to the engine first and then opened with an empty path. A
            // file source is opened from its path alone.
            if (settings.X == true)
            {
                this.engine.J((Stream)settings.W);
                this.engine.V("");
            }
            else
            {
                this.engine.V(this.settings.dic);
            }
        }

        public void vH()
        {
            // The engine is disposed before the stream is closed. An exception from closing the
            // stream is swallowed.
            this.engine.Dispose();
            if (settings.X == true)
            {
                Stream stream = (Stream)settings.W;
                try
                {
                    stream.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public void OO(bool overwrite)
        {
            EnsureWritable();
            // Either the caller's flag or the request's overwrite parameter, held in settings.S,
            // allows replacing an existing file.
            this.engine.r(overwrite || this.settings.S);
            this.engine.I(this.settings.dic);
        }

        public void Ov(string sheet)
        {
            EnsureWritable();

            // When LF.h holds for the path, the engine's W() result is passed to t and used as the
            // selected index. Otherwise index 0 is selected before s names the sheet.
            if (LF.h(settings.dic))
            {
                int count = engine.W();
                engine.t(count);
                engine.m(count);
            }
            else
            {
                this.engine.m(0);
            }

            this.engine.s(sheet);
        }

        public void Ou(string sheet)
        {
            EnsureWritable();
            Ox(sheet);
            this.engine.U();
        }

        public WgM[] vw()
        {
            // Building the list selects each sheet on the engine in turn, so the engine is left on
            // the last one. Ox therefore selects its sheet again afterwards.
            if (sheets == null)
            {
                int count = this.engine.W();
                sheets = new WgM[count];
                for (int index = 0; index < count; index++)
                {
                    this.engine.m(index);
                    WgM sheet = new WgM();
                    sheet.e = this.engine.d();
                    sheet.r = this.engine.I();
                    sheet.dii = !this.engine.p();
                    sheets[index] = sheet;
                }
            }
            return sheets;
        }

        public iii<string, string> vy()
        {
            if (namedRanges == null)
            {
                namedRanges = new iii<string, string>();
                string list = engine.c("ListNamedRanges");
                if (!LF.Sk(list))
                {
                    string[] entries = LF.Dn(list, ";");
                    for (int index = 0; index < entries.Length; index++)
                    {
                        string[] pair = LF.Dn(entries[index], "=");
                        // Entries that do not split into exactly one name and one reference are
                        // skipped.
                        if (pair.Length == 2)
                        {
                            // References containing #REF! are dropped. For example,
                            // "Sales=Sheet1!$A$1:$B$4;Old=#REF!" keeps only Sales.
                            if (pair[1].Contains("#REF!"))
                            {
                                continue;
                            }
                            string name = LF.oQ(pair[0]);
                            namedRanges.d(name, pair[1]);
                        }
                    }
                }
            }
            return namedRanges;
        }

        public string OT(string name)
        {
            string range = engine.c("NamedRange=" + name);
            return range;
        }

        public String va()
        {
            string dimension = engine.c("RefDimension");
            return dimension;
        }

        public int vD()
        {
            return this.column;
        }

        public int vR()
        {
            return row;
        }

        public String OS(string name)
        {
            string value = engine.A();
            // The calculation-error check runs first, so a flagged error value then follows the
            // null-mode rule. With ignorecalcerror and nullvaluemode readasempty, such a value
            // comes back as "".
            if (settings.y && WAe.d(engine.r(), value))
            {
                value = null;
            }
            if (value == null)
            {
                if (settings.I)
                {
                    value = "";
                }
            }
            else if (value.Equals(""))
            {
                // Only the exact empty string reaches this branch; vP also treats whitespace-only
                // text as empty.
                if (settings.q)
                {
                    value = null;
                }
            }
            else if (LF.CX(settings.dif, value))
            {
                // Text found in the NullValues list becomes "" under readasempty and null
                // otherwise. vP does not consult this list.
                if (settings.I)
                {
                    value = "";
                } else {
                    value = null;
                }
            }
            else
            {
                bool isDate = LF.CY(engine.c("numberFormatCategory"), "Date&Time");
                string columnType = WqU.n(engine.p(this.column), isDate);
                string cellType = WqU.n(engine.l(), isDate);
                // A numeric cell in a text-typed column is first rewritten through WqU.o with the
                // settings culture, before the general conversion.
                if (this.useColumnFormat && LF.CY(cellType, "double") && LF.CY(columnType, "string"))
                {
                    value = WqU.o(value, this.settings.t);
                }
                // The general conversion uses the type from vG and the workbook's 1904 date flag,
                // with invariant culture.
                value = WqU.d(value, vG(), this.V(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        public String vP()
        {
            string value = engine.X();
            if (settings.y && WAe.d(engine.r(), value))
            {
                value = null;
            }
            if (value == null)
            {
                if (settings.I)
                {
                    value = "";
                }
            }
            else if (value.Trim().Equals(""))
            {
                if (settings.q)
                {
                    value = null;
                }
            }
            else
            {
                bool isDate = LF.CY(engine.c("numberFormatCategory"), "Date&Time");
                string columnType = WqU.n(engine.p(this.column), isDate);
                string cellType = WqU.n(engine.l(), isDate);
                if (this.useColumnFormat && LF.CY(cellType, "double") && LF.CY(columnType, "string"))
                {
                    value = WqU.o(value, this.settings.t);
                }
                value = WqU.d(value, vG(), this.V(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        public String vG()
        {
            // In column-format mode the column's format decides the type; otherwise the cell's own
            // format does. The Date&Time number-format flag is passed along in both cases.
            string type = WqU.n(this.useColumnFormat ? engine.p(this.column) : engine.l(), LF.CY(engine.c("numberFormatCategory"), "Date&Time"));
            return type;
        }

        public void Oj(int row)
        {
            this.row = row;
            // The selection is re-sent as a 1 by 1 area at the stored row and column, so the other
            // coordinate keeps its previous value.
            this.engine.X(this.row, this.column, 1, 1);
        }

        public void Oz(int column)
        {
            this.column = column;
            this.engine.X(this.row, this.column, 1, 1);
        }

        public void vf(string value)
        {
            EnsureWritable();
            this.engine.k(value);
        }

        public void vH(string value)
        {
            EnsureWritable();
            this.engine.B(WqU.r(value));
        }

        public void vw(string value)
        {
            EnsureWritable();
            this.engine.Y(value);
        }

        public void vy(string value)
        {
            EnsureWritable();
            this.engine.g(this.column, value);
        }

        public void vE()
        {
            this.engine.n();
        }

        public void Gj(int index, int count)
        {
            EnsureWritable();
            this.engine.t(index, count);
        }

        public void Gz(int index, int count)
        {
            EnsureWritable();
            this.engine.F(index, count);
        }

        public void Ef(int index, int count)
        {
            EnsureWritable();
            this.engine.e(index, count);
        }

        public void EH(int index, int count)
        {
            EnsureWritable();
            this.engine.d(index, count);
        }

        public void Ox(string sheet)
        {
            WgM[] list = vw();
            int found = -1;
            for (int index = 0; index < list.Length; index++)
            {
                // The requested name is compared with each cached entry's r through LF.CY, and the
                // first match wins.
                if (LF.CY(sheet, list[index].r))
                {
                    found = index;
                    break;
                }
            }
            if (found == -1)
            {
                throw WqA.X("ExcelException", "Sheet is invalid: {0}", sheet);
            }
            // The sheet is selected before the two commands, so ReadNullAsEmpty and
            // LoadSelectedSheet act on it.
            this.engine.m(found);
            this.engine.c("ReadNullAsEmpty=false");
            this.engine.c("LoadSelectedSheet");
        }

        public bool V()
        {
            // Any exception while reading Use1904Dates is treated as false.
            try
            {
                return LF.Cf(this.engine.c("Use1904Dates"), false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Ew(int code, string formula)
        {
            // Formula errors, like custom-function calls below, are only logged, at level 3, when
            // a log file path was given.
            if (!LF.Sk(this.settings.V))
            {
                HL log = HL.A(settings.V);
                log.j(3, "Formula Error: {0}", formula);
            }
        }

        public void aN(string name, string parameter, string[] parameters)
        {
            if (!LF.Sk(this.settings.V))
            {
                HL log = HL.A(settings.V);
                log.j(3, "Custom function: {0}, function parameter: {1}", name, parameter);
            }
        }

        private void EnsureWritable()
        {
            if (this.settings.X)
            {
                throw WqA.X("ExcelException", "The stream data could not be modified");
            }
        }

        private void Initialize()
        {
            // The wrapper registers itself with the engine through engine.e before any
            // configuration command is sent.
            this.engine.e(this);
            // C# renders the bool as "True" or "False". With the default CloseFile=true, this
            // sends DeleteOnSave=False.
            this.engine.c("DeleteOnSave=" + (!this.settings.P));
            SetLoadAllSheets(this.settings.b);
            SetIgnoreCalculationErrors(this.settings.y);
        }

        private void SetLoadAllSheets(bool loadAll)
        {
            if (loadAll)
            {
                this.engine.c("LoadAllSheet=true");
            }
            else
            {
                this.engine.c("LoadAllSheet=false");
            }
        }

        private void SetIgnoreCalculationErrors(bool ignore)
        {
            if (ignore)
            {
                this.engine.c("IgnoreCalculationErrors=true");
            }
            else
            {
                this.engine.c("IgnoreCalculationErrors=false");
            }
        }
    }
}
