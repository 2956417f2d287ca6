/*
 * Splits a byte stream into length-prefixed messages and decodes each one as soon as it is
 * complete. Write accepts chunks of any size, and Process handles one state step per call and
 * returns the new read position, so a length or a body can span several Write calls. Each frame is
 * one skipped byte, then a four-byte big-endian length, then that many body bytes. The body bytes
 * go to decoder.DecodeResponse and the result to call.lM. Stop makes later Write and Validate
 * calls return at once, and Validate reports a stream that ended inside a frame.
 */
using System;


namespace BigQueryConnector
{
    internal class ResponseStreamDecoder
    {
        #region MessageBodyDecoder
        /// <summary>
        /// State values: skip the leading byte, collect the four length bytes, collect the body.
        /// </summary>
        private const int STATE_READ_MESSAGE_SIZE = 0;
        private const int STATE_READ_MESSAGE_SIZE_BYTES = 1;
        private const int STATE_READ_MESSAGE_BODY = 2;

        IStreamOptions call;
        StorageRequest decoder;

        int state;
        bool eos;

        /// <summary>
        /// Body bytes still needed for the current message; it counts down to zero.
        /// </summary>
        int messageBytesNeeded;
        /// <summary>
        /// Holds the length bytes across Write calls, with messageSizeBufferPtr as the next free
        /// slot.
        /// </summary>
        byte[] messageSizeBuffer;
        int messageSizeBufferPtr;

        /// <summary>
        /// Body buffer that is reused and only ever grows; messageBufferPtr is its fill position.
        /// </summary>
        byte[] messageBuffer;
        int messageBufferPtr;

        public ResponseStreamDecoder(IStreamOptions call, StorageRequest decoder)
        {
            this.call = call;
            this.state = STATE_READ_MESSAGE_SIZE;
            this.decoder = decoder;
            this.messageSizeBuffer = new byte[4];
        }

        /// <summary>
        /// Consumes input from inPtr toward inLen for the current state and returns where the next
        /// call must resume; Write keeps calling it until that reaches the end.
        /// </summary>
        int Process(byte[] input, int inPtr, int inLen)
        {
            bool haveMessageSize;
            StorageRequest responseBody;
            int left;

            switch (state)
            {
                case STATE_READ_MESSAGE_SIZE:
                    state = STATE_READ_MESSAGE_SIZE_BYTES;
                    messageSizeBufferPtr = 0;
                    // The byte before the length is consumed without being stored or checked.
                    inPtr++;
                    break;

                case STATE_READ_MESSAGE_SIZE_BYTES:
                    haveMessageSize = false;
                    while (inPtr < inLen && !haveMessageSize)
                    {
                        messageSizeBuffer[messageSizeBufferPtr] = input[inPtr];
                        messageSizeBufferPtr++;
                        inPtr++;

                        haveMessageSize = (messageSizeBufferPtr == 4);
                    }

                    // When fewer than four length bytes were in this chunk, the whole chunk is
                    // consumed and the partial length waits in messageSizeBuffer for the next
                    // Write.
                    if (!haveMessageSize)
                    {
                        inPtr = inLen;
                    }
                    else
                    {
                        // For example, the bytes 00 00 01 00 give a body length of 256.
                        state = STATE_READ_MESSAGE_BODY;

                        // Now read the 4-byte unsigned int value from the buffer, to know how long the protobuf message is in bytes
                        messageBytesNeeded = (int)(
                            ((long)(messageSizeBuffer[0]) << 24 & 0xFF000000) |
                            ((messageSizeBuffer[1]) << 16 & 0xFF0000) |
                            ((messageSizeBuffer[2]) << 8 & 0xFF00) |
                            ((messageSizeBuffer[3]) << 0 & 0xFF)
                        );

                        // A buffer that is too small is replaced with one twice the needed size,
                        // so a 256-byte body allocates 512 bytes and later bodies up to 512 reuse
                        // it.
                        if (messageBuffer == null || messageBuffer.Length < messageBytesNeeded)
                        {
                            messageBuffer = new byte[messageBytesNeeded * 2];
                        }

                        messageBufferPtr = 0;
                    }

                    break;

                case STATE_READ_MESSAGE_BODY:
                    // left is capped by both the rest of the chunk and the rest of the body, so
                    // the bytes of a following frame in the same chunk are left for the next
                    // Process call.
                    left = System.Math.Min(inLen - inPtr, messageBytesNeeded);

                    Clock.W(
                                                            input, inPtr,
                                                            messageBuffer, messageBufferPtr,
                                                            left
                                                        );

                    messageBufferPtr = messageBufferPtr + left;
                    messageBytesNeeded = messageBytesNeeded - left;
                    // Once the body is complete, the state returns to the start, and the buffer
                    // from 0 up to messageBufferPtr goes to DecodeResponse and the result to
                    // call.lM.
                    if (messageBytesNeeded == 0)
                    {
                        // We done this message apart from converting it to a ResponseBody...
                        state = STATE_READ_MESSAGE_SIZE;

                        responseBody = decoder.DecodeResponse(messageBuffer, 0, messageBufferPtr);
                        call.lM(responseBody);
                    }

                    inPtr = inPtr + left;
                    break;

                default:
                    throw new BigQueryException("BigQuery", "Entered unexpected state when processing response stream");
            }

            return inPtr;
        }

        /// <summary>
        /// Nothing is processed after Stop.
        /// </summary>
        public void Write(byte[] data, int offset, int length)
        {
            if (eos)
            {
                return;
            }

            int ptr = offset;
            // len is an end index, not a count, matching the inLen that Process compares against.
            int len = offset + length;

            while (ptr < len)
            {
                ptr = Process(data, ptr, len);
            }
        }

        public void Stop()
        {
            eos = true;
        }

        /// <summary>
        /// Ending before a frame starts passes; ending partway through the length, or with body
        /// bytes still needed, throws.
        /// </summary>
        public void Validate()
        {
            if (eos)
            {
                return;
            }

            switch (state)
            {
                case STATE_READ_MESSAGE_BODY:
                    if (messageBytesNeeded > 0)
                    {
                        throw new BigQueryException("BigQuery", string.Concat(@"End of response stream: expected ", messageBytesNeeded, @" more message bytes"));
                    }

                    break;

                case STATE_READ_MESSAGE_SIZE_BYTES:
                    throw new BigQueryException("BigQuery", @"End of response stream: expected encoded message length");
            }
        }

        #endregion MessageBodyDecoder
    }
}
