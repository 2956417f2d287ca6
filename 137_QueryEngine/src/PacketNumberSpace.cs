/*
 * Keeps the sent packets of one packet number space in a list sorted by packet number, and runs
 * ACK processing and loss detection over it. OnPacketSent inserts a SentPacket. OnAckReceived
 * updates LargestAcked, removes the acknowledged packets through GetAckedPackets, takes an RTT
 * sample, then calls GetLostPackets and hands both lists to the connection. GetLostPackets also
 * recomputes LossTime2, which LossDetectionManager reads to arm its deadline. The ackedPackets and
 * lostPackets lists are reused, so a returned list holds only until the next call of the same
 * method.
 */
namespace QueryEngine
{
    sealed class PacketNumberSpace
    {
        /// <summary>
        /// -1 means nothing has been acked or sent yet, so packet number 0 still counts as larger.
        /// </summary>
        internal long LargestAcked = -1L, LargestSent = -1L;
        /// <summary>
        /// Earliest time at which a kept packet will cross the time threshold; 0 when none is
        /// pending.
        /// </summary>
        internal long LossTime2 = 0L; 
        /// <summary>
        /// Send time of the latest in-flight ack-eliciting packet; GetPtoTimeAndSpace adds the
        /// backoff to it.
        /// </summary>
        internal long LastAckedSendTime = 0L;
        internal SortedNodeList SentPackets = new SortedNodeList();
        private LossDetectionManager lossDetection = null;
        private ExtensionList ackedPackets = new ExtensionList();
        private ExtensionList lostPackets = new ExtensionList();

        public PacketNumberSpace(LossDetectionManager lossDetection)
        {
            this.lossDetection = lossDetection;
        }

        public void OnPacketSent(Packet newSentPacket)
        {
            var pkt_num = newSentPacket.GetPacketNumber();
            // SendTime is taken from ArrayCopy.F() at the moment of the call.
            var newNode = new SentPacket(newSentPacket, ArrayCopy.F());
            SentPackets.InsertSorted(pkt_num, newNode);

            // Update Largest packet number
            if (pkt_num > LargestSent)
            {
                LargestSent = pkt_num;
            }

            // Set `lastAckElicitingPacketSentTime`
            if (newNode.IsInFlight)
            {
                if (newNode.IsAckEliciting)
                {
                    this.LastAckedSendTime = newNode.SendTime;
                }

                lossDetection.O.AcknowledgeSentPacket(newNode);
            }
        }

        public bool OnAckReceived(AckFrame ack, long now)
        {
            var largestAckedPktNum = ack.LargestAcked();
            // Updated before the acked packets are removed, so the GetLostPackets call below sees
            // the new largest number.
            if (largestAckedPktNum > LargestAcked)
            {
                // Set `largest_acked_packet` for PN space
                LargestAcked = largestAckedPktNum;
            }

            // RemoveAckedPackets
            var newAckedPackets = GetAckedPackets(ack);
            if (newAckedPackets.Count == 0)
            {
                return false;
            }

            // GetAckedPackets collects in ascending packet number, so the last entry is the
            // highest newly acked packet.
            var lastPkt = (newAckedPackets[newAckedPackets.Count - 1] as SentPacket);

            // An RTT sample is taken only when the ACK's largest number is itself newly acked and
            // at least one newly acked packet is ack-eliciting.
            if (lastPkt.PacketNumber == ack.LargestAcked() && ContainsAckEliciting(newAckedPackets))
            {
                var rtt = 0L;
                // For packets IsHandshakePacket accepts, the frame's delay is converted by
                // AckFrame.EncodeDelay and capped at the peer params' t; otherwise 0 is passed as
                // the delay.
                if (lastPkt.IsHandshakePacket())
                {
                    var ackDelay = AckFrame.EncodeDelay(ack.AckDelay, lossDetection.O.GetMaxBidiStreams());
                    rtt = System.Math.Min(ackDelay, lossDetection.O.GetPeerParams().t);
                }

                // The sample is the difference between the now argument and the packet's SendTime,
                // truncated to int.
                lossDetection.Rtt.UpdateRtt((int)((long)now - lastPkt.SendTime), (int)rtt);

                if (lossDetection.O.ShouldLogRtt())
                {
                    lossDetection.O.LogDebug(lossDetection.Rtt.ToString());
                }
            }

            var newLostDetectedPackets = GetLostPackets();
            if (newLostDetectedPackets.Count > 0)
            {
                lossDetection.O.HandleLostPackets(newLostDetectedPackets);
            }

            lossDetection.O.HandleAckFrames(newAckedPackets);

            LogPackets("On receive ACK", newAckedPackets, newLostDetectedPackets);
            // The empty case already returned false above, so this is true here.
            return newAckedPackets.Count > 0;
        }

