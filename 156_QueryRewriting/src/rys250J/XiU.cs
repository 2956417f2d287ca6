/*
 * Implements BBR-style congestion control, as its log strings name it, for one sender. l stamps
 * each packet on send and counts it in flight. On acknowledgment, k records the delivery and picks
 * the basis of the rate sample, and b turns that into a RateSample. b then updates the model
 * (bottleneck rate via XiZ, minimum RTT, rounds) and the state machine: startup 0, drain 1,
 * ProbeBW 2, ProbeRTT 3. The model sets pacingRate, sendQuantum and cwnd, which c, y and O expose.
 * P should start each ack batch, and k must run after it before b finds a sample. Times are in
 * Stopwatch milliseconds, and only l, b and k lock syncRoot.
 */
using System;
using System.Diagnostics;
using System.Text;
namespace rys250J
{
    sealed class XiU
    {

        /// <summary>
        /// Pacing and cwnd gain in startup, also used as the cwnd gain in drain.
        /// </summary>
        public static double lbs = 2.886;
        /// <summary>
        /// Drain pacing gain; being below 1, it lets inflight fall back toward Inflight(1).
        /// </summary>
        public static double f = 0.3466204506065858;

        public static double L = 2d;

        /// <summary>
        /// Eight-phase ProbeBW pacing-gain cycle stepped by AdvanceCyclePhase: one phase at 1.25,
        /// one at 0.75, then six at 1.
        /// </summary>
        public static double[] lbt = new double[] {
            1.25,
            0.75, 1d, 1d, 1d, 1d, 1d, 1d
        };

        /// <summary>
        /// Floor for cwnd, starting cwnd and starting pacing rate, the Inflight result before any
        /// RTT sample, and the inflight level at which ProbeRTT begins its 200 ms hold.
        /// </summary>
        const long MinCwnd = 5696;

        /// <summary>
        /// Total nEp() units acknowledged by k; send-time copies of it in packet.S define rounds
        /// and sample bases.
        /// </summary>
        long delivered = 0;

        double deliveredTime = 0;

        double firstSentTime = 0;

        /// <summary>
        /// When positive, this is the delivered level up to which the sender counts as app-limited.
        /// Packets sent while it is set carry the flag in packet.X, and GenerateRateSample clears
        /// it once delivered passes it.
        /// </summary>
        long appLimited = 0;
        long pendingTransmissions = 0;
        long lostOut = 0;
        long retransOut = 0;
        long packetsInFlight = 0;
        long priorInflight = 0;
        long packetsLost = 0;

        RateSample rateSample = new RateSample();

        /// <summary>
        /// 0 startup, 1 drain, 2 ProbeBW, 3 ProbeRTT, as the Enter methods' log strings show.
        /// </summary>
        int state = 0;

        /// <summary>
        /// Measured in units per millisecond; l divides a packet's nEp() by it to get
        /// nextSendTimeInterval.
        /// </summary>
        double pacingRate = 0;
        long sendQuantum = 0;

        long cwnd = MinCwnd;
        double btlBw = 0;

        int btlBwFilterLength = 10;

        double fullBw = 0;

        long fullBwCount = 0;

        double rtProp = 0;

        double rtPropStamp = 0;

        double probeRttDoneStamp = 0;
        bool probeRttRoundDone = false;
        bool packetConservation = false;
        bool idleRestart = false;
        bool rtPropExpired = false;

        /// <summary>
        /// rtProp counts as expired after 10000 ms without being refreshed, which sends the state
        /// machine into ProbeRTT.
        /// </summary>
        int rtPropFilterLength = 1000 * 10;

        double pacingGain = 1d;
        double cwndGain = 1d;

        int cycleIndex = 0;

        double cycleStamp = 0;
        bool filledPipe = false;

        int roundCount = 0;
        bool roundStart = false;

        /// <summary>
        /// The delivered value that an acked packet's S must reach to end the current round.
        /// </summary>
        long nextRoundDelivered = 0;

