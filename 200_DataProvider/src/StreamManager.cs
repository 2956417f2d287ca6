/*
 * Registers the QuicStream objects of one connection by id, allocates new ids per stream type, and
 * checks per-type stream count limits before creating a stream. Removed ids are kept in
 * retiredStreams for ContainsRetired. The limit and opened counters are plain values set from
 * outside; IsStreamAllowed picks one of them by stream type and by whether the connection is a
 * client.
 */
using System;
using System.Collections;

namespace DataProvider
{
    internal sealed partial class StreamManager
    {
        private Hashtable streams;

        /// <summary>
        /// The total number of ids handed out across all four types.
        /// </summary>
        private long nextIndex;
        /// <summary>
        /// The next sequence number for each stream type, indexed by the low two bits of the id.
        /// </summary>
        private long[] nextIndices = new long[4];

        /// <summary>
        /// Ids of removed streams; this list only grows.
        /// </summary>
        private ItemList retiredStreams;

        private long bidiLimit;

        private long uniLimit;

        private long bidiOpened;

        private long uniOpened;
        /// <summary>
        /// Initializes a new instance of the StreamManager class
        /// </summary>
        /// <param name="connection">The parent QUIC connection</param>
        public StreamManager(QuicConnection2 connection)
        {
            this.streams = new Hashtable();
            this.nextIndex = 0L;
            this.gsw = null;
            this.retiredStreams = new ItemList();
            this.bidiLimit = 0L;
            this.uniLimit = 0L;
            this.bidiOpened = 0L;
            this.uniOpened = 0L;
            this.gsw = connection;
        }

        /// <summary>
        /// Opens a QuicStream with a new unique ID
        /// </summary>
        /// <param name="bidirectional">true if the stream is Bi-directional</param>
        /// <param name="clientInitiated">True if the stream is client initiated</param>
        public QuicStream OpenStream(bool bidirectional, bool clientInitiated)
        {
            // The id is taken before the limit check, so a denied id is still used up and the next
            // call moves on to the following one.
            long streamId = this.NextStreamId(bidirectional, clientInitiated);
            QuicStream stream = this.CreateStream(streamId);
            return stream;
        }

        /// <summary>
        /// Creates a QuicStream object if it is allowed
        /// </summary>
        /// <param name="streamId">The ID of the QuicStream</param>
        /// <returns>The QuicStream object</returns>
        public QuicStream CreateStream(long streamId)
        {
            // Returns null instead of throwing when the limit for the type is reached.
            bool allowed = this.IsStreamAllowed(streamId);
            QuicStream result;
            if (!allowed)
            {
                result = null;
            }
            else
            {
                QuicStream stream = new QuicStream(this.gsw, streamId);
                SystemUtils.SyncSet(this.streams, streamId, stream);
                result = stream;
            }

            return result;
        }

        public QuicStream GetStream(long streamId)
        {
            QuicStream stream = (QuicStream)SystemUtils.SyncGet(this.streams, streamId);
            return stream;
        }

        public ItemList GetAllStreams()
        {
            ItemList list = new ItemList();
            IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(this.streams);
            while (keys.MoveNext())
            {
                list.Add(SystemUtils.SyncGet(this.streams, keys.Current));
            }

            ItemList result = list;
            return result;
        }

        public void RemoveStream(long streamId)
        {
            this.streams.Remove(streamId);
            this.retiredStreams.Add(streamId);
        }

        /// <summary>
        /// Every registered id is retired before the table is emptied.
        /// </summary>
        public void ClearStreams()
        {
            IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(this.streams);
            while (keys.MoveNext())
            {
                this.retiredStreams.Add(keys.Current);
            }

            this.streams.Clear();
        }

        /// <summary>
        /// Linear scan over every retired id.
        /// </summary>
        public bool ContainsRetired(long streamId)
        {
            bool result = false;
            for (int i = 0; i < this.retiredStreams.Count; i++)
            {
                long retired = (long)this.retiredStreams[i];
                if (retired == streamId)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public long GetBidiLimit()
        {
            long result = this.bidiLimit;
            return result;
        }

        public void SetBidiLimit(long value)
        {
            this.bidiLimit = value;
        }

        public long GetUniLimit()
        {
            long result = this.uniLimit;
            return result;
        }

        public void SetUniLimit(long value)
        {
            this.uniLimit = value;
        }

        public long GetBidiOpened()
        {
            long result = this.bidiOpened;
            return result;
        }

        public void SetBidiOpened(long value)
        {
            this.bidiOpened = value;
        }

        public long GetUniOpened()
        {
            long result = this.uniOpened;
            return result;
        }

        public void SetUniOpened(long value)
        {
            this.uniOpened = value;
        }

        /// <summary>
        /// On a client, types 0 and 2 are checked against bidiOpened and uniOpened, and types 1 and
        /// 3 against bidiLimit and uniLimit; a server uses the reverse. Only streams still
        /// registered are counted, so removing one frees a slot. Example: a client with bidiOpened
        /// 2 and two type-0 streams registered gets false.
        /// </summary>
        private bool IsStreamAllowed(long streamId)
        {
            int type = Convert.ToInt32(streamId & 3L);
            int count = this.CountStreams(type);
            long limit = 0L;
            bool matches = (type == 0);
            if (!matches)
            {
                matches = (type == 1);
                if (!matches)
                {
                    matches = (type == 2);
                    if (!matches)
                    {
                        limit = (this.gsw.IsClient() ? this.GetUniLimit() : this.GetUniOpened());
                    }
                    else
                    {
                        limit = (this.gsw.IsClient() ? this.GetUniOpened() : this.GetUniLimit());
                    }
                }
                else
                {
                    limit = (this.gsw.IsClient() ? this.GetBidiLimit() : this.GetBidiOpened());
                }
            }
            else
            {
                limit = (this.gsw.IsClient() ? this.GetBidiOpened() : this.GetBidiLimit());
            }

            bool result = (long)count < limit;
            return result;
        }

        private int CountStreams(int type)
        {
            int count = 0;
            IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(this.streams);
            while (keys.MoveNext())
            {
                long streamId = (long)keys.Current;
                if ((streamId & 3L) == (long)type)
                {
                    count++;
                }
            }

            int result = count;
            return result;
        }

        private long NextStreamId(bool bidirectional, bool clientInitiated)
        {
            // The type index adds 1 for server-initiated streams and 2 for unidirectional ones,
            // matching the low bits of the id built below.
            int type = (clientInitiated ? 0 : 1) + (bidirectional ? 0 : 2);
            // Example: the third client-initiated unidirectional stream has index 2, and 2 shifted
            // by 2 is 8; adding 2 gives id 10, whose low bits are again 2. The mask keeps the
            // shifted value non-negative.
            long streamId = this.nextIndices[type] << 2 & 9223372036854775807L;
            bool serverInitiated = !clientInitiated;
            if (serverInitiated)
            {
                streamId += 1L;
            }

            bool unidirectional = !bidirectional;
            if (unidirectional)
            {
                streamId += 2L;
            }

            this.nextIndices[type] += 1L;
            this.nextIndex += 1L;
            long result = streamId;
            return result;
        }
    }
}
