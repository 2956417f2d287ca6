/*
 * Server-side session for one socket that sends each protocol callback on to its ConnectionManager
 * together with its SessionKey. The manager is responsible for the real work and for routing to
 * other sessions. The attention flag is kept locally. Incoming packets pass through a one-time
 * filter before being forwarded.
 */
using System;
using System.Net.Sockets;

namespace App.Keyed {
    internal class ConnectionSession : ConnectionBase, ICloneable {
        private ConnectionManager manager = null;
        /// <summary>
        /// Nonzero only until the first packet is processed; it arms the check that can drop that
        /// first packet.
        /// </summary>
        private int pendingCheck = 0;

        protected internal bool AttentionPending = false;
        protected internal string SessionKey = null;

        protected internal ConnectionSession(ConnectionManager manager, Socket socket, object state, string sessionKey) : base(null, socket, state) {
            this.manager = manager;
            // The filter is armed (16) only when the inherited djl flag is set at construction.
            pendingCheck = djl ? 16 : 0;
            SessionKey = sessionKey;
        }//f

        public override void SetAttentionPending(bool value) { AttentionPending = value; }

        public override bool GetAttentionPending() { bool value = AttentionPending; return value; }

        public string GetSessionKey() { string key = SessionKey; return key; }

        public override void SendMessage(int number, string text) {
            this.manager.AddConnection(SessionKey, number, text);
        }

        public override void Flush() {
            this.manager.CloseConnection(SessionKey);
        }

        public override void ProcessPacket(byte[] packet, bool isLast) {
            // Packet bytes are read only when the filter is armed, because && short-circuits. In
            // that case the packet must have at least four bytes.
            bool skip = (
                (this.pendingCheck > 0)
                && (packet[0] == 0x14)
                && (packet[1] == 0x00)
                && (packet[2] == 0x00)
                && (packet[3] == 0x0C)
            );

            if (skip) {
                this.pendingCheck = 0;
            } else {
                // The counter is cleared on both branches, so at most the first packet can ever be
                // dropped, and every later packet reaches the manager.
                this.pendingCheck = 0;
                this.manager.ReceiveData(SessionKey, packet, isLast);
            }
        }//f

        public override void SendWarning(int number, string text) {
            this.manager.RemoveConnection(SessionKey, number, text);
        }

        public override void SendReturnValue(int number, string text) {
            this.manager.NotifyError(SessionKey, number, text);
        }

        public override void SendRpcRequest(byte[] data, string procedure, string parameterNames, string parameterTypes, bool[] outputFlags) {
            this.manager.SendRequest(SessionKey, data, procedure, parameterNames, parameterTypes, outputFlags);
        }

        public override void SendBatch(string text) {
            this.manager.SendMessage(SessionKey, text);
        }

        protected internal void WriteBuffer(byte[] data) {
            D(data, 1);
        }//f

        public Object Clone() {
            // Cloning always throws error 702, so a session cannot be duplicated through
            // ICloneable.
            throw new ExceptionFormatter(702, "Clone is not supported by Connection.");
        }//f

    }//cls

}//nmsp