        double nextSendTimeInterval = 0;

        long targetCwnd = 0;

        long priorCwnd = 0;
        bool packetSizeProbeEnabled = false;

        int bestPacketSize = 0;
        double bestPacketSizeBw = 0;

        int maxPacketSize = 0;
        int currentPacketSize = 0;
        bool packetSizeProbeDone = false;

        int packetSizeRound = 0;

        XiZ btlBwFilter;

        object syncRoot = new object();

        bool debugEnabled = false;

        public XiU()
        {
            btlBwFilter = new XiZ();
            W();
        }

        public void c(int size)
        {
            // Setting a new ceiling also re-arms packet-size probing.
            maxPacketSize = size;
            packetSizeProbeDone = false;
        }

        public void r(int size)
        {
            currentPacketSize = size;
        }

        public int G()
        {
            int size = currentPacketSize;
            return size;
        }

        public void d(bool enabled)
        {
            debugEnabled = enabled;
        }

        public static double V()
        {
            // Converts Stopwatch ticks to milliseconds; with Frequency 10000000, a timestamp of
            // 25000000 ticks gives 2500 ms.
            double milliseconds = Stopwatch.GetTimestamp() * 1d * 1000d / Stopwatch.Frequency;
            return milliseconds;
        }

        private double Now()
        {
            return V();
        }

        public void l(Xio packet)
        {
            lock (syncRoot)
            {
                // When nothing is in flight, both stamps restart at now, so elapsed times measured
                // from them begin after the idle gap.
                if (packetsInFlight == 0)
                {
                    firstSentTime = Now();
                    deliveredTime = Now();
                }

                // The packet keeps the sender state at send time; k compares these values with the
                // state at ack time.
                packet.n = firstSentTime;
                packet.p = deliveredTime;
                packet.S = delivered;

                packet.X = appLimited != 0;

                packetsInFlight += packet.nEp();

                // Wait before the next send at the current rate; with the starting pacingRate of
                // 5696 and an nEp() of 1424, this gives 0.25 ms.
                nextSendTimeInterval = packet.nEp() / pacingRate;

                packet.c = nextSendTimeInterval;
            }

            e();

            if (debugEnabled)
            {
                y("onSent, p=>" + packet.ToString() + "  this:" + this.ToString());
            }
        }

        public void P()
        {
            // Starts an ack batch: it clears the sample so k picks a new basis, and it snapshots
            // inflight for IsNextCyclePhase.
            ResetRateSample();

            priorInflight = packetsInFlight;
        }

        public void b(Xio packet)
        {
            lock (syncRoot)
            {
                // The result of GenerateRateSample only chooses the debug line; UpdateOnAck runs
                // either way.
                bool generated = GenerateRateSample(packet);
                if (debugEnabled)
                {
                    y("===afterAck=== P=> " + packet.ToString());
                }

                if (generated)
                {
                    if (debugEnabled)
                    {
                        y("GenerateRateSample rs=> " + rateSample.ToString());
                    }
                }
                else
                {
                    if (debugEnabled)
                    {
                        y("nofiled...");
                    }
                }

                this.UpdateOnAck(packet);

                if (debugEnabled)
                {
                    y("afterAck " + this.ToString());
                }
            }
        }

