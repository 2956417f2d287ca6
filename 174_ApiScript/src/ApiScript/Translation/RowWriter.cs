/*
 * Feeds raw bytes into a BsonDocumentWriter. Each time CommitColumns runs with a null name, it
 * flattens the most recent document into one object per FieldPathNode and hands that array to
 * sink.VH. The node is then cleared and removed, so the document list does not grow from row to
 * row.
 */
using System.Collections.Generic;

namespace ApiScript.Translation
{
    internal sealed class RowWriter : ValueWriterBase, IBsonReaderHandler
    {
        private readonly BsonDocumentWriter documentWriter;
        private readonly FieldPathNode[] paths;

        public RowWriter(ConnectionSettings c, IMessageBuffer d, FieldPathNode[] g) : base(c, d)
        {
            documentWriter = new BsonDocumentWriter(this);
            paths = g;
        }

        public override void WriteBuffer(byte[] c, int d, int g)
        {
            documentWriter.WriteBytes(c, d, g);
        }

        public void Reset(string c)
        {
        }

        public void CommitColumns(string c)
        {

            // A non-null name returns at once; only the null call commits a row. At least one
            // document must exist, or xp is called with -1.
            if (c != null)
            {
                return;
            }
            var count = documentWriter.GetDocument().Fx();
            var node = documentWriter.GetDocument().xp(count - 1);
            var values = new object[paths.Length];
            foreach (var path in paths)
            {
                // Every path writes into the same values array, using the options' strict mode,
                // date setting and DocumentMapper.
                DocumentValueReader.WriteValueToArray(values, node, path, this.options.StrictMode, this.options.SerializeDateTimeAsUnixTs, this.options.DocumentMapper);
            }
            this.sink.VH(values);
            node.ClearChildren();
            documentWriter.GetDocument().Remove(node);
        }

        public void OnStringValue(int c, string d)
        {

        }

        public void OnNamedInt(string c, int d)
        {

        }

        public void OnInt64(long c)
        {

        }

        public void OnInt32(int c)
        {

        }

        public void OnDecimal(decimal? c)
        {

        }

        public void OnDouble(double? c)
        {

        }

        public void OnBoolean(bool c)
        {

        }
    }
}
