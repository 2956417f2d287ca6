/*
 * Serves queries over a workbook stream through one SheetReader2 created once and shared by every
 * query from this source. Each CreateQuery reconfigures that reader with the new query's flags and
 * command text before returning a streaming reader.
 */
using System;

namespace App.Failures
{
    internal sealed class StreamQuerySource : QueryCacheBase
    {
        private readonly ByteStream stream;
        private readonly SheetReader2 reader;

        public StreamQuerySource(ByteStream stream, bool oleDbCompatible)
        {
            this.stream = stream;
            reader = new SheetReader2(this.stream, oleDbCompatible);
        }

        public override RowReaderBase CreateQuery(string name, QueryOptions options)
        {
            // The reader is shared, so these settings replace those of earlier queries from the
            // same source.
            reader.SetOptions(options.Flags);
            reader.SetFormat(options.CommandText);
            return new StreamingRowReader(name, options, reader);
        }

        public override string LookupName(string name)
        {
            ReaderState state = reader.CaptureState();
            // Only workbook defined names are searched here; table names are not consulted.
            return state.Workbook.FindDefinedNameFormula(name);
        }
    }
}
