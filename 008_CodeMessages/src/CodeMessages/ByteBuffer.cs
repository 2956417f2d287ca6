using System;
namespace CodeMessages
{
    ///
    ///<summary>
    /// Growable byte buffer used to chunk data into streams.
    ///</summary>
    ///
    internal class ByteBuffer 
    {
        ///
        /// <summary>
        /// Byte array to append to
        /// </summary>
        ///
        private byte[] buffer;
        ///
        /// <summary>
        /// Current pos in the array
        /// </summary>
        ///
        private int length;
        ///
        /// <summary>
        /// Target buffer size
        /// </summary>
        ///
        private int targetSize;
        ///
        /// <summary>
        /// Target character set
        /// </summary>
        ///
        private string charset = "utf-8";
        ///
        /// <summary>
        /// True to force GC after every new buffer request
        /// </summary>
        ///
        private bool forceGc = false;
        ///
        ///<summary>
        /// Default byte[] space.
        ///</summary>
        ///
        public static byte[] EmptyBytes = new byte[0];
        ///
        ///<summary>
        /// UTF-8 flags 110XXXXX 10XXXXXX 
        ///</summary>
        ///
        private static byte utf8LeadFlag = 0xC0;
        ///
        ///<summary>
        /// UTF-8 lead byte masks
        ///</summary>
        ///
        private static byte[] utf8LeadMasks = {0xC0,0xE0,0xF0,0xF8,0xFC};
        ///
        /// <summary>
        /// Constructor. Starts with a capacity of 256 bytes
        /// </summary>
        ///
        public ByteBuffer()
        {
            this.buffer = new byte[256];
            // -1 marks a buffer built without a size. targetSize is not read anywhere in this
            // class.
            targetSize=-1;
        }
        ///
        /// <summary>
        /// Constructor. Default UTF-8 output
        /// </summary>
        ///
        /// <param name="initial">
        ///  Sets the initial capacity of the array
        /// </param>
        ///
        public ByteBuffer(int initial)
        {
            this.buffer = new byte[initial];
            targetSize=initial;	     
        }
        ///
        /// <summary>
        /// Add several bytes to end of the internal buffer
        /// </summary>
        ///
        /// <param name="bytes">
        /// bytes to append
        /// </param>
        ///
        /// <returns>
        /// ByteBuffer of this
        /// </returns>
        ///
        public ByteBuffer Append(byte[] bytes)
        {
            ByteBuffer result = AppendRange(bytes,0,bytes.Length);
            return result;
        }
        ///
        ///<summary>
        /// Adds the given bytes to the current instance of this with a given offset.
        /// The added bytes may be null, in which case nothing is appended.
        ///</summary>
        ///
        /// <param name="bytes">
        /// bytes to add (may be null)
        /// </param>
        /// <param name="offset">
        /// index in the parameter array to start reading
        /// </param>
        /// <param name="end">
        /// index in the parameter array to stop reading
        /// </param>
        ///
        /// <returns>
        /// ByteBuffer this, after adding the specified bytes.
        /// </returns>
        ///
        public ByteBuffer AppendRange(byte[] bytes,int offset,int end)
        {
            if(bytes!=null)
            {
                // end is an exclusive index, so the count is end minus offset.
                int count=((end- offset));
                EnsureCapacity(count);
                // Bytes go in at the current length, after room has been made, so existing content
                // is never overwritten.
                ArrayHelper.U(bytes,offset,this.buffer,length,count);
                length+=count;
            }
            return this;
        }
        ///
        /// <summary>
        /// Insert a byte into the array
        /// </summary>
        ///
        /// <param name="value">
        /// byte to insert
        /// </param>
        ///
        /// <returns>
        /// ByteBuffer
        /// </returns>
        ///
        public ByteBuffer AppendByte(byte value)
        {
            EnsureCapacity(1);
            this.buffer[length++]=value;
            return this;
        }
        ///
        /// <summary>
        /// Delete data (like a substring)
        /// </summary>
        ///
        /// <param name="start">
        /// Index of first element to remove
        /// </param>
        /// <param name="end">
        /// Index of first element to keep
        /// </param>
        ///
        /// <returns>
        /// ByteBuffer
        /// </returns>
        ///
        public ByteBuffer RemoveRange(int start,int end)
        {
            // An invalid or empty range is ignored without throwing.
            if(!((0 > start || start >= end || end > length)))
            {
                // The bytes after the range are moved down over it; the stale bytes left at the
                // end sit beyond length and are never read.
                ArrayHelper.U(this.buffer, end, this.buffer , start , length - end);
                length-=(end-start);
            }
            return this;
        }
        ///
        /// <summary>
        /// Check the size of the internal buffer
        /// </summary>
        ///
        /// <param name="size">
        /// Size of the data waiting to be copied to inserted into the internal buffer
        /// </param>
        ///
        private void EnsureCapacity(int size)
        {
            int required= length+size;
            if(this.buffer.Length<required)
            {
                // Grows to a quarter more than needed, so filling from 256 with 300 bytes gives
                // 375; this keeps repeated appends from reallocating each time.
                byte[] grown=new byte[required+required/4];
                ArrayHelper.U(this.buffer,0,grown,0,length);
                this.buffer=grown;
                if(forceGc)
                {
                    GC.Collect();
                }        
            }
        }
        ///
        /// <summary>
        /// Get a byte[] that represents the contents of this buffer.
        /// </summary>
        ///
        /// <returns>
        /// byte[]
        /// </returns>
        ///
        public byte[] ToArray()
        {
            byte[] copy=new byte[length];
            ArrayHelper.U(this.buffer,0,copy,0,length);
            byte[] result = copy;
            return result;
        }
        ///
        ///<summary>
        /// Take the complete UTF-8 characters out of the buffer as a string; an incomplete trailing character stays in the buffer.
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string TakeUtf8String()
        {
            int back=0;
            int cut=0;
            string text;
            if(length==0)
            {
                text= "";
            }
            else
            {
                // Walks back from the last byte to find the start of a multi-byte UTF-8 sequence
                // that may not be complete yet.
                do
                {
                    byte current=this.buffer[length-1-back];
                    // An ASCII byte completes every sequence before it, so nothing at the end is
                    // held back.
                    if((current & 0x80)==0)
                    {
                        break;
                    }
                    bool found=false;
                    // Masks are tried from the longest lead form down, so a lead byte is matched
                    // to the largest length it fits; continuation bytes (10xxxxxx) match none and
                    // the walk moves back.
                    for(int i=utf8LeadMasks.Length; i>0; i--)
                    {
                        if((current & utf8LeadMasks[i-1])==utf8LeadMasks[i-1])
                        {
                            // i is the sequence length and back+1 the bytes seen so far. Equal
                            // means the sequence is complete and nothing is cut; otherwise those
                            // bytes stay for the next call. E.g. a 3-byte lead followed by one
                            // byte: i=3, back=1, cut=2.
                            cut=((i - back==0)?(0):(back+1));
                            found=true;
                            break;
                        }
                    }
                    if(found)
                    {	
                        break;
                    }
                }
                while((back=back+1)<length);
                text=StringUtil.T(this.buffer,0,length-cut,"utf-8");
                // Only the decoded bytes are removed, so the partial sequence moves to the front
                // and joins the bytes that come next.
                RemoveRange(0,length-cut);
            }
            return text;
        }
    }
}
