namespace ConnectionProperties
{
    /// <summary>
    /// A class used to track the progress of a read from a source stream.
    /// </summary>
    internal sealed class ProgressStream : BodyStream
    {
        private BodyStream source;
        private long length;
        private int startProgress;
        private int endProgress;
        private long step;
        private object syncObject;
        private MimeMessage owner;
        private long bytesRead = 0;
        private long lastNotified = 0; // last sent notification

        internal ProgressStream(BodyStream stream, long streamLength, int prevProgress, int targetProgress, MimeMessage notifier, object syncObj)
        {
            // save off read stream
            source = stream;

            // stream length
            length = streamLength;

            // progress numbers
            startProgress = prevProgress;
            endProgress = targetProgress;

            // events
            owner = notifier;
            syncObject = syncObj;

            // amount of data read between events
            step = (targetProgress > prevProgress) ? length / (targetProgress - prevProgress) : 1000000;
        }

        // Notify() will do the tracking and raise the progress event when
        //  enough data has been read
        private void Notify(int counted)
        {

            bytesRead += counted;

            // An event is raised only after more than step bytes since the last one. A zero length
            // moves the counter on but raises nothing.
            if (bytesRead - lastNotified > step)
            {
                lock (syncObject)
                {
                    if (length != 0)
                        owner.RaisePercentProgress(startProgress + (int)(bytesRead * (endProgress - startProgress) / length));
                    lastNotified = bytesRead;
                }
            }
        }

        /// <summary>
        /// Read the next byte from the stream.
        /// </summary>
        public override int ReadByte()
        {
            int tt = source.ReadByte();

            Notify(1);

            int integer = tt;
            return integer;
        }

        /// <summary>
        /// Reads bytes into the specified buffer.
        /// As many bytes as fit in the buffer are read.
        /// </summary>
        public override int Read(byte[] buffer)
        {
            int tt = source.Read(buffer);

            Notify(tt);

            int integer = tt;
            return integer;
        }

        /// <summary>
        /// Read some bytes into a buffer.
        /// If there are fewer bytes in the file, only that many bytes are read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int tt = source.Read(buffer, offset, count);

            Notify(tt);

            int integer = tt;
            return integer;
        }

        // Even out the count to reflect the skip.
        //
        /// <summary>
        /// Switch file read position to a new read position.
        /// </summary>
        public override long Seek(long offset)
        {
            long tt = source.Seek(offset);
            // The offset is added to the count, so progress takes in skipped bytes and drops back
            // after a backward seek.
            bytesRead += offset;

            long integer = tt;
            return integer;
        }

        /// <summary>
        /// Passes the call on to the underlying stream.
        /// </summary>
        public override void Flush()
        {
            source.Flush();
        }
    }
}
