using System;

namespace owo240q
{
    /// <summary>
    /// Represents a pipe of XML processors which will be executed against an input document
    /// to get an output document.
    /// </summary>
    internal sealed class Pipe : Gap, Gce
    {
        /// <summary>
        /// Processors run in list order; a processor's index in this list is how Change and Finish
        /// find the next one.
        /// </summary>
        protected internal NhN processors = new NhN();
        protected internal GOi output = new GOi();

        internal Pipe()
        {
            // Starts the pipe empty, with no processors and no output.
            QAF();
        }

        /// <summary>
        /// Gets the count of pipe processors residing in this pipe.
        /// </summary>
        public int GetCount()
        {
            int count = this.processors.Count;
            return count;
        }

        /// <summary>
        /// Sequentially adds a processor with a transform method name, the reference
        /// and the element being signed.
        /// </summary>
        /// <param name="method">The name of the XML transform method.</param>
        /// <param name="reference">The reference on which this transform will operate.</param>
        /// <param name="canonicalize">Whether the processor canonicalizes.</param>
        /// <param name="enveloped">Whether the signature is enveloped.</param>
        /// <param name="wsseElementId">WSSE Element ID.</param>
        public void Add(string method, string reference, bool canonicalize, bool enveloped, string wsseElementId)
        {
            AddTransform(method, reference, canonicalize, enveloped, wsseElementId, false);
        }

        /// <summary>
        /// Each call appends one processor after the existing ones, so transforms apply in the
        /// order they are added.
        /// </summary>
        public void AddTransform(string method, string reference, bool canonicalize, bool enveloped, string wsseElementId, bool directLoad)
        {
            GcB xmlProcessor = new GcB(this, new object());
            this.processors.Add(xmlProcessor);
            // Reads back the processor just added at the last index; that index is also the one
            // given to it with f.
            GcB thisProcessor = (GcB)this.processors[this.processors.Count - 1];
            thisProcessor.S(this);
            ((Gap)thisProcessor).w(v());
            // The processor's own position lets it pass its result on through Change and Finish
            // with the right index.
            thisProcessor.f(this.processors.Count - 1);
            thisProcessor.G(false);
            thisProcessor.h(reference);
            // An unknown method name throws here, after the processor has been appended, so the
            // pipe keeps a half-configured processor.
            thisProcessor.i(GetTransformMethod(method));
            thisProcessor.L(canonicalize);
            thisProcessor.D(enveloped);
            thisProcessor.P(wsseElementId);
            thisProcessor.S(directLoad);
            // The processor is switched on with w(true) only when a log target was passed down
            // from the pipe.
            if (((Gap)thisProcessor).v() != null)
            {
                thisProcessor.w(true);
            }
        }

        /// <summary>
        /// Clears the pipe.
        /// </summary>
        public override void QAr()
        {
            this.processors.Clear();
            this.output.R();
        }

        /// <summary>
        /// Passes input data to the first processor.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <param name="last">Whether this is the last part of the input.</param>
        public void AddInput(string data, bool last)
        {
            Gak firstProcessor;
            // With no processors the input is dropped and the output stays as it was.
            if (this.processors.Count > 0)
            {
                firstProcessor = (Gak)this.processors[0];
                firstProcessor.w(data, last);
            }
            // The log is written only once the last part has arrived, so a document sent in
            // several parts is logged once.
            if (last)
            {
                this.WriteLog();
            }
        }

        /// <summary>
        /// Runs the pipe on a whole input document.
        /// </summary>
        /// <param name="input">The input document.</param>
        public void Execute(string input)
        {
            // The output is cleared first so a second run does not append to the first run's
            // result.
            this.output.R();
            Gak firstProcessor;
            if (this.processors.Count > 0)
            {
                firstProcessor = (Gak)this.processors[0];
                // The whole document goes to the first processor; each processor passes its result
                // on through Change.
                firstProcessor.o(input);
                firstProcessor.D();
            }
            this.WriteLog();
        }

        /// <summary>
        /// Gets the output of the pipe.
        /// </summary>
        public string GetOutput()
        {
            string result = this.output.q();
            return result;
        }

        /// <summary>
        /// Passes the output of a processor to the next processor, or to the pipe output after the last processor.
        /// </summary>
        /// <param name="index">The index of the XML processor.</param>
        /// <param name="incomingElementContent">The content produced by the processor.</param>
        public void Change(int index, string incomingElementContent)
        {
            Gak processor;
            // Every processor but the last feeds the next one; the last one appends to the pipe
            // output.
            if (index < this.GetCount() - 1)
            {
                processor = (Gak)this.processors[index + 1];
                processor.w(incomingElementContent, false);
            }
            else
            {
                // Output is appended, not replaced, so parts from several Change calls build up
                // until the next clear.
                this.output.q(incomingElementContent);
            }
        }

        /// <summary>
        /// Signals the end of input to the processor following the given one.
        /// </summary>
        /// <param name="index">The index of the XML processor.</param>
        public void Finish(int index)
        {
            Gak processor;
            // The last processor has no follower, so end of input for it needs no signal.
            if (index < this.GetCount() - 1)
            {
                processor = (Gak)this.processors[index + 1];
                // An empty string marked as last tells the next processor that its input is
                // complete.
                processor.w("", true);
            }
        }

        private int GetTransformMethod(string method)
        {
            int ret = -1;
            GOi bsn = new GOi();
            bsn.a(method);
            // The comparison is done through X, so whether case matters depends on X; the enum
            // values returned are the XmlTransformMethod numbers, not the order of these tests.
            if (bsn.X("EXC_C14N")) ret = (int)XmlTransformMethod.ExcC14N;
            else if (bsn.X("EXC_C14N_COMMENTS")) ret = (int)XmlTransformMethod.ExcC14NWithComments;
            else if (bsn.X("C14N")) ret = (int)XmlTransformMethod.C14N;
            else if (bsn.X("C14N_COMMENTS")) ret = (int)XmlTransformMethod.C14NWithComments;
            else if (bsn.X("C14N11")) ret = (int)XmlTransformMethod.C14N_1_1;
            else if (bsn.X("C14N11_COMMENTS")) ret = (int)XmlTransformMethod.C14N_1_1WithComments;
            else
            {
                GOi supported = new GOi();
                supported.a("The transform method '{0}' is not supported.");
                supported.z("{0}", method);
                // Any name outside these six fails with error 602 and the name in the message.
                throw new Gki(602, supported.q());
            }
            return ret;
        }

        /// <summary>
        /// Writes the inputs of all processors and the pipe output to the log.
        /// </summary>
        protected internal void WriteLog()
        {
            int i;
            Gak thisProcessor;

            // Logging runs only when a log target is set.
            if (v() != null)
            {
                base.R(q("The pipe contains {0} XML processors.", this.processors.Count));
                for (i = 0; i < this.processors.Count; i++)
                {
                    thisProcessor = (Gak)this.processors[i];
                    base.R(q("Input for processor {0}:", i));
                    base.R(thisProcessor.P());
                    // Each processor's stored input is cleared once it has been logged, so it is
                    // never logged twice.
                    thisProcessor.K("");
                }
                base.R("Output for the last processor:");
                base.R(this.output.q());
            }
        }
    }
}
