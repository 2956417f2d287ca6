/*
 * Adapts a NativeBuffer to the ICompressionCore members, forwarding each public method to exactly
 * one NativeBuffer member. The Set* methods go to an optional BufferSink instead. The constructor
 * creates the buffer, makes three initial calls on it with empty strings, and discards any
 * EdiException. After that, every write, stream and control method turns an EdiException into a
 * ClientException. ReadString, ReadToken, ReadHeader, ReadBytes and IsReady return the buffer's
 * value with no translation. The buffer belongs to this instance and is released by Dispose, after
 * which there is nothing left to forward to.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Archiving
{
    internal class DataChannel : BufferBase, ICompressionCore, System.IDisposable
    {
        /// <summary>
        /// Chains to the two-argument constructor with no sink and no owner, so this instance
        /// becomes the buffer's owner and the Set* forwarders do nothing.
        /// </summary>
        public DataChannel() : 
                this(((BufferSink)(null)))
        {
        }
        
        public DataChannel(BufferSink sink) : 
                this(sink, ((object)(null)))
        {
        }
        
        /// <summary>
        /// Set once in the constructor and cleared by Dispose. Every read, write and control method
        /// dereferences it, so it must be non-null for them to work.
        /// </summary>
        private NativeBuffer buffer = ((NativeBuffer)(null));

        /// <summary>
        /// Optional receiver for the Set* calls; while it is null those calls are dropped without
        /// any error.
        /// </summary>
        private BufferSink sink = ((BufferSink)(null));

        /// <summary>
        /// When owner is null this instance is passed as the NativeBuffer owner; for example, new
        /// DataChannel(sink) makes the channel its own owner.
        /// </summary>
        public DataChannel(BufferSink sink, object owner)
        {
            this.sink = sink;
            // An EdiException from the buffer's creation or from the three calls is discarded, so
            // construction never fails on it. If the NativeBuffer constructor itself threw, buffer
            // stays null.
            try
            {
                buffer = new NativeBuffer(this, ((owner == null) ? this : owner));
                // Calls dQB, H and A with empty strings in this order. WriteString, WriteLine and
                // WriteName later call these same members with caller values.
                buffer.dQB("");
                buffer.H("");
                buffer.A("");
            }
            catch (EdiException)
            {
            }
        }
        
        public void Dispose()
        {
            // The null check makes a second Dispose a no-op, and clearing the field stops the same
            // buffer from being disposed twice.
            bool isNull = (buffer == null);
            if ((isNull != true))
            {
                buffer.Dispose();
                buffer = ((NativeBuffer)(null));
            }
        }
        
        /// <summary>
        /// Has no try block, so an EdiException from FV reaches the caller unwrapped, unlike in the
        /// write methods.
        /// </summary>
        public virtual string ReadString()
        {
            string value = buffer.FV();
            return value;
        }
        
        public virtual void WriteString(string value)
        {
            // Every write below has this shape: the EdiException is passed into the new
            // ClientException, so callers deal with one exception type and can still reach the
            // original.
            try
            {
                buffer.dQB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteBytes(byte[] data)
        {
            try
            {
                buffer.U(data);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Passes data, offset and length to ByteConverter.BQ and hands its result to U, the member
        /// WriteBytes uses for a whole array.
        /// </summary>
        public virtual void WriteBytesRange(byte[] data, int offset, int length)
        {
            try
            {
                buffer.U(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Converts the string with TextCodec2.V, using buffer.ov() as the second argument, and
        /// feeds the result to U just as WriteBytes does.
        /// </summary>
        public virtual void WriteEncodedString(string value)
        {
            try
            {
                buffer.U(TextCodec2.V(value, buffer.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string ReadToken()
        {
            string value = buffer.dTp();
            return value;
        }
        
        public virtual void WriteLine(string value)
        {
            try
            {
                buffer.H(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string ReadHeader()
        {
            string value = buffer.dTF();
            return value;
        }
        
        public virtual void WriteName(string value)
        {
            try
            {
                buffer.A(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual byte[] ReadBytes()
        {
            byte[] value = buffer.dTo();
            return value;
        }
        
        /// <summary>
        /// Targets M instead of U; WriteBufferRange and WriteEncodedBuffer mirror WriteBytesRange
        /// and WriteEncodedString for this member.
        /// </summary>
        public virtual void WriteBuffer(byte[] data)
        {
            try
            {
                buffer.M(data);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteBufferRange(byte[] data, int offset, int length)
        {
            try
            {
                buffer.M(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void WriteEncodedBuffer(string value)
        {
            try
            {
                buffer.M(TextCodec2.V(value, buffer.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual bool IsReady()
        {
            bool value = buffer.dli();
            return value;
        }

        public virtual void Flush()
        {
            try
            {
                buffer.dRB();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Commit()
        {
            try
            {
                buffer.dTz();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Rewind()
        {
            try
            {
                buffer.dTv();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Unlike the plain reads, this returns from inside the try, so an EdiException from ddB is
        /// wrapped.
        /// </summary>
        public virtual string Transform(string value)
        {
            try
            {
                return buffer.ddB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Skip()
        {
            try
            {
                buffer.dld();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Rollback()
        {
            try
            {
                buffer.dlm();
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
                buffer.dlW();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void Synchronize()
        {
            try
            {
                buffer.dlg();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The Stream is cast to NativeStream before dQT; AppendStream and CopyStream do the same.
        /// Only EdiException is translated, so any other exception, including one from the cast,
        /// reaches the caller unchanged.
        /// </summary>
        public virtual void WriteStream(System.IO.Stream stream)
        {
            try
            {
                buffer.dQT(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AppendStream(System.IO.Stream stream)
        {
            try
            {
                buffer.dQl(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void CopyStream(System.IO.Stream stream)
        {
            try
            {
                buffer.b(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards only when a sink was supplied; without one the call has no effect and raises
        /// nothing. SetMode, SetDetails, SetNames and SetPayload follow the same rule.
        /// </summary>
        public virtual void SetFlags(int index, bool[] flags)
        {
            bool isNull = (this.sink == null);
            if ((isNull != true))
            {
                this.sink.C(index, flags);
            }
        }

        public virtual void SetMode(int mode)
        {
            bool isNull = (this.sink == null);
            if ((isNull != true))
            {
                this.sink.D(mode);
            }
        }

        public virtual void SetDetails(string name, int index, int count, string text, bool[] flags)
        {
            bool isNull = (this.sink == null);
            if ((isNull != true))
            {
                this.sink.V(name, index, count, text, flags);
            }
        }

        public virtual void SetNames(string[] names, bool[] flags)
        {
            bool isNull = (this.sink == null);
            if ((isNull != true))
            {
                this.sink.e(names, flags);
            }
        }

        public virtual void SetPayload(byte[] data, string name, long size, int mode)
        {
            bool isNull = (this.sink == null);
            if ((isNull != true))
            {
                this.sink.l(data, name, size, mode);
            }
        }
    }
}
