/*
 * Tracks received packet numbers for three packet number spaces, indexed 0 to 2 by packet type,
 * and decides when to acknowledge them. OnPacketReceived routes each packet to its space,
 * GenerateAck builds that space's ACK frame, OnAckSent removes the ranges an ACK carried, and
 * GetEarliestAckAlarm merges the per-space alarms.
 */
namespace QueryEngine
{
    sealed partial class AckManager
    {
        private ReceivedPacketSpace[] spaces;

        public AckManager(QuicConnection connection)
        {
            spaces = new ReceivedPacketSpace[3];
            q = null;
            q = connection;
            spaces[0] = new ReceivedPacketSpace(this);
            spaces[1] = new ReceivedPacketSpace(this);
            spaces[2] = new ReceivedPacketSpace(this);
        }

        public void OnPacketReceived(Packet packet)
        {
            // Packets with a negative type belong to no space and are neither recorded nor
            // reported.
            if (packet.GetPacketType() < 0)
            {
                return;
            }

            spaces[packet.GetPacketType()].OnPacketReceived(packet);
            // LossDetectionManager makes the same call on ACK receipt, but with true and the
            // sender's largest acked number.
            q.GetTlsSession().G(packet.GetPacketType(), false, spaces[packet.GetPacketType()].LargestReceivedNum);
        }

        public AckFrame GenerateAck(int pn_space, bool force)
        {
            var ret = spaces[pn_space].GenerateAck(force);
            return ret;
        }

        public long GetEarliestAckAlarm()
        {
            var init = spaces[0].AckAlarmTime;
            var hdsk = spaces[1].AckAlarmTime;
            var app = spaces[2].AckAlarmTime;
            // Zero means no alarm, so only positive times compete; with alarms 0, 500 and 300 the
            // result is 300, and with all three zero it is 0.
            var min = long.MaxValue;
            if (init > 0L && init < min)
            {
                min = init;
            }
            if (hdsk > 0L && hdsk < min)
            {
                min = hdsk;
            }
            if (app > 0L && app < min)
            {
                min = app;
            }
            var ret = min == long.MaxValue ? 0L : min;
            return ret;
        }

        public void OnAckSent(int pn_space, AckFrame ack)
        {
            spaces[pn_space].RecordAckedRanges(ack.AckRanges);
        }

        public void LogInfo(string message)
        {
            q.LogDebug("[Receive Manager] " + message);
        }
    }
}