        public void k(Xio packet)
        {
            lock (syncRoot)
            {
                // d is the RTT sample used by UpdateRtProp: now minus packet.r minus 2, replaced
                // by Xij.kxl when it is not positive.
                packet.d = Now() - packet.r - 2d;

                if (packet.d <= 0)
                {
                    packet.d = Xij.kxl;
                }

                // p is zeroed at the end once the packet is counted, so a repeated ack for the
                // same packet returns here without counting it twice.
                if (packet.p == 0)
                {
                    return;
                }

                packetsInFlight -= packet.nEp();
                delivered += packet.nEp();
                deliveredTime = Now();

                // The acked packet becomes the sample basis when no basis is set yet or when it
                // was sent at a higher delivered level. Within a batch the latest-sent packet
                // wins: an S of 3000 replaces an s of 2000, while an S of 1500 does not.
                if (rateSample.s <= 0
                    || packet.S > rateSample.s)
                {
                    rateSample.s = packet.S;
                    rateSample.r = packet.p;
                    rateSample.T = packet.X;
                    // Send elapsed runs from the packet's firstSentTime stamp to packet.r, and ack
                    // elapsed runs from its deliveredTime stamp to now; each is reduced by 2 and
                    // floored at Xij.kxl.
                    rateSample.n = packet.r - packet.n - 2d;

                    if (rateSample.n <= 0)
                    {
                        rateSample.n = Xij.kxl;
                    }

                    rateSample.Q = deliveredTime - packet.p - 2d;

                    if (rateSample.Q <= 0)
                    {
                        rateSample.Q = Xij.kxl;
                    }

                    // Packets sent after this point measure their send elapsed from this packet's
                    // r.
                    firstSentTime = packet.r;
                }

                packet.p = 0;
            }
        }

        public void A(bool hasPendingData)
        {
            // Marks the sender app-limited up to delivered plus inflight when there is no pending
            // data, no pending transmissions, inflight is under cwnd and lostOut is no more than
            // retransOut.
            if (!hasPendingData
                && pendingTransmissions == 0
                && packetsInFlight < cwnd
                && lostOut <= retransOut)
            {
                appLimited = delivered + packetsInFlight;
            }
        }

        //ref https://datatracker.ietf.org/doc/html/draft-cheng-iccrg-delivery-rate-estimation
        public void e()
        {
            HandleRestartFromIdle();
        }

        private void HandleRestartFromIdle()
        {
            // Acts only when nothing is in flight and the app-limited mark is set. It flags
            // idleRestart, which stops CheckProbeRtt from entering ProbeRTT on the next ack, and
            // in ProbeBW it re-paces at 1 × btlBw.
            if (packetsInFlight != 0
                || appLimited <= 0)
            {
                return;
            }

            idleRestart = true;
            if (2 == state)
            {
                SetPacingRateWithGain(1);
            }
        }

        public void W()
        {
            Init();
        }

        public void y(String message)
        {
        }

        public void O(String message)
        {
        }

        public bool c()
        {
            bool allowed = packetsInFlight < cwnd;
            return allowed;
        }

        public bool y()
        {
            return c();
        }

        public double O()
        {
            return nextSendTimeInterval;
        }

        //-----------------Private Methods------------

        private void ResetRateSample()
        {
            rateSample = new RateSample();
        }

        private bool GenerateRateSample(Xio packet)
        {
            // Once delivered moves past the app-limited mark, that period is over.
            if (appLimited > 0
                && delivered > appLimited
                )
            {
                appLimited = 0;
            }

            // r stays 0 until k has taken a basis since the last reset, so no rate can be formed.
            if (rateSample.r == 0)
            {
                return false;
            }

            // The interval is the larger of send and ack elapsed. Example: n 20, Q 25, s 4304 and
            // delivered 10000 give V 25, lcw 5696 and D 227.84 per ms.
            rateSample.V = Math.Max(rateSample.n, rateSample.Q);
            rateSample.lcw = delivered - rateSample.s;

            // An interval shorter than the current rtProp is rejected and marked V -1, and D keeps
            // its earlier value; b still runs the model update.
            if (rateSample.V < rtProp)
            {
                rateSample.V = -1;
                return false;
            }

            if (rateSample.V != 0)
            {
                rateSample.D = rateSample.lcw / rateSample.V;
            }

            return true;
        }
        
