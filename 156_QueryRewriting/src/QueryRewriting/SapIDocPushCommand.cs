/*
 * Pushes an IDoc file to SAP over a Classic client opened by Connect2. The request values
 * IDocFile, FileType and Mode configure the reader before Send. Afterwards one row with Result and
 * Message is emitted, reporting Failure with the inherited errorCode and errorMessage when
 * hasError is set, and Success otherwise.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class SapIDocPushCommand : SapConnectionBase2, IKeyProvider2
    {
        public string GetKeyText()
        {
            // Always null; this command supplies no key text.
            string NoData = null;
            return NoData;
        }
        public void ApplyKey(RequestContext context)
        {
            IdocReader reader = Connect2(context);

            String idocFile = context.aa("IDocFile");
            // The path is tested with CZ before the reader gets it, so a rejected value stops the
            // push with an error before anything is sent.
            if (StringUtil2.CZ(idocFile))
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord("A value for IDoc file must be specified!"));
            }

            reader.AddSourcePath(idocFile);

            string fileType = StringUtil2.uX(context.aa("FileType"), "IDOC");
            // FileType IDOC selects import format 0, XML selects 1, and any other value throws.
            if (StringUtil2.uQ(fileType, "IDOC"))
            {
                reader.SetImportFormat(0);
            }
            else
                    if (StringUtil2.uQ(fileType, "XML"))
            {
                reader.SetImportFormat(1);
            }
            else
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessageFormat("Unsupported file type [{0}]", new object[] { fileType }).BuildRecord());
            }

            string mode = StringUtil2.uX(context.aa("Mode"), "ASYNC");
            // Unlike FileType, a Mode other than ASYNC or SYNC is not rejected; ExecuteAtIndex is
            // then simply not called.
            if (StringUtil2.uQ(mode, "ASYNC"))
            {
                reader.ExecuteAtIndex(0);
            }
            else
                        if (StringUtil2.uQ(mode, "SYNC"))
            {
                reader.ExecuteAtIndex(1);
            }

            reader.GetCharset();
            reader.Send();

            if (hasError)
            {
                context.rw("Result", "Failure");
                context.rw("Message", StringUtil2.gB("ERROR: {0}. Message: {1}", new String[] { "" + errorCode, errorMessage }));
            }
            else
            {
                context.rw("Result", "Success");
                context.rw("Message", "Push IDoc success");
            }

            context.ew();
        }
    }
}
