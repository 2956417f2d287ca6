/*
 * Keeps per-codec working state: a byte-array holder with a read offset, and a CodecState that
 * pairs two private first-in-first-out lists, one of integer codes and one of TlsBuffer items,
 * with stream references and many plain settings fields. Adds and removals on either list run
 * under a monitor lock on the CodecState instance, while peeks, counts and HasCode read without
 * it. Callers read the front entry with PeekItem or DequeueCode, then remove it with the matching
 * Drop method. CloseStreams releases Input and Output and clears both references.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using System.Management;
using System.Transactions;
using System.Xml.Serialization;
using System.ComponentModel;
namespace QueryRewriting
{
    /// <summary>
    /// Wraps a byte array with a position into it; Offset is a 64-bit count, so it can exceed int
    /// range.
    /// </summary>
    internal sealed class ChunkBuffer
    {
        public byte[] Data = null;

        public long Offset = 0;

        /// <summary>
        /// Keeps the caller's array reference rather than a copy, so later writes by the caller are
        /// visible here.
        /// </summary>
        internal ChunkBuffer(byte[] data)
        {
            Data = data;
        }
    }
}
namespace QueryRewriting
{
    internal sealed class CodecState
    {
        public bool HasCode(int code)
        {
            bool found = codes.Contains(code);
            return found;
        }

        /// <summary>
        /// Hands the item and the items list to PacketFactory.p inside the lock, so concurrent
        /// enqueues and drops on this instance are serialized.
        /// </summary>
        public void EnqueueItem(TlsBuffer item)
        {
            bool lockTaken = false;
            CodecState self = default(CodecState);
            try
            {
                // Assigning self in the Enter call keeps the object that was locked, so the
                // finally block exits that same object.
                System.Threading.Monitor.Enter(self = this, ref lockTaken);
                PacketFactory.p(item, items);
            }
            finally
            {
                // Exit runs only when Enter set lockTaken to true; calling Exit on a monitor that
                // was never entered would throw.
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(self);
                }
            }
        }

        /// <summary>
        /// Reads index 0 without locking and without removing it, so callers should check ItemCount
        /// first and then call DropItem to consume it.
        /// </summary>
        public TlsBuffer PeekItem()
        {
            TlsBuffer first = (TlsBuffer)items[0];
            return first;
        }

        /// <summary>
        /// Removes the front entry, the same one PeekItem returned unless another thread dropped it
        /// in between.
        /// </summary>
        public void DropItem()
        {
            bool lockTaken = false;
            CodecState self = default(CodecState);
            try
            {
                System.Threading.Monitor.Enter(self = this, ref lockTaken);
                items.RemoveAt(0);
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(self);
                }
            }
        }

        public int ItemCount()
        {
            int count = items.Count;
            return count;
        }

        public void EnqueueCode(int code)
        {
            bool lockTaken = false;
            CodecState self = default(CodecState);
            try
            {
                System.Threading.Monitor.Enter(self = this, ref lockTaken);
                codes.Add(code);
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(self);
                }
            }
        }

        /// <summary>
        /// Despite its name, this only reads the front code; DropCode must be called to remove it.
        /// </summary>
        public int DequeueCode()
        {
            int first = (int)codes[0];
            return first;
        }

        public void DropCode()
        {
            bool lockTaken = false;
            CodecState self = default(CodecState);
            try
            {
                System.Threading.Monitor.Enter(self = this, ref lockTaken);
                codes.RemoveAt(0);
            }
            finally
            {
                bool notTaken = !lockTaken;
                if (!notTaken)
                {
                    System.Threading.Monitor.Exit(self);
                }
            }
        }

        /// <summary>
        /// Count is read without the lock, so it may change right after it returns.
        /// </summary>
        public int CodeCount()
        {
            int count = codes.Count;
            return count;
        }

        /// <summary>
        /// Each IOException is caught and stored, so one failing call neither stops the rest of the
        /// cleanup nor leaves a reference set.
        /// </summary>
        public void CloseStreams()
        {
            System.IO.IOException lastError;
            bool skip = Input == null;
            if (!skip)
            {
                try
                {
                    Input.oDg();
                }
                catch (System.IO.IOException error)
                {
                    lastError = error;
                }
                // With FlushOnClose false, Input gets only the oDg call and Output gets no call
                // before both are cleared.
                skip = !FlushOnClose;
                if (!skip)
                {
                    try
                    {
                        Input.oDX();
                    }
                    catch (System.IO.IOException error)
                    {
                        lastError = error;
                    }
                }
                // Clearing the reference makes a second CloseStreams call skip this stream.
                Input = null;
            }
            skip = Output == null;
            if (!skip)
            {
                skip = !FlushOnClose;
                if (!skip)
                {
                    try
                    {
                        Output.oDX();
                    }
                    catch (System.IO.IOException error)
                    {
                        lastError = error;
                    }
                }
                Output = null;
            }
        }

        public int MatchCount = 0;
        public int Mode = 0;
        public string Comment = "";
        public string FileName = "";
        public byte[] Header = null;
        public int Flags = 0;
        public long UncompressedSize = 0;
        public long CompressedSize = 0;
        public long StartOffset = 0;
        public long EndOffset = 0;
        public int Version = 0;
        public int Method = 0;
        public byte[] Extra = null;
        /// <summary>
        /// Defaults to true, so CloseStreams calls oDX on both streams unless a caller turns this
        /// off.
        /// </summary>
        public bool FlushOnClose = true;
        public bool IsEncrypted = false;
        public bool HasCrc = false;
        public bool IsValid = true;
        public bool IsDirectory = false;
        public bool IsSplit = false;
        public bool IsLast = false;
        public bool IsFinal = false;
        public bool IsStreaming = false;
        public int MinimumMatch = 3;
        public int Attempts = 0;
        public int Threshold = 8;
        public int Retries = 0;
        public int Index = 0;
        public int Depth = 0;
        public long Limit = 0;
        public long Total = 0;
        public string Label = "";
        public string Owner = "";
        public string Path = "";
        public string Hint = "";
        public string Description = "";
        public string Title = "";
        public IDataStream Input = null;
        public IDataStream Output = null;
        public byte[] InputBuffer = null;
        public byte[] OutputBuffer = null;
        public byte[] Scratch = null;
        public ByteCounter Dictionary = null;
        public FileAttributes Encoder = null;
        public EntryList Pending = new EntryList();
        public PgpException Trailer = null;
        /// <summary>
        /// Both lists start empty and are created per instance; Pending is a separate list that
        /// none of the methods here touch.
        /// </summary>
        private EntryList codes = new EntryList();
        private EntryList items = new EntryList();

        public CodecState()
        {
        }
    }
}