        private void Init()
        {
            rtProp = 0;

            rtPropStamp = Now();

            probeRttDoneStamp = 0;
            probeRttRoundDone = false;
            packetConservation = false;
            priorCwnd = 0;
            idleRestart = false;

            InitRoundCounting();
            InitFullPipe();

            // InitPacingRate runs before EnterStartup, so it uses the gain in effect at that
            // moment; at construction that gain is 1, which gives a pacingRate of 5696.
            InitPacingRate();
            EnterStartup();
      }

        private void EnterStartup()
        {
            state = 0;
            pacingGain = lbs;
            cwndGain = lbs;
            y("BBREnterStartup===");
            O("BBREnterStartup=====");
        }

        private void InitFullPipe()
        {
            filledPipe = false;
            fullBw = 0;
            fullBwCount = 0;
        }

        private void UpdateOnAck(Xio packet)
        {
            UpdateModelAndState(packet);
            UpdateControlParameters();
        }

        private void UpdateModelAndState(Xio packet)
        {
            // Order matters: UpdateBtlBw sets roundStart, which the full-pipe, ProbeRTT and
            // packet-size checks read, and UpdateRtProp sets rtPropExpired just before
            // CheckProbeRtt reads it.
            UpdateBtlBw(packet);
            CheckCyclePhase();
            CheckFullPipe();
            CheckDrain();
            UpdateRtProp(packet);
            CheckProbeRtt();
        }

        private void UpdatePacketSize()
        {
            if (!packetSizeProbeEnabled)
            {
                return;
            }

            // At each ProbeBW round start after the pipe is filled, a bottleneck estimate at least
            // as high as the best so far keeps the current size. The size then steps up by 1424
            // until the next step would pass maxPacketSize. Example: with size 1424 and max 4000,
            // 2848 is tried next, then 4272 exceeds 4000 and probing ends at 2848.
            if (!packetSizeProbeDone && filledPipe
                && state == 2
                && roundStart)
            {
                if (btlBw >= bestPacketSizeBw)
                {
                    bestPacketSizeBw = btlBw;
                    bestPacketSize = currentPacketSize;

                    if (currentPacketSize + 1424 > maxPacketSize)
                    {
                        packetSizeProbeDone = true;
                    }
                    else
                    {
                        currentPacketSize += 1424;
                        packetSizeRound = roundCount;
                    }

                    return;
                }

                // A lower estimate is tolerated for fewer than 3 rounds after the last step up;
                // after that, probing stops and the best size found is restored.
                if (roundCount - packetSizeRound < 3)
                {
                    return;
                }

                packetSizeProbeDone = true;
                currentPacketSize = bestPacketSize;
            }
        }

        private void CheckProbeRtt()
        {
            // ProbeRTT starts when rtProp has expired, unless this ack follows an idle restart.
            // idleRestart is cleared at the end, so it suppresses only one check.
            if (state != 3
                && rtPropExpired
                && !idleRestart)
            {
                EnterProbeRtt();
                // SaveCwnd runs after EnterProbeRtt has set state 3, so here it returns the larger
                // of priorCwnd and cwnd.
                priorCwnd = SaveCwnd();
                probeRttDoneStamp = 0;
            }

            if (state == 3)
            {
                HandleProbeRtt();
            }

            idleRestart = false;
        }

        private void HandleProbeRtt()
        {
            // While in ProbeRTT, the app-limited mark is held at delivered plus inflight, and at
            // least 1, so packets sent in this phase are flagged.
            appLimited = delivered + packetsInFlight;

            if (appLimited <= 0)
            {
                appLimited = 1;
            }

            // The first time inflight drops to MinCwnd or below, the exit is scheduled 200 ms
            // ahead and a new round starts by setting nextRoundDelivered to delivered.
            if (probeRttDoneStamp == 0
                && packetsInFlight <= MinCwnd)
            {
                probeRttDoneStamp = Now() + 200;
                probeRttRoundDone = false;
                nextRoundDelivered = delivered;
                return;
            }

            // Exit needs both a round start after the schedule and the 200 ms to pass. Then
            // rtPropStamp is refreshed, cwnd is restored, and the state returns to ProbeBW if the
            // pipe was filled, or to startup otherwise.
            if (probeRttDoneStamp != 0)
            {
                if (roundStart)
                {
                    probeRttRoundDone = true;
                }

                if (!probeRttRoundDone || Now() <= probeRttDoneStamp)
                {
                    return;
                }

                rtPropStamp = Now();
                RestoreCwnd();
                ExitProbeRtt();
            }
        }

