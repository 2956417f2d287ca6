/*
 * Collects the tables of one sheet. JJo walks the given table part names, selecting and reading
 * each in turn. gZ records every table element as its displayName mapped to fwb.N(sheetName), then
 * '!', then the ref attribute, so ref A1:C10 ends in '!A1:C10'.
 */
using System;

namespace EvdeFen.Raldebex.Excel
{
    internal sealed class ffD : fRS
    {
        private oVC<string, string> tables;

        private lxi<string> tableParts;

        private string sheetName;

        public ffD(ffb reader, object syncRoot, string sheetName, lxi<string> tableParts)
            : base(reader, syncRoot)
        {
            this.tableParts = tableParts;
            this.sheetName = sheetName;
            this.tables = new oVC<string, string>();
        }

        /// <summary>
        /// Returns the live map, which is filled only by JJo.
        /// </summary>
        public oVC<string, string> S()
        {
            oVC<string, string> result = this.tables;
            return result;
        }

        public override void JJo()
        {
            Rou<string> parts = this.tableParts.t();
            try
            {
                while (parts.MoveNext())
                {
                    string part = parts.Current;
                    this.hhb.JJm(part);
                    this.hhb.JJw();
                }
            }
            finally
            {
                // The enumerator is released even when reading a part throws.
                IDisposable disposable = parts as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public override void gZ(string elementName, bool isEmpty)
        {
            if (elementName.Equals("table"))
            {
                this.tables.ma(this.m.VO("displayName"), fwb.N(this.sheetName) + "!" + this.m.VO("ref"));
            }
        }
    }
}
