/*
 * Reads the workbook part into three things that later lookups use: one rg per sheet element in
 * document order, each defined name with its reference text, and the date1904 flag. gZ runs at
 * element starts and Ui at element ends. A definedName's attributes wait in the pending fields
 * until its end, where the entry is built from the text collected in B. The lookup methods only
 * read these lists, so they find nothing before the part has been parsed.
 */
using System;
using EvdeFen.Raldebex.Excel;

namespace EvdeFen.Raldebex.Excel
{
    internal sealed class fRZ : fRS
    {
        private string pendingName;
        private string pendingSheetId;
        private string pendingHidden;
        /// <summary>
        /// M and IsValidReference compare localSheetId values against positions in this list.
        /// </summary>
        private lxi<fRZ.rg> sheets = new lxi<fRZ.rg>();
        private lxi<fRZ.DefinedName> definedNames = new lxi<fRZ.DefinedName>();
        private bool isDate1904 = false;

        public fRZ(ffb reader, object syncRoot)
            : base(reader, syncRoot)
        {
            // Names the part this parser reads through the base's hhb.
            hhb.JJm("xl/workbook.xml");
        }

        /// <summary>
        /// Returns the id attribute (J) of the first sheet whose S matches under pEG.Dq, or null.
        /// </summary>
        public string C(string sheetName)
        {
            int index = 0;
            while (index < this.sheets.wd())
            {
                fRZ.rg sheet = this.sheets.wa(index);
                if (pEG.Dq(sheet.S, sheetName))
                {
                    return sheet.J;
                }
                index++;
            }
            return null;
        }