        private void ExitProbeRtt()
        {
            if (filledPipe)
            {
                EnterProbeBw();
            }
            else
            {
                EnterStartup();
            }
        }

        private void EnterProbeRtt()
        {
            state = 3;
            pacingGain = 1d;
            cwndGain = 1d;
            y("BBREnterProbeRTT=====");
            O("BBREnterProbeRTT=====");
        }

        private void CheckFullPipe()
        {
            // Only round starts with a non-app-limited sample count. Growth of at least 25% over
            // fullBw resets the count, and three rounds in a row without it mark the pipe filled.
            // Example: fullBw 100 followed by btlBw 120, 122 and 124 fills the pipe, while 125
            // would have reset the count.
            if (filledPipe
                || !roundStart
                || rateSample.T)
            {
                return;
            }

            if (btlBw >= fullBw * 1.25)
            {
                fullBw = btlBw;
                fullBwCount = 0;
            }
            else
            {
                fullBwCount += 1;

                if (fullBwCount >= 3)
                {
                    filledPipe = true;
                }
            }
        }

        private void EnterDrain()
        {
            state = 1;
            pacingGain = XiU.f;
            cwndGain = XiU.lbs;
            y("BBREnterDrain====");
            O("BBREnterDrain=====");
        }

        private void CheckDrain()
        {
            // Startup hands over to drain as soon as the pipe is filled, and drain hands over to
            // ProbeBW once inflight is at or below Inflight(1); both can happen on the same ack.
            if (0 == state
                && filledPipe)
            {
                EnterDrain();
            }

            if (state == 1
                && packetsInFlight <= Inflight(1))
            {
                EnterProbeBw();
            }
        }

        private void UpdateControlParameters()
        {
            SetPacingRate();
            SetSendQuantum();
            Gn();
            UpdatePacketSize();
        }

        private void UpdateRtProp(Xio packet)
        {
            // rtProp takes the packet's RTT when none is known yet, when the sample is no larger
            // than rtProp, or when rtProp has expired; each take refreshes rtPropStamp.
            rtPropExpired = Now() > (rtPropStamp + rtPropFilterLength);

            if (rtProp <= 0
                || (packet.d >= 0 && (packet.d <= rtProp || rtPropExpired)))
            {
                rtProp = packet.d;

                // An rtProp of at least 15 ms switches packet-size probing on.
                if (rtProp >= 15)
                {
                    packetSizeProbeEnabled = true;
                }

                rtPropStamp = Now();
            }
        }

        private int RandomBetween(int min
            , int max)
        {
            // Maps the first byte from edS.To(1) into the range min to max by modulo; for (0, 6),
            // any byte value from 0 to 255 gives 0 to 6.
            return (edS.To(1))[0] % (max - min + 1) + min;
        }

        private void EnterProbeBw()
        {
            state = 2;
            pacingGain = 1;
            cwndGain = XiU.L;

            // cycleIndex becomes 1 to 7, and AdvanceCyclePhase moves it to 2 to 7 or 0, so ProbeBW
            // never starts in the 0.75 phase at index 1. A draw of 0 starts at index 0 with gain
            // 1.25, and a draw of 6 starts at index 2 with gain 1.
            cycleIndex = 7 - RandomBetween(0, 6);

            AdvanceCyclePhase();

            y("==BBREnterProbeBW");
            O("BBREnterProbeBW====");
        }

