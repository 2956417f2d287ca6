/*
 * Provides forward-only streams that encode and decode through an abstract block codec, plus small
 * helpers (a clock value, a version number, reflective logging, encoding lookup) and an infix
 * expression parser and evaluator. StreamAdapter wraps a Stream and reports end of data as -1. The
 * decoding stream pulls encoded bytes from its source adapter, converts whole blocks, and parks
 * any surplus decoded bytes in a ByteQueue for the next Read. The encoding stream keeps input that
 * does not yet fill a block in its own ByteQueue until a later write or FlushStream.
 * ExpressionNode.ParseExpression builds a tree of value, literal, unary and binary nodes from
 * operator codes whose tens digit sets precedence. Evaluate walks that tree with "#Error!" as its
 * failure value, and EvaluateToString turns the root result into text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
namespace QueryRewriting
{
    /// <summary>
    /// Wraps one DateTime fixed when the instance is built; the parameterless constructor takes the
    /// local time at that moment.
    /// </summary>
    internal class ClockValue :DateValue
    {
        private DateTime value;
        public ClockValue()
        {
            value = DateTime.Now;
        }
        public ClockValue(DateTime value)
        {
            this.value = value;
        }
        /// <summary>
        /// Returns a new ClockValue holding the UTC time at the moment of this call, obtained
        /// through CreateUtc, rather than a conversion of the stored value.
        /// </summary>
        public override DateValue ToUtc()
        {
            DateValue utc = CreateUtc(null);
            return utc;
        }
        public ClockValue CreateUtc(object source)
        {
            ClockValue utc = new ClockValue(DateTime.UtcNow);
            return utc;
        }
        /// <summary>
        /// The pattern goes to DateTime.ToString, so output follows the current culture and an
        /// invalid pattern throws FormatException.
        /// </summary>
        public override string Format(string format)
        {
            string text = value.ToString(format);
            return text;
        }
    }
    /// <summary>
    /// Base for forward-only readable streams: the capability flags are fixed, every length,
    /// position, seek and write member throws NotSupportedException, and Flush does nothing, so
    /// subclasses supply only Read.
    /// </summary>
    internal abstract class ReadOnlyStream :Stream
    {
        public abstract override int Read(byte[] buffer,int offset,int count);
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }
        
        public override long Length
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        public override long Seek(long offset,SeekOrigin origin)
        {
            throw new NotSupportedException();
        }
        
        public override void SetLength(long length)
        {
            throw new NotSupportedException();
        }
        public override void Write(byte[] buffer,int offset,int count)
        {
            throw new NotSupportedException();
        }
        public override void Flush()
        {}
        protected ReadOnlyStream()
        {}
    }
    /// <summary>
    /// Decodes on demand: each Read serves leftover decoded bytes first, then asks the source for
    /// enough encoded bytes to cover the rest rounded up to whole blocks, and keeps any decoded
    /// surplus in pending for the next call.
    /// </summary>
    internal class Base64DecodingStream :ReadOnlyStream
    {
        public override int Read(byte[] buffer,int offset,int count)
        {
            if(buffer == null)
            {
                throw new NullReferenceException();
            }
            // The final test, offset + count >= 0, catches an int sum that overflowed and wrapped
            // negative, which the other tests would miss.
            if(!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && offset + count >= 0))
            {
                throw new Exception();
            }
            if(count == 0)
            {
                return 0;
            }
            // Leftover bytes from the previous call are served first; if they cover the request,
            // the source is not read. Example: 5 pending and count 3 copies 3, leaves 2 queued and
            // returns 3.
            int buffered=pending.GetCount();
            if(buffered > 0)
            {
                int taken=Math.Min(buffered,count);
                pending.DequeueInto(buffer,offset,taken);
                offset+=taken;
                if(taken >= count)
                {
                    return count;
                }
            }
            // Example with a block size of 3: remaining 7 is rounded to 9, and GetEncodedLength(9)
            // bytes are requested from the source.
            int remaining=count - buffered;
            int toRead=codec.GetEncodedLength(RoundUpToBlock(remaining));
            byte[] raw=new byte[toRead];
            int read=source.ReadBlock(raw,0,toRead);
            // The source ReadBlock returns -1 rather than 0 at end of data, so this loop keeps
            // reading until raw is full or the source reports nothing more.
            while(read > 0 && read < toRead)
            {
                int more=source.ReadBlock(raw,read,toRead - read);
                if(more <= 0)
                {
                    break;
                }
                read+=more;
            }
            // Nothing read means only pending bytes were delivered; with none the method returns
            // 0, the Stream convention for end of data.
            if(read <= 0)
            {
                return buffered > 0 ? buffered : 0;
            }
            // A completely filled raw buffer is decoded as full blocks; a short final read goes
            // through ReadPartial with the actual byte count.
            byte[] decoded=read >= toRead ? codec.ReadFromArray(raw,toRead) : codec.ReadPartial(raw,read);
            // Rounding up can make decoded longer than requested. Example: remaining 7 and 9
            // decoded bytes copies 7 and queues decoded[7..9) in pending.
            int copied=Math.Min(decoded.Length,remaining);
            ArrayCopier.Y(decoded,0,buffer,offset,copied);
            if(decoded.Length - copied > 0)
            {
                pending.Enqueue(decoded,copied,decoded.Length);
            }
            return buffered + copied;
        }
        /// <summary>
        /// The finally block clears pending even when closing the source throws.
        /// </summary>
        public override void Close()
        {
            try
            {
                source.CloseStream();
            }finally
            {
                pending.Clear();
            }
        }
        /// <summary>
        /// Rounds up to a multiple of the codec block size: with size 3, 9 stays 9, 10 becomes 12
        /// and 0 stays 0. A block size of 0 would throw DivideByZeroException from the remainder.
        /// </summary>
        private int RoundUpToBlock(int length)
        {
            int blockSize=codec.GetBlockSize();
            int rest=length % blockSize;
            int rounded=rest == 0 ? length : length + (blockSize - rest);
            return rounded;
        }
        private readonly ByteQueue pending;
        private readonly StreamAdapter source;
        private readonly Base64Codec codec;
    }
    /// <summary>
    /// Wraps a Stream for byte-level reads and writes. Implicit conversions let it stand in for a
    /// Stream and the reverse, and ReadBlock reports end of data as -1 instead of 0.
    /// </summary>
    public class StreamAdapter
    {
        internal StreamAdapter(Stream stream)
        {
            BaseStream=stream;
        }
        internal StreamAdapter():this((Stream)new MemoryStream())
        {}
        /// <summary>
        /// Both conversions map null to null; converting from a Stream builds a new adapter each
        /// time, so two conversions of one stream yield distinct adapters.
        /// </summary>
        public static implicit operator Stream(StreamAdapter adapter)
        {
            Stream stream=adapter != null?adapter.BaseStream : null;
            return stream;
        }
        public static implicit operator StreamAdapter(Stream stream)
        {
            StreamAdapter adapter=stream == null?null : new StreamAdapter(stream);
            return adapter;
        }
        public virtual bool IsSeekable()
        {
            bool seekable=BaseStream.CanSeek;
            return seekable;
        }
        /// <summary>
        /// "&amp;" binds looser than "-", so the mask applies to the Length - Position difference
        /// before the cast. Reading Length and Position throws on streams without them, such as
        /// ReadOnlyStream subclasses.
        /// </summary>
        public virtual int RemainingBytes()
        {
            int remaining=(int)(BaseStream.Length - BaseStream.Position & 268435455L);
            return remaining;
        }
        /// <summary>
        /// Returns the change in Position as reported by Seek, not the requested offset.
        /// </summary>
        public virtual long SeekRelative(long offset)
        {
            long before=BaseStream.Position;
            long after=BaseStream.Seek(offset,SeekOrigin.Current);
            long moved=after - before;
            return moved;
        }
        /// <summary>
        /// Stream.ReadByte returns -1 at end of data, so the -1 end marker holds here as well.
        /// </summary>
        public virtual int ReadSingleByte()
        {
            int value=BaseStream.ReadByte();
            return value;
        }
        public virtual int ReadInto(byte[] buffer)
        {
            int read=ReadBlock(buffer,0,buffer.Length);
            return read;
        }
        /// <summary>
        /// Maps Stream.Read's 0 to -1, which callers test as read &lt;= 0. A count of 0 also yields
        /// -1, because Read then returns 0.
        /// </summary>
        public virtual int ReadBlock(byte[] buffer,int offset,int count)
        {
            int read=BaseStream.Read(buffer,offset,count);
            int result=read == 0 ? -1 : read;
            return result;
        }
        public virtual void Write(string text)
        {
            Write(StringHelper.c(text));
        }
        /// <summary>
        /// This and the long and char overloads keep only the low 8 bits: 321 is written as 65, and
        /// chars above 255 are truncated the same way.
        /// </summary>
        public virtual void Write(int value)
        {
            BaseStream.WriteByte((byte)value);
        }
        public virtual void Write(long value)
        {
            BaseStream.WriteByte((byte)value);
        }
        public virtual void Write(char value)
        {
            BaseStream.WriteByte((byte)value);
        }
        public virtual void WriteBlock(byte[] buffer,int offset,int count)
        {
            BaseStream.Write(buffer,offset,count);
        }
        public virtual void Write(byte[] buffer)
        {
            this.WriteBlock(buffer,0,buffer.Length);
        }
        /// <summary>
        /// Returns a copy of the contents only when the wrapped stream is a MemoryStream, otherwise
        /// null.
        /// </summary>
        public virtual byte[] ToArray2()
        {
            byte[] data=BaseStream is MemoryStream ? ((MemoryStream)BaseStream).ToArray() : null;
            return data;
        }
        /// <summary>
        /// BaseStream is a settable field, so this method checks it for null; the other members do
        /// not.
        /// </summary>
        public virtual void CloseStream()
        {
            if(BaseStream != null)
            {
                BaseStream.Close();
            }
        }
        public virtual void FlushStream()
        {
            BaseStream.Flush();
        }
        protected internal Stream BaseStream;
    }
    /// <summary>
    /// Encodes written bytes block by block into output. Input that does not complete a block waits
    /// in pending until a later write supplies more or FlushStream encodes it as a final partial
    /// block.
    /// </summary>
    internal class Base64EncodingStream2 :StreamAdapter
    {
        /// <summary>
        /// Single-byte writes are refused because encoding needs whole blocks; Write(string) and
        /// Write(byte[]) still reach WriteBlock.
        /// </summary>
        public override void Write(int value)
        {
            throw new IOException("Can't decode/encode single byte.");
        }
        public override void WriteBlock(byte[] buffer,int offset,int count)
        {
            if(buffer == null)
            {
                throw new NullReferenceException();
            }
            if(!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && offset + count >= 0))
            {
                throw new Exception();
            }
            if(count != 0)
            {
                // The codec counts pending and new bytes together. Example: 2 pending and count 5
                // give total 7; if GetEncodedLength returns 6, those 6 are encoded and 1 byte is
                // kept.
                int buffered=pending.GetCount();
                int total=buffered + count;
                int encodable=codec.GetEncodedLength(total);
                if(encodable > 0)
                {
                    // chunks joins the previously pending bytes with the new buffer from offset,
                    // so the codec reads them as one sequence; DequeueAll empties pending at this
                    // point.
                    this.chunks.SetChunks(pending.DequeueAll(),buffer,offset);
                    output.Write(codec.ReadFromSource(this.chunks,encodable));
                    if(encodable != total)
                    {
                        // The first unconsumed new byte sits at offset + encodable - buffered; in
                        // the example above that is offset + 4, leaving offset + 4 up to offset +
                        // 5 queued.
                        pending.Enqueue(buffer,offset + encodable - buffered,offset + count);
                    }
                }
                else
                {
                    // When no whole block is possible, all of the new input is queued unencoded.
                    pending.Enqueue(buffer,offset,offset + count);
                }
                // chunks is cleared on both branches, so every call starts with it reset.
                this.chunks.Clear();
            }
        }
        /// <summary>
        /// Encodes whatever remains as a final partial block into output, then flushes this
        /// adapter's own BaseStream; output itself is not flushed here.
        /// </summary>
        public override void FlushStream()
        {
            int buffered=pending.GetCount();
            if(buffered > 0)
            {
                this.chunks.SetData(pending.DequeueAll());
                output.Write(codec.ReadPartial(this.chunks,buffered));
                this.chunks.Clear();
            }
            base.FlushStream();
        }
        private readonly ByteQueue pending;
        private readonly ChunkedByteBuffer chunks;
        private readonly StreamAdapter output;
        private readonly Base64Codec codec;
    }
    /// <summary>
    /// Template for block codecs: the public Read methods wrap a ChunkedByteBuffer or array as a
    /// Func&lt;int,byte&gt; and hand it to ProduceFullBlocks or ProducePartialBlocks, while
    /// subclasses define block size, encoded length and the byte conversion itself.
    /// </summary>
    internal abstract class Base64Codec
    {
        public byte[] ReadFromSource(ChunkedByteBuffer source,int length)
        {
            Base64Codec.StreamByteReader reader=new Base64Codec.StreamByteReader();
            reader.Source=source;
            byte[] result=ProduceFullBlocks(new Func<int,byte>(reader.GetByte),length);
            return result;
        }
        public byte[] ReadFromArray(byte[] data,int length)
        {
            Base64Codec.ArrayByteReader reader=new Base64Codec.ArrayByteReader();
            reader.Data=data;
            byte[] result=ProduceFullBlocks(new Func<int,byte>(reader.GetByte),length);
            return result;
        }
        public virtual byte[] ReadPartial(ChunkedByteBuffer source,int length)
        {
            Base64Codec.StreamByteIndexer indexer=new Base64Codec.StreamByteIndexer();
            indexer.Source=source;
            byte[] result=ProducePartialBlocks(new Func<int,byte>(indexer.GetByte),length);
            return result;
        }
        public virtual byte[] ReadPartial(byte[] data,int length)
        {
            Base64Codec.ArrayByteIndexer indexer=new Base64Codec.ArrayByteIndexer();
            indexer.Data=data;
            byte[] result=ProducePartialBlocks(new Func<int,byte>(indexer.GetByte),length);
            return result;
        }
        protected Base64Codec()
        {}
        public abstract int GetEncodedLength(int length);
        protected internal abstract byte[] ProduceFullBlocks(Func<int,byte> getByte,int length);
        protected internal abstract byte[] ProducePartialBlocks(Func<int,byte> getByte,int length);
        public abstract int GetBlockSize();
        /// <summary>
        /// Row n of PaddingTable holds n copies of one filler byte, for n from 0 to 3, so a
        /// subclass can index the table by how many filler bytes it needs.
        /// </summary>
        static Base64Codec()
        {
            PaddingTable=new byte[][]{new byte[0],new byte[]{61},new byte[]{61,61},new byte[]{61,61,61}};
        }
        /// <summary>
        /// These four nested classes each hold one source so that their GetByte method can serve as
        /// the Func&lt;int,byte&gt; callback; each reader/indexer pair behaves identically.
        /// </summary>
        private sealed class StreamByteReader
        {
            public ChunkedByteBuffer Source;
            public StreamByteReader()
            {}
            public byte GetByte(int index)
            {
                byte value=this.Source.GetByte(index);
                return value;
            }
        }
        private sealed class ArrayByteReader
        {
            public byte[] Data;
            public ArrayByteReader()
            {}
            public byte GetByte(int index)
            {
                byte value=this.Data[index];
                return value;
            }
        }
        private sealed class StreamByteIndexer
        {
            public ChunkedByteBuffer Source;
            public StreamByteIndexer()
            {}
            public byte GetByte(int index)
            {
                byte value=Source.GetByte(index);
                return value;
            }
        }
        private sealed class ArrayByteIndexer
        {
            public byte[] Data;
            public ArrayByteIndexer()
            {}
            public byte GetByte(int index)
            {
                byte value=Data[index];
                return value;
            }
        }
        protected internal static byte[][] PaddingTable;
    }
    internal class VersionNumber :IComparable<VersionNumber>
    {
        public int CompareTo(VersionNumber other)
        {
            if(Major != other.Major)
            {
                return Major > other.Major ? 1 : -1;
            }
            if(this.Minor != other.Minor)
            {
                return this.Minor > other.Minor ? 1 : -1;
            }
            if(this.Build != other.Build)
            {
                return this.Build > other.Build ? 1 : -1;
            }
            if(this.Revision != other.Revision)
            {
                return this.Revision > other.Revision ? 1 : -1;
            }
            return 0;
        }
        public override string ToString()
        {
            TextBuilder builder=new TextBuilder().Md((object)Major).Md(".").Md((object)this.Minor);
            // A negative Build or Revision is left out of the text; with Build -1 and Revision 3
            // the result has three parts, the third being Revision.
            if(this.Build > -1)
            {
                builder.Md(".").Md((object)this.Build);
            }
            if(this.Revision > -1)
            {
                builder.Md(".").Md((object)this.Revision);
            }
            string text=builder.ToString();
            return text;
        }
        public readonly int Major;
        public readonly int Minor;
        public readonly int Build;
        public readonly int Revision;
    }
    /// <summary>
    /// First-in, first-out byte buffer used by the encoding and decoding streams to carry bytes
    /// between calls.
    /// </summary>
    internal class ByteQueue
    {
        /// <summary>
        /// end is exclusive, so start == end adds nothing; indexes outside data throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void Enqueue(byte[] data,int start,int end)
        {
            for(int index=start;index < end;index++)
            {
                queue.Enqueue(data[index]);
            }
        }
        public byte[] DequeueAll()
        {
            byte[] data=Dequeue(GetCount());
            return data;
        }
        public byte[] Dequeue(int count)
        {
            // Asking for more than is held throws before any byte is removed, so the Math.Min
            // below always equals count.
            if(count > GetCount())
            {
                throw new Exception();
            }
            byte[] data=new byte[Math.Min(count,GetCount())];
            for(int index=0;index < count;index++)
            {
                data[index]=queue.Dequeue();
            }
            return data;
        }
        /// <summary>
        /// Copies at most what is held and does not report how many bytes it copied, so callers
        /// size the request from GetCount first, as the decoding Read does.
        /// </summary>
        public void DequeueInto(byte[] buffer,int offset,int count)
        {
            int available=Math.Min(count,GetCount());
            for(int index=0;index < available;index++)
            {
                buffer[offset + index]=queue.Dequeue();
            }
        }
        public void Clear()
        {
            queue.Clear();
        }
        public int GetCount()
        {
            int count=queue.Count;
            return count;
        }
        private readonly Queue<byte> queue=new Queue<byte>(256);
    }
    /// <summary>
    /// Calls public methods on a target object by reflection through numbered slots. Bind must fill
    /// a slot before Invoke2 uses it; an unbound slot is null and makes the call fail with
    /// NullReferenceException.
    /// </summary>
    internal class MethodInvoker
    {
        protected internal object Invoke2(int index,params object[] args)
        {
            try
            {
                // Reflection wraps exceptions thrown by the called method in
                // TargetInvocationException; the catch rethrows the inner exception so callers see
                // the method's own error type.
                return this.methods[index].Invoke(this.target,args);
            }catch(System.Reflection.TargetInvocationException ex)
            {
                Exception inner=ex.InnerException;
                if(inner != null)
                {
                    throw inner;
                }
                throw;
            }
        }
        public MethodInvoker(object target,int count)
        {
            this.target=target;
            this.methods=new System.Reflection.MethodInfo[count];
        }
        public void Bind(int index,string name,params Type[] parameterTypes)
        {
            // Upper-cases the first letter, so "writeLog" is looked up as "WriteLog"; an empty
            // name is passed through unchanged.
            if(name.Length > 0)
            {
                name=char.ToUpper(name[0]) + name.Substring(1);
            }
            // GetMethod with a type array matches public methods whose parameter types match
            // exactly, and a missing method fails here at bind time, not at call time.
            System.Reflection.MethodInfo method=this.target.GetType().GetMethod(name,parameterTypes);
            if(method == null)
            {
                throw new Exception("Unable to find the method '" + name + "'.");
            }
            this.methods[index]=method;
        }
        public static Type StringType=typeof(string);
        public static Type IntType=typeof(int);
        private object target;
        private System.Reflection.MethodInfo[] methods;
    }
    /// <summary>
    /// Sends log calls to a target's public WriteLog(int, string) method; construction throws if
    /// the target has no such method.
    /// </summary>
    internal class LogWriter :MethodInvoker
    {
        public void Log(int level,string message)
        {
            object[] args=new object[2];
            args[0]=level;
            args[1]=message;
            Invoke2(MethodIndex,args);
        }
        public LogWriter(object target):base(target,1)
        {
            Type[] parameterTypes=new Type[2];
            parameterTypes[0]=MethodInvoker.IntType;
            parameterTypes[1]=MethodInvoker.StringType;
            Bind(MethodIndex,"writeLog",parameterTypes);
        }
        private static readonly int MethodIndex=0;
    }
    /// <summary>
    /// Do-nothing sink shared through one static instance: IsSupported always returns false,
    /// GetCount returns 0, and every logging method discards its input.
    /// </summary>
    internal class NullLogger :IOutputSink
    {
        public int GetCount()
        {
            return 0;
        }
        public bool IsSupported(int level,IChainBuilder builder)
        {
            return false;
        }
        public void Log(int level,IChainBuilder builder,string format,params object[] args)
        {}
        public void WriteBlock(int level,IChainBuilder builder,byte[] data,int offset,int count)
        {}
        public static NullLogger Instance()
        {
            NullLogger logger=instance;
            return logger;
        }
        private NullLogger()
        {}
        public void Log(int level,IChainBuilder builder,Exception exception)
        {}
        private static NullLogger instance=new NullLogger();
    }
    internal class EncodingInfo
    {
        public static EncodingInfo Utf8Fallback=new EncodingInfo("UTF-8");
        public static EncodingInfo Utf8Default=new EncodingInfo("UTF-8");
        public static EncodingInfo AsciiEncoding=new EncodingInfo("ASCII");
        public static EncodingInfo ShiftJisEncoding=new EncodingInfo("932");
        public EncodingInfo(string name)
        {
            this.encoding=ResolveEncoding(name);
        }
        /// <summary>
        /// Tries up to three routes: a numeric code page when the StringUtil2 checks on the name
        /// pass, otherwise the name resolved through uX with "UTF-8" as its default. If either
        /// throws, the uX route is retried, and if that throws too, Encoding.UTF8 is returned, so
        /// the method never returns null.
        /// </summary>
        public static Encoding ResolveEncoding(string name)
        {
            Encoding encoding=null;
            try
            {
                try
                {
                    if(!StringUtil2.CZ(name) && StringUtil2.Cb(name))
                    {
                        int codePage=StringUtil2.uB(name,-1);
                        encoding=Encoding.GetEncoding(codePage);
                    }
                    else
                    {
                        encoding=Encoding.GetEncoding(StringUtil2.uX(name,"UTF-8"));
                    }
                }catch(Exception)
                {
                    encoding=Encoding.GetEncoding(StringUtil2.uX(name,"UTF-8"));
                }
            }catch(Exception)
            {
                encoding=Encoding.UTF8;
            }
            return encoding;
        }
        public override string ToString()
        {
            // EncodingName is the display name, for example "Unicode (UTF-8)", not the name passed
            // in.
            string name=this.encoding.EncodingName;
            return name;
        }
        private Encoding encoding;
        public static EncodingInfo Utf8=new EncodingInfo("UTF-8");
    }
    /// <summary>
    /// Root of the expression tree. Flag bit 1 lets operators fall back to string comparison when
    /// operands are not numbers, and bit 2 makes value tokens evaluate to their raw text.
    /// </summary>
    internal abstract class ExpressionNode
    {
        protected internal ExpressionNode(int flags)
        {
            Flags=flags;
        }
        public static ExpressionNode Parse(string expression)
        {
            // Parses with flags 0, so the resulting tree allows no string operations and converts
            // value tokens to numbers.
            ExpressionNode node=ParseExpression(expression,0);
            return node;
        }
        public static ExpressionNode ParseExpression(string expression,int flags)
        {
            ExpressionNode result;
            // When CZ reports true for the expression, the result is null and no tokenizing
            // happens.
            if(StringUtil2.CZ(expression))
            {
                result=null;
            }
            else
            {
                int lastOperator=-1;
                ValueStack operands=new ValueStack();
                ValueStack operators=new ValueStack();
                // 100000 is a sentinel larger than every operator code; the final reduction loop
                // stops when PopInt returns it.
                operators.E((object)100000);
                ExpressionTokenizer tokenizer=new ExpressionTokenizer(expression,flags);
                int op=100000;
                int previousKind=-1;
                try
                {
                    while(tokenizer.HasInput())
                    {
                        string token=tokenizer.NextToken();
                        // Token kind 2 is a value, 3 a string literal and 1 an operator; any other
                        // kind throws with the tokenizer position.
                        switch(tokenizer.GetLastKind())
                        {
                            case 2:
                              operands.E(new ValueNode(tokenizer.GetPosition(),token,flags));
                              break;
                            case 3:
                              operands.E(new StringLiteralNode(tokenizer.GetPosition(),token,flags));
                              break;
                            case 1:
                              op=GetOperatorCode(token,previousKind,op);
                              // Operators are ranked by the tens digit of their code, lower
                              // meaning tighter. Pending operators of an equal or tighter group
                              // are applied first, giving left associativity. Example: "+" (41,
                              // limit 50) applies a pending "*" (31), while "*" (31, limit 40)
                              // leaves a pending "+" (41) waiting.
                              if(op > 10)
                              {
                                  int limit=(op / 10 + 1) * 10;
                                  // Unary codes 11 to 13 would give a limit of 20; it is lowered
                                  // to 10 so the loop applies nothing, and a prefix operator waits
                                  // for its operand.
                                  if(limit == 20)
                                  {
                                      limit=10;
                                  }
                                  int top;
                                  while((top=PopInt(operators)) < limit && top > 10)
                                  {
                                      ApplyOperator(operands,top,flags);
                                  }
                                  // The code that stopped the loop has already come off the stack,
                                  // so it is handed back before the new operator code is added.
                                  operators.E((object)top);
                                  operators.E((object)op);
                              }
                              else if(op == 1)
                              {
                                  operators.E((object)op);
                              }
                              else if(op == 2)
                              {
                                  // A ")" applies every operator code above 10 back to the
                                  // matching "(" code, which is consumed and not handed back.
                                  int top;
                                  while((top=PopInt(operators)) > 10)
                                  {
                                      lastOperator=top;
                                      ApplyOperator(operands,top,flags);
                                  }
                              }
                              break;
                            default:
                              throw new EvaluationException(tokenizer.GetPosition(),"Unknown token: " + token + ".");
                        }
                        previousKind=tokenizer.GetLastKind();
                    }
                    // At end of input every remaining operator code above the sentinel is applied,
                    // innermost first.
                    while((op=PopInt(operators)) < 100000)
                    {
                        lastOperator=op;
                        ApplyOperator(operands,op,flags);
                    }
                }catch(EvaluationException ex)
                {
                    // Errors raised without a position, such as those from GetOperatorCode and
                    // ApplyOperator, take the tokenizer's current position before being rethrown.
                    if(ex.GetPosition() == -1)
                    {
                        ex.SetPosition(tokenizer.GetPosition());
                    }
                    throw;
                }catch(Exception ex)
                {
                    throw new EvaluationException(tokenizer.GetPosition(),StringUtil2.xq(ex));
                }
                // Exactly one tree must remain; "1 2" leaves two operand nodes with no operator
                // between them and fails here.
                if(operands.U() != 1)
                {
                    throw new EvaluationException(-1,"Invalid expression");
                }
                result=(ExpressionNode)operands.F();
                // Records the last operator code applied by a ")" or by the final reduction;
                // EvaluateToString reads it to decide whether to print true or false.
                result.TokenIndex=lastOperator;
            }
            return result;
        }
        protected internal static bool IsNumber(object value)
        {
            bool isNumber=value is double || value is int;
            return isNumber;
        }
        protected internal static double ToDouble(object value)
        {
            double number;
            if(value is double)
            {
                number=(double)value;
            }
            else if(value is int)
            {
                number=Convert.ToDouble(value);
            }
            else
            {
                number=double.NaN;
            }
            return number;
        }
        public string EvaluateToString(string[] parameters)
        {
            object value=Evaluate(parameters);
            string text;
            // "#Error!" is the evaluators' failure value and is turned into an exception here.
            if(value.Equals("#Error!"))
            {
                throw new EvaluationException(this.GetPosition(),"Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
            }
            if(AllowsStringComparison() && !IsNumber(value))
            {
                text=value.ToString();
            }
            else
            {
                double number=ToDouble(value);
                // These codes are the comparison, logical, "!" and pattern operators, whose
                // numeric results are 1 or 0.
                bool isComparison=this.TokenIndex == 51 || this.TokenIndex == 52 || this.TokenIndex == 53 || this.TokenIndex == 54 || this.TokenIndex == 61 || this.TokenIndex == 62 || this.TokenIndex == 101 || this.TokenIndex == 111 || this.TokenIndex == 12 || this.TokenIndex == 63 || this.TokenIndex == 64;
                if(IsNumber(value) && isComparison)
                {
                    // Example: "3 < 5" has TokenIndex 51 and evaluates to 1, so the text is
                    // "true"; "2 + 3" has TokenIndex 41 and goes through Cl instead.
                    text=number > 0d ? "true" : "false";
                }
                else
                {
                    text=StringUtil2.Cl(number);
                }
            }
            return text;
        }
        protected internal bool AllowsStringComparison()
        {
            bool allowed=(Flags & 1) == 1;
            return allowed;
        }
        protected internal bool RequiresNumericOperands()
        {
            bool required=(Flags & 2) == 2;
            return required;
        }
        public abstract int GetPosition();
        protected internal abstract object Evaluate(string[] parameters);
        private static int PopInt(ValueStack stack)
        {
            // The cast throws InvalidCastException if anything other than an int comes back;
            // ParseExpression wraps that in an EvaluationException.
            int value=(int)stack.F();
            return value;
        }
        private static int GetOperatorCode(string token,int previousKind,int previousOperator)
        {
            switch(token)
            {
                case "(":
                  return 1;
                case ")":
                  return 2;
                case "-":
                case "−":
                  // A minus after an operand or right after ")" is binary subtraction (42);
                  // otherwise it is unary negation (11). The second check uses the previous
                  // operator code, so "(-" yields 11 at the start of a group.
                  return previousKind == 2 || previousOperator == 2 ? 42 : 11;
                case "!":
                  return 12;
                case "~":
                  return 13;
                case "**":
                  return 21;
                case "*":
                  return 31;
                case "/":
                  return 32;
                case "%":
                  return 33;
                case "\\":
                  return 34;
                case "+":
                  return 41;
                case "<":
                  return 51;
                case "<=":
                  return 52;
                case ">=":
                  return 53;
                case ">":
                  return 54;
                case "==":
                  return 61;
                case "!=":
                  return 62;
                case "=~":
                  return 63;
                case "=#":
                  return 64;
                case "&":
                  return 71;
                case "^":
                  return 81;
                case "|":
                  return 91;
                case "&&":
                  return 101;
                case "||":
                  return 111;
                default:
                  throw new EvaluationException(-1,"Cannot parse operator: " + token + ".");
            }
        }
        private static string GetOperatorSymbol(int op)
        {
            switch(op)
            {
                case 1:
                  return "(";
                case 2:
                  return ")";
                case 11:
                  return "-";
                case 12:
                  return "!";
                case 13:
                  return "~";
                case 21:
                  return "**";
                case 31:
                  return "*";
                case 32:
                  return "/";
                case 33:
                  return "%";
                case 34:
                  return "\\";
                case 41:
                  return "+";
                case 42:
                  return "-";
                case 51:
                  return "<";
                case 52:
                  return "<=";
                case 53:
                  return ">=";
                case 54:
                  return ">";
                case 61:
                  return "==";
                case 62:
                  return "!=";
                case 63:
                  return "=~";
                case 64:
                  return "=#";
                case 71:
                  return "&";
                case 81:
                  return "^";
                case 91:
                  return "|";
                case 101:
                  return "&&";
                case 111:
                  return "||";
                default:
                  throw new EvaluationException(-1,"Unknown operator index.");
            }
        }
        private static void ApplyOperator(ValueStack operands,int op,int flags)
        {
            // The first node taken is the right operand, because operands are added left to right.
            if(operands.U() < 1)
            {
                throw new EvaluationException(-1,"Missing operands for " + GetOperatorSymbol(op) + ".");
            }
            ExpressionNode right=(ExpressionNode)operands.F();
            if(op == 11 || op == 12 || op == 13)
            {
                operands.E((object)new UnaryNode(op,right,flags));
            }
            else
            {
                if(operands.U() < 1)
                {
                    throw new EvaluationException(-1,"Missing operands for " + GetOperatorSymbol(op) + ".");
                }
                ExpressionNode left=(ExpressionNode)operands.F();
                // BinaryNode's constructor takes the right operand before the left, matching the
                // order the nodes are taken here.
                operands.E((object)new BinaryNode(op,right,left,flags));
            }
        }
        /// <summary>
        /// Stays -1 on every node except the root returned by ParseExpression.
        /// </summary>
        internal int TokenIndex=-1;
        protected internal int Flags=0;
    }
    internal sealed class ValueNode :ExpressionNode
    {
        internal int Index;
        public ValueNode(int index,string text,int flags):base(flags)
        {
            Index=index;
            this.text=text;
        }
        protected internal override object Evaluate(string[] parameters)
        {
            object result;
            try
            {
                if(text.StartsWith("@p"))
                {
                    string indexText=StringHelper.N(text,2);
                    int parameterIndex=StringUtil2.uB(indexText,-1) - 1;
                    // An index outside the parameters array skips this block, and the "@p" token
                    // text itself is then converted like any other value.
                    if(parameters != null && parameters.Length > parameterIndex && parameterIndex > -1)
                    {
                        string parameter=parameters[parameterIndex];
                        try
                        {
                            // An unquoted parameter is tried with ua first; any exception there is
                            // swallowed and the parameter comes back through Unquote as a string
                            // instead.
                            if(!StringUtil2.CZ(parameter) && !RequiresNumericOperands() && !IsQuoted(parameter))
                            {
                                return StringUtil2.ua(parameter,0d);
                            }
                        }catch(Exception)
                        {}
                        return Unquote(parameter);
                    }
                }
                // With flag bit 2 set the token text is returned as a string; BinaryNode sets that
                // bit on both operands of "=~" and "=#".
                if(RequiresNumericOperands())
                {
                    return text;
                }
                result=StringUtil2.ug(text,0d);
            }catch(Exception ex)
            {
                // Any failure in conversion becomes an EvaluationException carrying this token's
                // position and the original exception.
                throw new EvaluationException(Index,"Unable to convert the value [" + text + "] to a double.",ex);
            }
            return result;
        }
        public override int GetPosition()
        {
            return Index;
        }
        private static bool IsQuoted(string value)
        {
            // A value counts as quoted only when it starts and ends with the same quote mark and
            // has at least two characters, so "'" alone or "'a\"" do not count.
            bool quoted=!StringUtil2.CZ(value) && (value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2 || value.StartsWith("\"") && value.EndsWith("\"") && value.Length >= 2);
            return quoted;
        }
        private static string Unquote(string value)
        {
            string result;
            if(IsQuoted(value))
            {
                // Only quoted values go through Y; any other value is returned unchanged.
                result=StringHelper.Y(value,1,value.Length - 1);
            }
            else
            {
                result=value;
            }
            return result;
        }
        private string text;
    }
    /// <summary>
    /// A leaf holding a literal string; it ignores the parameters and returns the stored text each
    /// time.
    /// </summary>
    internal sealed class StringLiteralNode :ExpressionNode
    {
        internal int Index;
        public StringLiteralNode(int index,string value,int flags):base(flags)
        {
            Index=index;
            this.value=value;
        }
        protected internal override object Evaluate(string[] parameters)
        {
            object result=this.value;
            return result;
        }
        public override int GetPosition()
        {
            return Index;
        }
        private string value;
    }
    internal sealed class UnaryNode :ExpressionNode
    {
        public UnaryNode(int op,ExpressionNode operand,int flags):base(flags)
        {
            this.op=op;
            this.operand=operand;
        }
        protected internal override object Evaluate(string[] parameters)
        {
            object value=operand.Evaluate(parameters);
            // Stays "#Error!" when no case applies, such as "~" or "-" applied to text.
            object result="#Error!";
            if(ExpressionNode.IsNumber(value))
            {
                double number=ExpressionNode.ToDouble(value);
                switch(op)
                {
                    case 11:
                      result=0d - number;
                      break;
                    case 12:
                      // Positive means true, so 0 and -2 give 1, and 0.5 gives 0.
                      result=number > 0d ? 0 : 1;
                      break;
                    case 13:
                      // Truncates toward zero before complementing: 5.7 becomes 5, then -6.
                      int bits=(int)number;
                      result=~bits;
                      break;
                }
            }
            else if(op == 12 && AllowsStringComparison() && value != null)
            {
                if(StringUtil2.um((string)value,"true"))
                {
                    result=false;
                }
                else if(StringUtil2.um((string)value,"false"))
                {
                    result=true;
                }
            }
            return result;
        }
        public override int GetPosition()
        {
            // Position comes from the operand, so it points at the leaf beneath the operator.
            int position=operand.GetPosition();
            return position;
        }
        private int op;
        private ExpressionNode operand;
    }
    /// <summary>
    /// Applies one binary operator: numeric arithmetic and comparisons when both sides are numbers,
    /// string operations when flag bit 1 allows them, and "#Error!" otherwise.
    /// </summary>
    internal sealed class BinaryNode :ExpressionNode
    {
        public BinaryNode(int op,ExpressionNode right,ExpressionNode left,int flags):base(flags)
        {
            this.right=right;
            this.left=left;
            this.op=op;
        }
        protected internal override object Evaluate(string[] parameters)
        {
            object result;
            if(op == 63 || op == 64)
            {
                // The bit 2 change stays on the child nodes after this call and affects later
                // evaluations of those nodes.
                right.Flags|=2;
                left.Flags|=2;
            }
            // The right operand is evaluated before the left.
            object rightValue=right.Evaluate(parameters);
            object leftValue=left.Evaluate(parameters);
            if(ExpressionNode.IsNumber(rightValue) && ExpressionNode.IsNumber(leftValue))
            {
                result=EvaluateNumbers(ExpressionNode.ToDouble(rightValue),ExpressionNode.ToDouble(leftValue));
            }
            else if(!AllowsStringComparison())
            {
                result="#Error!";
            }
            else
            {
                // Number operands become text through Cl, so 5 compared with "a" is compared as
                // strings.
                result=EvaluateStrings(ExpressionNode.IsNumber(rightValue) ? StringUtil2.Cl(ExpressionNode.ToDouble(rightValue)) : rightValue.ToString(),ExpressionNode.IsNumber(leftValue) ? StringUtil2.Cl(ExpressionNode.ToDouble(leftValue)) : leftValue.ToString());
            }
            return result;
        }
        private object EvaluateStrings(string right,string left)
        {
            object result;
            switch(op)
            {
                case 41:
                  result=left + right;
                  break;
                case 51:
                  // String.CompareTo uses the current culture, so ordering of text can vary with
                  // culture. Results are the ints 1 or 0, not bools.
                  result=left.CompareTo(right) < 0 ? 1 : 0;
                  break;
                case 52:
                  result=left.CompareTo(right) > 0 ? 0 : 1;
                  break;
                case 53:
                  result=left.CompareTo(right) < 0 ? 0 : 1;
                  break;
                case 54:
                  result=left.CompareTo(right) > 0 ? 1 : 0;
                  break;
                case 61:
                  result=left.Equals(right) ? 1 : 0;
                  break;
                case 62:
                  result=left.Equals(right) ? 0 : 1;
                  break;
                case 63:
                  // The left text is matched against the right with PatternMatcher3.I.
                  result=PatternMatcher3.I(left,right) ? 1 : 0;
                  break;
                case 64:
                  // The right text is compiled as a regular expression on every evaluation; an
                  // invalid pattern throws ArgumentException.
                  result=new Regex(right).Match(left).Success ? 1 : 0;
                  break;
                case 101:
                  try
                  {
                      result=StringUtil2.uD(left,false) && StringUtil2.uD(right,false) ? 1 : 0;
                  }catch(Exception)
                  {
                      // When uD throws, "&&" gives 1 unless CZ holds for either side, and "||"
                      // below gives 0 only when CZ holds for both.
                      result=StringUtil2.CZ(left) || StringUtil2.CZ(right) ? 0 : 1;
                  }
                  break;
                case 111:
                  try
                  {
                      result=StringUtil2.uD(left,false) || StringUtil2.uD(right,false) ? 1 : 0;
                  }catch(Exception)
                  {
                      result=StringUtil2.CZ(left) && StringUtil2.CZ(right) ? 0 : 1;
                  }
                  break;
                default:
                  result="#Error!";
                  break;
            }
            return result;
        }
        private object EvaluateNumbers(double right,double left)
        {
            object result;
            switch(op)
            {
                case 21:
                  result=Math.Pow(left,right);
                  break;
                case 31:
                  result=left * right;
                  break;
                case 32:
                  // Double division does not throw; dividing by zero yields infinity or NaN.
                  result=left / right;
                  break;
                case 33:
                  // The remainder takes the sign of the left operand: -7 % 3 gives -1.
                  result=left % right;
                  break;
                case 34:
                  // Truncates toward zero: 7 \ 2 gives 3 and -7 \ 2 gives -3.
                  result=(int)(left / right);
                  break;
                case 41:
                  result=left + right;
                  break;
                case 42:
                  result=left - right;
                  break;
                case 51:
                  result=left < right ? 1 : 0;
                  break;
                case 52:
                  result=left <= right ? 1 : 0;
                  break;
                case 53:
                  result=left >= right ? 1 : 0;
                  break;
                case 54:
                  result=left > right ? 1 : 0;
                  break;
                case 61:
                  result=left == right ? 1 : 0;
                  break;
                case 62:
                  result=left == right ? 0 : 1;
                  break;
                case 71:
                  // Bitwise operators truncate both sides to int first: 6.9 & 3 becomes 6 & 3,
                  // which is 2.
                  result=(int)left & (int)right;
                  break;
                case 81:
                  result=(int)left ^ (int)right;
                  break;
                case 91:
                  result=(int)left | (int)right;
                  break;
                case 101:
                  // Only positive values count as true, so -1 && 1 gives 0.
                  result=left > 0d && right > 0d ? 1 : 0;
                  break;
                case 111:
                  result=left > 0d || right > 0d ? 1 : 0;
                  break;
                default:
                  result="#Error!";
                  break;
            }
            return result;
        }
        public override int GetPosition()
        {
            // Position comes from the left operand, the first token of the expression part.
            int position=left.GetPosition();
            return position;
        }
        private int op;
        private ExpressionNode right;
        private ExpressionNode left;
    }
}
