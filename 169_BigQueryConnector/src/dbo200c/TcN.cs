/*
 * Runs one read of a storage stream, pushing the received rows through a handler toward the shared
 * THZ row buffer. PP looks up the session state and the row buffer in the statestore. It builds a
 * THA handler when the session has ehv and a THu handler otherwise, then opens the stream with
 * this instance as the client's callback target. Data chunks arrive in B and go to a TcT reader,
 * which passes parsed batches to the handler; v and F expose the buffer's o and r. K and reader
 * failures call J, which stops the client and reader and records the error that PP rethrows after
 * the stream ends.
 */
namespace dbo200c
{
    using System;
    using evdefen.ds2.core;
    using System.Runtime.CompilerServices;

    class TcN : fm, Jq {
        private fIf context;
        /// <summary>
        /// Failure recorded during the read, set through J or by the end-of-stream checks, and
        /// rethrown by PP.
        /// </summary>
        private Exception error;
        private TcT reader;
        private fw client;
        private THZ rowBuffer;
        /// <summary>
        /// Set by J; once it is true, B drops every further chunk.
        /// </summary>
        private bool cancelled;
        private int pageSize;

        public string PV() {
            string c = "";

            return c;
        }

        public void PP(fIf operation){
			//Initialize
			this.context = operation;
            NkY statestore = (NkY )operation.Ks("statestore");

            string sessionData = operation.Kj("StorageStreamName");
            long startingRow = DZ.tM(operation.Kj("StartingRow"),0);
            // StorageStreamName is the statestore key of the Tcf session state; the row buffer is
            // stored under the fixed key rowbuffer, and its p is set to the session's I.
            Tcf sessionState = (Tcf )statestore.lZ(sessionData);
            this.rowBuffer = (THZ )statestore.lZ("rowbuffer");
            this.rowBuffer.p = sessionState.I;

            int readLimit = DZ.z(operation.Kj("ReadLimit"), -1);
            bool flattenObjects = DZ.th(operation.Kj("FlattenObjects"), true);
            // StoragePageSize defaults to 10000 and is used both as the handler page size and as
            // the capacity passed to rowBuffer.o; ReadLimit defaults to -1.
            this.pageSize = DZ.z(operation.Kj("StoragePageSize"), 10000);

            this.cancelled = false;

            THI handler;
			//Set up messaging
            if(sessionState.ehv != null) {
                THA streamHandler = new THA(this, sessionState.ehv);

                streamHandler.b(sessionState.C);

                streamHandler.x(sessionState.p);
                streamHandler.T(sessionState.r);

                handler = streamHandler;
            }
            else {
                THu rowHandler = new THu(this, sessionState.ehu);

                rowHandler.u(sessionState.C);
                rowHandler.v(sessionState.p);
                rowHandler.J(sessionState.r);
                rowHandler.w(sessionState.N);
                rowHandler.m(sessionState.I.H());

                handler = rowHandler;
            }
            handler.YN(this.pageSize);
            handler.YQ(readLimit);
            handler.YV(flattenObjects);
			//Connection
            Yr log = ((SJ) operation.Ks("connection")).DR();
            //Get streaming request
            THH readRequest = THH.T(sessionState.D, startingRow);
			//Initialize reader process
            this.reader = new TcT(log, handler, readRequest);

			//Set up streaming client
            this.client = null;
			//Open Streams
            try {
                // The client is created from readRequest with this instance as its callback
                // target, so data and errors are reported through B and K once f() runs.
                this.client = readRequest.T(this.context.il());
                this.client.S(this);
                this.client.f();
				
            }
            catch (Bu ex) {
                // A Bu whose message is Interrupted. is swallowed, matching K, which also treats
                // an interruption as a quiet cancel; any other Bu propagates.
                if( !DZ.dO(ex).Equals("Interrupted.") ) {
                    throw;
                }
            } finally {
                if(this.client != null) {
                    this.client.k();
                }
            }

			//Check for errors
            if(!(this.error is DJ)) {
                try {
                    handler.Cl();
                    this.reader.w();
                } catch (Exception ex) {
                    if(this.error == null) {
                        this.error = ex;
                    }
                }
            }

            // Bu errors are rethrown unchanged; any other exception is wrapped in a Bu that
            // carries its message.
            if(this.error is Bu) {
                throw (Bu) this.error;
            }
            else if(this.error != null) {
                throw new Bu("BigQuery", DZ.dO(this.error), this.error);
            }
        }


		//Page requests delegate to the row buffer
        internal Nkw<fwx> v() {
            // Blocks in THZ.o while both pages are full, so a slow consumer throttles the stream.
            Nkw<fwx> c = this.rowBuffer.o(this.pageSize);
            return c;
        }

        internal void F() {
            // Must follow v, because r marks the page that o handed out last; context.ij() is then
            // called on the operation context.
            this.rowBuffer.r();
            this.context.ij();
        }

        internal void J(Exception ex)	{
            // Stops the client and the reader, then marks this instance cancelled. A null ex
            // leaves error untouched, while a non-null ex replaces it.
            this.client.r();
            this.reader.I();
            this.cancelled = true;
            if(ex != null) {
                this.error = ex;
            }
        }

        public void X(int number, string text) {
        }
        public void j(string text, int number, string value) {
        }
        public void i(int number, string text) {
        }

        public void s(string name, string value) {
        }

        public void R(int number, string name, string value) {
        }

        public void Y(string name, bool[] flags) {
        }

        public void D(string first, string second, string third, string fourth, string fifth, bool flag) {
        }

        public void B(byte[] data, string first, string second, string third, bool[] flags) {
        }

        public void i(string text) {
        }

        public void s(int number) {
        }

        public void K(int number) {
        }

        public void M(string name, int number, string value)	{
		}

		//Records errors reported by the client
        public void K(int code, string message) {
            // A message containing interrupted, in any case, cancels quietly. Otherwise a nonzero
            // code cancels with a Bu named by the code, but only if no error is recorded yet; for
            // example, 403 gives Bu("403", message). Code 0 is ignored.
            if(message.ToLower().Contains("interrupted")) {
                this.J(null);
            }
            else if((code != 0) && (this.error == null)) {
                this.J(new Bu(code + "", message));
            }
        }

		//Write chunk of bytes to our row message handler
        public void B(int type, byte[] buffer, int offset, int count) {
            if(this.cancelled) {
                return;
            }

            // Only type 1 chunks are parsed; a reader exception, including a service error status
            // thrown by TcT, cancels the read through J.
            if((type == 1) && (this.error == null)) {
                try {
                    this.reader.H(buffer, offset, count);
                } catch (Exception ex) {
                    this.J(ex);
                }
            }
        }

    }
}
