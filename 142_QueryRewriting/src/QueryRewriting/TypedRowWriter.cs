/*
 * Like PlainRowWriter, but with a TypedWriter assigned before base.Initialize so the base keeps
 * it; WriteRecord sends only q.
 */
namespace QueryRewriting
{
    internal class TypedRowWriter : RowWriterBase
    {
        public TypedRowWriter()
        {
        }
        
        public override void Initialize(ImportRequest request)
        {
            if (RowWriter == null)
            {
                RowWriter = new TypedWriter(request);
            }
            base.Initialize(request);
        }

        public override void WriteRecord()
        {
            RowWriter.qC(q);
        }
    }
}
