/*
 * Tracks which packet numbers of one space have arrived and when an ACK for them is due.
 * OnPacketReceived records each number in ReceivedRanges and updates AckNeeded, AckQueued,
 * PacketsSinceAck and AckAlarmTime. GenerateAck turns the ranges into an AckFrame and resets that
 * state, and RecordAckedRanges later drops the ranges an ACK carried. LastAck, the most recently
 * generated frame, is used to spot packets that arrive in gaps it reported.
 */
namespace QueryEngine
{
    sealed class ReceivedPacketSpace
    {
        internal PacketRangeSet ReceivedRanges = new PacketRangeSet();
        /// <summary>
        /// Added to the receive time to set the ACK alarm; at 0 the alarm is set at the receive
        /// time itself.
        /// </summary>
        internal long MaxAckDelay = 0L;
        internal int AckDelayExponent = 3;
        internal long LargestReceivedNum = 0, LargestReceivedTime = 0;
        /// <summary>
        /// Numbers below this are ignored on arrival.
        /// </summary>
        internal long MinimumPacketNum = 0L;
        internal bool AckNeeded = false, AckQueued = false;
        internal int PacketsSinceAck = 0;
        internal long AckAlarmTime = 0L;
        internal AckFrame LastAck = null;
        private AckManager ackManager = null;

        public ReceivedPacketSpace(AckManager rm)
        {
            this.ackManager = rm;
        }

        public void OnPacketReceived(Packet packet)
        {
            var num = packet.GetPacketNumber();
            if (num < MinimumPacketNum)
            {
                return;
            }

            // Checked before the number is added, against the last ACK: a number below that ACK's
            // largest that the ACK did not contain.
            var isDup = IsMissing(num);
            // Using >= also refreshes LargestReceivedTime when the same largest number arrives
            // again.
            if (num >= LargestReceivedNum)
            {
                LargestReceivedNum = num;
                LargestReceivedTime = ArrayCopy.F();
            }
            var existInMgr = ReceivedRanges.AddPacketNumber(num);
            var isAppc_q = packet.HasAckElicitingFrame();
            if (isAppc_q && existInMgr)
            {
                AckNeeded = true;
            }
            // The queue logic runs for every ack-eliciting packet, repeated numbers included,
            // while AckNeeded is set only for new ones.
            if (isAppc_q)
            {
                UpdateAckQueue(LargestReceivedTime, isDup);
            }
        }

        public void RecordAckedRanges(long[] ranges)
        {
            // Removes the spans carried in a sent ACK so later ACKs do not list them again; the
            // log prints the removed spans as [start, end] pairs.
            var acked = ReceivedRanges.SubtractRanges(ranges);
            if (ackManager.q.ShouldLogReceived())
            {
                var b = new System.Text.StringBuilder();
                b.Append("Acked Packets: ");
                for (int j = 0; j < acked.Count; j += 2)
                {
                    b.Append("[" + acked[j] + ", " + acked[j + 1] + "]");
                }
                LogRanges(b.ToString());
            }
        }

        private void UpdateAckQueue(long recvTime, bool isDup)
        {
            if (LastAck == null)
            {
                // Until the first ACK has been generated, every ack-eliciting packet queues one at
                // once.
                if (!AckQueued)
                {
                    ackManager.LogInfo("Queueing ACK because the first packet should be acknowledged.");
                }
                AckQueued = true;
            }
            else if (!AckQueued)
            {
                PacketsSinceAck++;

                if (isDup)
                {
                    AckQueued = true;
                }

                // Example: after an ACK, the first packet sets PacketsSinceAck to 1 and arms the
                // alarm; the second reaches 2 and queues the ACK.
                if (PacketsSinceAck >= 2)
                {
                    ackManager.LogInfo("Queueing ACK because we have " + PacketsSinceAck + " received after the last ACK");
                    AckQueued = true;
                }
                else if (AckAlarmTime == 0L)
                {
                    AckAlarmTime = recvTime + MaxAckDelay;
                    ackManager.LogInfo("Set ACK Alarm to " + AckAlarmTime);
                }

                if (HasNewMissing())
                {
                    AckQueued = true;
                }

                // A queued ACK no longer needs the alarm, so the alarm is cleared.
                if (AckQueued)
                {
                    AckAlarmTime = 0L;
                }
            }
        }