        /// <summary>
        /// A sheet name is tried first. Failing that, the first matching defined name supplies its
        /// sheet as the text before the first '!', so a name for 'Data!$A$1' looks up sheet 'Data'.
        /// </summary>
        public string h(string name, bool searchDefinedNames)
        {
            if (searchDefinedNames)
            {
                string id = this.C(name);
                if (!pEG.ry(id))
                {
                    return id;
                }
                for (int index = 0; index < this.definedNames.wd(); index++)
                {
                    fRZ.DefinedName definedName = this.definedNames.wa(index);
                    if (pEG.Dq(definedName.Name, name))
                    {
                        return this.C(definedName.Reference.Substring(0, definedName.Reference.IndexOf("!")));
                    }
                }
            }
            else
            {
                return this.C(name);
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers share later additions.
        /// </summary>
        public lxi<fRZ.rg> e()
        {
            lxi<fRZ.rg> result = this.sheets;
            return result;
        }

        public override void gZ(string elementName, bool isEmpty)
        {
            if (elementName.Equals("sheet"))
            {
                string name = pEG.rA(this.m.VO("name"));
                string sheetId = this.m.VO("sheetId");
                string id = this.m.VO("id");
                string state = this.m.VO("state");
                fRZ.rg sheet = new fRZ.rg();
                sheet.S = name;
                sheet.a = sheetId;
                sheet.J = id;
                // hhf is true only for a present state that compares equal to 'hidden' under
                // pEG.Dq.
                if (!pEG.ry(state) && pEG.Dq(state, "hidden"))
                {
                    sheet.hhf = true;
                }
                else
                {
                    sheet.hhf = false;
                }
                this.sheets.Add(sheet);
            }
            else if (elementName.Equals("workbookPr"))
            {
                // Only exactly '1' or 'true' sets the flag, and nothing here clears it.
                if ("1".Equals(this.m.VO("date1904")) || "true".Equals(this.m.VO("date1904")))
                {
                    this.isDate1904 = true;
                }
            }
            else if (elementName.Equals("definedName"))
            {
                this.pendingName = this.m.VO("name");
                this.pendingSheetId = this.m.VO("localSheetId");
                this.pendingHidden = this.m.VO("hidden");
                // R stays true until the matching end element, whose handler reads the collected
                // reference text from B.
                this.R = true;
            }
        }

        public override void Ui(string elementName, bool isEmpty)
        {
            if (elementName.Equals("definedName"))
            {
                this.R = false;
                fRZ.DefinedName definedName = new fRZ.DefinedName();
                definedName.Name = this.pendingName;
                definedName.SheetId = this.pendingSheetId;
                definedName.Reference = this.B.ToString();
                definedName.Hidden = pEG.Dq(this.pendingHidden, "1");
                // The entry is kept only when the pEG.TX test on the name is false. B is cleared
                // either way, so the next name's text starts fresh.
                if (!pEG.TX(this.pendingName, "", true))
                {
                    this.definedNames.Add(definedName);
                }
                this.B.Y(0);
            }
        }

        /// <summary>
        /// A 'Sheet!Name' qualifier counts only when splitting on '!' yields exactly two parts. The
        /// name's localSheetId, read as a position in sheets, must then point at that sheet, so
        /// 'Sales!Total' matches a Total scoped '1' when the second sheet is Sales. Without a
        /// qualifier, the first name match wins whatever its scope.
        /// </summary>
        public string M(string reference)
        {
            string sheetName = null;
            string name = reference;
            if (reference.Contains("!"))
            {
                string[] parts = RRR.F(reference, "!");
                if (parts != null && parts.Length == 2)
                {
                    sheetName = parts[0];
                    name = parts[1];
                }
            }
            for (int index = 0; index < this.definedNames.wd(); index++)
            {
                fRZ.DefinedName definedName = this.definedNames.wa(index);
                if (pEG.Dq(definedName.Name, name))
                {
                    if (sheetName != null)
                    {
                        int sheetIndex = pEG.Do(definedName.SheetId, -1);
                        if (sheetIndex != -1 && sheetIndex < this.sheets.wd() && pEG.Dq(sheetName, this.sheets.wa(sheetIndex).S))
                        {
                            return definedName.Reference;
                        }
                    }
                    else
                    {
                        return definedName.Reference;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hidden names and those failing IsValidReference are left out. Sheet-scoped names are
        /// keyed 'Sheet!Name', using the sheet whose sheetId attribute equals localSheetId plus
        /// one, so scope '0' uses sheetId '1'. Values are the raw references.
        /// </summary>
        public oVC<string, string> I()
        {
            oVC<string, string> result = new oVC<string, string>();
            if (this.definedNames != null)
            {
                for (int index = 0; index < this.definedNames.wd(); index++)
                {
                    fRZ.DefinedName definedName = this.definedNames.wa(index);
                    RRb builder = new RRb();
                    if (!definedName.Hidden && this.IsValidReference(definedName.Reference, definedName.SheetId))
                    {
                        if (pEG.ry(definedName.SheetId))
                        {
                            builder.dU(definedName.Name);
                        }
                        else
                        {
                            int sheetId = pEG.kv(definedName.SheetId) + 1;
                            builder.dU(this.GetSheetNameById(pEG.rr(sheetId))).dU("!").dU(definedName.Name);
                        }
                        result.ma(pEG.kn(builder.ToString()), definedName.Reference);
                    }
                }
            }
            return result;
        }

        private string GetSheetNameById(string sheetId)
        {
            int index = 0;
            while (index < this.sheets.wd())
            {
                fRZ.rg sheet = this.sheets.wa(index);
                if (pEG.Dq(sheet.a, sheetId))
                {
                    return sheet.S;
                }
                index++;
            }
            return null;
        }

        /// <summary>
        /// True only for a reference with a '!', no '#REF!', the scoped sheet's name before the
        /// '!', and one or two cells around ':'. 'Data!A1:B2:C3' has three parts and fails.
        /// </summary>
        private bool IsValidReference(string reference, string sheetId)
        {
            int separator = reference.IndexOf("!");
            try
            {
                if (separator != -1 && !reference.Contains("#REF!"))
                {
                    string sheetName = fwb.D(RRR.D(reference, 0, separator));
                    if (!pEG.ry(sheetId) && !pEG.Dq(sheetName, this.sheets.wa(pEG.kv(sheetId)).S))
                    {
                        return false;
                    }
                    string range = RRR.M(reference, separator + 1);
                    string[] cells = pEG.op(range, ":");
                    if (cells.Length == 2)
                    {
                        // The results are unused: a cell passes when fwb.C returns without
                        // throwing, and any exception in this block makes the reference invalid.
                        fwb.C(cells[0]);
                        fwb.C(cells[1]);
                        return true;
                    }
                    if (cells.Length == 1)
                    {
                        fwb.C(cells[0]);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool N()
        {
            bool result = this.isDate1904;
            return result;
        }

        /// <summary>
        /// S holds the sheet's name, a its sheetId, J its id attribute and hhf its hidden state.
        /// </summary>
        public sealed class rg
        {
            public string S;

            public string a;

            public string J;

            public bool hhf;
            public rg() : base()
            {
            }
        }

        private sealed class DefinedName
        {
            public string Name;

            public string SheetId;

            public string Reference;

            public bool Hidden;
            public DefinedName() : base()
            {
            }
        }
    }
}
