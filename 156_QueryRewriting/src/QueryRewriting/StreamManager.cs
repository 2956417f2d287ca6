/*
 * Creates and tracks a connection's streams, allowing a new one only while the open streams of its
 * type stay under the limit for that type. OpenStream assigns the next id for the requested type
 * and passes it to TryCreateStream, which also accepts ids chosen elsewhere. Created streams stay
 * in a table keyed by id until RemoveStream or CloseAll moves their ids to a closed list checked
 * by IsStreamClosed. Four limits are kept, this side's and the peer's, each for bidirectional and
 * for unidirectional streams; all start at 0, so no stream can open until they are set.
 */
namespace QueryRewriting
{
    using System;
    using global::System.Collections;

    internal sealed class StreamManager
    {
        public StreamManager(QuicConnection cacheConnection)
        {
            m_connection = cacheConnection;
        }

        public QuicStream OpenStream(bool bidirection, bool IsClientConnection)
        {
            long streamID = NextStreamId(bidirection, IsClientConnection);
            // Returns null when the limit is reached; the id is used up anyway, so the next call
            // gets the next sequence number.
            QuicStream res = TryCreateStream(streamID);
            return res;
        }

        public QuicStream TryCreateStream(long streamID)
        {
            bool res = CanOpenStream(streamID);
            if (!res)
            {
                return null;
            }

            QuicStream stream = new QuicStream(m_connection, streamID);
            // The stream constructor reads transport parameters through the connection, so they
            // must be available before any stream is created.
            DictionaryHelper.D(m_streams, streamID, stream);
            return stream;
        }

        public QuicStream FindStream(long id)
        {
            QuicStream stream = (QuicStream)DictionaryHelper.Y(m_streams, id);
            return stream;
        }

        public void RemoveStream(long stream_id)
        {
            m_streams.Remove(stream_id);
            // Ids are never taken off the closed list, and IsStreamClosed scans it linearly.
            m_closedStreams.Add(stream_id);
        }

        public void CloseAll()
        {
            IEnumerator iter = DictionaryHelper.O(m_streams);
            while (iter.MoveNext())
            {
                // The enumerator yields the table's keys, which are cast to stream ids.
                m_closedStreams.Add((long)iter.Current);
            }
            
            m_streams.Clear();
        }

        public bool IsStreamClosed(long nPacketID)
        {
            for (int i = 0; i < m_closedStreams.Count; i++)
            {
                long sid = (long)m_closedStreams[i];
                if (sid == nPacketID)
                {
                    return true;
                }

            }
            return false;
        }

        public long BidiStreamLimit()
        { 
            long bidiStreamLimit = m_bidiStreamLimit;
            return bidiStreamLimit; 
        }
        
        public void BidiStreamLimit(long num)
        { 
            m_bidiStreamLimit = num; 
        }
        
        public long UniStreamLimit()
        { 
            long uniStreamLimit = m_uniStreamLimit;
            return uniStreamLimit; 
        }
        
        public void UniStreamLimit(long num)
        { 
            m_uniStreamLimit = num; 
        }

        public long PeerBidiLimit()
        { 
            long peerBidiLimit = m_peerBidiLimit;
            return peerBidiLimit;
        }
        
        public void SetPeerBidiLimit(long num)
        { 
            m_peerBidiLimit = num; 
        }
        public long PeerUniLimit()
        { 
            long peerUniLimit = m_peerUniLimit;
            return peerUniLimit; 
        }
        
        public void SetPeerUniLimit(long num)
        { 
            m_peerUniLimit = num; 
        }

        private bool CanOpenStream(long streamID)
        {
            int direction = (int)(streamID & 0x3);
            int nowcount = OpenStreamCount(direction);
            long max = 0;

            if (direction == 0) // client-initiated bidirectional
            {
                // For the type this side opens (type 0 on a client) the peer's limit applies, and
                // for the type the peer opens, this side's own limit. Example: a client with
                // PeerBidiLimit 100 and 3 open type-0 streams may open another one.
                max = m_connection.IsClient() ? PeerBidiLimit() : BidiStreamLimit();
            }
            else if (direction == 1) // server-initiated bidirectional
            {
                max = m_connection.IsClient() ? BidiStreamLimit() : PeerBidiLimit();
            }
            else if (direction == 2) // client-initiated unidirectional
            {
                max = m_connection.IsClient() ? PeerUniLimit() : UniStreamLimit();
            }
            else // server-initiated unidirectional
            {
                max = m_connection.IsClient() ? UniStreamLimit() : PeerUniLimit();
            }

            bool limit = nowcount < max;
            return limit;
        }

        private int OpenStreamCount(int dir)
        {
            int count = 0;
            IEnumerator iter = DictionaryHelper.O(m_streams);
            while (iter.MoveNext())
            {
                long sid = (long)iter.Current;
                // Only streams still in the table count, so removing a stream frees a slot of its
                // type.
                if ((sid & 0x3) == dir)
                {
                    ++count;
                }
            }
            return count;
        }
        private long NextStreamId(bool bidirection, bool IsClientConnection)
        {
            // The sequence is shifted left two bits to leave room for the type bits. Each type
            // has its own counter, so sequence 3 of server unidirectional streams gives
            // 12 + 1 + 2 = 15. The mask clears the sign bit if the shift overflows.
            int type = (IsClientConnection ? 0 : 1) + (bidirection ? 0 : 2);
            long id = (m_streamSequences[type] << 2) & Int64.MaxValue;
            if (!IsClientConnection) { id += 0x1; }
            if (!bidirection) { id += 0x2; }

            ++m_streamSequences[type];
            ++m_streamSequence;
            return id;
        }

        private Hashtable m_streams = new Hashtable();
        private long m_streamSequence = 0;
        private long[] m_streamSequences = new long[4];

        private QuicConnection m_connection = null;
        private ObjectList2 m_closedStreams = new ObjectList2();

        private long m_bidiStreamLimit = 0;
        private long m_uniStreamLimit = 0;
        private long m_peerBidiLimit = 0;
        private long m_peerUniLimit = 0;
    }
}
