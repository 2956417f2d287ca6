/*
 * Creates row readers over a workbook file at a path and resolves names to formulas. The parsed
 * ReaderState is captured after the first reader is built and passed to every later reader, so the
 * workbook and tables are parsed once per source. LookupName uses the same cached state and
 * creates it on demand if no query has run yet.
 */
using System;
using System.IO;

namespace App.Failures
{
    internal sealed class FileQuerySource : QueryCacheBase
    {
        private readonly string path;
        private bool oleDbCompatible;
        private ReaderState state;

        public FileQuerySource(string path, bool oleDbCompatible)
        {
            this.path = path;
            state = null;
            this.oleDbCompatible = oleDbCompatible;
        }

        public override RowReaderBase CreateQuery(string name, QueryOptions options)
        {
            SheetReader2 reader;
            // Later readers are built from the captured state rather than by reparsing the file,
            // and the state is recaptured after each reader is created.
            if (state == null)
            {
                reader = new SheetReader2(path, oleDbCompatible);
            }
            else
            {
                reader = new SheetReader2(path, state, oleDbCompatible);
            }

            state = reader.CaptureState();
            reader.SetOptions(options.Flags);
            reader.SetFormat(options.CommandText);
            return QueryCacheBase.QueryFactory.Create(reader, name, options);
        }

        public override string LookupName(string name)
        {
            WorkbookParser workbook;
            TableParser[] tables;
            if (state == null)
            {
                SheetReader2 reader = null;
                // The reader exists here only to capture state. The finally block resets it even
                // if capturing throws, and the captured state stays in the field for later calls.
                try
                {
                    reader = new SheetReader2(path, oleDbCompatible);
                    state = reader.CaptureState();
                    workbook = state.Workbook;
                    tables = state.Tables;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Reset();
                    }
                }
            }
            else
            {
                workbook = state.Workbook;
                tables = state.Tables;
            }

            // Workbook defined names take priority. Table names are searched only when no defined
            // name matches, and the first table that has the name wins. The result is null if
            // neither matches.
            string formula = workbook.FindDefinedNameFormula(name);
            if (formula == null)
            {
                if (tables != null)
                {
                    for (int index = 0; index < tables.Length; index++)
                    {
                        KeyValueMap<string, string> names = tables[index].GetTables();
                        if (names.ContainsKey(name))
                        {
                            formula = names.Get(name);
                            break;
                        }
                    }
                }
            }
            return formula;
        }
    }
}