        public AckFrame GenerateAck(bool forceACK)
        {
            if (!AckNeeded)
            {
                return null;
            }

            var now = ArrayCopy.F();
            // With forceACK true, an ACK is built only when one is queued or the alarm is set and
            // not after ArrayCopy.F(); with false it is built whenever AckNeeded holds.
            if (forceACK == true)
            {
                if (!AckQueued && (AckAlarmTime == 0L || AckAlarmTime > now))
                {
                    return null;
                }
                if (!AckQueued && AckAlarmTime != 0L)
                {
                    ackManager.LogInfo("Sending ACK because the ACK timer expired");
                }
            }
            var ret = new AckFrame();
            // The delay is the time since the largest number arrived, converted by
            // AckFrame.DecodeDelay with AckDelayExponent.
            ret.AckDelay = (int)AckFrame.DecodeDelay(now - LargestReceivedTime, AckDelayExponent);
            
            ret.AckRanges = BuildAckRanges(ret.AckDelay);
            // Resetting the queue state here makes the next ACK wait again for two packets, a gap
            // or the alarm.
            LastAck = ret;
            AckAlarmTime = 0L;
            AckQueued = false;
            AckNeeded = false;
            PacketsSinceAck = 0;
            return ret;
        }

        private bool IsMissing(long num)
        {
            if (LastAck == null || num < MinimumPacketNum)
            {
                return false;
            }

            var ret = num < LastAck.LargestAcked() && !LastAck.ContainsPacket(num);
            return ret;
        }

        private bool HasNewMissing()
        {
            if (LastAck == null)
            {
                return false;
            }

            var top = ReceivedRanges.GetHead();
            // Example: after an ACK whose largest was 10, a highest range of [12,12] is a lone
            // packet beyond a gap at 11, so it counts as newly missing.
            var ret = top != null && top.Start > LastAck.LargestAcked() + 1 && top.GetLength() == 1L;
            return ret;
        }

        /// <summary>
        /// Calculate and generate Ack range array
        /// </summary>
        private long[] BuildAckRanges(long ack_delay)
        {
            if (ReceivedRanges.IsEmpty())
            {
                return new long[0];
            }

            var nodes = ReceivedRanges.ToList();
            // ToList yields ranges lowest first; filling from the end puts the highest range
            // first, as [start, end] pairs.
            var firstRanges = new long[nodes.Count * 2];
            var num = 0;
            for (var i = nodes.Count - 1; i >= 0; i--)
            {
                var node = (PacketRange)nodes[i];
                firstRanges[num++] = node.Start;
                firstRanges[num++] = node.End;
            }

            // If AckFrame.CountRangesThatFit allows every pair, the full array is used.
            var firstRangeSize = AckFrame.CountRangesThatFit(firstRanges, ack_delay);
            if (firstRangeSize * 2 == firstRanges.Length)
            {
                return firstRanges;
            }

            var ackRanges = new long[firstRangeSize * 2];
            var remainedRange = new long[firstRanges.Length - 2 * firstRangeSize];
            ArrayCopy.r(firstRanges, 0, ackRanges, 0, firstRangeSize * 2);
            // The dropped pairs are copied back lowest first and removed from ReceivedRanges, so
            // they are not reported again. Example: {10,12, 5,7, 1,2} with two fitting pairs sends
            // {10,12, 5,7} and subtracts {1,2}.
            for (var i = 0; i < remainedRange.Length; i += 2)
            {
                remainedRange[i] = firstRanges[firstRanges.Length - 2 - i];
                remainedRange[i + 1] = firstRanges[firstRanges.Length - 1 - i];
            }
            ReceivedRanges.SubtractRanges(remainedRange);
            ackManager.LogInfo("The number of Ack ranges are too large, drop the Ack ranges below "
                + remainedRange[remainedRange.Length - 1]);
            return ackRanges;
        }

        private void LogRanges(string s)
        {
            if (!ackManager.q.ShouldLogReceived())
            {
                return;
            }

            var b = new System.Text.StringBuilder();
            if (s.Length > 0)
            {
                b.Append(s + ", ");
            }

            b.Append("LargestPacketNum: " + LargestReceivedNum + ", ");
            b.Append("LargestPacketRecvTime: " + LargestReceivedTime + ", ");
            b.Append("Packet Num Ranges: ");
            var nodes = ReceivedRanges.ToList();
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = (PacketRange)nodes[i];
                b.Append("[" + node.Start + ", " + node.End + "]");
            }
            b.Append(",");
            ackManager.LogInfo(b.ToString());
        }
    }
}
