/*
 * Builds an outgoing AS3 message and transfers it through an FtpSession, and reads back an MDN the
 * same way. SendMessage takes a stream from BuildMessage, pads OutgoingHeaders so they end in a
 * blank line, and writes headers and body into a temporary .as3 file, optionally reporting percent
 * done. It then hands that file to the session with dWE, on and TM. ReceiveMdn points the session
 * at a remote name and a temporary .as3-mdn path, calls q(), loads the file into memory and passes
 * it to ParseMdn. The constructor and Reset build the session identically, ApplySetting reads or
 * writes named options, and the remaining methods forward to the session or to the
 * IReceiverListener.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Timers;
namespace Archiving
{
    /// <summary>
    /// calculateProgress and logonAfterProcessing are set through ApplySetting and steer
    /// SendMessage; connection is created by the constructor and replaced by Reset.
    /// </summary>
    internal sealed class As3Receiver : Archiving.As2Sender2, Archiving.ClientBase2, Archiving.ISecureClient
    {
        /// <summary>
        /// The base class gets a NullListener. The caller's object is kept only if it implements
        /// IReceiverListener, and that assignment happens last, after the session setup.
        /// </summary>
        public As3Receiver(object ac, object ae) : base(new Archiving.NullListener(), ae)
        {
            // The version is set to 1.0 before the session exists; Reset does the same after
            // base.Reset().
            this.SetAs2Version("1.0");
            connection = new Archiving.FtpSession(this, ae);
            try
            {
                connection.os(2);
                connection.sD(3);
                // SetTimeout here is the override below, which skips the call when connection is
                // null. Any exception from os, sD or SetTimeout is swallowed, and construction
                // continues.
                SetTimeout(((Archiving.NativeBaseClient)this).r);
            }
            catch (System.Exception)
            {
            }
            bool aj;
            aj = !(ac is IReceiverListener);
            if (!aj)
            {
                listener = (IReceiverListener)ac;
            }
        }
        /// <summary>
        /// When ac.dlz() is true, the current value is returned as text; when it is false, the item
        /// is applied and the method falls through to an empty string.
        /// </summary>
        protected internal override string ApplySetting(Archiving.ConfigItem ac)
        {
            bool ag;
            ag = !ac.dCh("LogFilename");
            if (!ag)
            {
                ag = !ac.dlz();
                if (!ag)
                {
                    return GetLogFilename();
                }
                SetLogFilename(ac.dSd());
            }
            else
            {
                ag = !ac.dCh("CalculateProcessingPercentDone");
                if (!ag)
                {
                    ag = !ac.dlz();
                    if (!ag)
                    {
                        // calculateProgress decides whether SendMessage measures the payload and
                        // raises OnProgress, OnDataChunk and OnStatusChanged.
                        return calculateProgress ? "True" : "False";
                    }
                    calculateProgress = ac.dSi();
                }
                else
                {
                    ag = !ac.dCh("LogonAfterProcessing");
                    if (!ag)
                    {
                        ag = !ac.dlz();
                        if (!ag)
                        {
                            // logonAfterProcessing moves SendMessage's GetLogDirectory call from
                            // before the temporary file is written to after it.
                            return this.logonAfterProcessing ? "True" : "False";
                        }
                        this.logonAfterProcessing = ac.dSi();
                    }
                    else
                    {
                        ag = !ac.dCh("Timeout");
                        if (!ag)
                        {
                            ag = !ac.dlz();
                            if (!ag)
                            {
                                // Read through pd() and converted via double, so 45 comes back as
                                // the text 45.
                                return System.Convert.ToString(System.Convert.ToDouble(connection.pd()));
                            }
                            connection.ddE(ac.dSg());
                        }
                        else
                        {
                            ag = !ac.dCh("MaskSensitive");
                            if (!ag)
                            {
                                ag = !ac.dlz();
                                if (!ag)
                                {
                                    return connection.pB() ? "True" : "False";
                                }
                                connection.sc(ac.dSi());
                            }
                            else
                            {
                                ag = !ac.dCh("LogOptions");
                                if (!ag)
                                {
                                    return base.ApplySetting(ac);
                                }
                                else
                                {
                                    ag = !ac.dCh("LogDebug");
                                    if (!ag)
                                    {
                                        return base.ApplySetting(ac);
                                    }
                                    else
                                    {
                                        // Names not matched above, including RequireEncrypt and
                                        // RequireSign, go to the session's ddB.
                                        return connection.ddB(ac);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// The three AS3 header names are in place by the time base.InitStandardHeaders runs.
        /// </summary>
        protected internal override void InitStandardHeaders()
        {
            base.As2FromHeader = "AS3-From";
            As2ToHeader = "AS3-To";
            this.As2VersionHeader = "AS3-Version";
            base.InitStandardHeaders();
        }
        /// <summary>
        /// The session is pointed at ac, and Tb() is called first when po() is false. The temporary
        /// .as3-mdn path is then handed over with dWE before q().
        /// </summary>
        public void ReceiveMdn(string ac)
        {
            string ae;
            byte[] ag;
            Archiving.ContentReader aj;
            Archiving.FileHelper am;
            bool ap;
            ap = !ac.Equals("");
            if (!ap)
            {
                throw new Archiving.EdiException(901, "You must specify a filename.");
            }
            connection.on(ac);
            ap = connection.po();
            if (!ap)
            {
                connection.Tb();
            }
            // When MessageLog.K() is true, G() runs; otherwise ae() runs unless MessageLog.c() is
            // true.
            ap = MessageLog.K();
            if (!ap)
            {
                ap = MessageLog.c();
                if (!ap)
                {
                    MessageLog.ae();
                }
            }
            else
            {
                MessageLog.G();
            }
            ae = MessageLog.dBh(".as3-mdn");
            connection.dWE(ae);
            connection.q();
            ag = null;
            aj = null;
            try
            {
                {
                    am = new Archiving.FileHelper(ae);
                    aj = new Archiving.ContentReader(am);
                    // The buffer is sized from am.I() and filled by a single kQ call. The
                    // temporary file is deleted afterwards unless MessageLog.c() is true.
                    ag = new byte[(int)am.I()];
                    aj.kQ(ag, 0, ag.Length);
                    ap = MessageLog.c();
                    if (!ap)
                    {
                        new Archiving.FileHelper(ae).e();
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException while reading becomes EdiException 902. The reader is closed in
                // finally, and an IOException from closing is ignored.
                throw new Archiving.EdiException(902, "Could not read temporary file.");
            }
            finally
            {
                try
                {
                    ap = aj == null;
                    if (!ap)
                    {
                        aj.ddm();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
            // ParseMdn runs only after the reader is closed. It works on the in-memory bytes,
            // wrapped in a MimeMessage with an empty first argument and false.
            ParseMdn(new Archiving.MimeMessage("", ag, false));
        }
        /// <summary>
        /// Any EdiException is appended to DebugLog, written to the .log and .err message logs when
        /// those options are enabled, and rethrown. This includes the 904 raised for an IOException
        /// while writing.
        /// </summary>
        public void SendMessage(string ac)
        {
            Archiving.NativeStream ae;
            long ag;
            string am;
            Archiving.EdiWriter an;
            byte[] ao;
            int ap;
            long at;
            int au;
            bool bg;
            bg = !ac.Equals("");
            if (!bg)
            {
                throw new Archiving.EdiException(903, "You must specify the remote filename.");
            }
            ae = null;
            try
            {
                {
                    ae = BuildMessage();
                    // Appends CRLF until the headers end with two of them, so a blank line
                    // separates headers from body. For example, "A: b" gains one CRLF and then a
                    // second; an empty string becomes two CRLFs.
                    while (true)
                    {
                        bg = !OutgoingHeaders.EndsWith("\r\n\r\n", System.StringComparison.Ordinal);
                        if (!bg)
                        {
                            break;
                        }
                        OutgoingHeaders += "\r\n";
                    }
                    // -1 marks an unknown total. It stays -1 when calculateProgress is false or
                    // when an IOException occurs while measuring.
                    ag = -1;
                    bg = !calculateProgress;
                    if (!bg)
                    {
                        try
                        {
                            // The file at Payload.dhY() is measured only when Payload.dha() is
                            // null and dhY() is a non-empty path; otherwise the total is taken
                            // from the built stream's dmv().
                            bg = base.Payload.dha() != null || base.Payload.dhY() == null || !(base.Payload.dhY().Length > 0);
                            if (!bg)
                            {
                                ag = new Archiving.FileHelper(base.Payload.dhY()).I();
                            }
                            else
                            {
                                ag = ae.dmv();
                            }
                        }
                        catch (System.IO.IOException)
                        {
                            ag = -1;
                        }
                    }
                    // When po() is false and logonAfterProcessing is off, GetLogDirectory
                    // (connection.Tb()) runs now, before the temporary file is written. With
                    // logonAfterProcessing on, it runs at the second check below instead.
                    bg = connection.po() || this.logonAfterProcessing;
                    if (!bg)
                    {
                        GetLogDirectory();
                    }
                    am = MessageLog.dBh(".as3");
                    try
                    {
                        {
                            an = new Archiving.EdiWriter(am);
                            an.dgJ(Archiving.ByteConverter.sQ(OutgoingHeaders));
                            // Body bytes are copied in 65536-byte chunks until kQ returns 0 or
                            // less.
                            ao = new byte[65536];
                            {
                                ap = 0;
                                at = 0;
                                bg = !calculateProgress;
                                if (!bg)
                                {
                                    OnProgress(0);
                                }
                                while (true)
                                {
                                    bg = (ap = ae.kQ(ao, 0, ao.Length)) > 0;
                                    if (!bg)
                                    {
                                        break;
                                    }
                                    bg = !calculateProgress;
                                    if (!bg)
                                    {
                                        at += ap;
                                        au = -1;
                                        // Percent is at*100/ag in long integer arithmetic. With ag
                                        // = 200000, the first full chunk gives 6553600/200000 =
                                        // 32. Values above 100 are clamped to 100, and au stays -1
                                        // when the total is unknown.
                                        bg = ag <= 0;
                                        if (!bg)
                                        {
                                            au = (int)(at * 100 / ag);
                                            bg = au <= 100;
                                            if (!bg)
                                            {
                                                au = 100;
                                            }
                                        }
                                        OnDataChunk(0, at, au, Archiving.ByteConverter.sQ("Processing Message"));
                                    }
                                    an.kE(ao, 0, ap);
                                }
                            }
                            // The writer is closed before the session is given the file;
                            // OnStatusChanged(0) follows when progress is being reported.
                            an.ddm();
                            bg = !calculateProgress;
                            if (!bg)
                            {
                                OnStatusChanged(0);
                            }
                            // ContentMic is filled from CryptoEngine.M() only if nothing has set
                            // it earlier.
                            bg = !(base.ContentMic == null);
                            if (!bg)
                            {
                                base.ContentMic = this.CryptoEngine.M();
                            }
                            // ae is set to null after closing, so the finally block does not close
                            // it a second time.
                            ae.ddm();
                            ae = null;
                        }
                    }
                    catch (System.IO.IOException)
                    {
                        throw new Archiving.EdiException(904, "Could not write temporary file.");
                    }
                    // This is the second half of the logonAfterProcessing choice: it runs only
                    // when po() is false and logonAfterProcessing is on.
                    bg = connection.po() || !this.logonAfterProcessing;
                    if (!bg)
                    {
                        GetLogDirectory();
                    }
                    // The upload order is dWE with the local path, on with the remote name, then
                    // TM. The temporary file is kept if MessageLog.c() is true.
                    connection.dWE(am);
                    connection.on(ac);
                    connection.TM();
                    bg = MessageLog.c();
                    if (!bg)
                    {
                        new Archiving.FileHelper(am).e();
                    }
                }
            }
            catch (Archiving.EdiException aw)
            {
                // The failure always goes to DebugLog, but reaches the .log and .err logs only
                // when LogOptionStatus or LogOptionErrors is enabled.
                DebugLog = DebugLog + "[AS3Sender] ERROR: " + aw.r() + "\r\n";
                bg = !IsLogEnabled(Archiving.As2Sender2.LogOptionStatus);
                if (!bg)
                {
                    MessageLog.ui(".log", "\r\n\r\nFAILURE: " + aw.r());
                }
                bg = !IsLogEnabled(Archiving.As2Sender2.LogOptionErrors);
                if (!bg)
                {
                    MessageLog.ui(".err", "FAILURE: " + aw.r());
                }
                throw aw;
            }
            finally
            {
                // Closes the built stream only when an exception left it open; an IOException from
                // that close is ignored.
                bg = ae == null;
                if (!bg)
                {
                    try
                    {
                        ae.ddm();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// These accessors route to differently named members. SetRemoteHost sets the AS2 version,
        /// SetSubjectHeader sets AS2-From and SetSenderAddress sets AS2-To. GetAs2From, GetAs2To
        /// and GetAs2Version return the base version, from and to values respectively.
        /// </summary>
        public void SetRemoteHost(string ac)
        {
            this.SetAs2Version(ac);
        }
        public string GetAs2From()
        {
            string ac;
            ac = base.GetAs2Version();
            return ac;
        }
        public void SetSubjectHeader(string ac)
        {
            SetAs2From(ac);
        }
        public void SetSenderAddress(string ac)
        {
            this.SetAs2To(ac);
        }
        /// <summary>
        /// Each listener forwarder checks for a null listener and drops the event in that case.
        /// </summary>
        public void OnProgress(string ac, int ae, string ag)
        {
            bool aj;
            aj = listener == null;
            if (!aj)
            {
                listener.li(ac, ae, ag);
            }
        }
        public override void OnError(int ac, string ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.uF(ac, ae);
            }
        }
        public string GetAs2To()
        {
            string ac;
            ac = base.GetAs2From();
            return ac;
        }
        public string GetAs2Version()
        {
            string ac;
            ac = base.GetAs2To();
            return ac;
        }
        /// <summary>
        /// SetMessageText and SetMdnOptions2 both pass their argument to connection.oe.
        /// </summary>
        public void SetMessageText(string ac)
        {
            connection.oe(ac);
        }
        public void SetMdnOptions2(string ac)
        {
            connection.oe(ac);
        }
        public long GetRemoteSize(string ac)
        {
            connection.on(ac);
            long ae = connection.oU();
            return ae;
        }
        public string GetRemoteInfo(string ac)
        {
            connection.on(ac);
            string ae = connection.oA();
            return ae;
        }
        public string GetCompressionFormat()
        {
            string ac;
            ac = connection.zm();
            return ac;
        }
        public string GetPayload()
        {
            string ac;
            ac = connection.TX();
            return ac;
        }
        public void SetAsyncMdnInfoDir(string ac)
        {
            connection.YG(ac);
        }
        public void SetUserName(string ac)
        {
            connection.A(ac);
        }
        /// <summary>
        /// Mirrors the constructor after base.Reset(): version 1.0, connected cleared, a fresh
        /// FtpSession from eeo, and the same os(2), sD(3) and SetTimeout setup with exceptions
        /// swallowed. listener and the two option flags are left as they were.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.SetAs2Version("1.0");
            connected = false;
            connection = new Archiving.FtpSession(this, eeo);
            try
            {
                connection.os(2);
                connection.sD(3);
                SetTimeout(((Archiving.NativeBaseClient)this).r);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Calls connection.I() only when connected is false.
        /// </summary>
        public void GetEncryptionAlgorithm()
        {
            bool ac;
            ac = !connected;
            if (!ac)
            {
            }
            else
            {
                connection.I();
            }
        }
        public void SetAccount(string ac)
        {
            connection.U(ac);
        }
        public void ConnectTo(string ac)
        {
            connection.on(ac);
            connection.X();
        }
        public void LoginTo(string ac)
        {
            connection.on(ac);
            connection.Z();
        }
        /// <summary>
        /// SendMessage calls this to run connection.Tb() when the session does not report po().
        /// </summary>
        public void GetLogDirectory()
        {
            connection.Tb();
        }
        public void GetLogOutputFile()
        {
            connection.TA();
        }
        public bool GetLogOptions()
        {
            bool ac;
            ac = connection.po();
            return ac;
        }
        public void SetSecure(bool ac)
        {
            connection.dWd(ac);
        }
        public string GetAsyncMdnInfoDir()
        {
            string ac;
            ac = connection.TI();
            return ac;
        }
        public void SetAuthentication(string ac)
        {
            connection.YU(ac);
        }
        public string GetAsyncMdnUrl()
        {
            string ac;
            ac = connection.TP();
            return ac;
        }
        public void SetCredential(string ac)
        {
            connection.YD(ac);
        }
        public override string GetHostName()
        {
            string ac;
            ac = connection.pF();
            return ac;
        }
        public override void SetLocalPath(string ac)
        {
            connection.dWm(ac);
        }
        public int GetMdnOptions()
        {
            int ac;
            ac = connection.Un();
            return ac;
        }
        public void SetRetryInterval(int ac)
        {
            connection.wt(ac);
        }
        public int GetMdnTo()
        {
            int ac;
            ac = connection.pd();
            return ac;
        }
        /// <summary>
        /// Unlike most forwarders here, this one skips the call when connection is null.
        /// </summary>
        public override void SetTimeout(int ac)
        {
            bool ae;
            ae = connection == null;
            if (!ae)
            {
                connection.ddE(ac);
            }
        }
        /// <summary>
        /// The base class is updated first; the session receives ddT with the same value only when
        /// it exists.
        /// </summary>
        public override void SetOption(bool ac)
        {
            base.SetOption(ac);
            bool ae;
            ae = connection == null;
            if (!ae)
            {
                connection.ddT(ac);
            }
        }
        public void RaiseFileEvent(string ac, string ae, bool ag, long aj, string am)
        {
            bool an;
            an = listener == null;
            if (!an)
            {
                listener.il(ac, ae, ag, aj, am);
            }
        }
        public void OnStatusChanged(int ac)
        {
            bool ae;
            ae = listener == null;
            if (!ae)
            {
                listener.dBz(ac);
            }
        }
        public void OnReply(int ac, string ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.uo(ac, ae);
            }
        }
        public void OnProgress(int ac)
        {
            bool ae;
            ae = listener == null;
            if (!ae)
            {
                listener.dNm(ac);
            }
        }
        public void OnDataChunk(int ac, long ae, int ag, byte[] aj)
        {
            bool am;
            am = listener == null;
            if (!am)
            {
                listener.kd(ac, ae, ag, aj);
            }
        }
        public void OnSslLog(string ac)
        {
            bool ae;
            ae = listener == null;
            if (!ae)
            {
                listener.R(ac);
            }
        }
        public void RaiseMessageEvent(byte[] ac, string ae, string ag, string aj, bool[] am)
        {
            bool an;
            an = listener == null;
            if (!an)
            {
                listener.m(ac, ae, ag, aj, am);
            }
        }
        public override void OnFileSent(string ac, byte[] ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.up(ac, ae);
            }
        }
        public void SetStatus(Archiving.ResetRequest ac)
        {
            bool ae;
            ae = connection == null;
            if (!ae)
            {
                connection.wR(ac);
            }
        }
        /// <summary>
        /// Returns null, rather than throwing, when no session exists.
        /// </summary>
        public Archiving.ResetRequest GetMessageId()
        {
            Archiving.ResetRequest ac;
            ac = connection != null ? connection.Uy() : null;
            return ac;
        }
        public void SetConnected(bool ac)
        {
            bool ae;
            ae = connection == null;
            if (!ae)
            {
                connection.ob(ac);
            }
        }
        public bool GetOriginalMic()
        {
            bool ac;
            ac = connection.oH();
            return ac;
        }
        public void SetCertificate(Archiving.KeyMaterial ac)
        {
            connection.ddY(ac);
        }
        public Archiving.KeyMaterial GetReceiptSignerCert()
        {
            Archiving.KeyMaterial ac;
            ac = connection.pu();
            return ac;
        }
        public void SetCredentials(Archiving.KeyMaterial ac)
        {
            connection.sQ(ac);
        }
        public Archiving.KeyMaterial GetMdn()
        {
            Archiving.KeyMaterial ac;
            ac = connection.UJ();
            return ac;
        }
        public int GetEncryptionCerts()
        {
            int ac;
            ac = connection.py();
            return ac;
        }
        public void SetBufferSize(int ac)
        {
            connection.sD(ac);
        }
        /// <summary>
        /// Set by the constructor and replaced by Reset.
        /// </summary>
        private Archiving.FtpSession connection = null;
        private IReceiverListener listener = null;
        /// <summary>
        /// Cleared by Reset and read by GetEncryptionAlgorithm.
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// Both flags default to false and change only through ApplySetting.
        /// </summary>
        private bool calculateProgress = false;
        private bool logonAfterProcessing = false;
    }
}
