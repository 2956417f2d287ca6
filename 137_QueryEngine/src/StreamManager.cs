/*
 * Registers the connection's open streams by id and decides whether a new one may be created.
 * OpenStream draws the next id of the requested type from a per-type counter and passes it to
 * CreateStream. CreateStream refuses the id when the number of open streams of that type has
 * reached the applicable limit. Closing removes a stream from the table and records its id in
 * closedStreams, so it stops counting toward the limit. All four limits start at 0, which blocks
 * creation until they are set.
 */
namespace QueryEngine {
internal sealed partial class StreamManager {
    private System.Collections.Hashtable streams;
    private long nextStreamIndex;
    private long[] nextStreamIndices = new long[4];
    private ObjectList closedStreams;
    private long bidiStreamLimit;
    private long uniStreamLimit;
    private long peerStreamLimit;
    private long peerUniStreamLimit;

    public StreamManager(QuicConnection connection) {
        streams = new System.Collections.Hashtable();
        nextStreamIndex = 0L;
        bnl = null;
        closedStreams = new ObjectList();
        bidiStreamLimit = 0L;
        uniStreamLimit = 0L;
        peerStreamLimit = 0L;
        peerUniStreamLimit = 0L;
        bnl = connection;
    }

    public QuicStream OpenStream(bool bidirectional, bool clientInitiated) {
        long id = NextStreamId(bidirectional, clientInitiated);
        // NextStreamId has already advanced its counter, so a refused id is not handed out again;
        // null means the limit was reached.
        QuicStream response = CreateStream(id);
        return response;
    }

    public QuicStream CreateStream(long id) {
        QuicStream response;

        if (!CanCreateStream(id)) {
            response = null;
        }
        else {
            QuicStream stream = new QuicStream(bnl, id);
            SystemUtils.SyncSet(streams, id, stream);
            response = stream;
        }

        return response;
    }

    public QuicStream GetStream(long id) {
        QuicStream response = (QuicStream) SystemUtils.SyncGet(streams, id);
        return response;
    }

    public ObjectList GetActiveStreams() {
        ObjectList list = new ObjectList();
        // Builds a new list holding the streams present at the time of the call.
        System.Collections.IEnumerator keys = SystemUtils.EnumerateKeys(streams);

        while (keys.MoveNext()) {
            list.Add(SystemUtils.SyncGet(streams, keys.Current));
        }

        ObjectList response = list;
        return response;
    }

    public void CloseStream(long id) {
        // The id is recorded as closed even if it was not in the table, and a repeated close adds
        // it again.
        streams.Remove(id);
        closedStreams.Add(id);
    }

    public void ClearStreams() {
        System.Collections.IEnumerator keys = SystemUtils.EnumerateKeys(streams);

        while (keys.MoveNext()) {
            closedStreams.Add(keys.Current);
        }

        streams.Clear();
    }

    /// <summary>
    /// Linear scan over every id ever closed or cleared.
    /// </summary>
    public bool IsStreamClosed(long id) {
        for (int i = 0; i < closedStreams.Count; i++) {
            long closedId = (long) closedStreams[i];

            if (closedId == id) {
                return true;
            }
        }

        return false;
    }

    public long GetBidiStreamLimit() {
        long response = bidiStreamLimit;
        return response;
    }

    public void SetBidiStreamLimit(long limit) {
        bidiStreamLimit = limit;
    }

    public long GetUniStreamLimit() {
        long response = uniStreamLimit;
        return response;
    }

    public void SetUniStreamLimit(long limit) {
        uniStreamLimit = limit;
    }

    public long GetPeerStreamLimit() {
        long response = peerStreamLimit;
        return response;
    }

    public void SetPeerStreamLimit(long limit) {
        peerStreamLimit = limit;
    }

    public long GetPeerUniStreamLimit() {
        long response = peerUniStreamLimit;
        return response;
    }

    public void SetPeerUniStreamLimit(long limit) {
        peerUniStreamLimit = limit;
    }

    private bool CanCreateStream(long id) {
        int type = (int) (id & 3L);
        int count = CountStreams(type);
        long limit = 0L;

        // Each type maps to a local or peer limit by side: on a server, client-initiated types 0
        // and 2 use the peer limits and its own types 1 and 3 the local ones; on a client it is
        // the reverse. E.g. a limit of 3 with two open type-0 streams allows a third.
        if (type == 0) {
            limit = bnl.IsServer() ? GetPeerStreamLimit() : GetBidiStreamLimit();
        }
        else if (type == 1) {
            limit = bnl.IsServer() ? GetBidiStreamLimit() : GetPeerStreamLimit();
        }
        else if (type == 2) {
            limit = bnl.IsServer() ? GetPeerUniStreamLimit() : GetUniStreamLimit();
        }
        else {
            limit = bnl.IsServer() ? GetUniStreamLimit() : GetPeerUniStreamLimit();
        }

        bool response = count < limit;
        return response;
    }

    private int CountStreams(int type) {
        int response = 0;
        System.Collections.IEnumerator keys = SystemUtils.EnumerateKeys(streams);

        while (keys.MoveNext()) {
            long id = (long) keys.Current;

            if ((id & 3L) == type) {
                response++;
            }
        }

        return response;
    }

    private long NextStreamId(bool bidirectional, bool clientInitiated) {
        // The index is shifted past the two type bits, which are then set: +1 for
        // server-initiated, +2 for unidirectional. Each type has its own counter, so ids of
        // one type do not skip indices.
        int type = (clientInitiated ? 0 : 1) + (bidirectional ? 0 : 2);
        // E.g. the third server-initiated unidirectional stream: index 2 shifts to 8, then +1 and
        // +2 give 11. The mask clears the sign bit.
        long id = nextStreamIndices[type] << 2 & long.MaxValue;

        if (!clientInitiated) {
            id++;
        }

        if (!bidirectional) {
            id += 2;
        }

        nextStreamIndices[type]++;
        // nextStreamIndex counts ids handed out across all four types.
        nextStreamIndex++;
        long response = id;
        return response;
    }
}
}
