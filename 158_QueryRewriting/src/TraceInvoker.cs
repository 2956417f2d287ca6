#pragma warning disable 109
using System;
namespace QueryRewriting
{
    /// <summary>
    /// Static helper; the private constructor blocks instances.
    /// </summary>
    internal sealed class TraceInvoker
    {      
        private TraceInvoker():base()
        {}            
        public delegate DataReaderWrapper ResultDelegate();            
        /// <summary>
        /// Performs the tracing routine with proper discarding the queries
        /// </summary>
        public static DataReaderWrapper Invoke(ErrorSink sink,ResultDelegate action)
        {
            DataReaderWrapper result = InvokeWithFallback(sink,null,action);
            return result;
        }
		
		/// <summary>
		/// Performs the tracing routine with proper discarding the queries
		/// </summary>
		public static DataReaderWrapper InvokeWithFallback(ErrorSink sink,DataReaderWrapper fallback,ResultDelegate action)
		{			
			// A NullTracer sink skips the wrapper, so Close is never called on it.
			if(sink is NullTracer)
			{
				return action();
			}
			
			DataReaderWrapper result = fallback;			
			Exception error = null;
			try
			{
				result = action();
				return result;
			}catch (Exception e)
			{				
				error = e;
				throw;
			}
			finally
			{				
				sink.Close(error,result);
			}			
		}		
    }
}
