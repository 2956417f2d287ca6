/*
 * Tracks sent packets in three packet number spaces and keeps one loss detection deadline for all
 * of them. OnPacketSent and OnAckReceived feed the per-space PacketNumberSpace objects. After each
 * change, UpdateLossDetectionTimer picks either the earliest time-threshold loss time or a probe
 * timeout, and OnLossDetectionTimeout acts on whichever of the two fired. PtoCount doubles the
 * probe timeout for each consecutive timeout and is cleared when an ACK arrives while
 * O.IsReadyToSend() holds, or when a space is discarded.
 */
namespace QueryEngine
{
    sealed partial class LossDetectionManager
    {
        private PacketNumberSpace[] spaces;
        public long LastSentTime;
        public long LastAckTime;
        public long LargestAckedTotal;
        internal RttStats Rtt;
        /// <summary>
        /// Number of probe timeouts since the last reset; each one doubles the backoff in
        /// GetPtoTimeAndSpace.
        /// </summary>
        internal int PtoCount;
        internal long LossDetectionDeadline;

        public LossDetectionManager(QuicConnection connection)
        {
            spaces = new PacketNumberSpace[3];
            LastSentTime = 0L;
            LastAckTime = 0L;
            LargestAckedTotal = 0L;
            O = null;
            Rtt = null;
            PtoCount = 0;
            LossDetectionDeadline = 0L;
            // O must be set before GetRttCalculator is read on the next line.
            O = connection;
            Rtt = O.GetRttCalculator();
            spaces[0] = new PacketNumberSpace(this);
            spaces[1] = new PacketNumberSpace(this);
            spaces[2] = new PacketNumberSpace(this);
        }

        public void OnPacketSent(Packet pkt)
        {
            // Packets that are not ack-eliciting or that have a negative type are not tracked for
            // loss.
            if(!pkt.HasAckElicitingFrame() || pkt.GetPacketType() < 0)
            {
                return;
            }

            //Add pkt to sentPackets
            spaces[pkt.GetPacketType()].OnPacketSent(pkt);
            // IsProbing is also what SentPacket records as IsInFlight, so the timer is re-armed
            // only for in-flight packets.
            if (pkt.IsProbing())
            {
                UpdateLossDetectionTimer();
            }
        }

        public void OnAckReceived(int pn_space, AckFrame ack, long recvTime)
        {
            var newlyAcked =  spaces[pn_space].OnAckReceived(ack, recvTime);
            // ACKs that acknowledge nothing new leave the timer and PtoCount untouched.
            if (!newlyAcked)
            {
                return;
            }

            O.GetTlsSession().G(pn_space, true, spaces[pn_space].LargestAcked);

            if (O.IsReadyToSend())
            {
                // The probe backoff is reset only once O.IsReadyToSend() holds; before that,
                // repeated timeouts keep growing it.
                PtoCount = 0;
            }

            UpdateLossDetectionTimer();
        }

        public SentPacket PopAckedPacket(int pn_space)
        {
            // Removes and returns the lowest-numbered ack-eliciting packet still tracked in the
            // space, or null if there is none.
            var ret = spaces[pn_space].DequeueAckEliciting();
            return ret;
        }

        // Call This Function When: After OnPacketSent,
        // When Detecting Packet Was Lost And Remove Packet, 
        // And When RTT Updated
        public void UpdateLossDetectionTimer()
        {
            var earliestLossTime = GetEarliestLossTime();
            var lossTime = earliestLossTime[0];
            // A pending time-threshold loss time takes priority over any probe timeout.
            if(lossTime != 0L)
            {
                this.LossDetectionDeadline = lossTime;
                if (O.ShouldLogLoss())
                {
                    LogInfo("Update the LossDetectionTimer to " + this.LossDetectionDeadline + "(Time Threshold Loss Detection)");
                }
                return;
            }

            // With nothing ack-eliciting in flight, the deadline is disarmed only once
            // O.IsReadyToSend() holds; otherwise GetPtoTimeAndSpace still arms one, based on
            // ArrayCopy.F().
            if (!HasAckElicitingInFlight() && O.IsReadyToSend())
            {
                this.LossDetectionDeadline = 0L;
            }
            else
            {
                var timeout = GetPtoTimeAndSpace();
                this.LossDetectionDeadline = timeout[0];
                if (O.ShouldLogLoss())
                {
                    LogInfo("Update the LossDetectionTimer to " + this.LossDetectionDeadline + "(PTO count(" + PtoCount + "))");
                }
            }
        }

        // OnLossDetectionTimeOut
        public void OnLossDetectionTimeout()
        {
            var earliestLossTime = GetEarliestLossTime();
            var lossTime = earliestLossTime[0];
            // GetEarliestLossTime returns the time and the space as two longs; the space is cast
            // back to an index.
            var pn_space = (int)(earliestLossTime[1]);
            if (lossTime != 0L)
            {
                // Time Threshold Loss Detection
                var lossPackets = spaces[pn_space].GetLostPackets();
                if (lossPackets.Count == 0)
                {
                    // A nonzero loss time implies at least one packet is waiting on the threshold,
                    // so an empty result throws.
                    throw new CertificateException("BUG: lossPackets.size() == 0");
                }

                O.HandleLostPackets(lossPackets);
                if (O.ShouldLogLoss())
                {
                    LogInfo("Packets lost detected, Reason: Time threshold exceed.");
                }
                UpdateLossDetectionTimer();
            }
            else
            {
                // PTO Timeout
                if (!HasAckElicitingInFlight())
                {
                    if (O.IsReadyToSend())
                    {
                        throw new CertificateException("BUG: peerCompletedAddressValidation");
                    }

                    if (HasHandshakeKeys())
                    {
                        O.SetSendPhase(1, false);
                    }
                    else
                    {
                        O.SetSendPhase(0, false);
                    }
                }
                else
                {
                    if (O.ShouldLogLoss())
                    {
                        LogInfo("PTO timeout, Try to send one/two more packets");
                    }
                    var timeout = GetPtoTimeAndSpace();
                    // With packets in flight, the probe goes to the space whose probe timeout is
                    // earliest, with true passed to SetSendPhase.
                    O.SetSendPhase((int)(timeout[1]), true);
                }
                
                // Incremented after choosing the probe, so the re-armed timer uses the doubled
                // backoff.
                PtoCount++;
                UpdateLossDetectionTimer();
            }
        }

