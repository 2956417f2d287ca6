/*
 * Streams query results as JSON. jd takes the title, container and output column list from the
 * request and call context. Ri appends one object per record to an in-memory buffer, and jl closes
 * the document and sends what remains. The opener `{ "d" : { "results": [` is written with the
 * first record, so the started flag decides whether jl must close it. Ri and jl both read output,
 * which only jd assigns, so jd has to run first. Text goes out through o, which also sets the HTTP
 * status; this happens every 151 records and once at the end.
 */
using System;

namespace dlo150p
{
    /// <summary>
    /// Output writer for the JSON output format.
    /// </summary>
    internal sealed class Coe : CoJ, Coa
    {
        /// <summary>
        /// Writer the error information to the response.
        /// </summary>
        public void RW(ChJ context, CodedException error)
        {
            String code = CoG.D(error.B());
            String mess = CoG.D(error.m());
            
            this.buffer.Mj("{ \"error\": { \"code\":\"" + code + 
                      "\", \"message\":{ \"lang\":\"en-US\", "  +
                      "\"value\":\"" + mess + "\" } } }");

           // Status 400 is requested, but o applies it only while the current status is below 400,
           // so an error code set earlier is kept.
           this.o(context, 400);
        }

        /// <summary>
        /// Terminate the HTTP response.
        /// </summary>
        public void jl(ChJ context)
        {
            if (this.started)
            {
                // Closes the results array, the d object and the outer object, matching the three
                // openers Ri writes. It is skipped when no record arrived, because no opener
                // exists then.
                this.buffer.Mj("\r\n" + Coe.Indent2 +"]\r\n" + Coe.Indent + "}\r\n}");
            }

            // With no output columns the reply gets status 204. Otherwise the remaining buffer is
            // sent with 200, and that buffer is empty when no record was written.
            if (this.output.bxl.t() <= 0)
            {
                this.o(context, 204);
            }
            else
            {
                this.r(context);
            }
        }
        
        /// <summary>
        /// Initialize the HTTP response. 
        /// </summary>
        public void jd(ChJ context)
        {
            Cat request = context.Q();
            if (request != null && request.m("odata:title") != null)
            {
                this.title = request.m("odata:title");
                this.container = request.m("odata:container");
                // The first call in context.bxw.I supplies the output description through D(). The
                // _opname lookup in context.bxw.k is used only when that collection is empty.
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
        /// Write a record to the response.
        /// </summary>
        public void Ri(ChJ context, Cat record)
        {
            if (!this.started)
            {
                this.buffer.Mj("{\r\n");
                this.buffer.Mj(Coe.Indent + "\"d\" : {\r\n");
                this.buffer.Mj(Coe.Indent2 + "\"results\": [\r\n");
                this.started = true;
            }
            
            // Example: container "Sales" and title "Orders" give
            // "InternalSalesSchema.OrdersOutput", quotes included, which becomes the __metadata
            // type.
            String type = "\"Internal" + this.container + "Schema." + 
                this.title + "Output\"";
            
            // written counts every record, so each object except the first gets a leading comma,
            // even across flushes.
            if(this.written > 0)
            {
                this.buffer.Mj(",\r\n");
            }
            this.buffer.Mj(Indent3 + "{ ");
            this.buffer.Mj("\"__metadata\":{ \"type\":" + type + " }");

            // Columns are taken in output.bxl order and read from the record by their U name. A
            // missing value becomes the JSON literal null rather than an empty string.
            for(int i=0; i < this.output.bxl.t(); i++)
            {
                CfP col = (CfP)this.output.bxl.e(i);
                String name = col.U;
                String value = record.m(name);
                this.buffer.Mj(", \"" + name + "\":");
                if(value != null)
                {
                    this.buffer.Mj("\"" + CoG.D(value) + "\"");
                }
                else
                {
                    this.buffer.Mj("null");
                }    
            }
                
            this.buffer.Mj(" }");       
            this.written++;
                        
            this.pending++;
            // pending reaches 151 on the 151st record since the last flush, which sends the buffer
            // and resets the count.
            if(this.pending > 150)
            {
                this.r(context);
                this.pending = 0;
            } 
        }

        protected internal void r(ChJ context)
        {
            this.o(context, 200);
        }

        /// <summary>
        /// Issue the HTTP response.
        /// </summary>
        protected internal void o(ChJ context, int statusCode)
        {
            try
            {
                CJB httpContext = Cmv.I();
                if (httpContext != null)
                {
                    if (httpContext.D().u() < 400)
                    {
                        httpContext.D().J(statusCode);
                    }
                }
                byte[] buf = null;
                Col writer = context.R;
                // The buffer is encoded with CxS.t and written to context.R. When that writer is
                // null nothing is written, and the buffer is reset with Y(0) either way.
                buf = CxS.t(this.buffer.ToString());
                if (writer != null)
                {
                    writer.jE(buf);
                    writer.bN();
                }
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
        private int written = 0;
        
        private static String Indent = "  ";
        private static String Indent2 = Indent + Indent;
        private static String Indent3 = Indent2 + Indent;
    }
}