        private void CheckCyclePhase()
        {
            if (2 != state
                || !IsNextCyclePhase())
            {
                return;
            }

            AdvanceCyclePhase();
        }

        private void AdvanceCyclePhase()
        {
            cycleStamp = Now();
            cycleIndex = (cycleIndex + 1) % 8;
            pacingGain = XiU.lbt[cycleIndex];
        }

        private bool IsNextCyclePhase()
        {
            // A phase lasts at least one rtProp. Gain 1 ends on time alone. Gain above 1 also
            // needs loss, or the inflight snapshot from P reaching Inflight(gain). Gain below 1
            // ends on time or as soon as that snapshot falls to Inflight(1).
            bool isFullLength = (Now() - cycleStamp) > rtProp;

            if (1 == pacingGain)
            {
                return isFullLength;
            }

            if (pacingGain > 1)
            {
                return isFullLength && (packetsLost > 0 || priorInflight >= Inflight(pacingGain));
            }

            return isFullLength
                || priorInflight <= Inflight(1);
        }

        private void UpdateBtlBw(Xio packet)
        {
            UpdateRound(packet);
            // A sample reaches the XiZ filter when its rate is at least the current estimate or it
            // was not app-limited, so a lower app-limited sample is left out; each update also
            // re-arms packet-size probing.
            if (rateSample.D >= btlBw
                || !rateSample.T)
            {
                btlBw = btlBwFilter.e(btlBwFilterLength, roundCount, rateSample).D;
                packetSizeProbeDone = false;
            }
        }

        private void InitRoundCounting()
        {
            nextRoundDelivered = 0;
            roundStart = false;
            roundCount = 0;
        }

        private void UpdateRound(Xio packet)
        {
            // A round ends when the acked packet was sent at or after the level recorded at the
            // last round start. Example: with nextRoundDelivered 5000, a packet.S of 5200 starts a
            // new round, and the next target becomes the current delivered.
            if (packet.S >= nextRoundDelivered)
            {
                nextRoundDelivered = delivered;
                roundCount += 1;
                roundStart = true;
                packetConservation = false;
            }
            else
            {
                roundStart = false;
            }
        }

        private void InitPacingRate()
        {
            double nominalBandwidth = MinCwnd;
            pacingRate = pacingGain * nominalBandwidth;
        }

        private void SetPacingRateWithGain(double gain)
        {
            double rate = gain * btlBw;

            // Before the pipe is filled, the pacing rate only rises, so a low or zero early btlBw
            // cannot take it below its starting value; afterwards it follows gain × btlBw both up
            // and down.
            if(filledPipe
                || rate > pacingRate
                )
            {
                pacingRate = rate;
            }
        }

        private void SetPacingRate()
        {
            SetPacingRateWithGain(pacingGain);
        }

        private void SetSendQuantum()
        {
            // Quantum steps with the pacing rate: below 157286.4 it is 1424, below 3145728 it is
            // 2848, and above that it is the rate itself capped at 65536. A rate of 200000 gives
            // 2848.
            if (pacingRate < 157286.4)
            {
                sendQuantum = 1424;
            }
            else if (pacingRate < 3145728)
            {
                sendQuantum = 2848;
            }
            else
            {
                sendQuantum = Min((long)pacingRate, (1 << (0x10)));
            }
        }

        private long Inflight(double gain) 
        {
            // Before any RTT sample, the estimate is MinCwnd. Otherwise it is gain × btlBw ×
            // rtProp plus three send quanta: btlBw 200, rtProp 20, gain 2 and quantum 1424 give
            // 8000 + 4272 = 12272, truncated to long.
            if (rtProp == 0)
            {
                return MinCwnd;
            }

            long quanta = 3 * sendQuantum;
            double estimatedBdp = btlBw * rtProp;

            long inflight = (long)(gain * estimatedBdp + quanta);

            return inflight;
        }

