/*
 * Reads and writes archives and keeps their settings in private fields. Those fields are reached
 * through short getter and setter pairs and through lS, which dispatches on string keys. fWS
 * builds an output writer kiu, then calls BK for each selected entry; BK asks i to build that
 * entry's header and stream its data through the writer. fWd opens a reader J, and Y rebuilds the
 * entry list base.t from J's headers. fWW(int) extracts one entry and G checks entry passwords;
 * both use J after fWd and fWN have run. The member m holds 2 while writing and 1 while reading,
 * and every path resets it to 0.
 */
#pragma warning disable 1591
using System;
namespace belmelia
{
	using System.IO;
	using System.Security.Cryptography;
	
   class IId : dzO, dzT {
      /// <summary>
      /// Reader created by fWd and used by fWN, fWP, fWv, fWW(int) and G; it stays null until an
      /// archive is opened, and k() closes it without clearing it.
      /// </summary>
      protected internal IMQ J = null;
      public void SC(byte[] tBuffer, int tOffset, int tCount) {
         // Only tCount is forwarded with the archive name O and the running byte count jfx;
         // tBuffer is passed on, but tOffset is not.
         M(tBuffer, tCount, O, jfx);
      }
      public void u(long a) {
          startingOffset = a;
      }
      public long M () {
          long tmp__ = startingOffset;
          return tmp__;
      }
      public virtual void V(string a) {
         // A null password is stored as "", so the Equals("") checks in i and fWS never meet null.
         // Every entry already in the list is then given the new password, not just entries added
         // later.
         password = (a == null) ? "" : a;
         int tCounter = 0;
         while ((tCounter < base.t.Count)) {
            ((IIH) base.t[tCounter]).Bs (password);
            tCounter++;
         }
      }
      public bool j() {
          bool tmp__ = KeepOpen;
          return tmp__;
      }
      public void q(bool a) {
          KeepOpen = a;
      }
      public int b() {
          int tmp__ = compressionMethod;
          return tmp__;
      }
      public void F(int a) {
          compressionMethod = a;
      }
      public int L() {
          int tmp__ = SubAllocSize;
          return tmp__;
      }
      public void o(int a) {
          SubAllocSize = a;
      }
      public int w() {
          int tmp__ = MaximumModelOrder;
          return tmp__;
      }
      public void L(int a) {
          MaximumModelOrder = a;
      }
      public void p(int a) {
          encryptionAlgorithm = a;
      }
      public void A(string a) {
          if ((a == null)) {
             a = "";
          }
          kik = a;
      }
      public override AFx fWg() {
          AFx tmp__ = base.t;
          return tmp__;
      }
      protected internal override void fWR() {
         base.t.Add (new IOU());
      }
      byte[] inputBuffer = null;
      protected internal string kik = "";
      /// <summary>
      /// Turns a password into key bytes. An empty password gives an empty array without any
      /// encoding step; otherwise the bytes come from IMF.Df when no encoding name jfo is set, or
      /// from IMF.qb using jfo.
      /// </summary>
      private byte[] e(string a) {
         byte[] aTarget;
         if ((a.Equals ("") == true)) {
            return new byte[0];
         }
         if ((jfo.Equals ("") == true)) {
            aTarget = IMF.Df (a);
         }
         else {
            aTarget = IMF.qb (a, jfo);
         }
         return aTarget;
      }
      internal bool x = false;
      public void t(bool a) {
         this.x = a;
      }
      public bool r() {
         bool tmp__ = x;
         return tmp__;
      }
      internal bool H = false;
      public void h(bool a) {
         H = a;
      }
      public bool o() {
         bool tmp__ = H;
         return tmp__;
      }
      internal bool D = false;
      /// <summary>
      /// Like V, this copies the flag to every entry already listed, and it also sets D, which i
      /// uses for entries when the component password is set.
      /// </summary>
      public void s(bool a) {
         D = a;
         int tCounter = 0;
         while ((tCounter < base.t.Count)) {
            ((IIH) base.t[tCounter]).A (a);
            tCounter++;
         }
      }
      public bool i() {
          bool tmp__ = D;
          return tmp__;
      }
      public override void fWU(string a) {
          // Dropping inputBuffer matters because fWd prefers a non-empty inputBuffer over the
          // archive name O, so a stale buffer would otherwise hide the new name.
          base.fWU(a);
          this.inputBuffer = null;
      }
      bool ignoreVersion = false;
      bool useFileModifiedByte = false;
      bool inheritPermissions = false;
      private string password = "";
      private int encryptionAlgorithm = 0;
      private long startingOffset = 0;
      private int compressionMethod = 0;
      /// <summary>
      /// SubAllocSize and MaximumModelOrder are read by n() only when compressionMethod is 1.
      /// </summary>
      private int SubAllocSize = 64;
      private int MaximumModelOrder = 16;
      /// <summary>
      /// blockSize is used by n() only when compressionMethod is 2.
      /// </summary>
      private int blockSize = 9;
      /// <summary>
      /// When this is true, fWS closes the archive at the end of each call. The key that sets it is
      /// "CloseArchiveAfterCompress".
      /// </summary>
      private bool KeepOpen = true;
      /// <summary>
      /// Holds ArchiveOpen only between fWS calls made while j() is false; every error path sets it
      /// back to ArchiveClosed.
      /// </summary>
      private int archiveState = ArchiveClosed;
      private bool forceZip64 = false;
      private bool UseIBM437AsDefaultEncoding = true;
      private bool catalogLoaded = false;
      private bool enableDeleteFileEvents = false;
      private bool usePlatformCompressionApi = false;
      /// <summary>
      /// Each branch matches a key with a.i. When a.D() is true it returns the current value as
      /// text; otherwise it stores a.V(), a.M() or a.w() and falls through to return "". For
      /// example, "BlockSize" with a.D() false stores a.w() into blockSize, and n() later uses it.
      /// Unmatched keys go to base.lS.
      /// </summary>
      protected internal override string lS(IMe a) {
          byte[] tByteArray;
          if (a.i("StartingOffset")) {
              if (a.D()) {
                  return (M ()).ToString ();
              }
              u(a.V());
          } else if (a.i("markastext")) {
              if (a.D()) {
                  return (r ()).ToString ();
              }
              t(a.M());
          } else if (a.i("writetoprogressevent")) {
              if (a.D()) {
                  return (Hw ()).ToString ();
              }
              base.F(a.M());
          } else if (a.i("enablestreamingencryption")) {
              if (a.D()) {
                  return (o ()).ToString ();
              }
              h(a.M());
          } else if (a.i("aesgenerateuniquekeys")) {
              if (a.D()) {
                  return (i ()).ToString ();
              }
              s(a.M());
          } else if (a.i("ignoreversion")) {
              if (a.D()) {
                  return (this.ignoreVersion).ToString ();
              }
              this.ignoreVersion = a.M();
          } else if (a.i("Files.CompressionLevel")) {
              // Files.* keys pick an entry by the index a.k(). A read happens only when a.k() is
              // below the entry count; every other case takes the setter path with the same index.
              if ((a.D() && a.k() < base.t.Count)) {
                  return ((IOU) base.t[a.k()]).i ().ToString ();
              }
              ((IOU) base.t[a.k()]).L(a.w());
          } else if (a.i("Files.Salt")) {
              if ((a.D() && a.k() < base.t.Count)) {
                  tByteArray = ((IOU) base.t[a.k()]).kM();
                  // The salt is read back through IMF.c with length 8 and then formatted by
                  // IMF.Dy.
                  return IMF.Dy (IMF.c (8, tByteArray));
              }
              // The text value is parsed by IMF.Dn and sized with IMF.r to 8 before it is stored
              // on the entry.
              tByteArray = IMF.r (8, IMF.Dn (a.L()));
              ((IOU) base.t[a.k()]).Be(tByteArray);
          } else if (a.i("UseFileModifiedByte")) {
              if (a.D()) {
                  return (useFileModifiedByte).ToString ();
              }
              useFileModifiedByte = a.M();
          } else if (a.i("InheritPermissions")) {
              if (a.D()) {
                  return (inheritPermissions).ToString ();
              }
              inheritPermissions = a.M();
          } else if (a.i("CompressionMethod")) {
              if (a.D()) {
                  return (b ()).ToString ();
              }
              F(a.w());
          } else if (a.i("SubAllocSize")) {
              if (a.D()) {
                  return (L ()).ToString ();
              }
              o(a.w());
          } else if (a.i("MaximumModelOrder")) {
              if (a.D()) {
                  return (w ()).ToString ();
              }
              L(a.w());
          } else if (a.i("BlockSize")) {
              if (a.D()) {
                  return (blockSize).ToString ();
              }
              blockSize = a.w();
          } else if (a.i("CloseArchiveAfterCompress")) {
              if (a.D()) {
                  return (j ()).ToString ();
              }
              q(a.M());
          } else if (a.i("Files.FileHash")) {
              if ((a.D() && a.k() < base.t.Count)) {
                  return ((IOU) base.t[a.k()]).kE ();
              }
          } else if (a.i("forceZip64Format")) {
              if (a.D()) {
                  return (forceZip64).ToString ();
              }
              forceZip64 = a.M();
          } else if (a.i("usePlatformCompressionApi")) {
              if (a.D()) {
                  return (usePlatformCompressionApi).ToString ();
              }
              usePlatformCompressionApi = a.M();
          } else if (a.i("EnableDeleteFileEvents")) {
              if (a.D()) {
                  return (this.enableDeleteFileEvents).ToString ();
              }
              this.enableDeleteFileEvents = a.M();
          } else if (a.i("VerifyPassword")) {
              if (a.D()) {
                  int tmpIndex = a.k();
                  // Reading VerifyPassword runs G with a.k() as the entry index, so a negative
                  // index checks every entry.
                  return G(tmpIndex).ToString ();
              }
          } else if (a.i("UseIBM437AsDefaultEncoding")) {
              if (a.D()) {
                  return (this.UseIBM437AsDefaultEncoding).ToString ();
              }
              this.UseIBM437AsDefaultEncoding = a.M();
          } else {
              return base.lS(a);
          }
          return "";
      }
      /// <summary>
      /// Computes a dAI checksum over the file at path a, or over tStreamInput when a stream is
      /// given. Ua returns -1 at the end of data.
      /// </summary>
      private long e(string a, AFz tStreamInput) {
         INU tFile;
         byte[] tBuffer;
         int tBytes;
         dAI tHashProvider;
         if (tStreamInput == null) {
            tFile = new INU (a);
            tBuffer = new byte[dzI.jfs];
            tHashProvider = new dAI();
            while ((tBytes = tFile.Ua (tBuffer, 0, dzI.jfs)) != -1) {
               tHashProvider.Ul(tBuffer, 0, tBytes);
            }
            // The file is opened and closed here, so i later reads the same file a second time to
            // compress it.
            tFile.ffC ();
            return tHashProvider.fJP();
         }
         else {
            long tTotal = 0;
            tBuffer = new byte[dzI.jfs];
            tHashProvider = new dAI();
            while ((tBytes = tStreamInput.Ua (tBuffer, 0, dzI.jfs)) != -1) {
               tTotal += tBytes;
               tHashProvider.Ul(tBuffer, 0, tBytes);
            }
            // The stream is moved back by the number of bytes read, so that i can read the same
            // data again to compress it. The seek check only runs after this step, and it throws
            // code 106 when fCx reports false.
            tStreamInput.HE (-tTotal);
            if ((tStreamInput.fCx() == false)) {
               throw new dWA (106, "The input stream does not support seeking. Please use a stream that supports seeking.");
            }
            return tHashProvider.fJP();
         }
      }
      /// <summary>
      /// Writes one entry: fills a new IMv header and passes it to the writer ac, then streams the
      /// entry data through ac and finishes it with fgP. It returns the header, or null when the
      /// abort flag v becomes set during the data loop.
      /// </summary>
      public IMv i(string a, string g, int l, string z, AFz aa, long ab, IMO ac, int ad, string ae, bool af, int ag, bool ah, byte[] ai) {
         // Only IMW and IMT writers count as encrypting; for these, a progress report is sent for
         // each block read.
         bool tEncrypting = ((ac is IMW) || (ac is IMT));
         IMv tHeader = new IMv(a);
         System.Security.Cryptography.HashAlgorithm tHash;
         // A value taken from the file at g is used only when no stream is given and ah is true;
         // in every other case the caller's ab is used.
         if (((aa != null) || (ah == false))) {
            tHeader.fSQ (ab);
         }
         else {
            tHeader.fSQ (new IWr (g).p());
         }
         tHeader.fSg (l);
         tHeader.fSd (z);
         tHeader.fSS (r());
         // An entry is handled as a directory when Ae(g) holds or attribute bit 16 is set. For
         // example, l = 0x10 gives 16 & 16 = 16. Its header gets zeros, it is written with fgB,
         // and no data or encryption follows.
         if ((this.Ae (g) || ((l & 16) == 16))) {
            tHeader.fgO (0);
            tHeader.fSP (10);
            tHeader.fgx (0);
            tHeader.fgK (0);
            ac.fgB (tHeader);
         }
         else {
            // A negative level is replaced by the default jfv.
            if ((ag < 0)) {
               ag = jfv;
            }
            tHeader.fgB (ag);
            // Level 0 selects code 0 regardless of compressionMethod. Otherwise the switch maps
            // compressionMethod 0, 1 or 2 to a header code; only case 0 passes the level on to the
            // writer, and an unknown method sets no code.
            if ((ag == 0)) {
               tHeader.fgO (0);
               tHeader.fSP (10);
            }
            else {
               switch (compressionMethod) {
                  case 0:
                     tHeader.fgO (8);
                     ac.fgQ (ag);
                     break;
                  case 1:
                     tHeader.fgO (98);
                     break;
                  case 2:
                     tHeader.fgO (12);
                     break;
                  default:
                     break;
               }
            }
            // The component password, when set, takes precedence over the entry password ae. It
            // also brings D and encryptionAlgorithm with it, replacing the entry's af and ad.
            if (((this.password.Equals ("") == false) || (ae.Equals ("") == false))) {
               tHeader.fST (jfo);
               tHeader.fSI (((this.password.Equals ("") == true) ? ae : password));
               tHeader.fgH (true);
               tHeader.fSf (((this.password.Equals ("") == true) ? af : D));
               tHeader.fSJ (ai);
               ad = ((this.password.Equals ("") == true) ? ad : encryptionAlgorithm);
               // Algorithm 0 needs a checksum ahead of time. It is either computed by an extra
               // full read through e(g, aa), or replaced by the fgl(true) flag when
               // useFileModifiedByte is set.
               if ((ad == 0)) {
                  if ((this.useFileModifiedByte == false)) {
                     tHeader.fgy (this.e (g, aa));
                  }
                  else {
                     tHeader.fgl (true);
                  }
               }
               else {
                  tHeader.fSC (ad);
               }
            }
            if ((aa != null)) {
               // Any source larger than 4200000000 bytes sets fgQ(true) on the header, and
               // forceZip64 sets it for every entry.
               if ((aa.x.Length > 4200000000)) {
                  tHeader.fgQ (true);
               }
            }
            else {
               if ((new IWr(g).Y() > 4200000000)) {
                  tHeader.fgQ (true);
               }
            }
            if ((this.forceZip64 == true)) {
               tHeader.fgQ (true);
            }
            ac.fgB (tHeader);
            // When there is no stream and ah is false, no data is read, and only the header and
            // fgP are written.
            if (((aa == null) && (ah == true))) {
               aa = new INU (g);
            }
            if ((aa != null)) {
               tHash = null;
               // A hash name from base.w() turns on a second digest over the raw input; a name the
               // platform rejects gives error 300.
               if ((IMF.Dv (base.w()) == false)) {
                  try {
                     tHash = Arl.q (base.w());
                  }
                  catch (System.Security.Cryptography.CryptographicException tE0) {
                     throw new dWA (300, "Not supported hash algorithm:" + base.w());
                  }
               }
               byte[] tBuf = new byte[dzI.jfs];
               int tSize = 0;
               try {
                  byte[] blank = new byte[dzI.jfs];
                  // The loop ends at -1 or as soon as v is set. Each block adds to jfx, may report
                  // progress, feeds the hash, is written to ac and triggers lR(0).
                  while (((tSize = aa.Ua (tBuf, 0, dzI.jfs)) != -1) && (v == false)) {
                     jfx += tSize;
                     if (tEncrypting == true) {
                        M(null, 0, O, jfx);
                     }
                     if (((tSize > 0) && (tHash != null))) {
                        try {
                           // TransformBlock needs an output buffer; blank only receives a copy
                           // that nothing reads.
                           tHash.TransformBlock (tBuf, 0, tSize, blank, 0);
                        }
                        catch (System.Security.Cryptography.CryptographicException tE1) {
                           throw new dWA(301, "Error computing hash:" + dWA.F(tE1));
                        }
                     }
                     ac.UU (tBuf, 0, tSize);
                     lR(0);
                  }
                  if ((tHash != null)) {
                     try {
                        tHash.TransformFinalBlock (new byte[0], 0, 0);
                     }
                     catch (System.Security.Cryptography.CryptographicException tE2) {
                        throw new dWA(301, "Error computing hash:" + dWA.F(tE2));
                     }
                     tHeader.fgm (tHash.Hash);
                  }
               } finally {
                  // aa is closed even when the caller supplied it.
                  aa.ffC();
               }
            }
            // After an abort fgP is skipped and null is returned; BK then leaves the entry
            // unchanged.
            if ((v == true)) {
               return null;
               }
            ac.fgP ();
         }
         return tHeader;
      }
      /// <summary>
      /// Chooses the compressor from compressionMethod. Methods 0 and any unknown value give ITA; 1
      /// gives IOB with the model order and sub-alloc size (16 and 64 by default); 2 gives IOI with
      /// blockSize (9 by default).
      /// </summary>
      public IOA n() {
         IOA temp = null;
         switch (this.compressionMethod) {
            case 0:
               temp = new ITA();
            break;
            case 1:
               temp = new IOB (w(), L());
            break;
            case 2:
               temp = new IOI (blockSize);
            break;
            default:
               temp = new ITA();
            break;
         }
         return temp;
      }
      /// <summary>
      /// Writer kept between fWS calls while archiveState is ArchiveOpen; it is set to null once
      /// the archive is closed.
      /// </summary>
      internal IMO kiu = null;
      public override void fWS() {
         IWr tStreamOutput;
         IOA tNormalEmitter;
         try {
            if ((this.archiveState == ArchiveClosed)) {
               // When fWW() returns false, nothing is written and m keeps its value.
               if ((fWW() == false)) {
                  return;
               }
               this.m = 2;
               if ((!(this.O.Equals (""))))
               {
                  tStreamOutput = new IWr (this.O);
               }
               else {
                  tStreamOutput = null;
               }
               tNormalEmitter = n();
               if (((this.jfw == true) && (base.I != null))) {
                  this.kiu = new IMK (base.I, tNormalEmitter, this.jfo, this);
               }
               else if ((base.I != null)) {
                  this.kiu = new IMK (base.I, tNormalEmitter, this.jfo, (dzT) null);
               }
               else if (((this.jfw == true) && (tStreamOutput == null))) {
                  this.kiu = new IMK ((AFz) null, tNormalEmitter, this.jfo, this);
               }
               else if ((this.jfw == true)) {
                  this.kiu = new IMK (new INH(tStreamOutput), tNormalEmitter, this.jfo, this);
               }
               else {
                  this.kiu = new IMW (new dWQ (tStreamOutput, "rw"), tNormalEmitter, this.jfo);
               }
               this.kiu.fgl (M ());
               this.kiu.fgm (true);
               this.kiu.fgy (this.kik);
               // The large-archive flag is set when jfy exceeds 4200000000, when it is forced, or
               // when there are at least 65534 entries. For example, 70000 entries set it.
               if (((this.jfy > 4200000000) || (this.forceZip64 == true))) {
                  this.kiu.fgO (true);
               }
               if ((base.t.Count >= 65534)) {
                  this.kiu.fgO (true);
               }
               // Encrypting to a streamed output (jfw or I) needs H; without it, L reports error
               // 106.
               if (((this.password.Equals("") == false) && ((this.jfw == true) || (base.I != null)))) {
                  if ((H == false)) {
                     L (106, "Streaming not supported while encrypting zip files.");
                  }
               }
               // With j() false the writer stays open; the next fWS skips this setup and calls
               // base.r() before adding more entries.
               if ((j() == false)) {
                  this.archiveState = ArchiveOpen;
               }
            }
            else {
               base.r();
            }
            for (int tCounter = 0; tCounter < base.t.Count; tCounter++) {
               // Only entries flagged in jga are written, and writing stops at the first entry
               // after an abort.
               if ((this.jga[tCounter] && v == false)) {
                  BK(tCounter, this.kiu);
               }
            }
            if ((j() == true)) {
               if ((v == false)) {
                  this.kiu.fgv ();
               }
               if (((base.I == null) || (this.jfp == true))) {
                  this.kiu.ffC ();
               }
               this.kiu = null;
               this.archiveState = ArchiveClosed;
            }
         }
         catch (Exception tE0) {
            // On any error the state is reset and the writer is closed on a best-effort basis.
            // IOException goes to A, dWA is rethrown as is, and any other type is wrapped as error
            // 700.
            this.archiveState = ArchiveClosed;
            try {
               if ((((base.I == null) || (this.jfp == true)) && (this.kiu != null))) {
                  this.kiu.ffC ();
               }
            }
            catch (Exception) {
            }
            this.m = 0;
            if ((tE0 is IOException)) {
               A ((IOException) tE0);
            }
            else if ((tE0 is dWA)) {
               throw;
            }
            else {
               throw new dWA (700, "Unknown exception type (" + tE0.GetType().Name + "): " + dWA.F(tE0));
            }
         }
         this.m = 0;
         // After an abort, F is called on an IWr for O with errors ignored. fWQ then resets
         // settings, including the password and the starting offset.
         if ((v == true)) {
            try {
               new IWr (this.O).F ();
            }
            catch (Exception) {
            }
            fWQ ();
         }
      }
      /// <summary>
      /// Writes entry a through writer jM. The stop flag starts from q(path, a), is forced by Aj(a)
      /// failing (warning 136), and may be changed by base.q. If the entry is written and not
      /// aborted, header values are copied back to the entry before HA(a).
      /// </summary>
      protected internal virtual void BK(int a, IMO jM) {
         bool[] tmpbool = new bool[1];
           // A one-element array lets the called code change the flag the way an out parameter
           // would.
           tmpbool[0] = q(((IIH) base.t[a]).V(), a);
         bool[] stop = tmpbool;
         if ((Aj (a) == false)) {
            stop [0] = true;
            w ("File has relative path outside the root folder.", 136, a, ((IIH) base.t[a]).A(), true);
         }
         base.q(a, stop);
         if ((stop [0] == true)) {
            return;
         }
         // An entry with no stream whose path satisfies Ae gets the value from r(..., true) stored
         // through i before it is written.
         if (((((IIH) base.t[a]).kH() == null) && this.Ae(((IIH) base.t[a]).V()))) {
            int tExtDataStart = r(new IWr(((IIH) base.t[a]).V()), true);
            ((IIH) base.t[a]).i(tExtDataStart);
         }
         int tCompressionLevel = ((IIH) base.t[a]).F();
         string tPassword = ((IIH) base.t[a]).Z();
         if ((tPassword == null)) {
            tPassword = "";
         }
         // q(a, replace) forwards to the container's Bz when the container is an ITH, which may
         // substitute the password; otherwise the entry's own password stays.
         string[] tmparray = new string[1];
         tmparray[0] = tPassword;
         string[] replace = tmparray;
         q(a, replace);
         if ((tPassword.Equals (replace [0]) == false)) {
            tPassword = replace [0];
         }
         // ab comes from IWB.X of the entry's t() value and is used only when i takes a stream or
         // ah is false.
         IMv tHeader = i(((IIH) base.t[a]).A(), ((IIH) base.t[a]).V(), tCompressionLevel, ((IIH) base.t[a]).n(), ((IIH) base.t[a]).kH(), IWB.X (((IIH) base.t.G(a)).t()), jM, ((IIH) base.t[a]).X(), tPassword, ((IIH) base.t[a]).M(), ((IIH) base.t[a]).i(), ((IIH) base.t[a]).k(), ((IIH) base.t[a]).kM());
         if ((v == false)) {
            ((IIH) base.t[a]).X (tHeader.j());
            ((IIH) base.t[a]).p (tHeader.o());
            ((IIH) base.t[a]).k (tHeader.u());
            ((IIH) base.t[a]).h (true);
            ((IIH) base.t[a]).Bj (tHeader.n());
            HA(a);
         }
      }
      /// <summary>
      /// Opens the archive for reading. A busy component gives error 125, and an open reader is
      /// closed first. The source is chosen in this order: stream d, then a non-empty inputBuffer,
      /// then the name O, which must not be empty (error 119).
      /// </summary>
      public override void fWd() {
         if (F () == true) {
            L (125, "Component is busy.");
         }
         this.m = 1;
         try {
            if ((this.J != null)) {
               this.k ();
            }
            if ((this.d != null)) {
               this.J = new IMQ (this.d, q(), jft, ignoreVersion);
            }
            else if (((this.inputBuffer != null && this.inputBuffer.Length != 0))) {
               this.J = new IMQ (this.inputBuffer, q(), jft, ignoreVersion);
            }
            else {
               if ((this.O.Equals("") == true)) {
                  L (119, "A valid archive filename must be specified.");
               }
               this.J = new IMQ (this.O, q(), jft, ignoreVersion);
            }
            this.J.r (this.usePlatformCompressionApi);
            // Y reads every header, and J.F() then runs after the list is built.
            Y (this.J);
            this.J.F ();
         } catch (System.Exception nE2) {
            // On failure the entry list is emptied before Z and A handle the error, so no partial
            // catalog is left.
            base.t.Clear ();
            Z ();
            A (nE2);
         }
      }
      /// <summary>
      /// Returns jfo when IMF.Dv(jfo) is false. Otherwise it returns "IBM437" if
      /// UseIBM437AsDefaultEncoding is set, or jfo unchanged if it is not.
      /// </summary>
      private string q() {
         if ((IMF.Dv (jfo) == false)) {
            return this.jfo;
         }
         else if ((this.UseIBM437AsDefaultEncoding == true)) {
            return "IBM437";
         }
         else {
            return this.jfo;
         }
      }
      /// <summary>
      /// Rebuilds the entry list with one new IOU per header from reader a, appended by fWR, so
      /// index counter matches the header index.
      /// </summary>
      private void Y(IMQ a) {
         base.t.Clear();
         for (int counter = 0; counter < a.kot; counter++) {
            IMv tHeader = a.p (counter);
            fWR ();
            ((IIH) base.t.G(counter)).o (IWB.F (tHeader.Mg()));
            ((IIH) base.t[counter]).j (this.HM(tHeader.M()).Replace ('\u00A0', 'á'));
            ((IIH) base.t[counter]).w (this.Hr(tHeader.M()).Replace ('\u00A0', 'á'));
            ((IIH) base.t[counter]).p (tHeader.o ());
            ((IIH) base.t[counter]).k (tHeader.u());
            ((IIH) base.t[counter]).i (tHeader.Mn());
            ((IIH) base.t[counter]).e (tHeader.Md());
            ((IIH) base.t[counter]).Bs (this.password);
            ((IIH) base.t[counter]).Bh (tHeader.c());
            ((IIH) base.t[counter]).X (tHeader.j());
            ((IIH) base.t[counter]).u((tHeader.MM() == true) ? tHeader.Mv() : 0);
            ((IIH) base.t[counter]).h (true);
         }
         kik = a.kor;
         // G checks this flag to decide whether it must call fWd first.
         catalogLoaded = true;
      }
      protected internal override void fWN(int a) {
         // An entry with an empty password leaves J's current key in place, so an earlier entry's
         // key is still used.
         string tPassword = ((IIH) base.t[a]).Z();
         if ((tPassword.Equals ("") == false)) {
            this.J.A (this.e (tPassword));
         }
      }
      protected internal override void fWP() {
         this.J.p ();
      }
      protected internal override void fWv() {
         this.J.F ();
      }
      protected internal void k() {
         if ((this.J != null)) {
            this.J.G ();
         }
      }
      /// <summary>
      /// Extracts entry a. For an entry with attribute bit 16, it creates the folder under jfz when
      /// base.h is set, the name is not empty and no target stream is set (error 113 if creation
      /// fails). Any other entry is extracted by u, and X then sets the attributes on the written
      /// file.
      /// </summary>
      protected internal override void fWW(int a) {
         try {
            IMv tHeader = this.J.p (a);
            if (((tHeader.Mn() & 16) != 0)) {
               if (((((IIH) base.t[a]).V().Length > 0) && (base.h == true) && (((IIH) base.t[a]).kQ() == null))) {
                  string tPath = jfz + ((IIH) base.t[a]).V();
                  if ((new IWr (tPath).e() == false)) {
                     if ((new IWr (tPath).ve() == false)) {
                        L (113, "Failed to create necessary directories.");
                     }
                  }
               }
            }
            else {
               bool tExtracted = u(((IIH) base.t[a]).V(), ((IIH) base.t[a]).A(), this.J.G(a), this.J.p(a).Mg(), a, ((IIH) base.t[a]).kQ());
               if (((((IIH) base.t[a]).kQ() == null) && tExtracted && (v == false) && (base.h == true) && (((IIH) base.t[a]).V().Equals ("") == false))) {
                  X (new IWr (jfz + ((IIH) base.t[a]).V()), ((IIH) base.t[a]).F());
               }
            }
         }
         catch (System.IO.IOException tE0) {
            A (tE0);
         }
         catch (dWA tE1) {
            // Error 105 asks the container for a password through q. An empty answer rethrows;
            // otherwise the password is stored and fWN and fWW run again, which repeats for as
            // long as 105 recurs and a password is supplied.
            if ((tE1.fIl() == 105)) {
               string[] tmparray = new string[1];
               tmparray[0] = "";
               string[] replace = tmparray;
               q(a, replace);
               if ((replace [0].Length == 0)) {
                  throw;
               }
               ((IIH) base.t[a]).Bs (replace [0]);
               fWN (a);
               fWW (a);
            }
            else {
               throw;
            }
         }
      }
      protected internal override void fWa() {
         if ((this.J != null)) {
            this.k ();
         }
      }
      public override void fWQ() {
         // Clears the password on every entry through V("") and the archive comment through A(""),
         // and sets archiveState to ArchiveClosed.
         base.fWQ ();
         V ("");
         A ("");
         t (false);
         startingOffset = 0;
         catalogLoaded = false;
         usePlatformCompressionApi = false;
         forceZip64 = false;
         this.enableDeleteFileEvents = false;
         archiveState = ArchiveClosed;
      }
      /// <summary>
      /// A negative a checks every entry; otherwise only entry a is checked. Only a failure to open
      /// an encrypted entry, or any other error during the check, gives false.
      /// </summary>
      public bool G(int a) {
         bool tValid = true;
         // This loads the catalog, which replaces the entry list from the archive.
         if ((catalogLoaded == false)) {
            fWd ();
         }
         try {
            try {
               this.J.p ();
               for (int tCounter = 0; tCounter < this.J.koo.Length; tCounter++) {
                  if (((a < 0) || (a == tCounter))) {
                     IMv tHeader = this.J.koo[tCounter];
                     // fWN sets the key of each checked entry; an entry without a password keeps
                     // the previous key.
                     fWN (tCounter);
                     if ((tHeader.c() == true)) {
                        AFz tStreamInput = null;
                        try {
                           tStreamInput = this.J.G (tCounter);
                        }
                        catch (Exception) {
                           tValid = false;
                           // The loop stops at the first entry that cannot be opened.
                           break;
                        }
                        finally {
                           if ((tStreamInput != null)) {
                              try {
                                 tStreamInput.ffC ();
                              }
                              catch (Exception) {
                              }
                           }
                        }
                     }
                  }
               }
            }
            catch (Exception) {
               tValid = false;
            }
         }
         finally {
            try {
               // J.F() runs in every case, and any error it raises is ignored.
               this.J.F ();
            }
            catch (Exception) {
            }
         }
         return tValid;
      }
      public void q(int a, string[] g) {
         // With no ITH container the array is left unchanged, so callers keep their own value.
         if (((jft != null) && (jft is ITH))) {
            ((ITH) jft).Bz (a, g);
         }
      }
      public IId(object tContainer, object tParent) : base (tParent) {
        // The container is kept as jft only when it is an ITH; jft is also handed to each IMQ
        // reader that fWd creates.
        if (tContainer is ITH) {
            jft = (ITH) tContainer;
        }
      }
      /// <summary>
      /// Values of archiveState.
      /// </summary>
      private static int ArchiveClosed = 0;
      private static int ArchiveOpen = 1;
   }
}
