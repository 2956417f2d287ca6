/*
 * Parses the byte stream of a storage read into length-prefixed messages and dispatches them. Each
 * message is a one-byte type, then a length of up to four bytes in 7-bit groups with a
 * continuation bit, then that many body bytes. H feeds arbitrary chunks into ProcessChunk, whose
 * state field (0 for type, 1 for length, 2 for body) persists across calls, so one message may
 * span several chunks. Type 10 bodies are parsed by the THH request and passed to the handler,
 * type 18 bodies become a thrown service error, and type 122 bodies are skipped. w checks at the
 * end of the stream that no message was cut short.
 */
namespace dbo200c
{
    using System;
    using evdefen.ds2.core;

    class TcT {
        private Yr log;
        private THI handler;
        private THH request;
        /// <summary>
        /// Type byte of the message being read; it decides whether the body is buffered and how it
        /// is handled.
        /// </summary>
        private int messageType;
        private int state;
        private bool cancelled;
        /// <summary>
        /// Body bytes still expected for the current message.
        /// </summary>
        private int remaining;
        private byte[] lengthBytes;
        private int lengthCount;
        private byte[] message;
        /// <summary>
        /// Bytes of the current body copied into message so far.
        /// </summary>
        private int messageLength;

        public TcT(Yr log, THI handler, THH request) {
            // Initialize reader
            this.handler = handler;
            this.state = 0;
            this.request = request;

            this.log = log;

            //Message length encoded with variable length, packed 7-bit ints
            this.lengthBytes = new byte[4];
        }

        /// <summary>
        /// Consumes bytes from offset toward end for the current state and returns the next
        /// position; H calls it until the position reaches end.
        /// </summary>
        private int ProcessChunk(byte[] data, int offset, int end) {
            int next;
			//Explicitly handle chunked message
            switch(this.state) {
            case 0:
                this.state = 1;
                // State 0 always consumes exactly one byte, the message type, and resets the
                // length count.
                this.messageType = data[offset];
                this.lengthCount = 0;
                next = offset + 1;
                break;
            case 1:
				//Reading variable length int which encodes message size
				//Parse and store message size
                bool complete = false;
                while( offset < end && !complete ) {
                    // More than four length bytes without a terminating byte is rejected.
                    if(this.lengthCount >= this.lengthBytes.Length) {
                        throw new Bu("BigQuery", "Invalid encoded message length in response stream");
                    }
                    int value = (data[offset] & 0xff);
                    // A byte below 0x80 ends the length. For the bytes 0x96 0x01, the first
                    // continues and the second completes the length with lengthCount 2.
                    complete = ( value & 0x80 ) == 0;
                    this.lengthBytes[this.lengthCount] = (byte) value;
                    lengthCount += 1;
                    offset += 1;
                }

                // If the chunk ends in the middle of the length, all its bytes are consumed and
                // state stays 1, so the next chunk continues the length.
                if(!complete) {
                    next = end;
                } else {
                    this.state = 2;
                    // TTk turns the collected length bytes into the body size; a negative result
                    // is rejected.
                    this.remaining = new TTk(this.lengthBytes, 0, this.lengthCount).a();
                    if(this.remaining < 0) {
                        throw new Bu("BigQuery", "Invalid encoded message length in response stream");
                    }

					//Byte buffer required to store message of this length
                    if((this.messageType != 122) && ( (this.message == null) || (this.message.Length < this.remaining) )) {
                        // The buffer is reused and grown only when it is too small, to twice the
                        // needed size, so a 300-byte body gets 600 bytes. Above int.MaxValue/2 it
                        // is sized exactly to avoid overflow. Type 122 never allocates.
                        this.message = new byte[this.remaining > int.MaxValue / 2 ? this.remaining : this.remaining * 2];
                    }

                    this.messageLength = 0;
                    next = offset;
                }

                break;
            case 2:
                // Takes only what this chunk holds and the body still needs, so any bytes after
                // the body are left for the next message.
                int count = Math.Min(end - offset, this.remaining);
				//Append available bytes to message buffer
                if(this.messageType != 122) {
                    fwB.y(data, offset, this.message, this.messageLength, count);
                    this.messageLength += count;
                }
                this.remaining -= count;
                // A zero-length body is dispatched by the first call after its length, with count
                // 0.
                if(this.remaining == 0) {
                    this.state = 0;
					//Handle message
                    switch(this.messageType) {
					//Row data batch
                    case 10:
						//Parse message
                        THH batch = this.request.v(this.message, 0, this.messageLength);
						//Pass message data to the handler
                        this.handler.Yf(batch);
                        break;
					//Error status
                    case 18:
                        // The status body is copied to an exact-length array because message may
                        // be larger than the body.
                        byte[] statusBytes = new byte[this.messageLength];
                        fwB.y(this.message, 0, statusBytes, 0, this.messageLength);

                        TAc status = this.request.r(statusBytes);
                        int code = status.G;
                        string text = status.O;
						//Status 14 is raised as a distinct exception type
                        if( code == 14 ) {
                            throw new DJ("BigQueryStorage","Service error: " + text);
                        }
                        else {
                            // Either throw leaves state at 0 and propagates out of H to its
                            // caller.
                            throw new Bu("BigQueryStorage","Service error: [" + code + "] " + text);
                        }
						//Message body is not buffered, nothing to handle
                    case 122:
                        break;
                    default:
                            // Unknown types are logged with their raw body when a log is present;
                            // otherwise they are skipped.
                            if(this.log != null) {
                            this.log.Q(2,"BigQueryStorage", "Received unexpected message {0} in query stream", new []{ messageType + "" });
                            this.log.U(2,"BigQueryStorage",this.message, 0, this.messageLength);
                        }
                        break;
                    }
                }

                next = offset + count;
                break;
            default:
                throw new Bu("BigQuery", "Entered unexpected state when processing row data");
            }

            return next;
        }

        public void H(byte[] data, int offset, int count) {
            // Once cancelled through I, chunks are dropped and w skips its checks.
            if(this.cancelled) {
                return;
            }

            int position = offset;
            int end = offset + count;
            while( position < end ) {
                position = ProcessChunk(data,position,end);
            }
        }

        public void I() {
            this.cancelled = true;
        }

        /// <summary>
        /// End-of-stream check: state 0 passes, state 1 means the stream stopped inside a length,
        /// and state 2 fails only if body bytes are still owed.
        /// </summary>
        public void w() {
            if(this.cancelled) {
                return;
            }

            switch(state) {
            case 2:
                if(this.remaining > 0) {
                    throw new Bu("BigQuery", "End of response stream: expected " + this.remaining + " more message bytes");
                }
                break;
            case 1:
                throw new Bu("BigQuery", "End of response stream: expected encoded message length");
            default:
                break;
            }
        }
    }


}
