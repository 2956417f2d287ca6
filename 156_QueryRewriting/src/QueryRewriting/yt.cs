using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace QueryRewriting
{
    internal sealed class BbrCongestionControl
    {
        private DelayWindow bandwidthFilter;

        long delivered = 0;
        double deliveredTime = 0;
        double firstSentTime = 0;
        int bandwidthWindowLength = 10;


        long appLimited = 0; // non-zero while the flow is application limited
        long retransOut = 0;


        long lostCount = 0;
        long retransmittedCount = 0;
        
        

        long packetsInFlight = 0;
        long priorInFlight = 0;

        long packetsLost = 0;
        RateSample rateSample = new RateSample();
        int state = 0;
        double pacingRate = 0;
        long sendQuantum = 0;
        long cwnd = 5696;
        double btlBw = 0;
        
        double fullBw = 0;
        long fullBwCount = 0;
        double rtProp = 0;
        double rtPropStamp = 0;
        double probeRttDoneStamp = 0;
        bool probeRttRoundDone = false;
        bool packetConservation = false;
        bool idleRestart = false;
        bool rtPropExpired = false;
        int rtPropFilterLength = 10000; // milliseconds

        double pacingGain = 1;
        double cwndGain = 1;

        int cycleIndex = 0;

        double cycleStamp = 0;
        bool filledPipe = false;
        int roundCount = 0;
        bool roundStart = false;
        long nextRoundDelivered = 0;
        double nextSendInterval = 0;
        long targetCwnd = 0;
        long priorCwnd = 0;
        bool packetSizeProbing = false;

        int lastGoodPacketSize = 0;
        double lastProbeBandwidth = 0;
        int lastProbeRound = 0;
        int maxPacketSize = 0;
        int currentPacketSize = 0;
        bool packetSizeProbeDone = false;
        object syncLock = new object();
        bool loggingEnabled = false;

        public static double HighGain = 2.0 * 1.443; // 2/ln2
        public static double DrainGain = 0.3466204506065858; // 1/HighGain
        public static double ProbeCwndGain = 2.0;
        public static double[] ProbeGainCycle = { 1.25, 0.75, 1, 1, 1, 1, 1, 1 };

        public BbrCongestionControl()
        {
            bandwidthFilter = new DelayWindow();
            Reset();
        }

        public void SetMaxPacketSize(int size)
        {
            this.maxPacketSize = size;
            packetSizeProbeDone = false;
        }

        public void SetPacketSize(int size)
        {
            currentPacketSize = size;
        }

        public int GetPacketSize()
        {
            int size = currentPacketSize;
            return size;
        }

        public void SetLoggingEnabled(bool enabled)
        {
            loggingEnabled = enabled;
        }

        public static double NowMilliseconds()
        {
            double now = Stopwatch.GetTimestamp() * 1.0 * 1000.0 / Stopwatch.Frequency;
            return now;
        }

        private double Now()
        {
            double now = NowMilliseconds();
            return now;
        }


        public void OnPacketSent(RateSample2 packet)
        {
            lock (syncLock)
            {
                if (packetsInFlight == 0)
                {
                    firstSentTime = Now();
                    deliveredTime = Now();
                }
                packet.FirstSentTime = firstSentTime;
                packet.Interval = deliveredTime;
                packet.Delivered = delivered;              
                packet.IsAppLimited = (appLimited != 0);


                packetsInFlight += packet.GetSize();
                nextSendInterval = ((double)packet.GetSize()) / pacingRate;
                packet.DeliveryRate = nextSendInterval;

            }

            UpdateState();            
                        
            if (loggingEnabled)
            {
                LogDebug("onSent, p=>" + packet.ToString() + "  this:" + ToString());
            }
        }

        public void StartNewRateSample()
        {
            ResetRateSample();

            priorInFlight = packetsInFlight;
        }

        public void OnPacketAcked(RateSample2 packet)
        {
            bool generated = false;
            lock (syncLock)
            {
                generated = GenerateRateSample(packet);
                if (loggingEnabled)
                {
                    LogDebug("===afterAck=== P=> " + packet.ToString());
                }

                if (generated)
                {
                    if (loggingEnabled)
                    {
                        LogDebug("GenerateRateSample rs=> " + rateSample.ToString());
                    }
                }
                else
                {
                    if (loggingEnabled)
                    {
                        LogDebug("nofiled...");

                    }
                }

                UpdateOnAck(packet);
                if (loggingEnabled)
                {
                    LogDebug("afterAck " + ToString());
                }
            }
        }

        public void UpdateRateSample(RateSample2 packet)
        {
            lock (syncLock)
            {
                packet.Rtt = Now() - packet.SentTime - 2;

                if (packet.Rtt <= 0)
                {
                    packet.Rtt = RudpConnection3.MinimalWaitSeconds;
                }


                if (packet.Interval == 0) // already acknowledged
                {
                    return;
                }

                packetsInFlight -= packet.GetSize();
                delivered += packet.GetSize();
                deliveredTime = Now();

                if (rateSample.priorDelivered <= 0 || packet.Delivered > rateSample.priorDelivered)
                {
                    rateSample.priorDelivered = packet.Delivered;
                    rateSample.priorDeliveredTime = packet.Interval;
                    rateSample.isAppLimited = packet.IsAppLimited;
                    rateSample.sendElapsed = packet.SentTime - packet.FirstSentTime - 2;
                    if (rateSample.sendElapsed <= 0)
                    {
                        rateSample.sendElapsed = RudpConnection3.MinimalWaitSeconds;
                    }

                    rateSample.ackElapsed = deliveredTime - packet.Interval - 2;
                    if (rateSample.ackElapsed <= 0)
                    {
                        rateSample.ackElapsed = RudpConnection3.MinimalWaitSeconds;
                    }

                    firstSentTime = packet.SentTime;

                    
                }

                packet.Interval = 0;

            }
        }

        public void MarkAppLimited(bool limited)
        {
            bool notLimited = limited || retransOut != 0 || packetsInFlight >= cwnd || lostCount > retransmittedCount;
            if (!notLimited)
            {
                appLimited = delivered + packetsInFlight;
            }
        }





        public void UpdateState()
        {
            HandleRestartFromIdle();
        }
        private void HandleRestartFromIdle()
        {
            if (packetsInFlight == 0 && appLimited > 0)
            {
                idleRestart = true;

                if (state == 2)
                {
                    SetPacingRateWithGain(1.0);
                }

                
            }
        }

        public void Reset()
        {
            ResetState();
        }


        public void LogDebug(string message)
        {
            if (loggingEnabled)
            {
            }
        }

        public void LogTrace(string message)
        {
            if (loggingEnabled)
            {
            }
        }


        public bool CanSendMore()
        {
            bool canSend = packetsInFlight < cwnd;
            return canSend;
        }

        public bool CanSendNow()
        {
            bool canSend = CanSendMore();
            return canSend;
        }

        public double GetNextSendInterval()
        {
            double interval = nextSendInterval;
            return interval;
        }





        void ResetRateSample()
        {
            rateSample = new RateSample();
        }
        private bool GenerateRateSample(RateSample2 packet)
        {
            bool generated;


            // leave the application limited phase once its data is delivered
            bool appLimitedDone = appLimited > 0 && delivered > appLimited;
            if (appLimitedDone)
            {
                appLimited = 0;
            }

            // interval = max(send_elapsed, ack_elapsed)
            bool hasSample = rateSample.priorDeliveredTime != 0;
            if (!hasSample)
            {
                generated = false;
            }
            else
            {
                rateSample.interval = rateSample.sendElapsed > rateSample.ackElapsed ? rateSample.sendElapsed : rateSample.ackElapsed;

                // delivered = packet.delivered - prior_delivered
                rateSample.delivered = delivered - rateSample.priorDelivered;

                if (rateSample.interval < rtProp)
                {
                    rateSample.interval = -1;
                    generated = false;
                }
                else
                {
                    // delivery_rate = delivered / interval
                    if (rateSample.interval != 0)
                    {
                        rateSample.deliveryRate = rateSample.delivered / rateSample.interval;
                    }

                    generated = true;
                }


            }

            return generated;
        }

        void ResetState()
        {
            rtProp = 0;
            rtPropStamp = Now();
            probeRttDoneStamp = 0;
            probeRttRoundDone = false;
            packetConservation = false;
            priorCwnd = 0;
            idleRestart = false;

            InitRoundCounting();
            this.ResetFullBandwidth();


            InitPacingRate();

            this.EnterStartup();
        }
        private void EnterStartup()
        {

            state = 0; // STARTUP

            pacingGain = HighGain;
            cwndGain = HighGain;

            LogDebug("BBREnterStartup===");

            LogTrace("BBREnterStartup=====");
        }
        private void ResetFullBandwidth()
        {
            filledPipe = false;

            fullBw = 0;

            fullBwCount = 0;
        }



        void UpdateOnAck(RateSample2 packet)
        {
            UpdateModelAndState(packet);
            UpdateControlParameters();
        }


        void UpdateModelAndState(RateSample2 packet)
        {
            this.UpdateBandwidth(packet);
            CheckCyclePhase();
            CheckFullPipe();
            CheckDrain();

            this.UpdateMinRtt(packet);


            this.CheckProbeRtt();
        }
        void ProbePacketSize()
        {
            if(!packetSizeProbing)
            {
                return;
            }

            if (packetSizeProbeDone)
            {
                return;
            }

            if(!filledPipe || state != 2 || !roundStart)
            {
                return;
            }

            if (btlBw >= lastProbeBandwidth)
            {
                lastProbeBandwidth = btlBw;
                lastGoodPacketSize = currentPacketSize;              
                if (currentPacketSize + 1424 > maxPacketSize)
                {
                    packetSizeProbeDone = true;
                }
                else
                {
                    currentPacketSize = currentPacketSize + 1424;
                    lastProbeRound = roundCount;
                }

            }
            else
            {

                if (roundCount - lastProbeRound >= 3)
                {
                    packetSizeProbeDone = true;
                    currentPacketSize = lastGoodPacketSize;
                }
            }
        }

        void CheckProbeRtt()
        {
            if (state != 3 && rtPropExpired && !idleRestart)
            {
                EnterProbeRtt();
                priorCwnd = SaveCwnd();
                probeRttDoneStamp = 0;
            }

            if (state == 3)
            {
                HandleProbeRtt();
            }

            idleRestart = false;
        }
        void HandleProbeRtt()
        {

            appLimited = delivered + packetsInFlight;
            if (appLimited <= 0)
            {
                appLimited = 1;
            }

            if (probeRttDoneStamp == 0 && packetsInFlight <= 5696)
            {
                probeRttDoneStamp = Now() + 200;
                probeRttRoundDone = false;
                nextRoundDelivered = delivered;
            }
            else if (probeRttDoneStamp != 0)
            {
                if (roundStart)
                {
                    probeRttRoundDone = true;
                }

                if (probeRttRoundDone && Now() > probeRttDoneStamp)
                {
                    rtPropStamp = Now();
                    RestoreCwnd();
                    this.ExitProbeRtt();
                }
            }
        }

        void ExitProbeRtt()
        {
            if (filledPipe)
            {
                EnterProbeBandwidth();
                return;
            }

            this.EnterStartup();
        }



        void EnterProbeRtt()
        {
            state = 3;
            pacingGain = 1;
            cwndGain = 1;

            LogDebug("BBREnterProbeRTT=====");
            LogTrace("BBREnterProbeRTT=====");
        }


        void CheckFullPipe()
        {
            if (filledPipe)
            {
                return;
            }

            if (!roundStart || rateSample.isAppLimited)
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
                fullBwCount++;
                if (fullBwCount >= 3)
                {
                    filledPipe = true; // bandwidth stopped growing
                }
            }
        }


        void EnterDrain()
        {
            state = 1;
            pacingGain = DrainGain;
            cwndGain = HighGain;

            LogDebug("BBREnterDrain====");
            LogTrace("BBREnterDrain=====");
        }



        void CheckDrain()
        {
            if (state == 0 && filledPipe )
            {
                EnterDrain();
            }


            if (state == 1 && packetsInFlight <= Inflight(1))
            {
                EnterProbeBandwidth();
            }
        }

        void UpdateControlParameters()
        {
            SetPacingRate();
            SetSendQuantum();
            UpdateCwnd();
            ProbePacketSize();
        }

        void UpdateMinRtt(RateSample2 packet)
        {           

            rtPropExpired = Now() > rtPropStamp + rtPropFilterLength;

            if (rtProp <= 0 || (packet.Rtt >= 0 && (packet.Rtt <= rtProp || rtPropExpired)))
            {
                rtProp = packet.Rtt;

                if (rtProp < 15)
                {
                    packetSizeProbing = true;
                }

                rtPropStamp = Now();
            }

        }


        int RandomInRange(int min, int max)
        {
            int result = CryptoEngine.RandomBytes(1)[0] % (max - min + 1) + min;
            return result;
        }





        void EnterProbeBandwidth()
        {
            state = 2;

            pacingGain = 1;
            cwndGain =  ProbeCwndGain;

            cycleIndex = 7 - RandomInRange(0, 6);

            AdvanceCyclePhase();

            LogDebug("==BBREnterProbeBW");
            LogTrace("BBREnterProbeBW====");
        }

        void CheckCyclePhase()
        {
            if (state == 2 && IsNextCyclePhase())
            {
                AdvanceCyclePhase();
            }
        }

        void AdvanceCyclePhase()
        {
            cycleStamp = Now();

            cycleIndex = (cycleIndex + 1) % 8;
            pacingGain = ProbeGainCycle[cycleIndex];

        }

        bool IsNextCyclePhase()
        {
            bool elapsed = Now() - cycleStamp > rtProp;

            if (pacingGain == 1)
            {   
                return elapsed;
            }

            if (pacingGain > 1)
            {

                return elapsed && (packetsLost > 0 || priorInFlight >= Inflight(pacingGain));
            }


            return (elapsed || priorInFlight <= Inflight(1));
        }

        void UpdateBandwidth(RateSample2 packet)
        {

            this.UpdateRound(packet);
            if (rateSample.deliveryRate >= btlBw || !rateSample.isAppLimited)
            {
                btlBw = bandwidthFilter.AddSample(bandwidthWindowLength, roundCount, rateSample).deliveryRate;
                packetSizeProbeDone = false;
            }
        }

        void InitRoundCounting()
        {
            nextRoundDelivered = 0;
            roundStart = false;
            roundCount = 0;
        }

        void UpdateRound(RateSample2 packet)
        {
            bool sameRound = packet.Delivered < nextRoundDelivered;
            if (!sameRound)
            {
                nextRoundDelivered = delivered;
                roundCount++;
                roundStart = true;
                packetConservation = false;
            }
            else
            {
                roundStart = false;
            }
        }

        void InitPacingRate()
        {
            double initialWindow = 5696;

              pacingRate = pacingGain*initialWindow;

        }

        void SetPacingRateWithGain(double gain)
        {
            double rate = gain * btlBw;
            bool update = filledPipe || rate > pacingRate;

            if (update)
            {
                pacingRate = rate;
            }
        }

        void SetPacingRate()
        {
            SetPacingRateWithGain(pacingGain);
        }

        void SetSendQuantum()
        {
            if (pacingRate < 157286.4)
            {
                sendQuantum = 1424;
            }
            else if (pacingRate < 3145728.0)
            {
                sendQuantum = 2848;
            }
            else
            {
                sendQuantum = Min((long)pacingRate, 65536);
            }
        }

        long Inflight(double gain)
        {
            if (rtProp == 0)
            {
                return 5696;
            }
            long quanta = 3 * sendQuantum;

            double estimatedBdp = btlBw * rtProp;

            long inflight = (long)(gain * estimatedBdp + quanta);

            return inflight;
        }

        void UpdateTargetCwnd()
        {
            targetCwnd = Inflight(cwndGain);
            
        }



        bool InLossRecovery()
        {
            return false;
        }



        long SaveCwnd()
        {
            bool keepPrior = InLossRecovery() || state == 3;

            if (!keepPrior)
            {
                return cwnd;
            }


            return Max(priorCwnd, cwnd);
        }

        void RestoreCwnd()
        {
            cwnd = Max(cwnd, priorCwnd);
        }
        void ModulateCwndForProbeRtt()
        {
            if (state == 3)
            {
                cwnd = Min(cwnd, 5696);
            }
        }

        public void UpdateCwnd()
        {
            UpdateTargetCwnd();
            ModulateCwndForRecovery();
            if (!packetConservation)
            {
                if (filledPipe)
                {
                    cwnd = Min(cwnd + rateSample.delivered, targetCwnd);
                }
                else if (cwnd < targetCwnd || delivered < 5696)
                {
                    cwnd += rateSample.delivered;
                }

                cwnd = Max(cwnd, 5696);
            }
            ModulateCwndForProbeRtt();

        }


        void ModulateCwndForRecovery()
        {
            if (packetsLost > 0)
            {
                cwnd = Max(cwnd - packetsLost, 1);
            }


            if (packetConservation)
            {
                cwnd = Max(cwnd, packetsInFlight + rateSample.delivered);
            }
        }

        long Max(long first, long second)
        {
            long result = first > second ? first : second;
            return result;
        }

        long Min(long first, long second)
        {
            long result = first < second ? first : second;
            return result;
        }

        
        public override string ToString()
        {
            StringBuilder tsb = new StringBuilder();
            tsb.Append("bbr: packets_in_flight=" + packetsInFlight)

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

            .Append("\tnext_send_time_interval=" + nextSendInterval)
            .Append("\tnow=" + Now())
            .Append("\tapp_limited=" + appLimited)
            .Append("\tpacing_gain=" + pacingGain)
            .Append("\tcwnd_gain=" + cwndGain)
            .Append("\tround_count=" + roundCount)
            .Append("\tround_start=" + roundStart)
            .Append("\tnext_round_delivered=" + nextRoundDelivered)

            .Append("\tpackets_lost=" + packetsLost)
            .Append("\tprior_inflight=" + priorInFlight)
            
            .Append("\tcurrent_packet_size=" + currentPacketSize)
            .Append("\tmax_packet_size=" + maxPacketSize)

            .Append("\tstate=" + state);
                      



            string s = tsb.ToString();
            return s;
        }



        
    }



    internal sealed class RateSample
    {
        public double deliveryRate;
        public bool isAppLimited;
        public double interval;
        public long delivered;
        public long priorDelivered;
        public double priorDeliveredTime; 
        public double sendElapsed;
        public double ackElapsed;
        public long packetCount;
        

        public override string ToString()
        {
            
            StringBuilder tsb = new StringBuilder();
            tsb.Append("[")
            .Append("is_app_limited=" + isAppLimited)
            .Append("\tinterval=" + interval)
            .Append("\tprior_delivered=" + priorDelivered)
            .Append("\tdelivered=" + delivered)
            .Append("\tdelivery_rate="+ deliveryRate)
            .Append("\tsend_elapsed=" + sendElapsed)
            .Append("\tack_elapsed=" + ackElapsed);

            string s = tsb.ToString();
            return s;
            
        }
    }
}
