/*
 * Forwards writing to a TextRowWriter that Initialize creates and configures with m(true) and
 * U(false). Initialize also passes eab (its only item when it holds one, otherwise the whole of
 * it), then i and U. SetValue, WriteText, WriteChars and WriteRecord forward to that writer.
 * Finish copies the writer's T() into ead before calling S. Initialize must run before any other
 * member.
 */
namespace QueryRewriting
{
    internal class CsvRowWriter : ColumnWriterBase
    {
        public TextRowWriter Writer;

        public CsvRowWriter() : base()
        {
        }

        public CsvRowWriter(ImportRequest request) : base(request)
        {
        }

        public override void Initialize(ImportRequest request)
        {
            Writer = new TextRowWriter(request);
            Writer.m(true);
            Writer.U(false);
            // h(request) runs before eab is read, so eab is examined only after it.
            h(request);
            if (eab.sC() == 1)
            {
                Writer.K(eab.tk(0));
            }
            else
            {
                Writer.e(eab);
            }
            Writer.w(i);
            Writer.O(U);
        }

        public override void SetValue(object value)
        {
            // Only IFieldValue values are passed on; anything else is ignored.
            if (value is IFieldValue)
            {
                Writer.A((IFieldValue) value);
            }
        }

        public override void WriteText(string text)
        {
            Writer.i(text);
        }

        public override void WriteRecord()
        {
            // A q with exactly one item sends that item; otherwise the whole of q is sent, with
            // eaa and true in both cases.
            if (q.sC() == 1)
            {
                Writer.L(eaa, q.tk(0), true);
            }
            else
            {
                Writer.m(eaa, q, true);
            }
        }

        public override void WriteChars(char[] chars, int start, int length)
        {
            Writer.L(new string(chars, start, length));
        }

        public override void Finish()
        {
            // ead is read from Writer before the null check, so Finish relies on Initialize having
            // run.
            ead = Writer.T();
            if (Writer != null)
            {
                Writer.S();
            }
        }
    }
}
