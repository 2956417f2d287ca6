/*
 * Manages the server side of a session protocol on top of SessionBase. CreateConnection wraps each
 * accepted Socket in an OftpSession and seeds it with this object's server-wide defaults.
 * ConfigureSetting reads or writes named settings. Some names act on this object's fields, some
 * act on the session returned by base.S for the setting's connection id, and unmatched names fall
 * through to the base class. Certificates are checked against trustedStore, and failures either
 * throw or are passed to H depending on failOnUntrustedCert. Session events are relayed to the
 * owning SessionHost through the Forward methods, which do nothing when there is no host.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace DataProvider.Metadata {
   internal sealed class OftpServerSession: SessionBase {
      /// <summary>
      /// Stays null unless the constructor's owner is a SessionHost, and every Forward method
      /// checks it before relaying, so events are dropped silently without a host.
      /// </summary>
      private SessionHost host = null;
      /// <summary>
      /// These three server-wide identity values are copied into each new session by
      /// CreateConnection. The ConfigureSetting names of the same spelling write to a single
      /// session instead, not to these fields.
      /// </summary>
      private string serverSfidCode = "";
      private string serverSsidCode = "";
      private string serverPassword = "";
      /// <summary>
      /// Server-wide temporary path. It is copied into new sessions and, when changed through
      /// ConfigureSetting, pushed to existing ones by ApplyTempPathToSessions.
      /// </summary>
      private string tempPath = "";
      private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
      private bool friendlyLogFormat = true;
      private bool deleteOnError = true;
      private bool failOnUntrustedCert = true;
      private bool signNerpCreator = true;
      /// <summary>
      /// Stored only here. The "FireEndResponseOnSend" and "DisconnectAfterEndSession" settings
      /// change them, and the getters expose them.
      /// </summary>
      private bool fireEndResponseOnSend = true;
      private bool disconnectAfterEndSession = true;
      private bool allowRouting = true;
      private bool simplifyTransferEvent = false;
      private bool sendCdAfterEfpa = false;
      private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
      private int exchangeCertStoreType = 8;
      private string exchangeCertSubject = "*";
      private string receivedFileNameFormat = "%VirtualFileName%";
      /// <summary>
      /// Kept in the range 0 to 2 by the "DefaultReceiptHashAlgorithm" setting, and passed to each
      /// new session through D in CreateConnection.
      /// </summary>
      private int defaultReceiptHashAlgorithm = 0;
      /// <summary>
      /// Read and written only as a raw int through the "SecureAuthentication" setting and
      /// GetSecureAuthentication. No range check is applied.
      /// </summary>
      private int secureAuthentication = 2;
      private int certificateType = 0;
      private int recipientCertificateType = 0;
      private int followRedirects = 0;
      private CertificateEntry certificateForType2 = null;
      private CertificateEntry certificateForType10 = null;
      private CertificateEntry certificateForType4 = null;
      private CertificateEntry certificateForType3 = null;
      private CertificateEntry defaultCertificate = null;
      /// <summary>
      /// Starts empty for each server object. ValidateCertificate checks every certificate against
      /// this store.
      /// </summary>
      private CertificateStore trustedStore = new CertificateStore();
      /// <summary>
      /// The base constructor runs first. host is then captured only when owner is a SessionHost,
      /// and Initialize runs last so that the fields are already set.
      /// </summary>
      public OftpServerSession(object owner, object config): base(owner, config) {
         bool notHost = !(owner is SessionHost);
         if (!notHost) {
            host = (SessionHost)owner;
         }

         Initialize();
      }

      /// <summary>
      /// Runs GL and then UT with fixed arguments; the constructor calls it once.
      /// </summary>
      public override void Initialize() {
         GL(60);
         this.UT(3305);
      }

      /// <summary>
      /// Maps a type number to one of the certificate fields. Types 0 and 1 share
      /// defaultCertificate, and 2, 3, 4 and 10 each have their own field. Any other number returns
      /// null, for example GetCertificate(5), and so does a type whose field is still unset.
      /// </summary>
      public CertificateEntry GetCertificate(int type) {
         CertificateEntry certificate;
         switch (type) {
         case 0:
            certificate = defaultCertificate;
            break;
         case 1:
            certificate = defaultCertificate;
            break;
         case 2:
            certificate = certificateForType2;
            break;
         case 3:
            certificate = certificateForType3;
            break;
         case 4:
            certificate = certificateForType4;
            break;
         case 10:
            certificate = certificateForType10;
            break;
         default:
            certificate = null;
            break;
         }

         return certificate;
      }

      /// <summary>
      /// Sets only the field, so only sessions created later by CreateConnection receive the new
      /// code.
      /// </summary>
      public void SetServerSfidCode(string code) {
         serverSfidCode = code;
      }

      public string GetServerSsidCode() {
         string result = serverSsidCode;
         return result;
      }

      public void SetServerSsidCode(string code) {
         serverSsidCode = code;
      }

      public void SetServerPassword(string password) {
         serverPassword = password;
      }

      public int GetCertificateType() {
         int result = certificateType;
         return result;
      }

      public string GetVirtualFileDateFormat() {
         string result = virtualFileDateFormat;
         return result;
      }

      public void SetCertificateType(int type) {
         certificateType = type;
      }

      public int GetRecipientCertificateType() {
         int result = recipientCertificateType;
         return result;
      }

      public void SetRecipientCertificateType(int type) {
         recipientCertificateType = type;
      }

      public bool GetSignNerpCreator() {
         bool result = signNerpCreator;
         return result;
      }

      public bool GetFireEndResponseOnSend() {
         bool result = fireEndResponseOnSend;
         return result;
      }

      public bool GetDisconnectAfterEndSession() {
         bool result = disconnectAfterEndSession;
         return result;
      }

      public bool GetAllowRouting() {
         bool result = allowRouting;
         return result;
      }

      public bool GetSimplifyTransferEvent() {
         bool result = simplifyTransferEvent;
         return result;
      }

      public bool GetSendCdAfterEfpa() {
         bool result = sendCdAfterEfpa;
         return result;
      }

      /// <summary>
      /// Stores the new value for future connections and also passes it through Qn to the session
      /// for every key in fyb. Existing sessions therefore change at once, unlike the server
      /// identity fields.
      /// </summary>
      public void SetSignNerpCreator(bool value) {
         signNerpCreator = value;
         IEnumerator keys = CollectionHelper.i(fyb);
         while (keys.MoveNext()) {
            object key = keys.Current;
            OftpSession session = (OftpSession)base.S(key);
            session.Qn(value);
         }
      }

      public bool GetFriendlyLogFormat() {
         bool result = friendlyLogFormat;
         return result;
      }

      public bool GetDeleteOnError() {
         bool result = deleteOnError;
         return result;
      }

      /// <summary>
      /// An unknown connection id, for which base.S returns null, is ignored instead of raising an
      /// error.
      /// </summary>
      public void ChangeDirection(string connectionId) {
         OftpSession session = (OftpSession)base.S(connectionId);
         if (session == null) {
            return;
         }

         session.A();
      }

      /// <summary>
      /// Converts any exception from CertificateVerifier.h into message text. With
      /// failOnUntrustedCert true it throws an EdiContext with code 690. Otherwise it hands the
      /// same code and text to H and returns normally, so callers cannot tell success from a
      /// tolerated failure by exceptions alone.
      /// </summary>
      public void ValidateCertificate(CertificateEntry certificate) {
         try {
            CertificateVerifier.h(certificate, trustedStore);
         } catch (Exception ex) {
            string message = EdiContext.y(ex);
            if (failOnUntrustedCert) {
               throw new EdiContext(690, message);
            }

            H(690, message);
         }
      }

      /// <summary>
      /// Switching listening off is always allowed. Switching it on needs a server SSID that is not
      /// blank after trimming: a value of "   " trims to length 0 and causes the 672 error. The
      /// check reads the server-wide field, not any session's value.
      /// </summary>
      public override void SetListening(bool listening) {
         bool allowed = !listening || GetServerSsidCode().Trim().Length != 0;
         if (!allowed) {
            throw new EdiContext(672, "ServerSSID must be set before Listening is set to true.");
         }

         base.SetListening(listening);
      }

      /// <summary>
      /// Each branch matches a name with setting.g. Where a branch also tests setting.A(), a true
      /// result returns the current value as a string and a false result stores the new value. If
      /// the A() condition attached to a name does not hold, the chain moves on and may end in
      /// base.ConfigureSetting. Every handled write returns "".
      /// </summary>
      protected internal override string ConfigureSetting(ConfigReader setting) {
         OftpSession session;
         int value;
         if (setting.g("TempPath")) {
            // EdiStrings.PS on the connection id selects the server-wide path, which is then
            // pushed to every session. Otherwise the value goes to the one session found by
            // base.S.
            if (EdiStrings.PS(setting.Q())) {
               if (setting.A()) {
                  return tempPath;
               }

               tempPath = setting.g();
               ApplyTempPathToSessions();
            } else {
               session = (OftpSession)base.S(setting.Q());
               if (setting.A()) {
                  return session.wF();
               }

               session.QS(setting.g());
            }
         } else if (setting.g("TrustedCertsData")) {
            if (setting.A()) {
               return trustedCertsData;
            }

            trustedCertsData = setting.g();
         } else if (setting.g("FriendlyLogFormat")) {
            if (setting.A()) {
               return friendlyLogFormat ? "True" : "False";
            }

            friendlyLogFormat = setting.E();
         } else if (setting.g("DeleteOnError")) {
            if (setting.A()) {
               return deleteOnError ? "True" : "False";
            }

            deleteOnError = setting.E();
         } else if (setting.g("FollowRedirects")) {
            if (setting.A()) {
               return followRedirects.ToString();
            }

            followRedirects = setting.S();
         } else if (setting.g("CertificateType")) {
            // A non-empty connection id targets that session and is ignored if none is found. An
            // empty id reads or writes the server-wide certificateType.
            if (setting.Q().Length > 0) {
               session = (OftpSession)base.S(setting.Q());
               if (session != null) {
                  if (setting.A()) {
                     return session.l().ToString();
                  }

                  session.Q(setting.S());
               }
            } else {
               if (setting.A()) {
                  return GetCertificateType().ToString();
               }

               SetCertificateType(setting.S());
            }
         } else if (setting.g("CertificateStore") && !setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               session.m(setting.b());
            }
         } else if (setting.g("CertificateStoreType") && !setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               session.P(setting.S());
            }
         } else if (setting.g("CertificatePassword") && !setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               session.o(setting.b());
            }
         } else if (setting.g("CertificateSubject") && !setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               session.c(setting.b());
            }
         } else if (setting.g("RecipientCertificateType")) {
            if (setting.A()) {
               return GetRecipientCertificateType().ToString();
            }

            SetRecipientCertificateType(setting.S());
         } else if (setting.g("FailOnUntrustedCert")) {
            if (setting.A()) {
               return failOnUntrustedCert ? "True" : "False";
            }

            failOnUntrustedCert = setting.E();
         } else if (setting.g("AllowRouting")) {
            if (setting.A()) {
               return allowRouting ? "True" : "False";
            }

            allowRouting = setting.E();
         } else if (setting.g("SimplifyTransferEvent")) {
            if (setting.A()) {
               return simplifyTransferEvent ? "True" : "False";
            }

            simplifyTransferEvent = setting.E();
         } else if (setting.g("VirtualFileDateFormat")) {
            if (setting.A()) {
               return virtualFileDateFormat;
            }

            virtualFileDateFormat = setting.b();
         } else if (setting.g("ReceivedFileDescription") && setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            return session == null ? "" : session.y().t();
         } else if (setting.g("ReceivedFileEncryptionAlg") && setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            return session == null ? "0" : session.y().b().ToString();
         } else if (setting.g("SignNERPCreator")) {
            if (setting.A()) {
               return GetSignNerpCreator() ? "True" : "False";
            }

            // Goes through SetSignNerpCreator so that open sessions are updated too, not just the
            // field.
            SetSignNerpCreator(setting.E());
         } else if (setting.g("FireEndResponseOnSend")) {
            if (setting.A()) {
               return fireEndResponseOnSend ? "True" : "False";
            }

            fireEndResponseOnSend = setting.E();
         } else if (setting.g("DisconnectAfterEndSession")) {
            if (setting.A()) {
               return disconnectAfterEndSession ? "True" : "False";
            }

            disconnectAfterEndSession = setting.E();
         } else if (setting.g("ExchangeBufferSize")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.m().N().ToString();
               }

               session.m().i(setting.S());
            }
         } else if (setting.g("CreditCount")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.wl().ToString();
               }

               session.QP(setting.S());
            }
         } else if (setting.g("ConnectionType")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.m().V().ToString();
               }

               session.m().b(setting.S());
            }
         } else if (setting.g("ReceivedConnectionType")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.F().V().ToString();
               }

               session.F().b(setting.S());
            }
         } else if (setting.g("FileDescription")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.u();
               }

               session.t(setting.b());
            }
         } else if (setting.g("ServerSFIDCode")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.wy();
               }

               session.Qk(setting.b());
            }
         } else if (setting.g("ServerSSIDCode")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.wm();
               }

               session.QH(setting.b());
            }
         } else if (setting.g("ServerPassword")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.z();
               }

               session.Qe(setting.b());
            }
         } else if (setting.g("SendingFileDateTime")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.aU("SendingFileDateTime");
               }

               session.aU("SendingFileDateTime=" + setting.b());
            }
         } else if (setting.g("ReceivedFileDateTime") && setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               return session.aU("ReceivedFileDateTime");
            }
         } else if (setting.g("CheckCertTrusted") && !setting.A()) {
            try {
               CertificateEntry certificate = new CertificateEntry(8, setting.b(), "", "*");
               ValidateCertificate(certificate);
            } catch (Exception ex) {
               return EdiContext.y(ex);
            }

            return "";
         } else if (setting.g("CDAfterSendEndResponse")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.h().ToString();
               }

               session.Qv(setting.E());
            }
         } else if (setting.g("ChangeDirection") && setting.A()) {
            ChangeDirection(setting.Q());
         } else if (setting.g("AllowRetry")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.K().ToString();
               }

               session.QQ(setting.E());
            }
         } else if (setting.g("Retry")) {
            session = (OftpSession)base.S(setting.Q());
            if (session != null) {
               if (setting.A()) {
                  return session.E().ToString();
               }

               session.QB(setting.E());
            }
         } else if (setting.g("ExchangeCertStoreType")) {
            if (setting.A()) {
               return exchangeCertStoreType.ToString();
            }

            exchangeCertStoreType = setting.S();
         } else if (setting.g("ExchangeCertSubject")) {
            if (setting.A()) {
               return exchangeCertSubject;
            }

            exchangeCertSubject = setting.b();
         } else if (setting.g("ReceivedFileNameFormat")) {
            if (EdiStrings.PS(setting.Q())) {
               if (setting.A()) {
                  return receivedFileNameFormat;
               }

               receivedFileNameFormat = setting.b();
            } else {
               session = (OftpSession)base.S(setting.Q());
               if (session != null) {
                  if (setting.A()) {
                     return session.wE() ?? "";
                  }

                  session.Qf(setting.b());
               }
            }
         } else if (setting.g("ReceivedFileName") && setting.A()) {
            session = (OftpSession)base.S(setting.Q());
            return session == null ? "" : session.wK();
         } else if (setting.g("SendCDAfterEFPA")) {
            if (setting.A()) {
               // bool.ToString gives "True" or "False", which matches the literals used by the
               // other boolean settings.
               return sendCdAfterEfpa.ToString();
            }

            sendCdAfterEfpa = setting.E();
         } else if (setting.g("OutgoingERPReasonCode")) {
            // The read returns "" when no session matches. The write is ignored in that case, with
            // no error.
            session = (OftpSession)base.S(setting.Q());
            if (setting.A()) {
               return session == null ? "" : session.wA().ToString();
            }

            if (session != null) {
               session.Qc(setting.S());
            }
         } else if (setting.g("OutgoingERPReasonText")) {
            session = (OftpSession)base.S(setting.Q());
            if (setting.A()) {
               return session == null ? "" : session.wJ();
            }

            if (session != null) {
               session.Qa(setting.b());
            }
         } else if (setting.g("SecureAuthentication")) {
            if (setting.A()) {
               return secureAuthentication.ToString();
            }

            secureAuthentication = setting.S();
         } else if (setting.g("DefaultReceiptHashAlgorithm")) {
            if (setting.A()) {
               return defaultReceiptHashAlgorithm.ToString();
            }

            value = setting.S();
            // Only 0, 1 and 2 are accepted. A value of 3 or -1 throws code 682 and leaves the
            // field unchanged.
            if (value < 0 || value > 2) {
               throw new EdiContext(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }

            defaultReceiptHashAlgorithm = value;
         } else if (setting.g("FileHashAlgorithm")) {
            session = (OftpSession)base.S(setting.Q());
            if (setting.A()) {
               return session == null ? "" : session.c().ToString();
            }

            // Validation runs before the session null check, so an out-of-range value throws even
            // when no session matches. A valid value with no session is dropped.
            value = setting.S();
            if (value < 0 || value > 2) {
               throw new EdiContext(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            }

            if (session != null) {
               session.J(value);
            }
         } else {
            return base.ConfigureSetting(setting);
         }

         return "";
      }

      public int GetSecureAuthentication() {
         int result = secureAuthentication;
         return result;
      }

      /// <summary>
      /// Each new session gets the server-wide SFID, SSID, password, temp path, SignNERPCreator
      /// flag, file name format and receipt hash algorithm at creation. efv is the same object that
      /// ApplyTempPathToSessions locks.
      /// </summary>
      protected internal override ProtocolChannel CreateConnection(Socket socket, string connectionId) {
         OftpSession session = new OftpSession(this, socket, efv, connectionId);
         session.Qk(serverSfidCode);
         session.QH(serverSsidCode);
         session.Qe(serverPassword);
         session.QS(tempPath);
         session.Qn(signNerpCreator);
         session.Qf(receivedFileNameFormat);
         session.D(defaultReceiptHashAlgorithm);
         ProtocolChannel channel = session;
         return channel;
      }

      /// <summary>
      /// Holds the lock on efv while it walks the keys of base.D() and sets tempPath on each entry.
      /// Any exception ends the loop and is swallowed, so entries after the failing one keep their
      /// old path.
      /// </summary>
      private void ApplyTempPathToSessions() {
         lock (efv) {
            IEnumerator keys = CollectionHelper.i(base.D());
            try {
               while (keys.MoveNext()) {
                  string key = (string)keys.Current;
                  OftpSession session = (OftpSession)CollectionHelper.c((IDictionary)base.D(), key);
                  session.QS(tempPath);
               }
            } catch (Exception) {
            }
         }
      }

      /// <summary>
      /// Like every Forward method below, it passes its arguments to the matching host method
      /// unchanged and drops them when host is null.
      /// </summary>
      public void ForwardFileMessage(string connectionId, string first, string second, int count, int[] codes, bool[] flags, int[] values, string[] texts) {
         bool noHost = host == null;
         if (!noHost) {
            host.q(connectionId, first, second, count, codes, flags, values, texts);
         }
      }

      public void ForwardFileStatus(string connectionId, string first, string second, string third, string fourth, bool[] flags, string[] texts, bool[] states, int[] codes, string[] messages) {
         bool noHost = host == null;
         if (!noHost) {
            host.p(connectionId, first, second, third, fourth, flags, texts, states, codes, messages);
         }
      }

      /// <summary>
      /// The overridden Forward methods are called from the base class side. Their host null check
      /// makes a server object without a SessionHost owner a silent sink.
      /// </summary>
      protected internal override void ForwardTransmitData(string connectionId, int code, bool[] flags) {
         bool noHost = host == null;
         if (!noHost) {
            host.TC(connectionId, code, flags);
         }
      }

      protected internal override void ForwardTextEvent(string connectionId, int code, string text) {
         bool noHost = host == null;
         if (!noHost) {
            host.TT(connectionId, code, text);
         }
      }

      protected internal override void ForwardListEvent(string connectionId, int code, string text) {
         bool noHost = host == null;
         if (!noHost) {
            host.Tp(connectionId, code, text);
         }
      }

      protected internal override void ForwardInfoEvent(string connectionId, int code, string text) {
         bool noHost = host == null;
         if (!noHost) {
            host.TL(connectionId, code, text);
         }
      }

      public void ForwardSendEvent(string connectionId, int code, string first, string second, string third, string fourth, string fifth, int number, string sixth, long size, string seventh, bool[] flags) {
         bool noHost = host == null;
         if (!noHost) {
            host.v(connectionId, code, first, second, third, fourth, fifth, number, sixth, size, seventh, flags);
         }
      }

      public void ForwardDataBlock(string connectionId, int code, byte[] data, int length, string text) {
         bool noHost = host == null;
         if (!noHost) {
            host.vk(connectionId, code, data, length, text);
         }
      }

      public void ForwardReceipt(string connectionId, int code, string first, string second) {
         bool noHost = host == null;
         if (!noHost) {
            host.YZ(connectionId, code, first, second);
         }
      }

      /// <summary>
      /// Passes only the connection id; nothing is relayed without a host.
      /// </summary>
      public override void ForwardSessionEvent(string connectionId) {
         bool noHost = host == null;
         if (!noHost) {
            host.sYU(connectionId);
         }
      }

      public void ForwardSessionStart(string connectionId, int code, string[] values, string first, string second, string third, string fourth) {
         bool noHost = host == null;
         if (!noHost) {
            host.B(connectionId, code, values, first, second, third, fourth);
         }
      }

      /// <summary>
      /// The byte array is handed to the host as the same reference, and nothing is done with it
      /// here.
      /// </summary>
      public void ForwardFileData(string connectionId, int code, string first, string second, string third, string fourth, string fifth, long size, byte[] data) {
         bool noHost = host == null;
         if (!noHost) {
            host.Y(connectionId, code, first, second, third, fourth, fifth, size, data);
         }
      }

      public void ForwardNotification(string connectionId, string text, int code) {
         bool noHost = host == null;
         if (!noHost) {
            host.TI(connectionId, text, code);
         }
      }

      /// <summary>
      /// Besides needing a host, it also skips relaying whenever the k member seen through
      /// ClientBase is non-null.
      /// </summary>
      public void ForwardSecureMessage(string connectionId, string first, string second, string third, string fourth, string fifth, int number, string sixth, string[] values, string seventh, int code) {
         bool skip = ((ClientBase)this).k != null || host == null;
         if (!skip) {
            host.q(connectionId, first, second, third, fourth, fifth, number, sixth, values, seventh, code);
         }
      }
   }
}