        public SentPacket DequeueAckEliciting()
        {
            // Walks from the lowest number and removes only the first ack-eliciting packet found;
            // packets that are not ack-eliciting stay in the list.
            SentPacket ret = null;
            var node = SentPackets.GetHeadNode();
            for (var i = node; i != null; i = i.Next)
            {
                var pkt = (SentPacket)i.Value;
                if (!pkt.IsAckEliciting)
                {
                    continue;
                }

                SentPackets.RemoveNode(i);
                ret = pkt;
                break;
            }

            return ret;
        }

        public ExtensionList GetAckedPackets(AckFrame ack)
        {
            ackedPackets.Clear();
            var node = SentPackets.GetHeadNode();
            if (node == null)
                return ackedPackets;
                
            var current_sent_packet = (SentPacket)node.Value;
            // AckRanges holds flat [begin, end] pairs; j starts at the last pair and steps back
            // two at a time while the sent list is walked forward. Example: sent packets 1 to 6
            // and AckRanges {5, 6, 1, 2} visit [1,2] first, collecting 1 and 2, then skip 3 and 4,
            // then collect 5 and 6.
            for (var j = ack.AckRanges.Length - 2; node != null && j >= 0; )
            {
                var begin = ack.AckRanges[j];
                var end = ack.AckRanges[j + 1];
                // Inside the current range: take every consecutive packet up to end, then hand the
                // first and last matched nodes to ReplaceNode.
                if (current_sent_packet.PacketNumber >= begin && current_sent_packet.PacketNumber <= end)
                {
                    var base_node = node;
                    var next_node = node;
                    //LOCATE
                    while (node != null)
                    {
                        ackedPackets.Add(current_sent_packet);
                        next_node = node;
                        node = node.Next;
                        if (node != null)
                        {
                            current_sent_packet = (SentPacket)node.Value;
                        }
                        if (!(node != null && current_sent_packet.PacketNumber <= end)) break;
                    }
                    SentPackets.ReplaceNode(base_node, next_node);

                    j = j - 2;
                }
                else if (current_sent_packet.PacketNumber > end)
                {
                    j = j - 2;
                    continue;
                }
                else
                {
                    // The packet is below begin: advance the list until a packet reaches begin or
                    // the list ends.
                    while (node != null)
                    {
                        node = node.Next;
                        if (node != null)
                        {
                            current_sent_packet = (SentPacket)node.Value;
                        }
                        if (!(node != null && current_sent_packet.PacketNumber < begin)) break;
                    }
                }
            }

            return ackedPackets;
        }

