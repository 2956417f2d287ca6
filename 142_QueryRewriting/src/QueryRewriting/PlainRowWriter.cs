/*
 * A RowWriterBase whose writer is a PlainWriter unless one was already assigned. Its WriteRecord
 * passes only q and skips the base's qr(eaa) step.
 */
namespace QueryRewriting
{
    internal class PlainRowWriter : RowWriterBase
    {
        public PlainRowWriter()
        {
        }
        
        public override void Initialize(ImportRequest request)
        {
            if (RowWriter == null)
            {
                // Assigned before base.Initialize, so the base's own null check keeps this writer.
                RowWriter = new PlainWriter(request);
            }
            base.Initialize(request);
        }

        public override void WriteRecord()
        {
            RowWriter.qC(q);
        }
    }
}
