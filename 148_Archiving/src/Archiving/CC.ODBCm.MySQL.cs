using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Timers;
namespace Archiving
{
    /// <summary>
    /// Keeps a single FtpSession in connection, which ResetConnection replaces with a new one; the
    /// listener, connected and requestPending fields sit outside the session and are not touched by
    /// that replacement.
    /// </summary>
    internal sealed class As3Sender : NativeSession, Archiving.ClientBase2, Archiving.ISecureClient
    {
        /// <summary>
        /// The base class receives a NullListener, not ac. The ac argument is kept in listener only
        /// when it implements ISenderListener, so any other object leaves listener null and every
        /// forwarding method below does nothing.
        /// </summary>
        public As3Sender(object ac, object ae) : base(new Archiving.NullListener(), ae)
        {
            bool aj;
            aj = !(ac is ISenderListener);
            if (!aj)
            {
                listener = (ISenderListener)ac;
            }
            // The session is built from this instance and the second constructor argument;
            // ResetConnection rebuilds it the same way, but from eeo.
            connection = new Archiving.FtpSession(this, ae);
            // ob(true) and os(2) are applied here and again in ResetConnection. An EdiException
            // from either is swallowed, so construction still succeeds.
            try
            {
                connection.ob(true);
                connection.os(2);
            }
            catch (Archiving.EdiException)
            {
            }
            // ResetConnection assigns these same three header names, so a change here must be
            // matched there.
            this.bC = "AS3-From";
            be = "AS3-To";
            this.bb = "AS3-Version";
        }
        /// <summary>
        /// A non-ISenderListener argument leaves listener unchanged, but the base class is told
        /// about ac in every case.
        /// </summary>
        public override void AssignListener(object ac)
        {
            bool ae;
            ae = !(ac is ISenderListener);
            if (!ae)
            {
                listener = (ISenderListener)ac;
            }
            base.AssignListener(ac);
        }
        /// <summary>
        /// Returns the flag SendFile sets when hls.K() reports false; only ResetRequest clears it.
        /// </summary>
        protected internal override bool IsRequestPending()
        {
            bool ac;
            ac = requestPending;
            return ac;
        }
        public override void SetTargetName(string ac)
        {
            connection.ddv(ac);
        }
        public override string GetTargetName()
        {
            string ac;
            ac = connection.pY();
            return ac;
        }
        public void SetFileName(string ac)
        {
            Y = ac;
        }
        /// <summary>
        /// Order matters here: the session is pointed at ac and at the temporary .as3 path before
        /// q() is called, and only then is the vh() stream read.
        /// </summary>
        public void SendFile(string ac)
        {
            string ae;
            bool am;
            // An empty name throws EdiException 1001; a null name throws a NullReferenceException
            // from Equals before this check can run.
            am = !ac.Equals("");
            if (!am)
            {
                throw new Archiving.EdiException(1001, "You must set the request filename first.");
            }
            connection.on(ac);
            // When hls.K() is false, G() and ae() run and the request is marked pending. When it
            // is true, neither call runs and requestPending keeps its earlier value.
            am = hls.K();
            if (!am)
            {
                hls.G();
                hls.ae();
                requestPending = true;
            }
            // The temporary path comes from hls with the .as3 suffix and is given to the session
            // through dWE before q().
            ae = hls.dBh(".as3");
            connection.dWE(ae);
            connection.q();
            try
            {
                {
                    // vh() is called twice: once for hlb and once for the stream wrapped in hks,
                    // which is assigned before wy() runs.
                    hlb = connection.vh();
                    hks = new Archiving.ContentReader(connection.vh());
                    wy();
                    // hms is cleared only after wy() returns without throwing.
                    hms.Clear();
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException from the reads becomes EdiException 305; other exceptions pass
                // through unchanged.
                throw new Archiving.EdiException(305, "Could not read file.");
            }
            finally
            {
                // hks is closed and set to null whether or not the reads succeeded. A failure
                // while closing throws EdiException 304, which replaces any exception already
                // leaving the try block.
                am = hks == null;
                if (!am)
                {
                    try
                    {
                        hks.ddm();
                        hks = null;
                    }
                    catch (System.Exception)
                    {
                        throw new Archiving.EdiException(304, "Request file stream failed to close.");
                    }
                }
            }
        }
        /// <summary>
        /// Clears requestPending after the base reset, so IsRequestPending reports false until
        /// SendFile sets it again.
        /// </summary>
        public override void ResetRequest()
        {
            base.ResetRequest();
            requestPending = false;
        }
        /// <summary>
        /// Writes the MDN to a local temporary file first, and only then checks that se() is
        /// non-empty and that the session reports po(). The upload itself is dWE, on and TM, in
        /// that order.
        /// </summary>
        public void SendMdn(string ac)
        {
            string ae;
            Archiving.EdiWriter ag;
            byte[] aj;
            bool ao;
            ao = !ac.Equals("");
            if (!ao)
            {
                throw new Archiving.EdiException(903, "You must specify a remote file.");
            }
            // G() and ae() run only when both hls.c() and hls.K() are false.
            ao = hls.c() || hls.K();
            if (!ao)
            {
                hls.G();
                hls.ae();
            }
            wB();
            // ae and ag start as empty and null so that the finally block can tell whether the
            // writer was created.
            ae = "";
            ag = null;
            try
            {
                {
                    ae = hls.dBh(".as3-mdn");
                    ag = new Archiving.EdiWriter(ae);
                    // The file holds three byte runs in order: hlt.f() converted by
                    // ByteConverter.sQ, then AuthenticatorBase.C, then hlt.b().
                    aj = Archiving.ByteConverter.sQ(hlt.f());
                    ag.kE(aj, 0, aj.Length);
                    ag.kE(Archiving.AuthenticatorBase.C, 0, Archiving.AuthenticatorBase.C.Length);
                    aj = hlt.b();
                    ag.kE(aj, 0, aj.Length);
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException while writing becomes EdiException 304. The finally block still
                // closes the writer and ignores an IOException from closing.
                throw new Archiving.EdiException(304, "Could not write file.");
            }
            finally
            {
                try
                {
                    ao = ag == null;
                    if (!ao)
                    {
                        ag.ddm();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
            // se() must be non-null and non-empty, or EdiException 1002 is thrown.
            ao = se() != null && !se().Equals("");
            if (!ao)
            {
                throw new Archiving.EdiException(1002, "A response was not requested or MDNTo was not specified.");
            }
            // EdiException with code 0 is thrown when connection.po() is false.
            ao = connection.po();
            if (!ao)
            {
                throw new Archiving.EdiException(0, "You must connect before.");
            }
            connection.dWE(ae);
            connection.on(ac);
            connection.TM();
            // The temporary MDN file is deleted after the upload unless hls.c() is true.
            ao = hls.c();
            if (!ao)
            {
                new Archiving.FileHelper(ae).e();
            }
        }
        public string GetRequestName()
        {
            string ac;
            ac = L();
            return ac;
        }
        public string GetSubject()
        {
            string ac;
            ac = this.M();
            return ac;
        }
        public void SetHeaderValue(string ac)
        {
            I(ac);
        }
        /// <summary>
        /// Each listener forwarder from here on passes its arguments unchanged to one listener
        /// member and drops the event when listener is null.
        /// </summary>
        public void OnProgress(string ac, int ae, string ag)
        {
            bool aj;
            aj = listener == null;
            if (!aj)
            {
                listener.lW(ac, ae, ag);
            }
        }
        public override void OnError(int ac, string ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.ux(ac, ae);
            }
        }
        public string GetMessageSender()
        {
            string ac;
            ac = w();
            return ac;
        }
        public string GetMdnHeader()
        {
            string ac;
            ac = c();
            return ac;
        }
        public void SetAccountName(string ac)
        {
            connection.oe(ac);
        }
        /// <summary>
        /// GetFileSize and GetRemoteFileInfo both call on(ac) before reading oU() or oA(), the same
        /// first step that SendFile, ConnectTo and LoginTo take.
        /// </summary>
        public long GetFileSize(string ac)
        {
            connection.on(ac);
            long ae = connection.oU();
            return ae;
        }
        public string GetRemoteFileInfo(string ac)
        {
            connection.on(ac);
            string ae = connection.oA();
            return ae;
        }
        public string GetLocalHost()
        {
            string ac;
            ac = connection.zm();
            return ac;
        }
        public string GetCertificateName()
        {
            string ac;
            ac = connection.TX();
            return ac;
        }
        public void SetHostName(string ac)
        {
            connection.YG(ac);
        }
        public void SetUserName(string ac)
        {
            connection.A(ac);
        }
        /// <summary>
        /// Runs the base reset, then swaps in a new FtpSession built from eeo and repeats the
        /// constructor's ob(true), os(2) and header-name setup, swallowing EdiException the same
        /// way.
        /// </summary>
        public override void ResetConnection()
        {
            base.ResetConnection();
            connection = new Archiving.FtpSession(this, eeo);
            try
            {
                connection.ob(true);
                connection.os(2);
            }
            catch (Archiving.EdiException)
            {
            }
            this.bC = "AS3-From";
            be = "AS3-To";
            this.bb = "AS3-Version";
        }
        /// <summary>
        /// connection.I() is called only when connected is false; when it is true, the method does
        /// nothing.
        /// </summary>
        public void DisconnectIfNeeded()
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
        public void SetServer(string ac)
        {
            connection.U(ac);
        }
        /// <summary>
        /// ConnectTo and LoginTo both call on(ac) first, then X() or Z() respectively.
        /// </summary>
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
        public void CloseSession()
        {
            connection.Tb();
        }
        public void Abort()
        {
            connection.TA();
        }
        /// <summary>
        /// Each recognised name follows one pattern: when ac.dlz() is true, the current value is
        /// returned as text; otherwise the item's value is applied and the method falls through to
        /// return an empty string. SignatureType and EncryptionType only answer reads; on a write
        /// they return an empty string without applying anything.
        /// </summary>
        protected internal override string ApplySetting(Archiving.ConfigItem ac)
        {
            bool ag;
            ag = !ac.dCh("SignatureType");
            if (!ag)
            {
                ag = !ac.dlz();
                if (!ag)
                {
                    return wx();
                }
            }
            else
            {
                ag = !ac.dCh("EncryptionType");
                if (!ag)
                {
                    ag = !ac.dlz();
                    if (!ag)
                    {
                        return this.P();
                    }
                }
                else
                {
                    ag = !ac.dCh("UseIPv6");
                    if (!ag)
                    {
                        ag = !ac.dlz();
                        if (!ag)
                        {
                            // Booleans are reported as the strings True and False.
                            return connection.pD() ? "True" : "False";
                        }
                        connection.ss(ac.dSi());
                    }
                    else
                    {
                        ag = !ac.dCh("LogFilename");
                        if (!ag)
                        {
                            ag = !ac.dlz();
                            if (!ag)
                            {
                                return wL();
                            }
                            Ko(ac.dSd());
                        }
                        else
                        {
                            ag = !ac.dCh("Timeout");
                            if (!ag)
                            {
                                ag = !ac.dlz();
                                if (!ag)
                                {
                                    // The timeout is read from pd() and passed through a double,
                                    // so 30 is returned as the text 30.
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
                                    // LogOptions, LogDebug, RequireEncrypt and RequireSign are
                                    // handled by the base class for both reads and writes.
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
                                            ag = !ac.dCh("RequireEncrypt");
                                            if (!ag)
                                            {
                                                return base.ApplySetting(ac);
                                            }
                                            else
                                            {
                                                ag = !ac.dCh("RequireSign");
                                                if (!ag)
                                                {
                                                    return base.ApplySetting(ac);
                                                }
                                                else
                                                {
                                                    // Every other name goes to the session's ddB, and
                                                    // its result is returned as is.
                                                    return connection.ddB(ac);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        internal override void FlushBuffers()
        {
            connection.pg();
        }
        public bool IsConnected()
        {
            bool ac;
            ac = connection.po();
            return ac;
        }
        public void SetSecure(bool ac)
        {
            connection.dWd(ac);
        }
        public string GetStatusText()
        {
            string ac;
            ac = connection.TI();
            return ac;
        }
        public void SetAuthentication(string ac)
        {
            connection.YU(ac);
        }
        public string GetResponseText()
        {
            string ac;
            ac = connection.TP();
            return ac;
        }
        public void SetCredential(string ac)
        {
            connection.YD(ac);
        }
        public string GetHostName()
        {
            string ac;
            ac = connection.pF();
            return ac;
        }
        public void SetLocalPath(string ac)
        {
            connection.dWm(ac);
        }
        public int GetRetryCount()
        {
            int ac;
            ac = connection.Un();
            return ac;
        }
        public void SetRetryInterval(int ac)
        {
            connection.wt(ac);
        }
        public int GetPort()
        {
            int ac;
            ac = connection.pd();
            return ac;
        }
        public void SetTimeout(int ac)
        {
            connection.ddE(ac);
        }
        public void RaiseFileEvent(string ac, string ae, bool ag, long aj, string am)
        {
            bool an;
            an = listener == null;
            if (!an)
            {
                listener.iT(ac, ae, ag, aj, am);
            }
        }
        public void RaiseStatus(int ac)
        {
            bool ae;
            ae = listener == null;
            if (!ae)
            {
                listener.dBp(ac);
            }
        }
        public override void OnData(string ac, byte[] ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.ua(ac, ae);
            }
        }
        public void OnReply(int ac, string ae)
        {
            bool ag;
            ag = listener == null;
            if (!ag)
            {
                listener.uY(ac, ae);
            }
        }
        public void OnPercent(int ac)
        {
            bool ae;
            ae = listener == null;
            if (!ae)
            {
                listener.dBv(ac);
            }
        }
        public void RaiseTransferProgress(int ac, long ae, int ag, byte[] aj)
        {
            bool am;
            am = listener == null;
            if (!am)
            {
                listener.km(ac, ae, ag, aj);
            }
        }
        public void OnMessage(string ac)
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
        /// <summary>
        /// SetStatus and SetConnected ignore the call when connection is null; the other
        /// pass-through methods call connection directly.
        /// </summary>
        public void SetStatus(Archiving.ResetRequest ac)
        {
            bool ae;
            ae = connection == null;
            if (!ae)
            {
                connection.wR(ac);
            }
        }
        public Archiving.ResetRequest GetStatus()
        {
            Archiving.ResetRequest ac;
            ac = connection.Uy();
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
        public bool IsSecureChannel()
        {
            bool ac;
            ac = connection.oH();
            return ac;
        }
        public void SetCertificate(Archiving.KeyMaterial ac)
        {
            connection.ddY(ac);
        }
        public Archiving.KeyMaterial GetCertificate()
        {
            Archiving.KeyMaterial ac;
            ac = connection.pu();
            return ac;
        }
        public void SetCredentials(Archiving.KeyMaterial ac)
        {
            connection.sQ(ac);
        }
        public Archiving.KeyMaterial GetCredentials()
        {
            Archiving.KeyMaterial ac;
            ac = connection.UM();
            return ac;
        }
        public int GetBufferSize()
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
        /// ResetConnection replaces this session. Because the field is internal rather than
        /// private, other types in the assembly can reach it.
        /// </summary>
        internal Archiving.FtpSession connection = null;
        /// <summary>
        /// Private and read only by DisconnectIfNeeded.
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// Set by SendFile, cleared by ResetRequest and read by IsRequestPending.
        /// </summary>
        private bool requestPending = false;
        /// <summary>
        /// Assigned only from the constructor and AssignListener, and only to an ISenderListener;
        /// passing any other object leaves the previous value.
        /// </summary>
        private ISenderListener listener = null;
    }
}
