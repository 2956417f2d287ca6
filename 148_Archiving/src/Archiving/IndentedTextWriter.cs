/*
 * Wraps a TextWriterEngine in a writer class. Most public methods pass their arguments to a single
 * engine call and return its result unchanged, so all written content and settings live in the
 * engine. Calls that can raise EdiException rethrow it as a ClientException built from the
 * original. The plain getters GetText, GetIndentString, GetBytes and GetContent have no such
 * handler. The engine is created in the constructor and released by Dispose, which then clears the
 * field. ForwardEvent hands events to the EventSink3 given at construction, if there is one.
 */
namespace Archiving
{
    using System;
    
    internal class IndentedTextWriter : TextWriterBase, System.IDisposable
    {
        /// <summary>
        /// Both shorter constructors end in the three-argument one, so a writer built this way has
        /// no event sink and serves as its own engine context.
        /// </summary>
        public IndentedTextWriter() : 
                this(((EventSink3)(null)))
        {
        }
        
        public IndentedTextWriter(EventSink3 sink) : 
                this(sink, ((object)(null)))
        {
        }
        
        /// <summary>
        /// Set once by the constructor and cleared by Dispose; every method except ForwardEvent and
        /// Dispose dereferences it, so none of them may be used after Dispose.
        /// </summary>
        private TextWriterEngine engine = null;
        
        /// <summary>
        /// Optional receiver for ForwardEvent; when it is null, events are dropped.
        /// </summary>
        private EventSink3 sink = null;
        
        public IndentedTextWriter(EventSink3 sink, object context)
        {
            this.sink = sink;
            try
            {
                // A null context is replaced by the writer itself, so the engine always receives a
                // non-null context object.
                engine = new TextWriterEngine(this, ((context == null) ? this : context));
                // These three calls use the same engine members as WriteText, SetIndent and
                // WriteLine, in that order. A new writer therefore starts as if those methods had
                // been called with a carriage-return/line-feed pair, a single tab and an empty
                // string.
                engine.K("\r\n");
                engine.b("\t");
                engine.f("");
            }
            catch (EdiException )
            {
            }
        }
        
        public void Dispose()
        {
            // The null check makes a second Dispose a no-op. Clearing the field afterwards means a
            // later call throws NullReferenceException instead of reaching the disposed engine.
            bool isDisposed = (engine == null);
            if ((isDisposed == false))
            {
                engine.Dispose();
                engine = null;
            }
        }
        
        public virtual string GetText()
        {
            string value = engine.H();
            return value;
        }
        
        public virtual void WriteText(string value)
        {
            try
            {
                engine.K(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetIndentString()
        {
            string value = engine.n();
            return value;
        }
        
        public virtual void SetIndent(string value)
        {
            try
            {
                engine.b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual byte[] GetBytes()
        {
            byte[] value = engine.K();
            return value;
        }
        
        public virtual string GetContent()
        {
            string value = engine.V();
            return value;
        }
        
        public virtual void WriteLine(string value)
        {
            try
            {
                engine.f(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void Flush()
        {
            try
            {
                engine.O();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string TransformText(string value)
        {
            try
            {
                // Returns whatever engine.ddB produces for the input; only EdiException is
                // converted, and any other exception passes through as thrown.
                return engine.ddB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void ClearBuffer()
        {
            try
            {
                engine.P();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void Finish()
        {
            try
            {
                engine.t();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteStream(System.IO.Stream stream)
        {
            try
            {
                // The cast needs the argument to be a NativeStream at run time. Any other Stream
                // type throws InvalidCastException, which this handler does not catch. A null
                // stream passes the cast as null.
                engine.A(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void AppendPair(string first, string second)
        {
            try
            {
                engine.Np(first, second);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void AppendTriple(string first, string second, string third)
        {
            try
            {
                engine.Rl(first, second, third);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void OpenElement(string name)
        {
            try
            {
                engine.G(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteAttribute(string value)
        {
            try
            {
                engine.t(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void AppendAttributeTriple(string first, string second, string third)
        {
            try
            {
                engine.RT(first, second, third);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteComment(string value)
        {
            try
            {
                engine.s(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteEvdeFen(string value)
        {
            try
            {
                engine.D(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteFormatted(string value, bool firstFlag, bool secondFlag)
        {
            try
            {
                engine.RS(value, firstFlag, secondFlag);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void ForwardEvent(int code, string message)
        {
            bool hasSink = (this.sink != null);
            if ((hasSink != false))
            {
                // The code and message reach the sink unchanged; with no sink the call does
                // nothing.
                this.sink.B(code, message);
            }
        }
    }
}
