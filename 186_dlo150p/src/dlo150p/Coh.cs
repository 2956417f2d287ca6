/*
 * Streams query results as an XML document whose root element is named after odata:title, with one
 * <element> per record and one child per output column. jd reads the title, the container and the
 * column list from the request and call context. Ri writes the XML declaration and root start tag
 * with the first record, then appends entries to a buffer. jl closes the root and sends the rest.
 * B writes the buffer and sets the status, every 151 records and at the end. RW instead sends an
 * XML error document with status 400.
 */
using System;
namespace dlo150p
{
    internal sealed class Coh : CoJ, Coa
    {
        /// <summary>
        /// Write the error information to the response.
        /// </summary>
        public void RW(ChJ context, CodedException error)
        {
            try
            {
                // The content type is set before the body is buffered. Any exception while
                // building or sending the error is caught and discarded, so RW never throws.
                context.K("").Ob("Content-Type", "application/xml;charset=utf-8");
                this.buffer.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");    
                this.buffer.Mj("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                // Code and message are escaped with Cff.Y, the same helper used for record values
                // in Ri.
                this.buffer.Mj(Indent + "<code>" + Cff.Y(error.B()) + "</code>\r\n");
                this.buffer.Mj(Indent + "<message xml:lang=\"en-US\">" + Cff.Y(error.m()) + "</message>\r\n");    
                this.buffer.Mj("</error>");
                this.B(context, 400);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Terminate the ATOM feed.
        /// </summary>
        public void jl(ChJ context)
        {
            if (this.started)
            {
                // The end tag mirrors the root start tag that Ri built from title. When no record
                // arrived there is no root, so none is closed.
                this.buffer.Mj("</" + this.title + ">");
            }
            // No output columns yields status 204. Otherwise the remaining buffer goes out with
            // 200.
            if (this.output.bxl.t() <= 0)
            {
                this.B(context, 204);
            }
            else
            {
                this.h(context);
            }
        }
        
        /// <summary>
        /// Initialize the ATOM feed.
        /// </summary>
        public void jd(ChJ context)
        {
            Cat request = context.Q();
            if (request != null && request.m("odata:title") != null)
            {
                this.title = request.m("odata:title");
                this.container = request.m("odata:container");
                // The first call in context.bxw.I supplies the output description. The _opname
                // lookup in context.bxw.k is used only when that collection is empty.
                if(context.bxw.I.K() > 0)
                {
                    Caf call = (Caf)context.bxw.I.B();
                    if(call != null)
                    {
                        this.output = call.D();
                    }
                }
                else
                {
                    string opName = request.OR("_opname", false);
                    if(opName != null)
                    {
                        this.output = (Chf)context.bxw.k.D(opName);
                    }
                }
            }
        }

        /// <summary>
        /// Write a record as an ATOM entry.
        /// </summary>
        public void Ri(ChJ context, Cat record)
        {
            if (!this.started)
            {
                this.buffer.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.buffer.Mj("<" + this.title + " xmlns=\"http://www.w3.org/2005/Atom\" ");
                this.buffer.Mj("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n");  
                this.started = true;
            }
            
            // Example: container "Sales" and title "Orders" give
            // m:type="InternalSalesSchema.OrdersOutput".
            string type = "\"Internal" + this.container + "Schema." + this.title + "Output\"";
            this.buffer.Mj(Indent + "<element m:type=" + type + ">\r\n");
            for(int i=0; i < this.output.bxl.t(); i++)
            {
                CfP col = (CfP)this.output.bxl.e(i);
                String name = col.U;
                String value = record.m(name);
                // A present value becomes <name>escaped value</name>. A missing one becomes <name
                // m:null="true"/>, so null stays distinct from empty text.
                if(value != null)
                {
                    this.buffer.Mj(Indent2 + "<" + name + ">");
                    this.buffer.Mj(Cff.Y(value));
                    this.buffer.Mj("</" + name + ">\r\n");
                }
                else
                {
                    this.buffer.Mj(Indent2 + "<" + name + " m:null=\"true\"/>\r\n");
                }    
            }
                
            this.buffer.Mj(Indent + "</element>\r\n");       
            this.pending++;
            // Flushes on the 151st record since the previous flush. XML elements need no
            // separators, so no written count is kept here.
            if(this.pending > 150)
            {
                this.h(context);
                this.pending = 0;
            } 
        }

        protected internal void h(ChJ context)
        {
            this.B(context, 200);
        }

        /// <summary>
        /// Issue the HTTP response.
        /// </summary>
        protected internal void B(ChJ context, int statusCode)
        {
            try
            {
                CJB httpContext = Cmv.I();
                if (httpContext != null)
                {
                    // Only a status below 400 is overwritten, which keeps an error status set
                    // before a later chunk flush.
                    if (httpContext.D().u() < 400)
                    {
                        httpContext.D().J(statusCode);
                    }
                }
                byte[] buf = null;
                Col writer = context.R;
                buf = CxS.t(this.buffer.ToString());
                if (writer != null)
                {
                    writer.jE(buf);
                    writer.bN();
                }
                // The buffer is reset with Y(0) after each write, so the next call sends only
                // newly added text.
                this.buffer.Y(0);   
            }
            catch (Exception e)
            {
                throw new CodedException("rsb:ds_response", "Unable to write an ATOM feed to the response stream." +
                    "The write failed because of the following error." +
                    CxP.p(e));
            }
        }
        
        private Cue buffer = new Cue();
        private bool started = false;
        private Chf output = null;
        private String title = "";
        private String container = "";
        private int pending = 0;
        private static String Indent = "  ";
        private static String Indent2 = Indent + Indent;
    }
}
