/*
 * Builds, opens, extracts from and checks password-protected zip-style archives, adding
 * archive-specific settings on top of the base component. Writing goes through tR, which creates
 * or reuses the writer cxu and calls Lw for each selected item; Lw asks the listener for approval
 * and passwords, then calls k to write one entry and copy its results back. Opening goes through
 * tj, which builds the reader G from a stream, a file name or a byte array and fills the item list
 * in LoadEntries. Extraction (ka) and verification (xx) use G and pass each item's password to it
 * through kN first.
 */
using System;
using System.ComponentModel;

namespace rvp220H
{
  internal class SlY : oY, oQ
  {
    /// <summary>
    /// Reader for the opened archive; tj replaces it, and tB, ts, tZ and xx act on it. It is
    /// separate from base.G, which tR uses as the output stream.
    /// </summary>
    protected internal SCS G;
    /// <summary>
    /// Archive bytes that tj opens when neither cgb nor a file-based open applies; kp clears it.
    /// </summary>
    private byte[] archiveData = null;
    public SlY(object listener, object owner) : base(owner)
    {
      // The listener is kept only when it is an Slu, so u can later ask it for passwords.
      if (listener is Slu) { ((og)this).e = (Slu)listener; }
    }
    /// <summary>
    /// Forwards to s with the archive name cgl and the running byte count cgj.
    /// </summary>
    public void iN(byte[] buffer, int offset, int count) { s(buffer, count, cgl, cgj); }
    /// <summary>
    /// The starting offset is handed to the writer by tR through cxu.pG.
    /// </summary>
    public void x(long value) { startingOffset = value; } public long o() { long value = startingOffset; return value; }
    public virtual void o(string value)
    {
      // A null password is stored as "", so later Equals("") checks never see null.
      password = value == null ? "" : value;
      int i = 0;
      // Copies the component password to every current item. LoadEntries does the same for items
      // loaded later.
      for (; i < base.J.A(); i++) { ((Slv)base.J.b(i)).pQ(password); }
    }
    // kv - Adds default item to the Files array.
    protected internal override void kv() { base.J.Add(new SSI()); }
    // EncodePassword - Returns the password encoded with the archive charset, if one is set.
    private byte[] EncodePassword(string value)
    {
      // An empty value gives an empty array. Otherwise SCY.oD is used when cfy is empty, and
      // SCY.TN with cfy as the charset when it is not.
      byte[] encoded;
      if (!value.Equals(""))
        if (cfy.Equals("")) { encoded = SCY.oD(value); }
        else { encoded = SCY.TN(value, cfy); }
      else { encoded = new byte[0]; } return encoded;
    }
    protected internal string a = "";
    public void q(bool value) { cxj = value; } public bool q() { bool value = cxj; return value; }
    public void T(bool value) { cxk = value; } public bool u() { bool value = cxk; return value; }
    internal bool cxj = false;
    internal bool cxk = false;
    /// <summary>
    /// Sets the unique-keys flag N and copies it to every current item. k uses N in place of the
    /// item's own flag when a component password is set.
    /// </summary>
    public void m(bool value)
    {
      N = value;
      int i = 0;
      for (; i < base.J.A(); i++) { ((Slv)base.J.b(i)).pN(value); }
    }
    public bool S() { bool value = N; return value; } internal bool N = false;
    /// <summary>
    /// Dropping archiveData means the next tj no longer opens from the in-memory bytes.
    /// </summary>
    public override void kp(string value) { base.kp(value); archiveData = null; }
    private bool ignoreVersion = false;
    private bool useFileModifiedByte = false;
    private bool inheritPermissions = false;
    // Z - The overload for the processing of property names within a SlY.
    protected internal override string Z(SCg setting)
    {
      // When setting.o() is true, each branch returns the current value as a string. Otherwise it
      // stores the value and falls through to return "". Names this method does not handle go to
      // base.Z.
      if (setting.l("StartingOffset"))
        {
          if (setting.o()) { return o() + ""; }
          else { x(setting.y()); }
        }
      else if (setting.l("markastext"))
        {
          if (setting.o()) { return q() + ""; }
          else { q(setting.P()); }
        }
      else if (setting.l("writetoprogressevent"))
        {
          if (setting.o()) { return base.P() + ""; }
          else { ((og)this).W(setting.P()); }
        }
      else if (setting.l("enablestreamingencryption"))
        {
          if (setting.o()) { return u() + ""; }
          else { T(setting.P()); }
        }
      else if (setting.l("aesgenerateuniquekeys"))
        {
          if (setting.o()) { return S() + ""; }
          else { m(setting.P()); }
        }
      else if (setting.l("ignoreversion"))
        {
          if (setting.o()) { return ignoreVersion + ""; }
          else { ignoreVersion = setting.P(); }
        }
      else if (setting.l("Files.CompressionLevel"))
        {
          // Files.* settings use setting.H() as the item index.
          if (setting.o() && setting.H() < base.J.A()) { return ((SSI)base.J.b(setting.H())).V() + ""; }
          else { ((SSI)base.J.b(setting.H())).pO(setting.V()); }
        }
      else if (setting.l("Files.Salt"))
        {
          byte[] salt;
          // A read returns SCY.oC applied to SCY.m(8, salt). A write passes SCY.oG(setting.F())
          // through SCY.y(8, ...) before storing it on the item.
          if (setting.o() && setting.H() < base.J.A()) { salt = ((SSI)base.J.b(setting.H())).Gs(); return SCY.oC(SCY.m(8, salt)); }
          else { salt = SCY.y(8, SCY.oG(setting.F())); ((SSI)base.J.b(setting.H())).pZ(salt); }
        }
      else if (setting.l("UseFileModifiedByte"))
        {
          if (setting.o()) { return useFileModifiedByte + ""; }
          else { useFileModifiedByte = setting.P(); }
        }
      else if (setting.l("InheritPermissions"))
        {
          if (setting.o()) { return inheritPermissions + ""; }
          else { inheritPermissions = setting.P(); }
        }
      else if (setting.l("CompressionMethod"))
        {
          if (setting.o()) { return J() + ""; }
          else { r(setting.V()); }
        }
      else if (setting.l("SubAllocSize"))
        {
          if (setting.o()) { return b() + ""; }
          else { S(setting.V()); }
        }
      else if (setting.l("MaximumModelOrder"))
        {
          if (setting.o()) { return x() + ""; }
          else { y(setting.V()); }
        }
      else if (setting.l("BlockSize"))
        {
          if (setting.o()) { return blockSize + ""; }
          else { blockSize = setting.V(); }
        }
      else if (setting.l("CloseArchiveAfterCompress"))
        {
          if (setting.o()) { return H() + ""; }
          else { this.F(setting.P()); }
        }
      else if (setting.l("Files.FileHash"))
        {
          // This setting and VerifyPassword can only be read. A write reaches the final return ""
          // and changes nothing.
          if (setting.o() && setting.H() < base.J.A()) { return ((SSI)base.J.b(setting.H())).Go(); }
        }
      else if (setting.l("forceZip64Format"))
        {
          if (setting.o()) { return forceZip64 + ""; }
          else { forceZip64 = setting.P(); }
        }
      else if (setting.l("usePlatformCompressionApi"))
        {
          if (setting.o()) { return usePlatformCompressionApi + ""; }
          else { usePlatformCompressionApi = setting.P(); }
        }
      else if (setting.l("EnableDeleteFileEvents"))
        {
          if (setting.o()) { return enableDeleteFileEvents + ""; }
          else { enableDeleteFileEvents = setting.P(); }
        }
      else if (setting.l("VerifyPassword"))
        {
          // Reading this setting runs xx for the index in setting.H(), so it may open the archive.
          if (setting.o()) { int index = setting.H(); return xx(index) + ""; }
        }
      else if (setting.l("UseIBM437AsDefaultEncoding"))
        {
          if (setting.o()) { return useIbm437 + ""; }
          else { useIbm437 = setting.P(); }
        }
      else { return base.Z(setting); }
      return "";
    }
    /// <summary>
    /// Selects both the entry method code chosen in k and the settings object built in A().
    /// </summary>
    private int compressionMethod = 0;
    private int subAllocSize = 64;
    private int maxModelOrder = 16;
    private int blockSize = 9;
    public int J() { int value = compressionMethod; return value; } public void r(int value) { compressionMethod = value; }
    public int b() { int value = subAllocSize; return value; } public void S(int value) { subAllocSize = value; }
    public int x() { int value = maxModelOrder; return value; } public void y(int value) { maxModelOrder = value; }
    public void P(int value) { encryptionAlgorithm = value; }
    public void V(string value) { if (value == null) { value = ""; } a = value; } public Fo l() { Fo files = base.J; return files; }
    // ComputeCrc
    // Computes the checksum of a file, or of a stream which is then moved back to where it started.
    //
    // path: The name of the file, used when no stream is given.
    // stream: The stream to read.
    private long ComputeCrc(string path, nl stream)
    {
      // Reads all data once to get a checksum before the entry header is written. When a stream is
      // given, it is moved back by the number of bytes read, so k's copy loop reads it again from
      // its start.
      SIt file; byte[] buffer; int count; Ke crc; long total, result;
      if (stream == null)
        {
          file = new SIt(path);
          buffer = new byte[cgc];
          count = 0;
          crc = new Ke();
          while ((count = file.h(buffer, 0, cgc)) != -1)
            {
              crc.d(buffer, 0, count);
            }
          file.LX();
          result = crc.UU();
        }
      else
        {
          total = 0;
          buffer = new byte[cgc];
          count = 0;
          crc = new Ke();
          while ((count = stream.h(buffer, 0, cgc)) != -1)
            {
              total += count;
              crc.d(buffer, 0, count);
            }
          // The seek runs before the Lh() check, so the check only decides whether to throw
          // afterwards.
          stream.La(-total);
          if (!stream.Lh()) { throw new to(106, "The input stream does not support seeking. Please use a stream that supports seeking."); }
          result = crc.UU();
        }
      return result;
    }
    public SCl k(string name, string path, int attributes, string details, nl stream, long modified, SCP writer, int algorithm, string entryPassword, bool uniqueKeys, int level, bool readFromFile, byte[] salt)
    {
      // Progress is reported per buffer only for SCM and SCX writers.
      bool reportProgress = writer is SCM || writer is SCX;
      SCl entry = new SCl(name);
      System.Security.Cryptography.HashAlgorithm hash;
      byte[] buffer;
      int count;
      byte[] hashOutput;
      // The time comes from the file on disk only when no stream is given and readFromFile is set.
      // Otherwise the modified argument is used.
      if (stream == null && readFromFile)
        entry.Js(new SIX(path).C());
      else
        entry.Js(modified);
      entry.JR(attributes);
      entry.Jb(details);
      entry.Jt(q());
      // Entries for which l(path) holds, or whose attributes have bit 16 set, are written as
      // header-only entries with zero sizes and no data.
      if (this.l(path) || (attributes & 16) == 16L)
        {
          entry.A(0);
          entry.JE(10);
          entry.I(0L);
          entry.l(0L);
          writer.pX(entry);
        }
      else
        {
          // A negative level falls back to cgh. Level 0 stores the data with method 0, whatever
          // compressionMethod is.
          if (level < 0) { level = cgh; }
          entry.D(level);
          if (level == 0)
            {
              entry.A(0);
              entry.JE(10);
            }
          else
            {
              // Method codes follow compressionMethod: 0 gives 8 and also passes the level to the
              // writer, 1 gives 98, and 2 gives 12.
              switch (compressionMethod)
                {
                  case 0:
                    entry.A(8); writer.pw(level);
                    break;
                  case 1:
                    entry.A(98);
                    break;
                  case 2:
                    entry.A(12);
                    break;
                }
            }
          // A component-wide password takes precedence. When it is set, the entry password, the
          // entry's unique-keys flag and its algorithm are replaced by the password, N and
          // encryptionAlgorithm.
          if (!password.Equals("") || !entryPassword.Equals(""))
            {
              entry.Jc(cfy);
              entry.JQ(password.Equals("") ? entryPassword : password);
              entry.y(true);
              entry.JJ(password.Equals("") ? uniqueKeys : N);
              entry.JA(salt); algorithm = (password.Equals("") ? algorithm : encryptionAlgorithm);
              // For algorithm 0, the entry needs a checksum before its header is written.
              // useFileModifiedByte sets H(true) on the entry instead of computing one, which
              // avoids reading the data twice.
              if (algorithm == 0)
                {
                  if (this.useFileModifiedByte)
                    entry.H(true);
                  else
                    entry.b(this.ComputeCrc(path, stream));
                }
              else
                entry.Jk(algorithm);
            }
          // Entries above 4,200,000,000 bytes, by stream length or file size, are flagged with
          // J(true). forceZip64 sets the same flag for all entries.
          if (stream != null && stream.A.Length > 4200000000L || (new SIX(path).W() > 4200000000L))
            entry.J(true);
          if (forceZip64) entry.J(true);
          // The header is written before any data, which is why the checksum above must already be
          // known.
          writer.pX(entry);
          if ((stream == null) && readFromFile) { stream = new SIt(path); }
          if (stream != null)
            {
              hash = null;
              // A hash is computed only when SCY.oH returns false for the base hash-algorithm
              // name. If that name cannot be created, the error becomes code 300.
              if (!SCY.oH(base.A()))
                {
                  try
                    {
                      hash = Sd.D(base.A());
                    }
                  catch (System.Security.Cryptography.CryptographicException)
                    {
                      throw new to(300, "Not supported hash algorithm:" + base.A());
                    }
                }
              buffer = new byte[cgc];
              count = 0;
              try
                {
                  hashOutput = new byte[cgc];
                  // Copies buffer by buffer until h returns -1 or p becomes true, adding each
                  // count to cgj and feeding it to the hash.
                  while ((count = stream.h(buffer, 0, cgc)) != -1 && !p)
                    {
                      cgj += count;
                      if (reportProgress)
                        s(null, 0, cgl, cgj);
                      if (count > 0 && hash != null)
                        {
                          try
                            {
                              hash.TransformBlock(buffer, 0, count, hashOutput, 0);
                            }
                          catch (System.Security.Cryptography.CryptographicException error)
                            {
                              throw new to(301, "Error computing hash:" + to.kf(error));
                            }
                        }
                      writer.w(buffer, 0, count);
                      continue;
                    }
                  if (hash != null)
                    {
                      try
                        {
                          // An empty final block completes the hash, and the result is stored on
                          // the entry.
                          hash.TransformFinalBlock(bC.c, 0, 0);
                        }
                      catch (System.Security.Cryptography.CryptographicException error)
                        {
                          throw new to(301, "Error computing hash:" + to.kf(error));
                        }
                      entry.o(hash.Hash);
                    }
                }
              finally { stream.LX(); }
            }
          // When p is set, the entry is not finished with pv and null is returned. Lw then skips
          // copying results back.
          if (p)
            { return null; }
          writer.pv();
        }
      return entry;
    }
    protected internal virtual void Lw(int index, SCP writer)
    {
      bool[] include; int dirAttributes, attributes; string entryPassword; string[] passwordHolder; SCl entry;
      // The one-element arrays let the callbacks x and u change the include decision and the
      // password in place.
      include = new bool[] { this.e(((Slv)base.J.o(index)).y(), index) };
      x(index, include);
      if (!include[0]) return;
      // Items without a stream whose path satisfies l get their attributes from the path before
      // writing.
      if (((Slv)base.J.o(index)).Gx() == null && this.l(((Slv)base.J.o(index)).y()))
        {
          dirAttributes = this.o(new SIX(((Slv)base.J.o(index)).y()), true);
          ((Slv)base.J.o(index)).pc(dirAttributes);
        }
      attributes = ((Slv)base.J.o(index)).o(); entryPassword = ((Slv)base.J.o(index)).GG();
      if (entryPassword == null) entryPassword = "";
      passwordHolder = new string[] { entryPassword }; this.u(index, passwordHolder);
      if (!entryPassword.Equals(passwordHolder[0])) entryPassword = passwordHolder[0];
      // Besides the passwords, k receives the item's name, path, attributes, stream, modified
      // time, algorithm, unique-keys flag, level, read-from-file flag and salt.
      entry = k(((Slv)base.J.o(index)).F(), ((Slv)base.J.o(index)).y(), attributes, ((Slv)base.J.o(index)).x(), ((Slv)base.J.o(index)).Gx(), SIP.F(((Slv)base.J.o(index)).n()), writer, ((Slv)base.J.o(index)).b(), entryPassword, ((Slv)base.J.b(index)).D(), ((Slv)base.J.b(index)).V(), ((Slv)base.J.b(index)).H(), ((Slv)base.J.b(index)).Gs());
      // After a successful write, the entry's sizes, checksum and related values are copied back
      // to the item, and J(index) is called.
      if (!p)
        {
          ((Slv)base.J.b(index)).pM(entry.H());
          ((Slv)base.J.o(index)).pX(entry.S());
          ((Slv)base.J.o(index)).pB(entry.C());
          ((Slv)base.J.o(index)).pa(true);
          ((Slv)base.J.o(index)).ai(entry.b()); J(index);
        }
    }
    public void z(nl value) { cgb = value; }
    // A - Gives the appropriate compression setting(s) object.
    public SSF A()
    {
      // Any compressionMethod other than 1 or 2 gets a Sea settings object.
      SSF settings; switch (compressionMethod) {
        case 0: settings = new Sea(); break;
        case 1: settings = new SSK(x(), this.b()); break;
        case 2: settings = new SSh(blockSize); break;
        default: settings = new Sea(); break;
      } SSF result = settings; return result;
    }
    /// <summary>
    /// StateKeptOpen means a previous tR left cxu open because closeAfterCompress was false. The
    /// next tR then calls g() and appends to the same writer instead of creating one.
    /// </summary>
    private static int StateClosed = 0; private static int StateKeptOpen = 1;
    private int writeState = StateClosed; private int encryptionAlgorithm = 0; private long startingOffset = 0;
    private bool forceZip64 = false;
    private bool useIbm437 = false;
    private bool isOpened = false;
    private bool enableDeleteFileEvents = false;
    private bool usePlatformCompressionApi = false;
    private bool scanArchive = false;
    // tR
    // Writes the selected files to the archive.
    public override void tR()
    {
      SIX archiveFile; SSF settings; int i; string typeName, message;
      try
        {
          // A new writer is created only when none is kept open. tE() returning false ends the
          // call without writing.
          if (writeState == StateClosed)
            {
              if (!tE()) { return; }
              ((og)this).t = 2; SIX file;
              if (!cgl.Equals("")) { file = new SIX(cgl); }
              else { file = null; }
              archiveFile = file; settings = A();
              // A base.G stream or the cgi flag selects an SCn writer, which receives this object
              // as its callback only when cgi is set. Otherwise an SCM opens the archive file in
              // "rw" mode.
              if (cgi && base.G != null)
                { cxu = new SCn(base.G, settings, cfy, this); }
              else if (base.G != null)
                { cxu = new SCn(base.G, settings, cfy, (oQ)null); }
              else if (cgi && archiveFile == null)
                { cxu = new SCn((nl)null, settings, cfy, this); }
              else if (cgi)
                { cxu = new SCn(new SIu(archiveFile), settings, cfy, this); }
              else { cxu = new SCM(new KC(archiveFile, "rw"), settings, cfy); }
              cxu.pG(this.o());
              cxu.pO(true);
              cxu.pM(a);
              // The writer is switched to J-style large-format output for large totals (cgk), for
              // forceZip64, or for 65534 or more items.
              if (cgk > 4200000000L || forceZip64) { cxu.pY(true); }
              if (base.J.A() >= 65534) { cxu.pY(true); }
              // Encrypting while writing to a stream or in cgi mode is rejected with code 106
              // unless streaming encryption (cxk) is enabled.
              if (!password.Equals("") && (cgi || base.G != null)) { if (!cxk) { J(106, "Streaming not supported while encrypting zip files."); } }
              if (!H()) { writeState = StateKeptOpen; }
            }
          else { g(); }
          // Only items marked in cgm are written, and the loop stops writing once p is set.
          for (i = 0; i < base.J.A(); i++) { if (cgm[i] && !p) { Lw(i, cxu); } }
          if (H())
            {
              // When closing, pi finishes the archive unless p is set. The writer is closed only
              // when it did not write to base.G, or when cfz is set.
              if (!p) { cxu.pi(); }
              if (base.G == null || cfz) { cxu.LX(); }
              cxu = null; writeState = StateClosed;
            } }
        catch (System.Exception ex)
        {
            // Any failure drops the kept-open state so the next call starts a new writer.
            // IOExceptions go to A(ex), to errors are rethrown, and anything else becomes code
            // 700.
            writeState = StateClosed;
            try
              { if (base.G == null || cfz) { if (cxu != null) { cxu.LX(); } } }
            catch (System.Exception) { }
            ((og)this).t = 0;
            if (ex is System.IO.IOException)
              { A(ex); }
            else if (ex is to)
              { throw; }
            else
              { typeName = ex.GetType().Name; message = "Unknown exception type (" + typeName + "): " + to.kf(ex);
                throw new to(700, message);
              } }
      ((og)this).t = 0; if (p)
        { try { new SIX(cgl).o(); }
          catch (System.Exception) {}
          ki(); }
    }
    private string GetCharset()
    {
      string charset;
      // A non-empty charset in cfy wins. IBM437 is used only when cfy is empty and useIbm437 is
      // set.
      if (!SCY.oH(cfy)) { charset = cfy; }
      else if (useIbm437) { charset = "IBM437"; }
      else { charset = cfy; }
      return charset;
    }
    private bool closeAfterCompress = true; public bool H() { bool value = closeAfterCompress; return value; }
    public void F(bool value) { closeAfterCompress = value; }
    internal SCP cxu = null;
    // LoadEntries - Uses the SCS to load info into the files array.
    private void LoadEntries(SCS reader)
    {
      // Rebuilds the item list from scratch, with one item added by kv() for each of the reader's
      // dbk entries, in reader order.
      base.J.Clear(); int i = 0; for (; i < reader.dbk; i++)
        {
          SCl entry = reader.J(i); kv();
          ((Slv)base.J.o(i)).pw(SIP.r(entry.wC()));
          ((Slv)base.J.o(i)).pY(q(entry.q()).Replace((char)160, 'á'));
          ((Slv)base.J.o(i)).pG(g(entry.q()).Replace((char)160, 'á'));
          ((Slv)base.J.o(i)).pX(entry.S());
          ((Slv)base.J.o(i)).pB(entry.C());
          ((Slv)base.J.o(i)).pc(entry.wb());
          ((Slv)base.J.o(i)).ph(entry.wj());
          ((Slv)base.J.o(i)).pQ(password);
          ((Slv)base.J.o(i)).pR(entry.l());
          ((Slv)base.J.o(i)).pM(entry.H());
          ((Slv)base.J.o(i)).pd(entry.ww() ? entry.wR() : 0);
          ((Slv)base.J.o(i)).pa(true); }
      // Setting isOpened here stops xx from reopening the archive.
      a = reader.dbh; isOpened = true; }
    // tj - Opens the archive into the base.J array.
    public override void tj()
    {
      // A busy component stops with code 125 before any state changes.
      if (base.u()) { J(125, "Component is busy."); }
      ((og)this).t = 1;
      try
        {
          // Any previous reader is closed before G is replaced.
          if (G != null) { r(); }
          // Sources are tried in order: the stream cgb, then the file name cgl when archiveData is
          // empty, then archiveData. An empty cgl fails with code 119.
          if (cgb != null) { G = new SCS(cgb, GetCharset(), ((og)this).e, ignoreVersion); }
          else if (archiveData == null || archiveData.Length == 0)
            {
              if (cgl.Equals("")) { J(119, "A valid archive filename must be specified."); }
              G = new SCS(cgl, GetCharset(), ((og)this).e, ignoreVersion);
            }
          else { G = new SCS(archiveData, GetCharset(), ((og)this).e, ignoreVersion); }
          if (scanArchive) { G.C(); }
          G.V(usePlatformCompressionApi);
          // G.V() runs after the entries are loaded. tZ and xx call the same method when they
          // finish.
          LoadEntries(G); G.V(); }
      catch (System.Exception ex)
        { base.J.Clear();
          // On failure the item list is emptied before the error is passed to A.
          V();
          A(ex); }
    }
    // kN - Passes the password of the item at the given index to the archive reader.
    protected internal override void kN(int index)
    {
      string entryPassword = ((Slv)base.J.b(index)).GG();
      // An empty item password leaves the reader's current password unchanged.
      if (!entryPassword.Equals("")) { G.l(this.EncodePassword(entryPassword)); }
    }
    protected internal override void ts() { G.r(); }
    protected internal override void tZ() { G.V(); }
    protected internal void r() { if (G != null) { G.l(); } }
    // ka - Extracts the zip item at the specified index.
    protected internal override void ka(int index)
    {
      SCl entry; string dirPath; bool created, extracted; string[] passwordHolder;
      try
        {
          entry = G.J(index);
          // Directory entries (attribute bit 16) only create the directory under t, when X is set
          // and the path is non-empty. A failed creation gives code 113.
          if ((entry.wb() & 16L) != 0L)
            { if (((Slv)base.J.o(index)).y().Length > 0 && X)
                {
                  dirPath = t + ((Slv)base.J.o(index)).y();
                  if (!new SIX(dirPath).D())
                    { created = new SIX(dirPath).hs();
                      if (!created) { J(113, "Failed to create necessary directories."); } }
                } }
          else
            { extracted = this.u(((Slv)base.J.o(index)).y(), ((Slv)base.J.o(index)).F(), G.n(index), G.J(index).wC(), index);
              // Attributes are applied to the extracted file only when it was written, p is not
              // set, X is set and the path is non-empty.
              if (extracted && !p && X && !((Slv)base.J.o(index)).y().Equals(""))
                { H(new SIX(t + ((Slv)base.J.o(index)).y()), ((Slv)base.J.o(index)).o()); } }
        }
      catch (System.IO.IOException ex)
        { A(ex); }
      catch (to ex)
        {
          // Error 105 asks the listener for a password. An empty answer rethrows the error.
          // Otherwise the password is stored and the extraction is retried recursively, so it
          // repeats as long as new passwords keep failing.
          if (ex.D() == 105)
            { passwordHolder = new string[] { "" }; this.u(index, passwordHolder);
              if (passwordHolder[0].Length == 0) { throw; }
              ((Slv)base.J.b(index)).pQ(passwordHolder[0]);
              kN(index); ka(index); }
          else { throw; } }
    }
    // tB - Convenience method for calling close on the Stream.
    protected internal override void tB() { if (G != null) { r(); } }
    private string password = "";
    // ki - Re-initializes the local variables to their default values.
    public override void ki() { base.ki(); this.o(""); V(""); q(false); startingOffset = 0; isOpened = false; usePlatformCompressionApi = false; forceZip64 = false; enableDeleteFileEvents = false; writeState = StateClosed; }
    // xx - Verifies that the items in the archive can be opened with their passwords.
    //
    // index: The index of the item to verify, or a negative value to verify all items.
    //
    // returns: True if the verification was successful, false otherwise.
    public bool xx(int index)
    {
      bool ok = true; int i; SCl entry; nl stream; bool result;
      // Opens the archive first if tj has not yet loaded it.
      if (!isOpened) { this.tj(); }
      try
        {
          try
            {
              G.r();
              for (i = 0; i < G.dbe.Length; i++)
                {
                  // A negative index checks every entry. Otherwise only the entry at that position
                  // is checked.
                  if (!(index < 0 || index == i))
                    continue;
                  // The item password goes to the reader before the entry is tested. Entries for
                  // which l() is false are skipped.
                  entry = G.dbe[i]; kN(i);
                  if (!entry.l())
                    continue;
                  stream = null;
                  try
                    {
                      // The check succeeds only if a data stream can be opened. The first failure
                      // stops the loop and returns false.
                      stream = G.n(i);
                    }
                  catch (System.Exception)
                    {
                      ok = false; break;
                    }
                  finally
                    { if (stream != null)
                        {
                          try { stream.LX(); }
                          catch (System.Exception) { }
                        } }
                }
            }
          catch (System.Exception) { ok = false; }
        }
      finally
        {
          // G.V() always runs afterwards, and its errors are ignored so they cannot change the
          // result.
          try
            { G.V(); }
          catch (System.Exception) { }
        }
      result = ok;
      return result;
    }
    // u - Asks the listener for the password of the item at the given index.
    public void u(int index, string[] entryPassword)
    {
      // When the listener is not an Slu, the array is left unchanged, and callers keep their
      // previous password.
      if (((og)this).e != null && (((og)this).e is Slu)) { ((Slu)((og)this).e).LO(index, entryPassword); }
    }
  }
}
