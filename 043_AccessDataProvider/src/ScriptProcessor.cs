/*
 * Runs a script operation and returns the text it wrote into an OutputBuffer. Process calls the
 * subclass's OnBegin hook, then operation.d, then OnEnd, and then Render turns the buffer into a
 * string. Errors reported through SetError, or thrown by the buffer while WriteChunk writes, are
 * stored in Failure rather than thrown at once. Render then throws that stored failure in place of
 * returning output. Most other callback methods have empty bodies, so those events are ignored
 * here.
 */
namespace AccessDataProvider
{
    using Microsoft.VisualBasic;
    
    internal abstract class ScriptProcessor
    {
        
        /// <summary>
        /// Created in the constructor; WriteChunk fills it and Render reads it back.
        /// </summary>
        protected internal OutputBuffer Output;
        
        /// <summary>
        /// Only the first recorded error is kept; once it is set, WriteChunk writes nothing more
        /// and Render throws it.
        /// </summary>
        protected internal RewriteException Failure;
        
        public ScriptProcessor()
        {
            this.Output = new OutputBuffer();
        }
        
        /// <summary>
        /// Passes a null alias, so Render takes whichever branch wX selects for null.
        /// </summary>
        public string Run(ScriptContext operation, string tablename)
        {
            string resources = this.Process(operation, tablename, null);
            return resources;
        }
        
        /// <summary>
        /// The order matters: both hooks must run around operation.d before Render reads the
        /// buffer, or the output would be incomplete.
        /// </summary>
        public string Process(ScriptContext operation, string tablename, string alias)
        {
            this.OnBegin(operation);
            operation.d(tablename);
            this.OnEnd(operation);
            string resources = this.Render(alias);
            return resources;
        }
        
        public string Render(string alias)
        {
            string resources;
            // A stored failure wins over any output already buffered, so callers never get partial
            // text after an error.
            if ((this.Failure != null))
            {
                throw this.Failure;
            }
            else
            {
                if (StringHelper.wX(alias))
                {
                    resources = this.Output.Y();
                }
                else
                {
                    this.Output.L(alias);
                    resources = this.Output.V();
                }
            }
            return resources;
        }
        
        protected internal abstract void OnBegin(ScriptContext operation);
        
        protected internal abstract void OnEnd(ScriptContext operation);
        
        public void OnMessage(int ordinal, string name)
        {
        }
        
        public void OnSchemaRef(string name, int ordinal, string alias)
        {
        }
        
        public void SetError(int error, string detail)
        {
            // Zero is treated as no error, and a later error never replaces an earlier one; for
            // example, SetError(5, "x") followed by SetError(7, "y") keeps the exception built
            // from "5" and "x".
            if (((error != 0) 
                        && (this.Failure == null)))
            {
                this.Failure = new RewriteException(error.ToString(), detail);
            }
        }
        
        public void OnFlush(int ordinal)
        {
        }
        
        public void OnWarning(int successOrErrorCount, string seqID)
        {
        }
        
        public void OnNamed(string alias, string errorMsg)
        {
        }
        
        public void OnDetail(int ordinal, string alias, string errorMsg)
        {
        }
        
        public void OnFlags(string alias, bool[] bitmask)
        {
        }
        
        public void OnColumn(string name, string value, string name_alias, string value_alias, string mode, bool append)
        {
        }
        
        public void OnBlob(byte[] data, string name, string name_alias, string data_alias, bool[] bitmask)
        {
        }
        
        public void OnTag(string id)
        {
        }
        
        public void OnCount(int seqID)
        {
        }
        
        public void OnRange(string name, int ordinal, string alias)
        {
        }
        
        public virtual void WriteChunk(int wt, byte[] bytes, int bOff, int bLen)
        {
            // Only chunks tagged with type 1 reach the buffer; chunks of other types and every
            // chunk after a failure are dropped.
            if (((wt == 1) 
                        && (this.Failure == null)))
            {
                try {
                    this.Output.k(bytes, bOff, bLen);
                }
                catch (RewriteException ex) {
                    // Storing the exception instead of rethrowing lets the script go on running,
                    // and the error then surfaces from Render.
                    this.Failure = ex;
                }
            }
        }
    }
}
