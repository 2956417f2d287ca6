/*
 * Buffers bytes received on a socket in a ring buffer and hands them to a subclass in pieces: one
 * line at a time, up to a configurable delimiter, or in blocks capped by a size limit. Incoming
 * bytes are placed at writePos, either by ReadBuffer or by a subclass that then calls CommitWrite,
 * and each arrival runs ProcessBuffer, which cuts pieces between readPos and scanPos and passes
 * each one to SetBytesFlag. Outgoing data goes through WriteInternal, either to SendRaw or to an
 * attached ISecureStream handler, which can also take over incoming bytes. connectionState (0, 1
 * or 2) controls the wait in SetFlags and the teardown through ResetState once a closing
 * connection's buffer is empty. The lock object abd guards most of the shared state, and the hooks
 * OnConnect, OnClosed, ClearFlags and SendRaw throw unless a subclass overrides them.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Management;

namespace SapConnector
{
    /// <summary>
    /// Abstract base that needs a subclass to supply the socket hooks at the end of the class.
    /// activeSocket starts as null, and every "connected" check in this class tests it.
    /// </summary>
    abstract class BufferedConnection : EmptyBuffers, IBufferStream
    {
        /// <summary>
        /// 0 after SetFlags(true, true) and 1 after SetFlags(true, false). With 0, SetFlags waits
        /// for the connection, ShutdownSocket calls BufferCopier.M, and HandleError records the
        /// first error on the owner.
        /// </summary>
        private int closeMode = 0;
        private bool flagged = false;
        protected IMessagePump owner = null;
        protected Socket activeSocket = null;
        protected Socket socket = null;
        /// <summary>
        /// One-shot permission for WriteInternal to go ahead even when the caller asks not to
        /// block. It is cleared by each write and by each SetFlags connect.
        /// </summary>
        protected bool skipBlock = false;
        protected bool defaultBlocking = true;
        /// <summary>
        /// Index stored by CopyBuffer and used later by WriteBuffer; GetStateCode returns it.
        /// </summary>
        protected int lastCount = 0;
        /// <summary>
        /// Despite its name, this gates delivery of received data: while it is false, ProcessBuffer
        /// stops before handing out any piece, and the setters skip reprocessing.
        /// </summary>
        protected bool writeEnabled = true;
        /// <summary>
        /// The ring holds 65537 bytes, and one slot is always left empty so that readPos ==
        /// writePos means empty. At most 65536 bytes can therefore be buffered.
        /// </summary>
        protected byte[] receiveBuffer = null;
        /// <summary>
        /// Start of the data not yet delivered. Each delivered piece moves it up to scanPos.
        /// </summary>
        protected int readPos = 0;
        /// <summary>
        /// How far the current search for a line end, delimiter or block boundary has gone. It
        /// stays between readPos and writePos.
        /// </summary>
        protected int scanPos = 0;
        /// <summary>
        /// Next free slot. Incoming bytes are written here and the index then wraps forward.
        /// </summary>
        protected int writePos = 0;
        /// <summary>
        /// 0 means not connected, and ProcessBuffer(true) then does nothing. 1 means connected:
        /// IsConnected is true and ClearFlags runs after each processing pass. 2 means closing:
        /// leftover undeliverable bytes are discarded and ResetState runs once the ring is empty.
        /// </summary>
        protected int connectionState = 0;
        /// <summary>
        /// Set by every CommitWrite that has a positive count. SetHandler reads it to decide
        /// whether the handler must first consume bytes already placed in the ring.
        /// </summary>
        protected bool wroteData = false;
        protected bool reconnectAllowed = false;
        protected Thread worker = null;
        protected RfcException2 pendingError = null;
        protected bool isPaused = false;
        protected bool pauseRequested = false;
        /// <summary>
        /// When this and reconnectAllowed are both true, ProcessBuffer skips its delivery loop but
        /// still runs its closing and ClearFlags checks.
        /// </summary>
        protected bool flushing = false;
        protected bool isActive = true;
        private bool boolValue = false;
        private bool counted = false;
        /// <summary>
        /// True means ProcessBuffer splits data at CR or LF bytes through ReadLine before any
        /// delimiter or block rules apply.
        /// </summary>
        private bool lineMode = false;
        /// <summary>
        /// Default cap, in bytes, for a piece that has no delimiter. SetCount clamps it to 65536,
        /// the largest amount the ring can hold.
        /// </summary>
        private int blockSize = 2048;
        /// <summary>
        /// Extra cap applied only when it is above zero. The smaller of this and blockSize wins.
        /// </summary>
        private int maxBlockSize = 0;
        /// <summary>
        /// The CR (13) or LF (10) byte that ended the last line, or -1. It lets the next pass skip
        /// the LF of a CR LF pair.
        /// </summary>
        private int lastLineEnd = -1;
        /// <summary>
        /// Bytes counted in the current rate window. GetTransferRate clears it when the window is
        /// older than 60000 ticks of ArrayHelper.f.
        /// </summary>
        protected long bytesInSample = 0;
        /// <summary>
        /// Rate ceiling used by WaitForDelay; a value of zero or below turns throttling off.
        /// </summary>
        private long rateLimit = 0;
        private long rateStart = 0;
        protected long sampleStart = 0;
        /// <summary>
        /// Re-entrancy guard for ProcessBuffer. A nested call signals through BufferCopier.M
        /// instead of delivering data.
        /// </summary>
        private bool inProcess = false;
        /// <summary>
        /// Delimiter for ReadUntilDelimiter. An empty array turns delimiter mode off and lets
        /// ReadAvailable return partial blocks.
        /// </summary>
        private byte[] delimiter = EmptyBuffers.L;
        private bool keyed = false;
        private bool releaseHandler = false;
        /// <summary>
        /// While a handler is attached, true means the next CommitWrite hands the handler bytes
        /// that are already in receiveBuffer at writePos, rather than bytes in overflowBuffer.
        /// </summary>
        protected bool needsCopy = false;
        /// <summary>
        /// Set when a handler is detached. The next CommitWrite then moves any bytes in
        /// overflowBuffer into the ring and clears all handler state.
        /// </summary>
        protected bool hasOverflow = false;
        /// <summary>
        /// When set, it receives all outgoing writes, and incoming bytes go to it instead of into
        /// the ring.
        /// </summary>
        protected ISecureStream readHandler = null;
        protected byte[] overflowBuffer = null;

        /// <summary>
        /// Allocates the receive ring. The socket is stored in socket, not in activeSocket.
        /// </summary>
        public BufferedConnection(IMessagePump pump, Socket clientSocket, object state)
            : base(state)
        {
            owner = pump;
            socket = clientSocket;
            receiveBuffer = new byte[65537];
        }

        /// <summary>
        /// Disconnects first through SetFlags(false, false), which resets state only if
        /// activeSocket is set. It then clears activeSocket and adopts the new socket object.
        /// </summary>
        public void SetObjectValue(object value)
        {
            SetFlags(false, false);
            activeSocket = null;
            socket = ((Socket)value);
        }

        public object GetObjectValue()
        {
            object value = activeSocket;
            return value;
        }

        /// <summary>
        /// Turning delivery back on immediately reprocesses the buffered bytes, so data held back
        /// while it was off is delivered in the same call, under the lock.
        /// </summary>
        public void SetDirty(bool value)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                writeEnabled = value;
                skip = !value;
                if (!skip)
                {
                    ClearIndex();
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        public bool IsBoolSet()
        {
            bool value = boolValue;
            return value;
        }

        public void SetBoolValue(bool value)
        {
            boolValue = value;
        }

        public bool IsCounted()
        {
            bool value = counted;
            return value;
        }

        public void SetCounted(bool value)
        {
            counted = value;
        }

        /// <summary>
        /// Returns the line-mode flag that SetReadOnly sets.
        /// </summary>
        public bool IsHidden()
        {
            bool value = lineMode;
            return value;
        }

        /// <summary>
        /// Changes line mode and reprocesses at once if delivery is on, so buffered bytes are split
        /// under the new rule.
        /// </summary>
        public void SetReadOnly(bool value)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                lineMode = value;
                skip = !writeEnabled;
                if (!skip)
                {
                    ClearIndex();
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        public byte[] GetBytes()
        {
            bool lockTaken = false;
            byte[] result;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                result = delimiter;
            }
            finally
            {
                bool skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Replacing the delimiter triggers a reprocess while delivery is on. An empty array makes
        /// ProcessBuffer fall back to block reads.
        /// </summary>
        public void SetBytes(byte[] value)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                delimiter = value;
                skip = !writeEnabled;
                if (!skip)
                {
                    ClearIndex();
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        public int GetReadOnlyCount()
        {
            bool lockTaken = false;
            int result;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                result = blockSize;
            }
            finally
            {
                bool skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Values of receiveBuffer.Length (65537) or more become 65536. A larger cap could never be
        /// reached, because ReadAvailable waits until that many bytes are buffered. For example,
        /// 70000 is stored as 65536.
        /// </summary>
        public void SetCount(int value)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                skip = value < receiveBuffer.Length;
                if (!skip)
                {
                    value = receiveBuffer.Length - 1;
                }
                blockSize = value;
                skip = !writeEnabled;
                if (!skip)
                {
                    ClearIndex();
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        public int GetCounter()
        {
            bool lockTaken = false;
            int result;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                result = maxBlockSize;
            }
            finally
            {
                bool skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Stores the secondary cap, which counts only when positive, and reprocesses if delivery
        /// is on.
        /// </summary>
        public void SetCounter(int value)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                maxBlockSize = value;
                skip = !writeEnabled;
                if (!skip)
                {
                    ClearIndex();
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Returns isPaused, which SetNullable sets.
        /// </summary>
        public bool IsReadOnlyFlag()
        {
            bool value = isPaused;
            return value;
        }

        /// <summary>
        /// Also clears pauseRequested, so a pause armed earlier will not trigger the disconnect at
        /// the end of ProcessBuffer until it is requested again.
        /// </summary>
        public void SetNullable(bool value)
        {
            pauseRequested = false;
            isPaused = value;
        }

        public void SetIndexed(bool value)
        {
            flushing = value;
        }

        public int GetStateCode()
        {
            int value = lastCount;
            return value;
        }

        public bool IsFlagged()
        {
            bool value = flagged;
            return value;
        }

        public void SetFlagged(bool value)
        {
            flagged = value;
        }

        public long GetLongValue()
        {
            long value = rateLimit;
            return value;
        }

        public void SetLongValue(long value)
        {
            rateLimit = value;
        }

        public bool IsLongSet()
        {
            bool value = isActive;
            return value;
        }

        public void SetLongFlag(bool value)
        {
            isActive = value;
        }

        /// <summary>
        /// Runs a processing pass with notify set, which also applies the state 2 and state 1
        /// follow-ups.
        /// </summary>
        public void ClearIndex()
        {
            ProcessBuffer(true);
        }

        /// <summary>
        /// connect=true runs OnConnect. With wait=true it pumps owner.q() until connectionState
        /// becomes 1, and raises error 1120 if activeSocket becomes null meanwhile. Any
        /// RfcException2 resets state before it is rethrown. connect=false resets and reports
        /// pendingError only when activeSocket is set.
        /// </summary>
        public void SetFlags(bool connect, bool wait)
        {
            bool skip = !connect;
            if (!skip)
            {
                closeMode = ((wait) ? 0 : 1);
                skipBlock = false;
                try
                {
                    OnConnect();
                    skip = !(closeMode == 0);
                    if (!skip)
                    {
                        while (!IsConnected())
                        {
                            skip = !(activeSocket == null);
                            if (!skip)
                            {
                                throw new RfcException2(1120, "Connection dropped by remote host.");
                            }
                            owner.q();
                        }
                    }
                }
                catch (RfcException2 error)
                {
                    ResetState();
                    throw error;
                }
            }
            else
            {
                skip = !(activeSocket == null);
                if (skip)
                {
                    ResetState();
                    SetErrorDetail(pendingError);
                }
            }
        }

        /// <summary>
        /// Sends the whole array; data must be non-null because its Length is read.
        /// </summary>
        public void SetState(byte[] data)
        {
            SetRange(data, 0, data.Length);
        }

        /// <summary>
        /// Refuses with error 1117 while activeSocket is null, then sends with mode 1 and the
        /// default blocking setting. The check runs under the lock, but the send happens after the
        /// lock is released.
        /// </summary>
        public void SetRange(byte[] data, int offset, int count)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool skip;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                skip = !(activeSocket == null);
                if (!skip)
                {
                    throw new RfcException2(1117, "Action impossible while not connected.");
                }
            }
            finally
            {
                skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
            WriteInternal(data, offset, count, 1, defaultBlocking);
        }

        /// <summary>
        /// Skips the connection check and always asks for a blocking send.
        /// </summary>
        public void SetRangeOffset(byte[] data, int offset, int count, int mode)
        {
            WriteInternal(data, offset, count, mode, true);
        }

        /// <summary>
        /// A non-blocking request is allowed only once after skipBlock is set; otherwise it fails
        /// with error 135. The owner is notified with 0 for outgoing bytes, and the bytes then go
        /// to the handler if one is attached, or to SendRaw if not.
        /// </summary>
        public void WriteInternal(byte[] data, int offset, int count, int mode, bool blocking)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool check;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                check = ((skipBlock) ? true : blocking);
                if (!check)
                {
                    throw new RfcException2(135, "Operation would block.");
                }
                skipBlock = false;
            }
            finally
            {
                check = !lockTaken;
                if (!check)
                {
                    Monitor.Exit(lockObject);
                }
            }
            owner.w(0, data, offset, count);
            check = readHandler != null;
            if (!check)
            {
                SendRaw(data, offset, count, mode, blocking);
            }
            else
            {
                readHandler.n(data, offset, count, mode);
            }
        }

        /// <summary>
        /// Copies count bytes starting at readPos into target. When writePos &lt;= readPos the data
        /// may wrap: with length 65537, readPos 65530 and count 10, 7 bytes come from the end and 3
        /// from index 0. The caller must not ask for more than is buffered.
        /// </summary>
        protected void CopyFromBuffer(byte[] target, int count)
        {
            int remaining;
            bool check = writePos <= readPos;
            if (!check)
            {
                Array.Copy(receiveBuffer, readPos, target, 0, count);
            }
            else
            {
                check = readPos + count > receiveBuffer.Length;
                if (!check)
                {
                    Array.Copy(receiveBuffer, readPos, target, 0, count);
                }
                else
                {
                    Array.Copy(receiveBuffer, readPos, target, 0, receiveBuffer.Length - readPos);
                    remaining = count - (receiveBuffer.Length - readPos);
                    Array.Copy(receiveBuffer, 0, target, receiveBuffer.Length - readPos, remaining);
                }
            }
        }

        /// <summary>
        /// Walks scanPos forward one byte at a time, checking only while patternLength bytes are
        /// available. If limit bytes have built up without a match, it returns exactly limit bytes
        /// and leaves found false. A full match returns the bytes before the delimiter, moves
        /// scanPos past it and sets found. A null result means more data is needed, and scanPos is
        /// kept so the next pass resumes there.
        /// </summary>
        protected byte[] ReadUntilDelimiter(byte[] pattern, ref bool found)
        {
            int index = scanPos;
            int step = 0;
            int patternLength = pattern.Length;
            byte[] result = null;
            int limit = GetReadOnlyCount();
            int pos;
            int matched;
            int length;
            bool check = GetCounter() <= 0;
            if (!check)
            {
                limit = Math.Min(GetCounter(), limit);
            }
            while ((index = FindIndex(scanPos, step, patternLength)) != -1)
            {
                scanPos = index;
                // The cap is tested before each match attempt, so a piece never exceeds limit
                // bytes even when a delimiter follows right after.
                check = limit <= 0 || !(WrapIndex(scanPos, -readPos) == limit);
                if (!check)
                {
                    result = new byte[limit];
                    CopyFromBuffer(result, limit);
                    break;
                }
                pos = scanPos;
                matched = 0;
                while (matched < patternLength && receiveBuffer[pos] == pattern[matched])
                {
                    pos = WrapIndex(pos, 1);
                    matched++;
                }
                check = !(matched == patternLength);
                if (!check)
                {
                    // Distance from readPos to the end of the match, minus the delimiter. For
                    // example, readPos 0 with "AB" plus a 2-byte delimiter ends at pos 4, so
                    // length is 2.
                    length = WrapIndex(pos, -readPos) - patternLength;
                    result = new byte[length];
                    CopyFromBuffer(result, length);
                    scanPos = pos;
                    found = true;
                    break;
                }
                step = 1;
            }
            return result;
        }

        /// <summary>
        /// Returns start+step wrapped if at least needed bytes lie between it and writePos,
        /// otherwise -1. With needed 0 it always succeeds, which ProcessBuffer uses to step one
        /// byte.
        /// </summary>
        protected int FindIndex(int start, int step, int needed)
        {
            int index = WrapIndex(start, step);
            int result = ((WrapIndex(writePos, -index) >= needed) ? index : -1);
            return result;
        }

        /// <summary>
        /// Corrects only one wrap, so delta must lie within ±receiveBuffer.Length. For example,
        /// WrapIndex(65535, 3) gives 1, and WrapIndex(2, -5) gives 65534.
        /// </summary>
        protected int WrapIndex(int index, int delta)
        {
            int position = index + delta;
            int result;
            bool check = position >= 0;
            if (!check)
            {
                position += receiveBuffer.Length;
            }
            else
            {
                check = position < receiveBuffer.Length;
                if (!check)
                {
                    position -= receiveBuffer.Length;
                }
            }
            result = position;
            return result;
        }

        /// <summary>
        /// Looks for the first CR or LF from scanPos. The returned line excludes the terminator,
        /// scanPos ends just after it, and the byte itself is kept in lastLineEnd. It returns null
        /// if no terminator is buffered yet.
        /// </summary>
        protected byte[] ReadLine()
        {
            int index = scanPos;
            int step = 0;
            byte[] line = null;
            int current;
            int length;
            bool check;
            while ((index = FindIndex(scanPos, step, 1)) != -1)
            {
                scanPos = index;
                current = receiveBuffer[scanPos];
                check = ((current != 10) && !(current == 13));
                if (!check)
                {
                    scanPos = WrapIndex(scanPos, 1);
                    // For example, readPos 0 with "hi\n": scanPos becomes 3, so length is 3 - 1 =
                    // 2.
                    length = WrapIndex(scanPos, -readPos) - 1;
                    line = new byte[length];
                    CopyFromBuffer(line, length);
                    lastLineEnd = current;
                    break;
                }
                step = 1;
            }
            return line;
        }

        /// <summary>
        /// Returns a full block when at least the cap is buffered. Otherwise it returns everything
        /// buffered only when no delimiter is set; with a delimiter it returns null and waits. With
        /// the default cap of 2048 and 5000 bytes buffered, it returns 2048 bytes.
        /// </summary>
        protected byte[] ReadAvailable()
        {
            byte[] data;
            int size = GetReadOnlyCount();
            int available;
            byte[] result;
            bool check = GetCounter() <= 0;
            if (!check)
            {
                size = Math.Min(GetCounter(), size);
            }
            check = WrapIndex(writePos, -readPos) < size;
            if (!check)
            {
                data = new byte[size];
                CopyFromBuffer(data, size);
                scanPos = WrapIndex(readPos, size);
                result = data;
            }
            else
            {
                check = !(delimiter.Length == 0);
                if (!check)
                {
                    available = WrapIndex(writePos, -readPos);
                    data = new byte[available];
                    CopyFromBuffer(data, available);
                    scanPos = writePos;
                    result = data;
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the contiguous free run from writePos, not the total, so a write never crosses the
        /// end of the array. The slot before readPos stays empty. For example, readPos 0 and
        /// writePos 0 gives 65536, and readPos 10 and writePos 4 gives 5.
        /// </summary>
        protected int GetFreeSpace()
        {
            int free;
            int result;
            bool check = writePos < readPos;
            if (!check)
            {
                free = receiveBuffer.Length - writePos;
                check = !(readPos == 0);
                if (!check)
                {
                    free--;
                }
                result = free;
            }
            else
            {
                result = readPos - writePos - 1;
            }
            free = result;
            return free;
        }

        protected bool HasPendingData()
        {
            bool value = !(readPos == writePos);
            return value;
        }

        protected bool IsConnected()
        {
            bool lockTaken = false;
            bool result;
            object lockObject = null;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                result = connectionState == 1;
            }
            finally
            {
                bool skip = !lockTaken;
                if (!skip)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Under the lock, a handler is closed through mA only if the connection is still in state
        /// 1. In every case the handler and overflow state are then dropped. OnClosed runs every
        /// time, so a subclass must override it.
        /// </summary>
        protected void ResetState()
        {
            bool lockTaken = false;
            object lockObject = null;
            bool check;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                check = readHandler == null;
                if (!check)
                {
                    check = connectionState == 0 || connectionState == 2;
                    if (!check)
                    {
                        readHandler.mA();
                    }
                    readHandler = null;
                    overflowBuffer = null;
                    hasOverflow = (needsCopy = false);
                }
                OnClosed();
            }
            finally
            {
                check = !lockTaken;
                if (!check)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// ShutdownSocket notifies the owner with 0 and clears the error with SetError(null).
        /// ClearState runs only while activeSocket is still set.
        /// </summary>
        protected void ShutdownSocket()
        {
            bool check = !(closeMode == 0);
            if (!check)
            {
                BufferCopier.M(abd);
            }
            owner.EJ(0);
            SetError(null);
            check = activeSocket == null;
            if (!check)
            {
                ClearState();
            }
        }

        /// <summary>
        /// In wait mode the error is stored on the owner only if owner.abb is still empty, so the
        /// first error is kept.
        /// </summary>
        protected void HandleError(RfcException2 error)
        {
            bool check = !(closeMode == 0);
            if (!check)
            {
                check = !(owner.abb == null);
                if (!check)
                {
                    owner.abb = error;
                }
            }
            SetError(error);
            BufferCopier.M(abd);
        }

        /// <summary>
        /// Spins on owner.q() while the measured rate is above rateLimit. A rate of -1, meaning no
        /// limit, returns at once.
        /// </summary>
        protected void WaitForDelay()
        {
            long rate = GetTransferRate();
            bool check = rate >= 0L;
            if (check)
            {
                while (rate > rateLimit)
                {
                    owner.q();
                    rate = GetTransferRate();
                }
            }
        }

        /// <summary>
        /// Records count newly received bytes. With a handler attached, those bytes go to
        /// handler.W, either in place in the ring or from overflowBuffer, and the ring is not
        /// advanced. After a detach, bytes in overflowBuffer are moved into the ring. A count of
        /// zero or less moves a live connection to state 2. Exceptions are swallowed, so a failure
        /// here loses the bytes silently.
        /// </summary>
        protected void CommitWrite(int count)
        {
            try
            {
                bool check = count <= 0;
                if (!check)
                {
                    check = readHandler != null;
                    if (check)
                    {
                        check = !needsCopy;
                        if (!check)
                        {
                            readHandler.W(receiveBuffer, writePos, count);
                            needsCopy = false;
                        }
                        else
                        {
                            readHandler.W(overflowBuffer, 0, count);
                        }
                        // The handler has consumed the data, so the ring does not advance unless
                        // hasOverflow copies bytes in below.
                        count = 0;
                    }
                    check = !hasOverflow;
                    if (!check)
                    {
                        check = overflowBuffer != null;
                        if (check)
                        {
                            Array.Copy(overflowBuffer, 0, receiveBuffer, writePos, count);
                        }
                        else
                        {
                            count = 0;
                        }
                        hasOverflow = false;
                        readHandler = null;
                        overflowBuffer = null;
                    }
                    check = !(readHandler == null);
                    if (!check)
                    {
                        owner.w(1, receiveBuffer, writePos, count);
                    }
                    writePos = WrapIndex(writePos, count);
                    wroteData = true;
                }
                else
                {
                    check = connectionState == 0;
                    if (!check)
                    {
                        connectionState = 2;
                    }
                }
                // Reprocessing runs for both data and end of stream, so a state 2 with an empty
                // ring is torn down in this same call.
                ClearIndex();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delivers as many pieces as the rules allow, in order: line mode first, then delimiter,
        /// then block. Only the owner's thread, when owner.C is set, may run it, and nested calls
        /// are refused. The loop stops if activeSocket changes during a callback. With notify set,
        /// a closing connection discards bytes it cannot deliver and is then reset and reports
        /// pendingError, and a live connection gets ClearFlags.
        /// </summary>
        private void ProcessBuffer(bool notify)
        {
            object current;
            byte[] data;
            bool found;
            bool check = !notify || connectionState != 0;
            if (check)
            {
                check = flushing && reconnectAllowed;
                if (!check)
                {
                    check = !inProcess && (owner.C == null || Thread.CurrentThread == owner.C);
                    if (!check)
                    {
                        BufferCopier.M(abd);
                        return;
                    }
                    inProcess = true;
                    try
                    {
                        current = activeSocket;
                        while (current == activeSocket)
                        {
                            // After a CR line end, waits for the next byte before deciding. If
                            // that byte is LF, it is skipped, so CR LF produces one line rather
                            // than a line and an empty one.
                            check = lastLineEnd == -1;
                            if (!check)
                            {
                                check = HasPendingData();
                                if (!check)
                                {
                                    break;
                                }
                                check = !(lastLineEnd == 13 && receiveBuffer[scanPos] == 10);
                                if (!check)
                                {
                                    readPos = (scanPos = FindIndex(scanPos, 1, 0));
                                }
                                lastLineEnd = -1;
                            }
                            check = writeEnabled;
                            if (!check)
                            {
                                break;
                            }
                            check = !HasPendingData();
                            if (!check)
                            {
                                check = !IsHidden();
                                if (!check)
                                {
                                    data = ReadLine();
                                    check = data == null;
                                    if (!check)
                                    {
                                        readPos = scanPos;
                                        owner.EJ(data.Length);
                                        // Line pieces are always reported as complete.
                                        SetBytesFlag(data, true);
                                        continue;
                                    }
                                }
                                check = delimiter.Length == 0;
                                if (!check)
                                {
                                    found = false;
                                    data = ReadUntilDelimiter(delimiter, ref found);
                                    check = data == null;
                                    if (!check)
                                    {
                                        readPos = scanPos;
                                        owner.EJ(data.Length);
                                        SetBytesFlag(data, found);
                                        continue;
                                    }
                                }
                                data = ReadAvailable();
                                check = data == null;
                                if (!check)
                                {
                                    readPos = scanPos;
                                    owner.EJ(data.Length);
                                    SetBytesFlag(data, false);
                                    continue;
                                }
                            }
                            // Reached only when nothing more can be cut. On a closing connection
                            // the leftover bytes are dropped so that teardown can proceed.
                            check = !notify || !(connectionState == 2);
                            if (!check)
                            {
                                readPos = (scanPos = writePos);
                            }
                            break;
                        }
                    }
                    finally
                    {
                        inProcess = false;
                        // A requested pause disconnects only after the buffer has been fully
                        // drained.
                        check = !isPaused || !pauseRequested || HasPendingData();
                        if (!check)
                        {
                            pauseRequested = false;
                            SetFlags(false, false);
                        }
                    }
                }
                check = !notify || connectionState != 2 || HasPendingData();
                if (!check)
                {
                    ResetState();
                    SetErrorDetail(pendingError);
                    pendingError = null;
                }
                check = !notify || !(connectionState == 1);
                if (!check)
                {
                    ClearFlags();
                }
            }
        }

        /// <summary>
        /// Restarts the window when more than 60000 ticks have passed since sampleStart. The rate
        /// is bytesInSample divided by elapsed ticks over 1000; for example, 5000 bytes over 2000
        /// ticks gives 2500. It returns -1 when there is no limit and 0 when no time has elapsed.
        /// </summary>
        private long GetTransferRate()
        {
            object lockObject = null;
            long now;
            bool lockTaken = false;
            long rate;
            bool check;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                now = ArrayHelper.f();
                check = now - sampleStart <= 60000L;
                if (!check)
                {
                    sampleStart = (rateStart = now);
                    bytesInSample = 0L;
                }
                check = rateLimit > 0L;
                if (!check)
                {
                    rate = -1L;
                }
                else
                {
                    check = now - rateStart > 0L;
                    if (!check)
                    {
                        rate = 0L;
                    }
                    else
                    {
                        check = bytesInSample >= 0L;
                        if (!check)
                        {
                            bytesInSample = 0L;
                        }
                        rate = (long)(bytesInSample / ((double)(now - rateStart) / 1000.0));
                    }
                }
            }
            finally
            {
                check = !lockTaken;
                if (!check)
                {
                    Monitor.Exit(lockObject);
                }
            }
            return rate;
        }

        /// <summary>
        /// These hooks throw until a subclass overrides them; OnClosed and ClearFlags are called
        /// from processing paths.
        /// </summary>
        protected virtual bool IsWritable()
        {
            throw new System.NotSupportedException();
        }

        protected virtual void OnConnect()
        {
            throw new System.NotSupportedException();
        }

        protected virtual void OnClosed()
        {
            throw new System.NotSupportedException();
        }

        public virtual void ClearFlags()
        {
            throw new System.NotSupportedException();
        }

        public virtual void SendRaw(byte[] data, int offset, int count, int mode, bool blocking)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// These hooks do nothing by default. SetBytesFlag receives each delivered piece and
        /// whether it ended on a line or delimiter.
        /// </summary>
        public virtual void SetError(RfcException2 error)
        {
        }

        public virtual void SetErrorDetail(RfcException2 error)
        {
        }

        public virtual void SetBytesFlag(byte[] data, bool complete)
        {
        }

        public virtual void SetPending(RfcException2 error)
        {
        }

        public virtual void ClearState()
        {
        }

        public virtual void SetIndexedBytes(int index, byte[] data)
        {
        }

        /// <summary>
        /// Stores only as many bytes as fit in the contiguous free run and returns that count, so
        /// the caller must resend the rest. Each stored block is reported to the owner and
        /// processed right away.
        /// </summary>
        public int ReadBuffer(byte[] data, int offset, int count)
        {
            int copied = Math.Min(count, GetFreeSpace());
            Array.Copy(data, offset, receiveBuffer, writePos, copied);
            owner.w(1, data, offset, copied);
            writePos = WrapIndex(writePos, copied);
            ClearIndex();
            int result = copied;
            return result;
        }

        /// <summary>
        /// Sends with blocking and remembers index for the next WriteBuffer.
        /// </summary>
        public void CopyBuffer(byte[] data, int offset, int count, int mode, int index)
        {
            SendRaw(data, offset, count, mode, true);
            lastCount = index;
        }

        public void WriteBuffer(byte[] data)
        {
            SetIndexedBytes(lastCount, data);
        }

        public void WriteError(RfcException2 error)
        {
        }

        public void Flush()
        {
        }

        /// <summary>
        /// Detaches the handler, and sets hasOverflow so that the next CommitWrite moves pending
        /// overflow bytes into the ring. With closed set and keyed on, the connection is also moved
        /// to state 2.
        /// </summary>
        public void SetFlushed(bool closed)
        {
            bool lockTaken = false;
            object lockObject = null;
            bool check;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                hasOverflow = true;
                needsCopy = false;
                readHandler = null;
                BufferCopier.M(abd);
            }
            finally
            {
                check = !lockTaken;
                if (!check)
                {
                    Monitor.Exit(lockObject);
                }
            }
            check = !closed || !keyed;
            if (!check)
            {
                connectionState = 2;
            }
        }

        /// <summary>
        /// Only pumps the owner once; it does not close the socket itself.
        /// </summary>
        public void Close()
        {
            owner.q();
        }

        public ISecureStream GetHandler()
        {
            ISecureStream handler = readHandler;
            return handler;
        }

        public void SetKeyed(bool value)
        {
            keyed = value;
        }

        public bool IsUnique()
        {
            bool value = keyed;
            return value;
        }

        public void SetUnique(bool value)
        {
            releaseHandler = value;
        }

        public bool IsIndexed()
        {
            bool value = releaseHandler;
            return value;
        }

        /// <summary>
        /// activeSocket must already be set, because it is switched to blocking mode. needsCopy is
        /// true when nothing has been received yet, so the first bytes are read in place. If data
        /// was already received, inProcess is cleared and ClearFlags runs straight away.
        /// </summary>
        public void SetHandler(ISecureStream handler)
        {
            activeSocket.Blocking = true;
            overflowBuffer = new byte[20480];
            needsCopy = !wroteData;
            hasOverflow = false;
            readHandler = handler;
            readHandler.mQ(this);
            bool check = !wroteData;
            if (!check)
            {
                inProcess = false;
                ClearFlags();
            }
        }

        /// <summary>
        /// With releaseHandler on, the handler is asked to close through mA. Otherwise it is
        /// detached directly and its overflow bytes are kept for the ring. The owner is then pumped
        /// until readHandler is null, and the socket's blocking mode is restored afterwards.
        /// </summary>
        public void ResetKey()
        {
            object lockObject = null;
            bool lockTaken = false;
            bool check;
            try
            {
                Monitor.Enter(lockObject = abd, ref lockTaken);
                check = readHandler == null;
                if (!check)
                {
                    check = !releaseHandler;
                    if (!check)
                    {
                        readHandler.mA();
                    }
                    else
                    {
                        readHandler = null;
                        hasOverflow = true;
                        needsCopy = false;
                    }
                }
                while (readHandler != null)
                {
                    owner.q();
                }
            }
            finally
            {
                check = !lockTaken;
                if (!check)
                {
                    Monitor.Exit(lockObject);
                }
            }
            check = activeSocket == null;
            if (!check)
            {
                activeSocket.Blocking = defaultBlocking;
            }
        }

        /// <summary>
        /// Returns wroteData, which is true once any data has been committed.
        /// </summary>
        public bool IsKeyed()
        {
            bool value = wroteData;
            return value;
        }

        public void SetPrimary(bool value)
        {
            wroteData = value;
        }
    }
}
