using System;
using System.IO;
using System.Net.Sockets;

namespace DataProvider {
    // Compression for the permessage-deflate WebSocket extension.
	internal sealed class DeflateCodec {
		// Constructor initializes the compressor to send its output to a collecting stream.
		public DeflateCodec() {
			outputStream = new CollectingStream();
			deflatorStream = new DeflateEncoder(outputStream);
		}
        
        // Compresses the input data from the specified offset byte array to the specified length and returns
        // the compressed data produced so far.
        public byte[] Compress(byte[] data, int offset, int length, bool finish) {
            byte[] returnBuffer;
            try {
                deflatorStream.WriteRange(data, offset, length);
                // With finish set, the encoder is closed and the collector then refuses writes, so
                // this codec cannot be used again; otherwise a flush emits the data written so far
                // without ending the stream.
                if (finish) {
                    deflatorStream.CloseStream();
                } else {
                    deflatorStream.FlushStream();
                }
                // Returns only the bytes produced by this call, and empties the collector for the
                // next one.
                returnBuffer = outputStream.TakeOutput();
            } catch (System.Exception err) {
                throw new ArchiveException(0, "Failed to compress the data: " + ArchiveException.A(err));
            }
            
            return returnBuffer;
        }
        
        // As part of permessage-deflate, the trailing bytes (0x00 0x00 0xff 0xff) are removed.
        // More details are given in
        // https://tools.ietf.org/html/draft-ietf-hybi-permessage-compression-19
        public static byte[] NormalizeTrailer(byte[] data) {
            byte[] ba716, baRet;
            
            if (data == null || data.Length == 0) {
                return data;
            }
            
            // Check for the trailer being there and remove it before proceeding.
            if (ByteBuffer.HasSuffix(data, trailer)) {
                data = StringHelper.yV(data, 0, data.Length - 4);
                return data;
            }
            
            // Else, add a single zero byte to the end of the compression result.
            ba716 = new byte[data.Length + 1];
            IoUtil.CopyRange(data, 0, ba716, 0, data.Length);
            ba716[data.Length] = 0;
            baRet = ba716;
            return baRet;
        }
            
        // Adds the 0x00 0x00 0xff 0xff trailer back to received compressed data, so the decompressor
        // knows where the message ends.
        // More details are given in
        // https://tools.ietf.org/html/draft-ietf-hybi-permessage-compression-19
        public static byte[] AppendTrailer(byte[] data) {
            byte[] ba716, baRet;
            // Null passes through unchanged, and data that already ends with the trailer does not
            // get a second one.
            if (data != null && !ByteBuffer.HasSuffix(data, trailer)) {
                ba716 = new byte[data.Length + 4];
                IoUtil.CopyRange(data, 0, ba716, 0, data.Length);
                IoUtil.CopyRange(trailer, 0, ba716, data.Length, 4);
                baRet = ba716;
            } else {
                baRet = data;
            }
            return baRet;
        }
        
        // The trailer at the end of compressed data.
        private static byte[] trailer = new byte[] { 0, 0, 255, 255 };
        private CollectingStream outputStream = null;
        private DeflateEncoder deflatorStream = null;
	}
    
    // Defines an output stream for storing compressed data
    // in a byte buffer.
    internal sealed class CollectingStream: StreamWrapper {
        public override void WriteRange(byte[] data, int offset, int length) {
            // After CloseStream, every write throws an IOException.
            if (isFlushed) {
                throw new IOException("Output stream was already closed.");
            }
            
            this.buffer.AppendRange(data, offset, length);
        }
        public override void CloseStream() {
            this.isFlushed = true;
        }
        // Returns the collected data and empties the buffer.
        public byte[] TakeOutput() {
            byte[] output = this.buffer.ToArray();
            this.buffer.ResetCapacity();
            return output;
        }
        // Initializes the internal data buffer for writing.
        private ByteBuffer buffer = new ByteBuffer();
        private bool isFlushed = false;
    }
    
    // Splits incoming data into messages on a delimiter.
    internal sealed class DelimitedReader {
        // Whether or not a delimiter is set.
        public bool HasDelimiter() {
            bool ret = Delimiter.Length > 0;
            return ret;
        }
        // Adds received data.
        public void Append(byte[] data) {
            bufferRead.Append(data);
        }
        // Returns the next available piece of data, if there is one.
        public byte[] ReadMessage(bool[] p_cnFound) {
            p_cnFound[0] = false;
            byte[] tempWriteArray, returnArray;
            int dataEnd;
            int index;
            
            // Check that we have some bytes to read.
            if (bufferRead.Length() - bytesToRead == 0) {
                // Everything has been read; clear the buffer.
                if (bytesToRead > 0) {
                    // The buffer is cleared only after a read has consumed something, so an empty
                    // buffer is left untouched.
                    bufferRead.ResetCapacity();
                    bytesToRead = 0;
                }
                
                returnArray = null;
            } else {
                // Without a delimiter, return the entire buffer.
                if (Delimiter.Length == 0) {
                    // With no delimiter, all unread bytes are returned at once.
                    tempWriteArray = bufferRead.SliceFrom(bytesToRead);
                    bufferRead.ResetCapacity();
                    bytesToRead = 0;
                    returnArray = tempWriteArray;
                } else {
                    // ChunkSize caps one piece. Example: with bytesToRead 0, ChunkSize 2048 and
                    // 5000 bytes buffered, only the first 2048 bytes are searched.
                    dataEnd = bytesToRead + ChunkSize;
                    if (dataEnd > bufferRead.Length()) {
                        // Less than a chunk is available; look for the delimiter.
                        index = bufferRead.IndexOfFrom(Delimiter, bytesToRead);
                        if (index < 0) {
                            // Didn't find the delimiter; drop what was already read and wait for more data.
                            if (bytesToRead > 0) {
                                bufferRead.RemoveRange(0, bytesToRead);
                                bytesToRead = 0;
                            }
                            
                            returnArray = null;
                        } else {
                            // We have a full message, set the found flag and proceed.
                            p_cnFound[0] = true;
                            tempWriteArray = StringHelper.yV(bufferRead.RawBuffer(), bytesToRead, index - bytesToRead);
                            // The next read skips past the delimiter. Example: a 2-byte delimiter
                            // found at index 10 makes the next read start at 12.
                            bytesToRead = index + Delimiter.Length;
                            returnArray = tempWriteArray;
                        }
                    } else {
                        index = bufferRead.IndexOfInRange(Delimiter, bytesToRead, dataEnd);
                        
                        if (index < 0) {
                            // No delimiter within the chunk; return the chunk.
                            tempWriteArray = StringHelper.yV(bufferRead.RawBuffer(), bytesToRead, ChunkSize);
                            // A chunk cut without finding the delimiter is returned with the found
                            // flag left false.
                            bytesToRead += ChunkSize;
                            returnArray = tempWriteArray;
                        } else {
                            // We have a full message, set the found flag and proceed.
                            p_cnFound[0] = true;
                            tempWriteArray = StringHelper.yV(bufferRead.RawBuffer(), bytesToRead, index - bytesToRead);
                            bytesToRead = index + Delimiter.Length;
                            returnArray = tempWriteArray;
                        }
                    }
                }
            }
            
            return returnArray;
        }
        
        public byte[] Delimiter = ByteConstants.DefaultKey;
        public int ChunkSize = 2048;

        // Private variables.
        private ByteBuffer bufferRead = new ByteBuffer();
        private int bytesToRead = 0;
    }
}
