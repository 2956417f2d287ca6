/*
 * Buffer that one coder writes into and the next coder reads from. It lives in memory, or in a
 * temp file in the given directory when a non-empty path is passed. Writes always append and
 * update a running byte total and CRC32, while reads move forward from posread. Close releases the
 * storage and resets the read position. GetReadStream and GetWriteStream return cached Stream
 * wrappers over this same object.
 */
using System;

namespace Compression
{
    internal sealed class CoderStream:
		InStream, OutStream
    {

        /// <summary>
        /// Declared size from SetSize, where 0 means unset. GetSize then falls back to the bytes
        /// written.
        /// </summary>
        private long s = 0;
        private Crc32 crc32_ = new Crc32();
        private long totalwrited = 0;
        private long posread = 0;
        private ResultBuffer buf_ = null;
        private SeekableFile randomBuf = null;
        private FileHelper tmpFile = null;
        private FileHelper tmpDir = null;
        private bool useBuf = false;
        private CoderReadStream stream_out = null;
        private CoderWriteStream stream_in = null;
        /// <summary>
        /// A null or empty path chooses in-memory buffering.
        /// </summary>
        public CoderStream(string tmppath)
        {
            if (tmppath != null && tmppath.Length > 0)
            {
                this.tmpDir = new FileHelper(tmppath);
                useBuf = true;
            }
            else
            {
                buf_ = new ResultBuffer();
                useBuf = false;
            }
        }

        /// <summary>
        /// The temp file is created on first use only. In memory mode this returns null.
        /// </summary>
        public SeekableFile GetOrCreateTempStream()
        {
			if(useBuf)
			{
				if(randomBuf == null)
				{
					randomBuf = randombuffer(tmpDir);
				}
			}
            return randomBuf;
        }

        private SeekableFile randombuffer(FileHelper file)
        {
			try {
                // The file is created through FileHelper.j in tmpDir and opened with "rw" so the
                // same handle serves both writes and reads.
                tmpFile = FileHelper.j("sevenzTemp", "tmpfile", file);
                return new SeekableFile(tmpFile, "rw");
            }
			catch (System.IO.IOException ex) {
                throw new PgpException(ex);
            }
        }

        public int Read(byte[] buf, int off, int len)
        {
            long bytesRead = -1;
            if(useBuf)
            {
                try
                {
                    // posread at 0 marks the first read of a pass, including after Close reset it,
                    // and T(0L) is applied to the temp file at that point.
                    if(posread <= 0)
                    {
						GetOrCreateTempStream().T(0L);
                    }
					bytesRead = GetOrCreateTempStream().X(buf, off, len);
                }
                catch(System.IO.IOException e)
                {
                    throw new PgpException(e);
                }
            }
			else
			{
				// Copies at most the unread remainder. For example, with 10 bytes buffered,
				// posread 6 and len 8, 4 bytes are copied and posread becomes 10.
				long remain = buf_.h() - posread;
				if(remain > 0)
				{
					bytesRead = System.Math.Min(remain, len);
					if(bytesRead > 0)
					{
					    byte[] tmp = buf_.c((int)posread, (int)(posread + bytesRead));
					    for(int i = 0; i < bytesRead; i++)
					    {
					        buf[off + i] = tmp[i];
					    }
					}
				}
			}
					
            // Only positive counts move posread. A -1 result is returned as 0, so callers see 0 at
            // end of data.
            if(bytesRead > 0)
			{
				posread += bytesRead;
			}
			if(bytesRead >= 0)
			{
			    return (int)bytesRead;
			}
			else {
                return 0;
            }
        }

        /// <summary>
        /// The total and the CRC are updated only after the bytes were stored, so a failed store
        /// leaves both unchanged.
        /// </summary>
        public void Write(byte[] buf, int off, int len)
        {
            if(useBuf)
            {
                try
                {
					GetOrCreateTempStream().e(buf, off, len);
                }
                catch(System.IO.IOException e)
                {
                    throw new PgpException(e);
                }
            }
            else
            {
				try {
                    buf_.G(buf, off, off + len);
                }
                catch (System.Exception) {
                    // Any failure of the in-memory append is reported as code 153, pointing to the
                    // TempPath setting.
                    throw new PgpException(153, "Out of memory, please set TempPath config.");
                }
            }
            totalwrited += len;
  
            crc32_.B(buf, (uint)off, (uint)len);
        }
        
        public long GetProcessedSize()
        {
            long tmp = totalwrited;
            return tmp;
        }
        
        /// <summary>
        /// The 32-bit CRC over every byte written, in order, returned as a signed int.
        /// </summary>
        public int GetCrc()
        {
            int tmp = (int)crc32_.T();
            return tmp;
        }
		
        /// <summary>
        /// Drops the temp file handle and calls u() on the temp file, or calls m() on the memory
        /// buffer. The written total, the CRC and the declared size are kept; only posread returns
        /// to 0.
        /// </summary>
        public void Close()
        {
            if(randomBuf != null)
            {
				try
				{
					randomBuf.T();
					randomBuf = null;
					tmpFile.u();
					tmpFile = null;
				}
                catch(System.IO.IOException e)
                {
                    throw new PgpException(e);
                }
            }
            if(buf_ != null)
            {
				buf_.m();
            }
            posread = 0;
        }
        
        /// <summary>
        /// For example, with no SetSize call and 500 bytes written, this returns 500.
        /// </summary>
        public long GetSize()
        {
            long tmp;
            if(s > 0)
            {
                tmp = s;
            }
            else
            {
                tmp = totalwrited;
            }
            return tmp;
        }
        
        public void SetSize(long fileSize)
        {
            s = fileSize;
        }
        
        /// <summary>
        /// Only available in memory mode; a temp-file stream throws instead.
        /// </summary>
        public byte[] GetBuffer()
        {
            byte[] buf;
            if (useBuf)
            {
                throw new PgpException("Not to support get buffer when it uses temp file.");
            }
            buf = buf_.G();
            return buf;
        }

        public ByteStream GetReadStream()
		{
		    if(stream_out == null)
		    {
		        stream_out = new CoderReadStream(this);
		    }
		    ByteStream tmp = (ByteStream)(System.IO.Stream)stream_out;
			return tmp;
		}
		
        public ByteStream GetWriteStream()
		{
		    if(stream_in == null)
		    {
		        stream_in = new CoderWriteStream(this);
		    }
		    ByteStream tmp = (ByteStream)(System.IO.Stream)stream_in;
			return tmp;
		}
		
        /// <summary>
        /// Number of bytes read so far in this pass.
        /// </summary>
        public long GetPosition()
        {
		    long tmp = posread;
			return tmp;
        }

        public void Flush()
        {
        }
    }
}
