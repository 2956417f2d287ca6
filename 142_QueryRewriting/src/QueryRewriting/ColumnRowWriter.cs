/*
 * Forwards text, values, characters and records to a ColumnWriter that Initialize creates. Every
 * other member uses Writer, so Initialize must run first. WriteRecord first calls q.U(eab), then
 * hands i and eaa to the writer, then sends either the single item in q or the whole of q.
 * IncrementRecordCount increases ead and calls request.Bt().
 */
namespace QueryRewriting
{
    internal class ColumnRowWriter : ColumnWriterBase, IColumnValue
    {
        public ColumnWriter Writer;

        public ColumnRowWriter() : base()
        {
        }

        public ColumnRowWriter(ImportRequest request) : base(request)
        {
        }

        public override void WriteText(string text)
        {
            ((ITextSink) this.Writer).L(text);
        }

        public override void Initialize(ImportRequest request)
        {
            this.Writer = new ColumnWriter(request);
            // h(request) runs after Writer exists, so anything it starts can already reach the
            // writer.
            h(request);
        }

        public override void SetValue(object value)
        {
            // Values that do not implement IColumnValue are dropped without notice.
            if (value is IColumnValue)
            {
                this.Writer.i((IColumnValue) value);
            }
        }

        public override void WriteRecord()
        {
            q.U(eab);
            this.Writer.qs(i);
            this.Writer.qr(eaa);
            // When q holds exactly one item, that item is passed to L; any other count passes q
            // itself to qC.
            if (q.sC() == 1)
            {
                this.Writer.L(q.tk(0));
            }
            else
            {
                this.Writer.qC(q);
            }
        }

        public override void WriteChars(char[] chars, int start, int length)
        {
            this.Writer.m(new string(chars, start, length));
        }

        public override void Finish()
        {
            // Finish does nothing if Initialize never ran.
            if (this.Writer != null)
            {
                this.Writer.Ed();
            }
        }

        public void IncrementRecordCount(ImportRequest request)
        {
            ead++;
            request.Bt();
        }
    }
}
