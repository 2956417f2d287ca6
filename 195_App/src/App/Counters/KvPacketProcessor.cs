/*
 * Writes request packets and parses one response packet for the key-value session. A processor
 * over the request buffer writes a packet with WritePacket and sends the buffered bytes to the
 * connection. A processor over the response buffer takes incoming bytes through Feed and moves
 * from state 1 (waiting for the 24-byte header) to state 2 (waiting for the body) to state 3 (key
 * and value extracted). Each instance handles one packet, so KvSession creates a new one per
 * request and per response.
 */
using System;

namespace App.Counters
{
    sealed class KvPacketProcessor
    {
        /// <summary>
        /// Shared zero-length array used for empty keys and values, so callers may receive the same
        /// instance.
        /// </summary>
        public static byte[] EmptyBytes = { };

        /// <summary>
        /// Fixed byte arrays used as packet keys or values by the Send methods. PlainMechanism is
        /// public so KvSession can pass it to SendSaslAuth.
        /// </summary>
        static byte[] AgentName = { 0x43, 0x44, 0x61, 0x74, 0x61, 0x20, 0x43, 0x6f, 0x75, 0x63, 0x68, 0x62, 0x61, 0x73,
                            0x65, 0x20, 0x44, 0x61, 0x74, 0x61, 0x20, 0x50, 0x72, 0x6f, 0x76, 0x69, 0x64, 0x65, 0x72 };
        static byte[] HelloFeatures = { 0x00, 0x0C };
        public static byte[] PlainMechanism = { 0x50, 0x4c, 0x41, 0x49, 0x4e };
        public static byte[] ScramSha1Mechanism = { 0x53, 0x43, 0x52, 0x41, 0x4d, 0x2d, 0x53, 0x48, 0x41, 0x31 };
        ByteBuffer buffer;
        /// <summary>
        /// 1 means reading the header, 2 reading the body and 3 complete; only Parse changes it
        /// after construction.
        /// </summary>
        int state;
        int bodyLength;
        int keyLength;
        int valueLength;
        int extrasLength;
        int status;
        byte[] key;
        byte[] value;

        internal KvPacketProcessor(ByteBuffer buffer)
        {
            this.buffer = buffer;
            state = 1;
        }

        internal bool IsComplete()
        {
            bool complete = (state == 3);
            return(complete);
        }

        internal int GetStatus()
        {
            int result = status;
            return(result);
        }

        internal byte[] GetValue()
        {
            byte[] result = value;
            return(result);
        }

        internal void Feed(byte[] data, int offset, int count)
        {
            // Throws once a packet is complete, so extra bytes are rejected rather than mixed into
            // the finished response.
            if(IsComplete())
            {
                throw new CouchbaseException("Couchbase", "Attempting to feed data into already full KV packet");
            }
            buffer.hO(data, offset, count);
            Parse();
        }

        internal void Parse()
        {
            byte[] data;
            switch(state)
            {
                case 1:
                    // Does nothing until at least 24 bytes are buffered; the next Feed calls Parse
                    // again.
                    if(buffer.nP() >= 24)
                    {
                        data = buffer.ni();
                        buffer.nJ();
                        
                        PacketHeaderReader reader = new PacketHeaderReader(data);
                        reader.TG(2);
                        // keyLength, extrasLength and status come from successive reader calls,
                        // and valueLength is what remains of the Un() total after key and extras.
                        // For example, key 0, extras 4 and a total of 10 give valueLength 6 and
                        // bodyLength 10.
                        keyLength = reader.UT();
                        extrasLength = reader.Uc();
                        reader.TG(1);
                        status = reader.UT();
                        valueLength = reader.Un() - (keyLength + extrasLength);
                        bodyLength = keyLength + extrasLength + valueLength;
                        
                        // Bytes beyond the first 24 are handed back to buffer.hO, so state 2 sees
                        // them as the start of the body.
                        if(data.Length > 24)
                        {
                            buffer.hO(data, 24, data.Length - 24);
                        }
                        state = 2;
                        
                        // Recurses at once when the body is empty or already buffered, so a packet
                        // that arrives in one Feed completes within that call.
                        if((bodyLength == 0) || (buffer.nP() >= bodyLength))
                        {
                            Parse();
                        }
                    }
                    break;
                case 2:
                    // The body is laid out as key, then extras, then value; extras are skipped and
                    // not kept.
                    if(buffer.nP() >= bodyLength)
                    {
                        byte[] packet = buffer.ni();
                        int position = 0;
                        if(keyLength == 0)
                        {
                            key = EmptyBytes;
                        }
                        else
                        {
                            key = new byte[keyLength];
                            Array.Copy(packet, position, key, 0, keyLength);
                            position += keyLength;
                        }
                        position += extrasLength;
                        if(valueLength == 0)
                        {
                            value = EmptyBytes;
                        }
                        else
                        {
                            value = new byte[valueLength];
                            Array.Copy(packet, position, value, 0, valueLength);
                        }
                        
                        state = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the bytes accumulated in the buffer through connection.SendBytes, then calls
        /// buffer.nJ. Every Send method uses it to transmit its request.
        /// </summary>
        internal void ReceiveResponse(ClientConnection connection)
        {
            byte[] packet = buffer.ni();
            connection.SendBytes(packet);
            buffer.nJ();
        }

        /// <summary>
        /// Writes a fixed-layout header, then key and value. The key-length field gets
        /// packetKey.Length and the extras fields are zero. Because no extras are sent, the
        /// total-body field is key plus value length, e.g. a 5-byte key and a 20-byte value give
        /// 25.
        /// </summary>
        internal void WritePacket(int opcode, byte[] packetKey, byte[] packetValue)
        {
            int valueLen = packetKey.Length + packetValue.Length;
            buffer.Tb(0x80);
            buffer.Tb(opcode);
            buffer.Te(packetKey.Length);
            buffer.Tb(0);
            buffer.Tb(0);
            buffer.Te(0);
            buffer.TY(valueLen);
            buffer.TY(1);
            buffer.Tf(0L);
            buffer.Tn(packetKey);
            buffer.Tn(packetValue);
        }

        /// <summary>
        /// Each Send method writes one packet with its own opcode and sends it at once; the reply
        /// arrives separately through KvSession.FeedBytes.
        /// </summary>
        internal void SendDataHello(ClientConnection connection)
        {
            WritePacket(0x1f, AgentName, HelloFeatures);
            ReceiveResponse(connection);
        }

        internal void SendListMechs(ClientConnection connection)
        {
            WritePacket(0x20, EmptyBytes, EmptyBytes);
            ReceiveResponse(connection);
        }

        internal void SendSaslAuth(ClientConnection connection, byte[] mechanism, byte[] payload)
        {
            WritePacket(0x21, mechanism, payload);
            ReceiveResponse(connection);
        }

        internal void SendSaslStep(ClientConnection connection, byte[] mechanism, byte[] payload)
        {
            WritePacket(0x21, mechanism, payload);
            ReceiveResponse(connection);
        }

        internal void SendClusterConfig(ClientConnection connection)
        {
            WritePacket(0xb5, EmptyBytes, EmptyBytes);
            ReceiveResponse(connection);
        }

        internal void SendQuit(ClientConnection connection)
        {
            WritePacket(0x07, EmptyBytes, EmptyBytes);
            ReceiveResponse(connection);
        }
    }
}
