/*
 * Process runs EB and then SubmitRequest on one shared RecordAccessor, wrapping failures in
 * ProcessingException. SubmitRequest writes check fields, then branches on the "writetofile"
 * setting.
 */
using System;
using System.Windows.Forms;
using System.Resources;

namespace QuickBooksAdapter
{
    class RequestHandler : CheckRequestBuilder, IRequestHandler
    {
        public void Process(RequestContext Com)
        {
            RecordAccessor hd = new RecordAccessor();
            try
            {
                EB(Com, hd);
                SubmitRequest(Com, hd);
            }
            catch (Exception ex)
            {
                // This also catches the ProcessingException that SubmitRequest throws, so those
                // errors arrive wrapped twice.
                throw new ProcessingException(ex);
            }
        }

        public string GetLabel()
        {            
            string Result = "";            
            return Result;
        }

        private void SubmitRequest(RequestContext Com, RecordAccessor hd)
        {
            WriteCheckFields(Com, hd);
            v(Com, "CheckAdd", null);
            // When StringHelper2.No accepts the "writetofile" value, the record is processed here
            // and custom fields and lines follow; otherwise the other branch runs.
            if (StringHelper2.No(Com.DZ("writetofile")))
            {
                try
                {
                    hd.qk();
                    Hd(hd);
                }
                catch (Exception ex)
                {
                    throw new ProcessingException(ex);
                }
                finally
                {
                    // This sits in finally, so v receives hd.qu() even when qk or Hd throws.
                    v(Com, null, hd.qu());
                }

                Y(Com, "CheckAdd", null);
                base.WriteCustomFields(Com, hd);
                WriteLines(Com, hd);
            }
            else
            {
                // This branch skips custom fields and lines.
                hd.Ng("FullRequest=True");
                fd(Com, hd.qu());
            }
        }



        protected internal override int GetOrder()
        {
            int Result = 0;
            return Result;
        }

    }
}