        private void UpdateTargetCwnd()
        {
            targetCwnd = Inflight(cwndGain);
        }

        private bool InLossRecovery()
        {
            return false;
        }

        private long SaveCwnd()
        {
            // Outside ProbeRTT this returns cwnd as it stands, because InLossRecovery here is
            // always false.
            if (!InLossRecovery() && 3 != state)
            {
                return cwnd;
            }

            return Max(priorCwnd, cwnd);
        }

        private void RestoreCwnd()
        {
            // Taking the larger value means leaving ProbeRTT never shrinks cwnd.
            cwnd = Max(cwnd, priorCwnd);
        }

        private void ModulateCwndForProbeRtt()
        {
            if (state == 3)
            {
                cwnd = Min(cwnd, MinCwnd);
            }
        }

        public void Gn()
        {
           // Computes targetCwnd from cwndGain and applies the loss adjustments. Once the pipe is
           // full, cwnd grows by the sample's delivered amount, capped at the target. Before that,
           // it grows uncapped while below the target or while delivered is under MinCwnd. It is
           // then floored at MinCwnd. Example: a full pipe with cwnd 10000, lcw 3000 and target
           // 12272 gives 12272. ProbeRTT finally clamps cwnd to MinCwnd.
           UpdateTargetCwnd();
           ModulateCwndForRecovery();

           if (!packetConservation)
           {
                if (filledPipe)
                {
                    cwnd = Min(cwnd + rateSample.lcw, targetCwnd);
                }
                else if (cwnd < targetCwnd
                    || delivered < MinCwnd
                )
                {
                    cwnd += rateSample.lcw;
                }

                cwnd = Max(cwnd, MinCwnd);
           }

           ModulateCwndForProbeRtt();
        }

        private void ModulateCwndForRecovery()
        {
            // Takes packetsLost off cwnd but keeps it at least 1; unless packetConservation is
            // set, Gn's floor later lifts it back to MinCwnd.
            if (packetsLost > 0)
            {
                cwnd = Max(cwnd - packetsLost, 1);
            }

            if (packetConservation)
            {
                cwnd = Max(cwnd, packetsInFlight + rateSample.lcw);
            }
        }

        private long Max(long first
            , long second
            )
        {
            return first > second ? first : second;
        }

        private long Min(long first
            , long second
            )
        {
            return first < second ? first : second;
        }

        public override String ToString()
        {
            StringBuilder text = new StringBuilder();

            text.Append("bbr: packets_in_flight=" + packetsInFlight)
                .Append("\tRTprop=" + rtProp)
                .Append("\tBtlBw=" + btlBw)
                .Append("\tpacing_rate=" + pacingRate)
                .Append("\tdelivered=" + delivered)
                .Append("\ttarget_cwnd=" + targetCwnd)
                .Append("\tcwnd=" + cwnd)
                .Append("\tprior_cwnd=" + priorCwnd)
                .Append("\trtprop_stamp=" + rtPropStamp)
                .Append("\tfilled_pipe=" + filledPipe)
                .Append("\tfull_bw=" + fullBw)
                .Append("\tfull_bw_count=" + fullBwCount)
                .Append("\tnext_send_time_interval=" + nextSendTimeInterval)
                .Append("\tnow=" + Now())
                .Append("\tapp_limited=" + appLimited)
                .Append("\tpacing_gain=" + pacingGain)
                .Append("\tcwnd_gain=" + cwndGain)
                .Append("\tround_count=" + roundCount)
                .Append("\tround_start=" + roundStart)
                .Append("\tnext_round_delivered=" + nextRoundDelivered)
                .Append("\tpackets_lost=" + packetsLost)
                .Append("\tprior_inflight=" + priorInflight)
                .Append("\tcurrent_packet_size=" + currentPacketSize)
                .Append("\tmax_packet_size=" + maxPacketSize)
                .Append("\tstate=" + state);

            return text.ToString();
        }
    }
}