        public static double TimeThreshold = 1.125;
        //Detect newly lost sent packets
        public ExtensionList GetLostPackets()
        {
            lostPackets.Clear();
            LossTime2 = 0L;
            // Example: with latest RTT 80 and smoothed RTT 100, the threshold is (long)(1.125 *
            // 100) = 112; it is raised to at least 1.
            var lossMaxTime = (long)(TimeThreshold * System.Math.Max(lossDetection.Rtt.GetLatestRttValue(), lossDetection.Rtt.GetSmoothedRttOrDefault()));
            lossMaxTime = System.Math.Max(lossMaxTime, 1L);
            // Packets with SendTime at or before this cutoff have exceeded the time threshold.
            var lossTime = ArrayCopy.F() - lossMaxTime;
            var node = SentPackets.GetHeadNode();
            while (node != null)
            {
                var current_sent_packet_node = node;
                var current_sent_packet = (SentPacket)current_sent_packet_node.Value;
                // The next node is read before the current one may be removed.
                node = node.Next;
                // The list is sorted, so the scan stops at the first packet that LargestAcked does
                // not yet cover.
                if (current_sent_packet.PacketNumber > LargestAcked)
                {
                    break;
                }
                // A packet is kept when it is recent and fewer than three higher numbers were
                // acked: with LargestAcked 10, packet 8 is kept while packet 7 is lost. Kept
                // packets set LossTime2 to the earliest SendTime plus the threshold.
                if (current_sent_packet.SendTime > lossTime && LargestAcked < current_sent_packet.PacketNumber + 3)
                {
                    if (LossTime2 == 0L)
                    {
                        LossTime2 = current_sent_packet.SendTime + lossMaxTime;
                    }
                    else
                    {
                        LossTime2 = System.Math.Min(LossTime2, current_sent_packet.SendTime + lossMaxTime);
                    }
                    continue;
                }

                SentPackets.RemoveNode(current_sent_packet_node);
                lostPackets.Add(current_sent_packet);
                if (current_sent_packet.SendTime <= lossTime)
                {
                    if (lossDetection.O.ShouldLogLoss())
                    {
                        lossDetection.LogInfo("Packet lost detected: PktNum(" + current_sent_packet.PacketNumber + "), Reason: Time threshold exceed. SendTime(" + current_sent_packet.SendTime + "), LossTime(" + lossTime + ")");
                    }
                    continue;
                }

                if (lossDetection.O.ShouldLogLoss())
                {
                    lossDetection.LogInfo("Packet lost detected: PktNum(" + current_sent_packet.PacketNumber + "), Reason: Packet threshold exceed. CurrentAckedPacketNum(" + LargestAcked + ")");
                }
            }
            return lostPackets;
        }

        public bool HasSentPackets()
        {
            var ret = !(SentPackets.GetHeadNode() == null);
            return ret;
        }

        public ExtensionList GetPacketsContainingFrame(long streamId)
        {
            var ret = new ExtensionList();
            // i is advanced before the current node may be removed, and the inner break adds each
            // packet at most once.
            for (var i = SentPackets.GetHeadNode(); i != null; )
            {
                var node = i;
                i = i.Next;
                var pkt = (SentPacket)node.Value;
                var frames = pkt.GetPacket().GetFrames();
                for (var j = 0; j < frames.Count; j++)
                {
                    var frame = frames[j];
                    var streamFrame = frame as StreamFrame;
                    if (!(streamFrame is StreamFrame))
                    {
                        continue;
                    }

                    if(streamFrame.StreamId != streamId)
                    {
                        continue;
                    }

                    ret.Add(pkt);
                    SentPackets.RemoveNode(node);
                    break;
                }
            }

            return ret;
        }

        // Check if at least one of the packets is ack-eliciting
        private bool ContainsAckEliciting(ExtensionList acks)
        {
            for (var i = 0; i < acks.Count; i++)
            {
                var pkt = (SentPacket)acks[i];
                if (!pkt.IsAckEliciting)
                {
                    continue;
                }
    
                return true;
            }

            return false;
        }

        private void LogPackets(string stmt, ExtensionList ackdPkt, ExtensionList lostPkt)
        {
            if (!lossDetection.O.ShouldLogLoss())
            {
                return;
            }

            var s = stmt;
            s += ", Acked Packets: [" + FormatPacketNumbers(ackdPkt) + "]";
            s += ", Loss Packets: [" + FormatPacketNumbers(lostPkt) + "]";
            s += ", UnAcked Packets: [" + FormatPacketNumbers(SentPackets.ToList()) + "]";
            lossDetection.LogInfo(s);
        }

        private string FormatPacketNumbers(ExtensionList pkts)
        {
            if (pkts == null || pkts.Count == 0)
            {
                var ret0 = "EMPTY";
                return ret0;
            }

            var s = "";
            for (var i = 0; i < pkts.Count; i++)
            {
                var pkt = (SentPacket)pkts[i];
                if (i > 0)
                {
                    s += ",";
                }
                s += pkt.PacketNumber;
            }
            var ret = s;
            return ret;
        }
    } 
}