        public ExtensionList DiscardSpace(int pn_space)
        {
            // Only spaces 0 and 1 can be discarded; asking for space 2 throws.
            if (pn_space == 2)
            {
                throw new CertificateException("BUG: discard APP Packet Number Space");
            }

            var id = spaces[pn_space];
            // The unacknowledged packets are returned to the caller before the list is replaced,
            // and the space's times are cleared so it no longer affects the deadline.
            var ret = id.SentPackets.ToList();
            id.SentPackets = new SortedNodeList();
            id.LastAckedSendTime = 0L;
            id.LossTime2 = 0L;
            PtoCount = 0;
            UpdateLossDetectionTimer();
            return ret;
        }

        private long[] GetEarliestLossTime()
        {
            // Picks the smallest nonzero LossTime2: a zero current value lets the next space take
            // over, and ties keep the lower space. For loss times 0, 40 and 30 the result is {30,
            // 2}; if all are zero it is {0, 2}.
            var pn_space = 0;
            var loss_time = spaces[0].LossTime2;
            if (loss_time == 0L || (spaces[1].LossTime2 != 0L && (spaces[1].LossTime2 < loss_time)))
            {
                pn_space = 1;
                loss_time = spaces[1].LossTime2;
            }
            if (loss_time == 0L || (spaces[2].LossTime2 != 0L && (spaces[2].LossTime2 < loss_time)))
            {
                pn_space = 2;
                loss_time = spaces[2].LossTime2;
            }
            var ret = new long[] { loss_time, pn_space };
            return ret;
        }

        private long[] GetPtoTimeAndSpace()
        {
            var id_init = spaces[0];
            var id_hdsk = spaces[1];
            var id_app = spaces[2];
            var lossMaxTime = Rtt.GetProbeTimeout(0L);
            // Doubling per timeout: a probe timeout of 300 with PtoCount 2 gives 300 * 4 = 1200.
            var backoff = lossMaxTime * (1 << PtoCount);
            long retsTime;
            int pn_space;
            if (!HasAckElicitingInFlight())
            {
                if (O.IsReadyToSend())
                {
                    throw new CertificateException("BUG: peerCompletedAddressValidation");
                }

                if (HasHandshakeKeys())
                {
                    retsTime = ArrayCopy.F() + backoff;
                    pn_space = 1;
                    var ret = new long[] { retsTime, pn_space };
                    return ret;
                }
                else
                {
                    retsTime = ArrayCopy.F() + backoff;
                    var ret = new long[] { retsTime, 0L };
                    return ret;
                }
            }

            retsTime = 0;
            pn_space = 0;
            // The first space with sent packets always takes the slot because retsTime starts at
            // 0; later spaces replace it only with a smaller positive time.
            if (id_init.HasSentPackets())
            {
                var t = id_init.LastAckedSendTime + backoff;
                if (retsTime == 0L || (t > 0 && (t < retsTime)))
                {
                    retsTime = t;
                    pn_space = 0;
                }
            }
            if (id_hdsk.HasSentPackets())
            {
                var t = id_hdsk.LastAckedSendTime + backoff;
                if (retsTime == 0L || (t > 0 && (t < retsTime)))
                {
                    retsTime = t;
                    pn_space = 1;
                }
            }
            // Space 2 counts only when O.GetKeysAvailable() holds, and its timeout also adds the
            // peer params' t, scaled by the same 2^PtoCount factor.
            if (O.GetKeysAvailable() && id_app.HasSentPackets())
            {
                var t = id_app.LastAckedSendTime + backoff + O.GetPeerParams().t * (1 << PtoCount);
                if (retsTime == 0L || (t > 0 && (t < retsTime)))
                {
                    retsTime = t;
                    pn_space = 2;
                }
            }
            var ret0 = new long[] { retsTime, pn_space };
            return ret0;
        }
        private bool HasHandshakeKeys()
        {
            var ret = O.GetTlsSession().T() != null || O.GetTlsSession().R() != null;
            return ret;
        }

        public bool HasAckElicitingInFlight()
        {
            // Packets reach the spaces through OnPacketSent only after its ack-eliciting check, so
            // a nonempty list in any space counts as ack-eliciting data in flight.
            var ret = spaces[0].HasSentPackets() || spaces[1].HasSentPackets() || spaces[2].HasSentPackets();

            return ret;
        }

        public ExtensionList GetAppPacketsContainingFrame(long streamId)
        {
            // Only the application space is searched; matching packets are removed from it as they
            // are returned.
            var ret = spaces[2].GetPacketsContainingFrame(streamId);
            return ret;
        }

        public void LogInfo(string s)
        {
            O.LogDebug("[Send Manager] " + s);
        }
    }
}
