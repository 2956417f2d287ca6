/*
 * Serves the SSH protocol for one accepted client connection. gAO drives the handshake: base
 * processing, then AuthenticateClient under the ebg lock, then YO. During key exchange, gAT sends
 * packets to HandleKeyExchange, which moves state T from 1 to 2 or 3. Along the way, b, gqB and
 * gqN build the group, keys and reply, and gAq derives the shared secret. Once T is 4, service
 * requests, global requests and channel opens are handled here. Authentication decisions and
 * connection events go to the owning Orh, each call tagged with the connection id jsg.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace dwo240f
{
   /// <summary>
   /// Holds per-connection settings for authentication, GSSAPI and channels, set through the paired
   /// getters and setters below. Most other members either drive the protocol or forward an event
   /// to server.
   /// </summary>
   internal class OrT : OrW, ICloneable
   {
      /// <summary>
      /// Assigned only when the owner given to the constructor is an Orh. MD checks it for null;
      /// the other forwarding members call it directly.
      /// </summary>
      private Orh server = (Orh) null;
      /// <summary>
      /// Connection id passed as the first argument of every server callback and used as the prefix
      /// of channel names, so channel 0 of a connection with id "7" is named "7.0".
      /// </summary>
      protected internal string jsg = (string) null;
      private bool channelFlag = false;
      /// <summary>
      /// Number of failed authentication rounds allowed before disconnecting; AuthenticateClient
      /// applies no limit when it is zero or negative.
      /// </summary>
      private int maxAuthAttempts = 3;
      private int gssapiOption = 0;
      private string servicePrincipal = "";
      /// <summary>
      /// Comma-separated method list. AuthenticateClient splits it to test the requested method and
      /// sends it in each failure reply.
      /// </summary>
      private string authMethods = "";
      /// <summary>
      /// Set by the server through gqE while an authentication callback runs. CheckAuthentication
      /// clears it before and after each check, so a banner is sent at most once per check.
      /// </summary>
      private string authBanner = "";
      /// <summary>
      /// Prompts set through gqu; when the list is empty, S falls back to the server's list.
      /// </summary>
      private WAN keyboardPrompts = new WAN();

      internal OrT(object owner, Socket socket, string connectionId)
         : base(owner, socket, connectionId)
      {
         if (owner is Orh)
            server = (Orh) owner;

         jsg = connectionId;
         ((VPV) this).y(false);
      }

      public string c()
      {
         return jsg;
      }

      public int H()
      {
         return gssapiOption;
      }

      public void gqO(int value)
      {
         gssapiOption = value;
      }

      public string i()
      {
         return authMethods;
      }

      public void gqA(string value)
      {
         authMethods = value;
      }

      public override string YT()
      {
         return servicePrincipal;
      }

      public void gqq(string value)
      {
         servicePrincipal = value;
      }

      public string F()
      {
         return authBanner;
      }

      public void gqE(string value)
      {
         authBanner = value;
      }

      public void gqL(int value)
      {
         maxAuthAttempts = value;
      }

      public bool x()
      {
         return channelFlag;
      }

      public void gqM(bool value)
      {
         channelFlag = value;
      }

      public override bool YP()
      {
         return server.YP();
      }

      /// <summary>
      /// Zero passes the check; only negative values raise WXX 202.
      /// </summary>
      public override void IC(int timeout)
      {
         if (timeout < 0)
            throw new WXX(202, "Timeout must be a positive value.");

         base.IC(timeout);
      }

      /// <summary>
      /// Order matters: authentication starts only after base.gAO returns, and YO runs only when
      /// AuthenticateClient returns, since it throws once the attempt limit is hit.
      /// </summary>
      protected internal override void gAO()
      {
         try {
            YW(true);
            base.gAO();
            bool lockTaken = false;

            try {
               // Authentication runs while holding ebg, the same lock OP takes around each data
               // send.
               Monitor.Enter(ebg, ref lockTaken);
               AuthenticateClient();
            } finally {
               if (lockTaken)
                  Monitor.Exit(ebg);
            }

            YO();
         } catch (Exception exception) {
            string message = "SSH handshake failed: " + WXX.gJC(exception);
            Pb(message);
            try {
               w(false, false);
            } catch (WXX) {
            }
         }
      }

      /// <summary>
      /// The four setters store exchanged public values. The WgZ overloads hold classic
      /// Diffie-Hellman values: gAM receives the server's from gqB, and gAu receives the client's
      /// from gqN. The byte overloads hold the elliptic points set in gAP and gqN.
      /// </summary>
      public override void gAM(WgZ value)
      {
         jiz = value;
      }

      public override void gAu(WgZ value)
      {
         h = value;
      }

      public override void gAM(byte[] value)
      {
         jjx = value;
      }

      public override void gAu(byte[] value)
      {
         Y = value;
      }

      /// <summary>
      /// Derives the shared secret jiy. For the elliptic algorithms recognized by OkV.gqA, it
      /// combines the curve key jjw with the client's point Y. Otherwise VZg.d combines the client
      /// value h, the private value G, prime jiw and generator jix. Failures are reported through q
      /// with code 1038 or 1034.
      /// </summary>
      public override void gAq()
      {
         if (OkV.gqA(jio)) {
            byte[] sharedSecret = (byte[]) null;
            try {
               sharedSecret = VZg.wM(jjw, new VYh(jjw.s, Y));
            } catch (Exception exception) {
               q(1038, WXX.gJC(exception));
            }

            jiy = new WgZ(1, sharedSecret);
         } else {
            try {
               jiy = VZg.d(h, G, jiw, jix);
            } catch (Exception exception) {
               q(1034, WXX.gJC(exception));
            }
         }
      }

      public override void gAB(string value)
      {
         jjf = value;
      }

      public override void gAN(string value)
      {
         jje = value;
      }

      public override string gAA()
      {
         return jje;
      }

      public override void gAr(byte[] value)
      {
         jjh = value;
      }

      public override void gAk(byte[] value)
      {
         jjg = value;
      }

      /// <summary>
      /// Instruction text placed in each keyboard-interactive info request.
      /// </summary>
      public string R()
      {
         return server.Xl();
      }

      public WAN S()
      {
         // Custom prompts win only when the list is non-empty; otherwise the server's XK list is
         // used.
         WAN prompts = (keyboardPrompts == null || !(keyboardPrompts.Count > 0)) ? server.XK() : keyboardPrompts;
         return prompts;
      }

      /// <summary>
      /// Serializes the custom prompts into the format gqu parses. Entries are joined by ';', each
      /// written as text followed by ",echo=true" or ",echo=false". Backslash, comma and semicolon
      /// inside the text get a leading backslash. For example, a non-echoed "Pin;1" and an echoed
      /// "Code" give "Pin\;1,echo=false;Code,echo=true".
      /// </summary>
      public string n()
      {
         if (keyboardPrompts == null || keyboardPrompts.Count == 0)
            return "";

         WCh builder = new WCh();
         for (int promptIndex = 0; promptIndex < keyboardPrompts.Count; ++promptIndex) {
            if (promptIndex > 0)
               builder.c(';');

            string promptText = ((OkN) keyboardPrompts[promptIndex]).F();

            for (int charIndex = 0; charIndex < promptText.Length; ++charIndex) {
               char chr = promptText[charIndex];
               if (chr == '\\' || chr == ',' || chr == ';')
                  builder.c('\\');

               builder.c(chr);
            }

            builder.d(",echo=" + (((OkN) keyboardPrompts[promptIndex]).p() ? "true" : "false"));
         }

         return builder.o();
      }

      /// <summary>
      /// Parses the format written by n with a three-state scanner. State 0 collects prompt text
      /// until an unescaped comma, state 1 collects the option name until '=', and state 2 collects
      /// the value until ';'. A name failing the "echo" test, or a value other than true or false,
      /// ends parsing and keeps the prompts already added. For example,
      /// "Name,echo=true;Pin,echo=false" yields two prompts.
      /// </summary>
      public void gqu(string value)
      {
         // Clearing first means null or blank input leaves the list empty, which makes S use the
         // server's prompts.
         keyboardPrompts.Clear();
         if (OXu.jH(value))
            return;

         value = value.Trim();
         if (value.Length == 0)
            return;

         WCh prompt = new WCh();
         WCh option = new WCh();
         int state = 0;
         for (int index = 0; index < value.Length; ++index) {
            char chr = value[index];
            switch (state) {
               case 0:
                  // A backslash as the last character has nothing after it and is kept as text.
                  if (chr == '\\' && index < value.Length - 1) {
                     ++index;
                     prompt.c(value[index]);
                  } else if (chr == ',') {
                     state = 1;
                  } else {
                     prompt.c(chr);
                  }
                  break;
               case 1:
                  if (chr != '=') {
                     option.c(chr);
                  } else {
                     option.t();
                     option.y();
                     if (!option.z("echo"))
                        return;

                     option.n();
                     state = 2;
                  }
                  break;
               case 2:
                  if (chr != ';') {
                     option.c(chr);
                  } else {
                     option.t();
                     option.y();
                     if (!option.z("true") && !option.z("false"))
                        return;

                     keyboardPrompts.Add((object) new OkN(prompt.o(), option.z("true")));
                     prompt.n();
                     option.n();
                     state = 0;
                  }
                  break;
            }
         }

         // The last entry needs no trailing ';'. It is added here only when the scan ended in
         // state 2 with a true or false value; an entry cut off earlier is dropped.
         if (!option.z("true") && !option.z("false") || state != 2)
            return;

         keyboardPrompts.Add((object) new OkN(prompt.o(), option.z("true")));
      }

      protected internal override string PP(string[] clientList, string[] serverList)
      {
         return OrW.BQ(serverList, clientList);
      }

      /// <summary>
      /// Runs after base handling of the key exchange init. For ECDH and curve25519 it picks the
      /// curve through VZg.z and the hash name through M.U. It then stores the server's public
      /// point with gAM: P for curve25519, n(false) for the NIST curves. Classic fixed-group
      /// exchange calls gED instead. Group exchange does nothing here, because the group is chosen
      /// later in b.
      /// </summary>
      protected internal override void gAP(WqY packet)
      {
         base.gAP(packet);
         if (OkV.gqA(jio)) {
            try {
               if (jio.Equals("ecdh-sha2-nistp256")) {
                  jjw = VZg.z(0);
                  M.U("SHA256");
               } else if (jio.Equals("ecdh-sha2-nistp384")) {
                  jjw = VZg.z(1);
                  M.U("SHA384");
               } else if (jio.Equals("ecdh-sha2-nistp521")) {
                  jjw = VZg.z(2);
                  M.U("SHA512");
               } else if (jio.Equals("curve25519-sha256") || jio.Equals("curve25519-sha256@libssh.org")) {
                  jjw = VZg.z(5);
                  M.U("SHA256");
               }

               byte[] data = !jio.Equals("curve25519-sha256") && !jio.Equals("curve25519-sha256@libssh.org") ? jjw.n(false) : jjw.P;
               gAM(data);
            } catch (Exception exception) {
               // YW(false) runs before the error is rethrown as WXX 1038.
               YW(false);
               throw new WXX(1038, WXX.gJC(exception));
            }
         } else if (!OkV.gqO(jio))
            gED();
      }

      /// <summary>
      /// Answers a group exchange request. An old-style request carries only the preferred size, so
      /// the minimum and maximum default to 1024 and 8192. The first OkV.juu entry at least as
      /// large as A is chosen. If none is, the first entry is used when A is below 1024 and the
      /// last one otherwise. For instance, with sizes 1024, 2048, 4096 and 8192, a preferred 3072
      /// selects 4096. Selection looks only at A.
      /// </summary>
      protected internal void b(WqY packet, bool oldRequest)
      {
         jjd = oldRequest;
         jjb = oldRequest ? 1024 : (int) packet.x();
         A = (int) packet.x();
         jjc = oldRequest ? 8192 : (int) packet.x();
         Pb("Received Diffie-Hellman group exchange request (" + jjb + "<" + A + "<" + jjc + ").");
         int index = -1;
         for (int primeIndex = 0; primeIndex < OkV.juu.Length; ++primeIndex) {
            if (OkV.juu[primeIndex] >= A) {
               index = primeIndex;
               break;
            }
         }

         if (index < 0)
            index = A < 1024 ? 0 : OkV.juu.Length - 1;

         // While VPD.T holds, the choice steps back to earlier entries until one is at most 4096.
         while (VPD.T && OkV.juu[index] > 4096)
            --index;

         // OkV.i holds the prime at the same index, parsed in base 16; the generator is fixed at
         // 2.
         jiw = new WgZ(OkV.i[index], 16);
         jix = new WgZ("2", 10);
         int bits = jiw.l();
         // gqB creates the server's key pair for this prime before the group is sent, so gqN has
         // it when the client's value arrives.
         gqB(jiw.l());
         Pb("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
         // Message 31 here is SSH_MSG_KEX_DH_GEX_GROUP, carrying the prime and then the generator.
         WqY reply = OrW.TQ(31);
         reply.lo(jiw.e());
         reply.lo(jix.e());
         c(reply, true);
      }

      /// <summary>
      /// Chooses SHA256 when jio equals OkV.L and SHA1 otherwise, then generates a key pair from
      /// jix, jiw and the bit size. Element 0 is kept as the private value G for gAq, and element 1
      /// is stored through gAM. A CryptographicException is rewrapped as WXX 1006.
      /// </summary>
      protected internal void gqB(int bits)
      {
         try {
            if (jio.Equals(OkV.L))
               M.U("SHA256");
            else
               M.U("SHA1");

            WgZ[] keyPair = VZg.y(jix, jiw, bits);
            G = keyPair[0];
            gAM(keyPair[1]);
         } catch (CryptographicException ex) {
            throw new WXX(1006, "Cannot set diffie-hellman group: " + WXX.gJC(ex));
         }
      }

      /// <summary>
      /// Handles the client's key exchange init. It sets the host key and stores the client's
      /// public value, as raw bytes for elliptic exchanges and as a WgZ otherwise, then calls gEA.
      /// The reply carries the host key, the server's public value and R's output over jip. Message
      /// 31 answers classic and elliptic exchanges; 33 answers group exchange. After gEL, new keys
      /// are sent at once unless jir is set. Any failure becomes WXX 1000.
      /// </summary>
      protected internal void gqN(WqY packet)
      {
         byte[] hostKey = PQ(jip);
         byte messageType = 31;
         Ty(hostKey);
         if (OkV.gqA(jio))
            gAu(packet.RR());
         else
            gAu(new WgZ(1, packet.RR()));

         gEA();

         try {
            if (OkV.gqO(jio))
               messageType = (byte) 33;

            WqY reply = OrW.TQ((int) messageType);
            reply.lo(hostKey);

            if (OkV.gqA(jio))
               reply.lo(jjx);
            else
               reply.lo(gEs().e());

            R(reply, gEq(), jip);
            Pb("Sending Diffie-Hellman key exchange reply.");
            c(reply, true);
            Pb("Diffie-Hellman key exchange complete.");
            gEL();
            if (jir)
               return;

            gAE();
         } catch (Exception exception) {
            string message = "Diffie-Hellman key exchange failed: " + WXX.gJC(exception);
            throw new WXX(1000, message);
         }
      }

      /// <summary>
      /// Runs when the client's NEWKEYS arrives and installs the client-side keys through Dg.
      /// </summary>
      protected internal override void gAL()
      {
         Pb("Received new key packet from client. Setting client keys.");
         Dg(jjl, P, jjm, jjn, jjo, jjr);
      }

      /// <summary>
      /// NEWKEYS (21) goes out before Ds installs the server keys. When la and lj both hold, an
      /// SSH_MSG_EXT_INFO (7) follows with one extension, server-sig-algs, listing gqs().
      /// </summary>
      protected internal override void gAE()
      {
         Pb("Sending new key packet to client. Setting server keys.");
         c(OrW.TQ(21), true);
         Ds(jjs, jju, jjt, jjv, k, jjy);
         if (!la || !lj)
            return;

         if (YW() >= 2)
            Bv(2, "Sending enabled public key signature algorithms.");

         WqY extInfo = OrW.TQ(7);
         extInfo.lw(1);
         extInfo.lc("server-sig-algs");
         extInfo.lc(gqs());
         c(extInfo, true);
      }

      /// <summary>
      /// Finds a free local channel id. Starting at C, it steps modulo gqN() past ids that are
      /// already keys in X, and throws WXX 1020 after a full cycle. With C = 3, ids 3 and 4 taken
      /// and gqN() = 10, id 5 is chosen. The channel is named jsg, a dot and the id, and is stored
      /// in X under the id.
      /// </summary>
      public override OrN gAC(string channelType)
      {
         int channelId = C;

         while (OXN.S((IDictionary) X, (object) (channelId + "")) != null) {
            channelId = (channelId + 1) % gqN();
            if (channelId == C)
               throw new WXX(1020, "No channels available.");
         }

         C = channelId;
         string channelKey = C + "";
         string channelName = jsg + "." + channelKey;
         string[] logParts = new string[5] {
                        "Attempting to open \"",
                        channelType,
                        "\" channel [",
                        channelName,
                        "]."
                    };
         Pb(string.Concat(logParts));
         OrN channel = Eh(this, channelType, channelName);
         channel.t(C, gqM(), gqL());
         channel.sr(x());
         OXN.d((IDictionary) X, (object) channelKey, (object) channel);
         return channel;
      }

      /// <summary>
      /// Handles a client's channel open with the same id search as gAC(string), but a full cycle
      /// leads to a refusal instead of an exception. Otherwise the server decides through OC. A
      /// refusal is SSH_MSG_CHANNEL_OPEN_FAILURE (92) with reason 4 when ids ran out, or 2 when the
      /// server declined. Acceptance creates the channel with a 1048576-byte local window, records
      /// the client's channel, window and packet size, and answers with confirmation 91.
      /// </summary>
      protected internal override void gAC(WqY packet)
      {
         int channelId = C;
         bool noChannels = false;
         while (OXN.S((IDictionary) X, (object) (channelId + "")) != null) {
            channelId = (channelId + 1) % gqN();
            if (channelId == C) {
               noChannels = true;
               break;
            }
         }

         C = channelId;
         string channelKey = C + "";
         string channelName = jsg + "." + channelKey;
         string channelType = packet.Ra();
         int senderChannel = (int) packet.x();
         int windowSize = (int) packet.x();
         int maxPacketSize = (int) packet.x();
         byte[] extraData = packet.e(packet.R(), packet.a() - packet.R());
         bool[] accepted;
         if (!noChannels)
            OC(channelName, channelType, extraData, accepted = new bool[1]);
         else
            accepted = new bool[1];

         if (!accepted[0]) {
            packet = OrW.TQ(92);
            packet.lw(senderChannel);

            if (noChannels) {
               packet.lw(4);
               packet.lc("No channels available.");
            } else {
               packet.lw(2);
               packet.lc("Connection denied by software.");
            }

            // The empty string fills the language tag field of the failure message.
            packet.lc("");
         } else {
            OrN channel = Eh(this, channelType, channelName);
            channel.t(C, 1048576, gqL());
            channel.l(senderChannel, (long) windowSize, maxPacketSize);
            channel.sr(x());
            OXN.d((IDictionary) X, (object) channelKey, (object) channel);
            packet = OrW.TQ(91);
            packet.lw(channel.kw());
            packet.lw(channel.kS());
            packet.lw(channel.kR());
            packet.lw(channel.kU());
            // gAI notifies the server before the confirmation is passed to TS.
            gAI(channel);
         }

         TS(packet);
      }

      /// <summary>
      /// The server decides through LV. Acceptance returns SSH_MSG_SERVICE_ACCEPT (6) naming the
      /// service; refusal calls S with 7, the SSH disconnect reason for an unavailable service.
      /// </summary>
      private void HandleServiceRequest(WqY packet)
      {
         string serviceName = packet.Ra();
         bool[] accepted;
         server.LV(jsg, serviceName, accepted = new bool[1]);
         if (accepted[0]) {
            WqY reply = OrW.TQ(6);
            reply.lc(serviceName);
            TS(reply);
         } else {
            S(7, "Service \"" + serviceName + "\" is not available.");
         }
      }

      /// <summary>
      /// Loops over SSH_MSG_USERAUTH_REQUEST (50) packets until one succeeds or the failure limit
      /// is reached. allowedMethods and the two flags are one-element arrays so the server callback
      /// can change them; allowedMethods starts as i(). User names are read as UTF-8 only when
      /// server.S() holds.
      /// </summary>
      private void AuthenticateClient()
      {
         int attempts = 0;
         while (true) {
            bool[] accepted;
            bool[] partialSuccess;
            WqY packet = TR(50);
            string userName;
            if (server.S())
               userName = packet.lA("UTF-8");
            else
               userName = packet.Ra();

            string serviceName = packet.Ra();
            string method = packet.Ra().ToLower(CultureInfo.InvariantCulture);
            string[] methodList;
            (methodList = new string[1])[0] = i();
            string[] allowedMethods = methodList;
            (accepted = new bool[1])[0] = false;
            (partialSuccess = new bool[1])[0] = false;
            // A "none" request is checked first. If refused, a failure reply is sent and the next
            // request is read at once and handled in this same round, so that refusal does not
            // count toward maxAuthAttempts.
            if (OXu.jR(method, "none")) {
               CheckAuthentication(userName, serviceName, method, "", accepted, partialSuccess, allowedMethods, "");
               if (!accepted[0]) {
                  SendAuthFailure(allowedMethods, false);
                  packet = TR(50);
                  userName = !server.S() ? packet.Ra() : packet.lA("UTF-8");
                  serviceName = packet.Ra();
                  method = packet.Ra();
               }
            }

            if (!OXu.jR(method, "none")) {
               string[] enabledMethods = OXu.ji(allowedMethods[0], ",");
               bool hasSignature = false;
               // A method not in the allowed list is answered only by the failure sent below, as
               // accepted stays false.
               if (!OXu.jG(enabledMethods, method)) {
               } else if (OXu.jR(method, "password")) {
                  // In a password request this boolean comes before the password field.
                  hasSignature = packet.j();
                  string password = null;
                  password = !server.S() ? packet.Ra() : packet.lA("UTF-8");
                  CheckAuthentication(userName, serviceName, method, password, accepted, partialSuccess, allowedMethods, "");
               } else if (OXu.jR(method, "publickey")) {
                  bool algorithmEnabled = true;
                  hasSignature = packet.j();
                  string algorithm = packet.Ra();
                  string[] enabledAlgorithms = gqO();
                  // An empty gqO() list allows every algorithm. When the algorithm is not enabled,
                  // the server callback is skipped, so accepted stays false and the round fails.
                  if (enabledAlgorithms.Length > 0 && !OXu.jG(enabledAlgorithms, algorithm)) {
                     string[] logParts;
                     (logParts = new string[5])[0] = "Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: ";
                     logParts[1] = algorithm;
                     logParts[2] = " server: ";
                     logParts[3] = OXu.z(",", enabledAlgorithms);
                     logParts[4] = ")";
                     Pb(string.Concat(logParts));
                     algorithmEnabled = false;
                  }

                  byte[] keyBlob = packet.RR();
                  // The server receives the key blob as encoded text, with a CERTIFICATE header
                  // when OrW.SX accepts the algorithm and an SSH2 PUBLIC KEY header otherwise.
                  string encodedKey = !OrW.SX(algorithm) ? OXu.sb(OXu.S(keyBlob, "SSH2 PUBLIC KEY", 4)) : OXu.sb(OXu.S(keyBlob, "CERTIFICATE", 4));
                  if (algorithmEnabled)
                     CheckAuthentication(userName, serviceName, method, encodedKey, accepted, partialSuccess, allowedMethods, algorithm);

                  if (accepted[0] || partialSuccess[0]) {
                     // An unsigned request is a query. The server answers SSH_MSG_USERAUTH_PK_OK
                     // (60) with the algorithm and blob, then reads the next type 50 request,
                     // which should carry the signature.
                     if (!hasSignature) {
                        packet = OrW.TQ(60);
                        packet.lc(algorithm);
                        packet.lo(keyBlob);
                        string probedUser = userName;
                        string probedAlgorithm = algorithm;
                        packet = t(packet, 50);
                        userName = !server.S() ? packet.Ra() : packet.lA("UTF-8");
                        serviceName = packet.Ra();
                        method = packet.Ra().ToLower(CultureInfo.InvariantCulture);
                        hasSignature = packet.j();
                        algorithm = packet.Ra();
                        // The signed request must name the same user, algorithm and key blob,
                        // or it counts as unsigned.
                        byte[] signedKey = packet.RR();
                        if (userName != probedUser || algorithm != probedAlgorithm
                           || !System.Linq.Enumerable.SequenceEqual(signedKey, keyBlob))
                           hasSignature = false;
                     }

                     // Per the SSH public key method, the signed data is the session identifier
                     // from gEE followed by the request fields before the signature. A pending
                     // accepted or partial result stands only if a verifies the signature.
                     if (hasSignature) {
                        WAZ publicKey = null;
                        publicKey = OrW.SX(algorithm) ? new WAZ(keyBlob) : new WAZ(10, keyBlob, "", "*");
                        WqY signedPacket = new WqY();
                        signedPacket.lo(gEE());
                        signedPacket.d(packet.e(0, packet.R()));
                        byte[] data = signedPacket.c();
                        byte[] signature = packet.RR();
                        if (accepted[0])
                           accepted[0] = a(publicKey, algorithm, signature, data);
                        else if (partialSuccess[0])
                           partialSuccess[0] = a(publicKey, algorithm, signature, data);
                     } else if (accepted[0])
                        accepted[0] = false;
                     else if (partialSuccess[0])
                        partialSuccess[0] = false;

                     // When gqk() holds, the server gets a second call with method "sigstatus" and
                     // credential "1" or "0" for the verification result, and may change the
                     // outcome.
                     if (algorithmEnabled && gqk()) {
                        string statusMethod = "sigstatus";
                        string status = accepted[0] || partialSuccess[0] ? "1" : "0";
                        CheckAuthentication(userName, serviceName, statusMethod, status, accepted, partialSuccess, allowedMethods, algorithm);
                     }
                  }
               } else if (OXu.jR(method, "keyboard-interactive")) {
                  // promptIndex counts prompts already sent, and answerIndex counts answers
                  // accepted overall. Each pass sends SSH_MSG_USERAUTH_INFO_REQUEST (60) with an
                  // empty name, R() as instruction and the unsent prompts. Each answer is then
                  // checked separately as "keyboard-interactive-N", with N counting from 1. The
                  // first refused answer ends the method. With two prompts, answers are checked as
                  // -1 and -2, then a final "keyboard-interactive" check runs.
                  int promptIndex = 0;
                  int answerIndex = 0;
                  do {
                     WqY request;
                     (request = OrW.TQ(60)).F("", "UTF-8");
                     request.F(R(), "UTF-8");
                     request.lc("");
                     WAN prompts = S();
                     request.lw(prompts.Count - promptIndex);
                     for (; promptIndex < prompts.Count; ++promptIndex) {
                        OkN prompt = (OkN) prompts[promptIndex];
                        request.F(prompt.F(), "UTF-8");
                        request.Q(prompt.p());
                     }

                     WqY response = t(request, 61);
                     int answerCount = (int) response.x();
                     int answer = 0;
                     while (answer < answerCount) {
                        string answerText = response.lA("UTF-8");
                        CheckAuthentication(userName, serviceName, "keyboard-interactive-" + (answerIndex + 1), answerText, accepted, partialSuccess, allowedMethods, "");
                        if (accepted[0]) {
                           ++answer;
                           ++answerIndex;
                        } else
                           break;
                     }

                     if (!accepted[0])
                        break;

                     if (promptIndex >= S().Count)
                        CheckAuthentication(userName, serviceName, "keyboard-interactive", "", accepted, partialSuccess, allowedMethods, "");
                  } while (promptIndex < S().Count);
               } else if (VPD.X && OXu.jR(method, "gssapi-with-mic") && VPD.Q())
                  AuthenticateGssapi(userName, serviceName, packet, accepted, partialSuccess, allowedMethods);
            }

            // jle records whether this round authenticated the client.
            jle = accepted[0];
            if (accepted[0]) {
               TS(OrW.TQ(52));
               if (jjr.Equals("zlib@openssh.com"))
                  gEB();
               break;
            } else {
               SendAuthFailure(allowedMethods, partialSuccess[0]);
               // With the default limit of 3, the third failed round calls S with 11, the SSH
               // reason for a disconnect by application, and throws WXX 1300.
               if (maxAuthAttempts > 0 && ++attempts >= maxAuthAttempts) {
                  S(11, "The maximum number of authentication attempts has been reached.");
                  throw new WXX(1300, "Could not authenticate client.");
               }
            }
         }
      }

      /// <summary>
      /// Runs a gssapi-with-mic exchange. The mechanism comes from OkV.CD with the H() option, and
      /// response 60 names one of two OIDs chosen by context.m(), encoded through WAE. Tokens are
      /// exchanged in message 61 until the context needs no more steps. Message 66 is then checked
      /// over the session id, request type 50, user, service and method name. The callback gets the
      /// user from context.Q(), not the requested name, plus the token handle in hexadecimal.
      /// </summary>
      private void AuthenticateGssapi(string userName, string serviceName, WqY packet, bool[] accepted, bool[] partialSuccess, string[] allowedMethods)
      {
         string mechanism = OkV.CD(packet, H());
         OkJ context = new OkJ();
         context.o(mechanism);
         string[] logParts;
         (logParts = new string[5])[0] = "Starting GSSAPI authentication for user ";
         logParts[1] = userName;
         logParts[2] = " using ";
         logParts[3] = mechanism;
         logParts[4] = ".";
         Pb(string.Concat(logParts));
         WqY reply = OrW.TQ(60);
         string oid = context.m() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10";
         WAE encoder = new WAE();
         encoder.Pt(oid);
         reply.lo(encoder.RK());
         string principal = context.m() ? YT() : "";
         bool continueNeeded = true;
         while (continueNeeded) {
            packet = t(reply, 61);
            byte[] clientToken = packet.RR();
            byte[] serverToken = (byte[]) null;
            Pb("Calling AcceptSecurityContext. Client token has " + clientToken.Length + " bytes.");
            // Only the last server token is sent here; an intermediate one stays in reply, which
            // the next pass hands to t.
            continueNeeded = context.y(principal, false, true, clientToken, out serverToken);
            if (serverToken != null && serverToken.Length != 0) {
               reply = OrW.TQ(61);
               reply.lo(serverToken);
               if (!continueNeeded)
                  TS(reply);
            }
         }

         packet = TR(66);
         WqY micData = new WqY();
         micData.lo(gEE());
         micData.F((byte) 50);
         micData.F(userName, "UTF-8");
         micData.F(serviceName, "US-ASCII");
         micData.lc("gssapi-with-mic");
         Pb("Processing GSSAPI MIC packet.");
         context.w(micData.c(), packet.RR());
         string authenticatedUser = context.Q();
         Pb("GSSAPI authentication for user " + authenticatedUser + " was successful.");
         // The token from context.S() is released in the finally block even if the callback
         // throws.
         IntPtr token = context.S();

         try {
            string tokenHandle = token.ToInt64().ToString("X");
            q(authenticatedUser, serviceName, "gssapi-with-mic", tokenHandle, accepted, partialSuccess, allowedMethods, "");
         } finally {
            context.l(token);
         }
      }

      protected internal override bool gAW()
      {
         return base.gAW() && !jlc;
      }

      /// <summary>
      /// partialSuccess tells the client that the step succeeded but more methods are required.
      /// allowedMethods[0] is read after the callback ran, so the server can change the list the
      /// client sees.
      /// </summary>
      private void SendAuthFailure(string[] allowedMethods, bool partialSuccess)
      {
         WqY reply = OrW.TQ(51);
         reply.lc(allowedMethods[0]);
         reply.Q(partialSuccess);
         TS(reply);
      }

      /// <summary>
      /// Wraps q so that a banner the server sets during the decision is sent at once as
      /// SSH_MSG_USERAUTH_BANNER (53). A trailing newline is added when missing, and the language
      /// tag is "us-en". The field is cleared before the send.
      /// </summary>
      private void CheckAuthentication(string user, string service, string method, string credential, bool[] accepted, bool[] partialSuccess, string[] allowedMethods, string keyAlgorithm)
      {
         authBanner = "";
         q(user, service, method, credential, accepted, partialSuccess, allowedMethods, keyAlgorithm);
         if (authBanner.Length <= 0)
            return;

         if (!authBanner.EndsWith("\n", StringComparison.Ordinal))
            authBanner += "\n";

         WqY banner = OrW.TQ(53);
         banner.lo(OXu.sC(authBanner));
         banner.lc("us-en");
         authBanner = "";
         TS(banner);
      }

      /// <summary>
      /// Until T reaches 4, every packet goes to HandleKeyExchange. After that, service requests
      /// (5) and global requests (80) are handled here, and the rest go to the base class.
      /// </summary>
      protected internal override bool gAT(WqY packet)
      {
         if (T != 4)
            return HandleKeyExchange(packet);

         switch (OrW.Pw(packet)) {
            case 5:
               HandleServiceRequest(packet);
               return true;
            case 80:
               gqP(packet);
               return true;
            default:
               return base.gAT(packet);
         }
      }

      /// <summary>
      /// When jis is set in state 1, the first packet other than SSH_MSG_IGNORE (2) is dropped and
      /// the flag cleared. For group exchange, request 30 (old form) or 34 is valid in state 1 and
      /// moves to 2, and init 32 is valid in state 2 and moves to 3. For other algorithms, init 30
      /// in state 1 moves straight to 3. Out-of-order messages throw WXX 13003.
      /// </summary>
      private bool HandleKeyExchange(WqY packet)
      {
         if (T == 1 && jis && (int) OrW.Pw(packet) != 2) {
            jis = false;
            Pb("Drop the first key exchanging packet.");
            return true;
         }

         if (OkV.gqO(jio)) {
            switch ((int) OrW.Pw(packet)) {
               case 30:
                  if (T != 1) {
                     string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.";
                     throw new WXX(13003, message);
                  }

                  b(packet, true);
                  T = 2;
                  break;
               case 32:
                  if (T != 2) {
                     string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.";
                     throw new WXX(13003, message);
                  }

                  gqN(packet);
                  T = 3;
                  break;
               case 34:
                  if (T != 1) {
                     string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.";
                     throw new WXX(13003, message);
                  }

                  b(packet, false);
                  T = 2;
                  break;
               default:
                  return base.gAT(packet);
            }
         } else {
            switch ((int) OrW.Pw(packet)) {
               case 30:
                  if (T != 1) {
                     string message = "Received unexpected message SSH_MSG_KEXDH_INIT from client.";
                     throw new WXX(13003, message);
                  }

                  Pb("Received Diffie-Hellman key exchange initialization request from client.");
                  gqN(packet);
                  T = 3;
                  break;
               default:
                  return base.gAT(packet);
            }
         }

         return true;
      }

      /// <summary>
      /// Handles global requests. For tcpip-forward, the port goes in a one-element array so the
      /// server callback can change it. The value after the call is returned in
      /// SSH_MSG_REQUEST_SUCCESS (81) when a reply is wanted. A refused forward falls through to
      /// SSH_MSG_REQUEST_FAILURE (82). cancel-tcpip-forward always replies with success, and
      /// unknown names get 82.
      /// </summary>
      protected internal void gqP(WqY packet)
      {
         string requestName = packet.Ra();
         bool wantReply = packet.j();
         if (requestName.Equals("tcpip-forward")) {
            string address = packet.Ra();
            int[] port = new int[1]
                        {
                            (int) packet.x()
                        };
            bool[] accepted = new bool[1];
            As(address, 1, port, accepted);
            if (accepted[0]) {
               if (wantReply) {
                  WqY reply = OrW.TQ(81);
                  reply.lw(port[0]);
                  TS(reply);
               }
               return;
            }
         } else if (requestName.Equals("cancel-tcpip-forward")) {
            string address = packet.Ra();
            int port = (int) packet.x();
            x(address, port);
            if (wantReply)
               TS(OrW.TQ(81));
            return;
         }

         if (wantReply)
            TS(OrW.TQ(82));
      }

      /// <summary>
      /// Sends count bytes of buffer on the channel in pieces. While channel.km() is non-zero and
      /// channel.m() is false, each pass sends, under ebg, the length channel.Q returns for the
      /// remaining bytes and gqL(). Otherwise the rest goes to channel.G under the channel's lock
      /// and the loop ends. With count 100 and Q returning 40 then 60, two sends are made.
      /// </summary>
      protected internal override void OP(OrN channel, byte[] buffer, int offset, int count)
      {
         int sent = 0;
         while (sent < count) {
            if (channel.km() == 0L || channel.m()) {
               lock (channel)
                  channel.G(buffer, offset + sent, count - sent);
               break;
            }

            lock (ebg)
            {
               int length = channel.Q(count - sent, gqL());
               S(channel, buffer, offset + sent, length);
               sent = sent + length;
            }
         }
      }

      /// <summary>
      /// This and the remaining overrides forward events and decisions to the server, tagged with
      /// jsg. Channels are identified by channel.kn(), except in gAh, which rebuilds the name from
      /// jsg, a dot and channel.kS().
      /// </summary>
      public override void LZ(int code, string description)
      {
         server.d(jsg, code, description);
      }

      public override void MD(int code, string description)
      {
         // jle is cleared before the null check, so the connection counts as unauthenticated even
         // without a server.
         jle = false;

         if (server == null)
            return;

         server.U(jsg, code, description);
      }

      /// <summary>
      /// Virtual, so a subclass can take over the authentication decision. The server fills
      /// accepted and partialSuccess and may replace allowedMethods[0].
      /// </summary>
      protected internal virtual void q(string user, string service, string method, string credential, bool[] accepted, bool[] partialSuccess, string[] allowedMethods, string keyAlgorithm)
      {
         server.M(jsg, user, service, method, credential, accepted, partialSuccess, allowedMethods, keyAlgorithm);
      }

      protected internal override void gAI(OrN channel)
      {
         server.S(jsg, channel);
      }

      protected internal override void gAf(OrN channel)
      {
         server.Cg(jsg, channel);
      }

      protected internal override void PC(OrN channel, WqY packet)
      {
         server.LJ(jsg, channel.kn(), packet.RR());
      }

      protected internal override void OT(OrN channel, string requestType, WqY packet, bool[] accepted)
      {
         server.Jq(jsg, channel.kn(), requestType, packet.c(), accepted);
      }

      protected internal override void EZ(OrN channel, string requestType, WqY packet)
      {
         server.As(jsg, channel.kn(), requestType, packet.c());
      }

      protected internal override void gAY(string message)
      {
         server.Cs(jsg, message);
      }

      public override void Vh(int code, string description, string language)
      {
         server.Ag(jsg, code, description, language);
      }

      protected internal override void gAX(OrN channel)
      {
         server.PZ(jsg, channel.kn());
      }

      protected internal override void OC(string channelName, string channelType, byte[] extraData, bool[] accepted)
      {
         server.JA(jsg, channelName, channelType, extraData, accepted);
      }

      protected internal override void gAh(OrN channel)
      {
         server.Q(jsg, jsg + "." + channel.kS());
      }

      public virtual void As(string address, int mode, int[] port, bool[] accepted)
      {
         server.y(jsg, mode, address, port, accepted);
      }

      public virtual void x(string address, int port)
      {
         server.d(jsg, address, port);
      }

      /// <summary>
      /// Cloning a live connection is refused with WXX 702.
      /// </summary>
      public object Clone()
      {
         throw new WXX(702, "Clone is not supported by SSHConnection.");
      }
   }
}
