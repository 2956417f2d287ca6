/*
 * Fans each tracing call out to two writers: a required primary and an optional secondary, which
 * is skipped when it is null. Every forwarding method calls the primary first and then the
 * secondary with the same arguments, so both see events in the same order. Reading the trace text
 * consults only the primary.
 */
#pragma warning disable 109
using System;
namespace QueryRewriting
{
    internal class CompositeTraceWriter:ErrorSink
    {
        /// <summary>
        /// Must be set before any call, because every method dereferences it without a check; it
        /// runs first, so an exception thrown here stops the call before the secondary sees it.
        /// </summary>
        private QueryTraceLogger primary;
        /// <summary>
        /// Optional; when it is null, every forwarding method reaches only the primary.
        /// </summary>
        private ConsoleTracer secondary;
        public void WriteEntry(ISqlContext a,string b,bool A,int d)
        {
            primary.WriteEntry(a,b,A,d);
            if(secondary != null)
            {
                secondary.WriteEntry(a,b,A,d);
            }
        }		
        public void WriteCategory(ISqlContext a,TraceCategory b)
        {
            primary.WriteCategory(a,b);
            if(secondary != null)
            {
                secondary.WriteCategory(a,b);
            }
        }		
		public void WriteCategoryAt(ISqlContext a,TraceCategory b,int d)
        {
            primary.WriteCategoryAt(a,b,d);
            if(secondary != null)
            {
                secondary.WriteCategoryAt(a,b,d);
            }
        }		
        public void WriteCategoryQuery(DbObject a,TraceCategory b)
        {
            primary.WriteCategoryQuery(a,b);
            if(secondary != null)
            {
                secondary.WriteCategoryQuery(a,b);
            }
        }		
        public void Notify(TraceCategory a)
        {
            primary.Notify(a);
            if(secondary != null)
            {
                secondary.Notify(a);
            }
        }		
		public void Close(Exception a,DataReaderWrapper b)
        {
            primary.Close(a,b);
            if(secondary != null)
            {
                secondary.Close(a,b);
            }
        }		        
        public void WriteTraceMessage(TraceMessage a,TraceSeverity b)
        {
            primary.WriteTraceMessage(a,b);
            if(secondary != null)
            {
                secondary.WriteTraceMessage(a,b);
            }
        }		
		public void WriteOrdinal(int a,string b,bool A)
        {
            primary.WriteOrdinal(a,b,A);
            if(secondary != null)
            {
                secondary.WriteOrdinal(a,b,A);
            }
        }		
        public void WriteEvaluation(EvaluationContext a,QueryItem b)
        {
            primary.WriteEvaluation(a,b);
            if(secondary != null)
            {
                secondary.WriteEvaluation(a,b);
            }
        }            
		public void WriteParameters(ISqlContext a)
		{
			primary.WriteParameters(a);
            if(secondary != null)
            {
                secondary.WriteParameters(a);
            }
		}
		public void Reset()
        {
            primary.Reset();
            if(secondary != null)
            {
                secondary.Reset();
            }
        }		
        /// <summary>
        /// Only the primary's text is returned; whatever the secondary has recorded is not read or
        /// merged.
        /// </summary>
        public string GetTraceText()
        {
            string text = primary.GetTraceText();
            return text;
        }
        public void Clear()
        {
            primary.Clear();
            if(secondary != null)
            {
                secondary.Clear();
            }
        }		
    }
}
