/*
 * Buffers packet bytes between a writing thread and a reading thread that share syncLock.
 * WriteBytes adds bytes at writePosition and then calls PulseWaiters. ReadBytes and ReleaseBuffer
 * wait until enough unread bytes exist and take them from currentOffset + 1 onward. currentOffset
 * marks the last consumed byte, so the unread count is always writePosition - currentOffset - 1. A
 * reader stops waiting once DefaultTimeoutMs passes (a value of zero means no deadline) or once
 * parent.DB() turns false.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class BufferedPacketStream : ByteStreamBase
    {
        private byte[] buffer;

        public BufferedPacketStream(ByteStreamOwner d) : base(d)
        {
            buffer = EmptyBuffer;
        }

        public override int WriteBytes(byte[] d, int e, int g)
        {
            // The array is sized from readPosition on the first write only; every later write
            // reuses that same array.
            if (0 == buffer.Length)
            {
                buffer = new byte[this.readPosition];
            }
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLock, ref lockTaken);
                BufferUtility.v(d, e, buffer, writePosition, g);
                this.writePosition += g;
                // This is called while the lock is still held, so readers blocked in WaitOn
                // re-test their loop conditions against the new writePosition.
                PulseWaiters(this.syncLock);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLock);
                }
            }
            return g;
        }

        public override int ReadBytes(byte[] d)
        {
            // Once data has arrived and the read position has reached the end of the array, the
            // stream counts as exhausted and returns -1 without taking the lock.
            if (currentOffset + 1 >= buffer.Length && writePosition > 0)
            {
                return -1;
            }
            int length = 0;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLock, ref lockTaken);
                long now = BufferUtility.X();
                long deadline = now + ByteStreamBase.DefaultTimeoutMs;
                // Example: currentOffset 3 and writePosition 10 give 6 unread bytes, at indexes 4
                // to 9. The loop re-checks after each WaitOn with 100.
                while (writePosition - currentOffset - 1 <= 0 && (ByteStreamBase.DefaultTimeoutMs == 0 || now <= deadline) && parent.DB())
                {
                    WaitOn(this.syncLock, 100);
                    now = BufferUtility.X();
                }
                length = writePosition - currentOffset - 1;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLock);
                }
            }
            // Nothing arrived. If DB() is still true, the deadline must have passed, so the method
            // throws; if DB() is false, it ends the stream with -1.
            if (0 == length)
            {
                if (parent.DB())
                {
                    throw new Exception(ErrorMessages.Format("Receiving response packet has timed out.", new Object[0]));
                }
                return -1;
            }
            else
            {
                int count;
                if (length <= d.Length)
                {
                    count = length;
                }
                else
                {
                    count = d.Length;
                }
                BufferUtility.v(buffer, currentOffset + 1, d, 0, count);
                this.currentOffset += count;
                return count;
            }
        }

        public override void ReleaseBuffer(byte[] d)
        {
            // Unlike ReadBytes, this method fills d completely or throws. A null or empty d reads
            // nothing.
            if (d == null || 0 == d.Length)
            {
                return;
            }
            int length = d.Length;
            // This is computed before the lock and is 0 while the array is empty or nothing has
            // been written; the wait loop recomputes it under the lock.
            int available = buffer.Length > 0 && writePosition > 0 ? writePosition - currentOffset - 1 : 0;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(syncLock, ref lockTaken);
                long now = BufferUtility.X();
                long deadline = now + ByteStreamBase.DefaultTimeoutMs;
                while (available < length && (ByteStreamBase.DefaultTimeoutMs == 0 || now <= deadline) && parent.DB())
                {
                    WaitOn(syncLock, 100);
                    now = BufferUtility.X();
                    available = writePosition - currentOffset - 1;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncLock);
                }
            }
            if (available < length) 
            {
                if (!parent.DB())
                {
                    throw new Exception(ErrorMessages.Format("The connection is not opened.", new Object[0]));
                }
                throw new Exception(ErrorMessages.Format("Receiving response packet has timed out.", new Object[0]));
            }
            BufferUtility.v(buffer, currentOffset + 1, d, 0, length);
            this.currentOffset += length;
        }

        private static byte[] EmptyBuffer = new byte[0];
    }
}
