/*
 * Turns the first row into a name-to-ordinal header map that every row then carries. On the first
 * ProcessRow, columnOrdinals is empty, so that row's cells become column names: "rows@next" takes
 * 0 and the cells take 1 onward, and each later row receives the same map through row.pr.
 * nameCounts tracks used lowercase names so that repeats get a number appended. EndsPipeline and
 * ProducesOutput are true only for the header row. Complete adds a row of "a" values when
 * pushdummy is set and no data row followed.
 */
using System;

namespace QueryRewriting
{
    internal class HeaderProcessor : RowProcessorBase
    {
        /// <summary>
        /// When true, ProcessRow adds names from GetMissingColumnName for positions from the map's
        /// count up to the row's cell count.
        /// </summary>
        protected internal bool padMissingColumns;
        private bool hasHeader;
        private bool pushDummy;
        private bool isHeaderRow;
        /// <summary>
        /// The single map from name to ordinal, built from the header and handed to every row.
        /// </summary>
        private ProviderEventArgs columnOrdinals;
        /// <summary>
        /// Keyed by lowercase name, holding the next number to append. Generated names get entries
        /// too, so a later header equal to one of them is numbered as well.
        /// </summary>
        private ProviderEventArgs nameCounts;
        private bool respectCase;

        public HeaderProcessor()
        {
        }

        public override void Start(ImportRequest request)
        {
            hasHeader = ImportHelpers.CN(request.WG("header"), false);
            pushDummy = ImportHelpers.CN(request.WG("transform:pushdummy"), false);
            columnOrdinals = new ProviderEventArgs();
            nameCounts = new ProviderEventArgs();
            this.padMissingColumns = false;
            this.respectCase = ImportHelpers.CN(request.WG("transform:respectcase"), false);
        }

        public override void ProcessRow(ImportRecord row)
        {
            // An empty map means no header has been read yet, so this row is taken as the header.
            if (columnOrdinals.h() == 0)
            {
                isHeaderRow = true;
                int ordinal = 0;
                // "rows@next" always takes ordinal 0, so real columns start at 1.
                columnOrdinals.L("rows@next", ordinal++);
                foreach (object cell in row.BW())
                {
                    object value = cell;
                    if (value is string)
                    {
                        // String cells pass through ImportHelpers.MH and then Ml before the empty
                        // check below.
                        value = ImportHelpers.Ml(ImportHelpers.MH((string) value));
                    }
                    // Null or empty cells get their name from GetEmptyColumnName, which returns ""
                    // unless overridden.
                    if (value == null || (value is string && ((string) value).Length == 0))
                    {
                        AddColumn(GetEmptyColumnName(ordinal), ordinal++);
                    }
                    else if (value is RowData)
                    {
                        foreach (object name in (RowData) value)
                        {
                            AddColumn((string) name, ordinal++);
                        }
                    }
                    else
                    {
                        AddColumn((string) value, ordinal++);
                    }
                }
            }
            else
            {
                isHeaderRow = false;
                // Once a data row arrives, Complete no longer pushes a dummy row.
                pushDummy = false;
            }
            if (columnOrdinals.h() <= row.BW().Count && this.padMissingColumns)
            {
                // The bound is inclusive, so the index reaches row.BW().Count itself.
                for (int index = columnOrdinals.h(); index <= row.BW().Count; index++)
                {
                    AddColumn(GetMissingColumnName(index), index);
                }
            }
            // Every row, header or data, gets the same map object.
            row.pr(columnOrdinals);
        }

        protected internal virtual string GetMissingColumnName(int ordinal)
        {
            string name = null;
            return name;
        }

        private void AddColumn(string name, int ordinal)
        {
            if (!this.respectCase)
            {
                // Without respectcase names are lowercased. The duplicate check below always
                // compares lowercase, so "Id" and "ID" collide even when case is kept.
                name = name.ToLower();
            }
            if (nameCounts.ContainsKey(name.ToLower()))
            {
                int count = (int) nameCounts.L(name.ToLower());
                // Example: header cells id, id, id give id→1, id1→2, id2→3, and leave nameCounts
                // with id=3, id1=2, id2=3.
                string uniqueName = MakeUniqueName(name, count);
                columnOrdinals.L(uniqueName, ordinal);
                nameCounts.L(name.ToLower(), count + 1);
                nameCounts.L(uniqueName.ToLower(), count + 1);
            }
            else
            {
                columnOrdinals.L(name, ordinal);
                nameCounts.L(name.ToLower(), 1);
            }
        }

        private string MakeUniqueName(string name, int count)
        {
            string uniqueName = string.Concat(name, count);
            return uniqueName;
        }

        protected internal virtual string GetEmptyColumnName(int ordinal)
        {
            string name = "";
            return name;
        }

        public override bool NeedsMoreRows()
        {
            // Simply reports the "header" setting read in Start.
            bool result = hasHeader;
            return result;
        }

        public override bool EndsPipeline()
        {
            bool result = isHeaderRow;
            return result;
        }

        public override bool ProducesOutput()
        {
            bool result = isHeaderRow;
            return result;
        }

        public override void Complete(ImportRequest request)
        {
            if (pushDummy)
            {
                RowData dummyRow = new RowData();
                // One "a" for each entry in columnOrdinals, and that count includes "rows@next".
                for (int index = 0; index < columnOrdinals.Count; index++)
                {
                    dummyRow.Add("a");
                }
                request.Bo().pt(dummyRow);
            }
        }
    }
}
