/*
 * Reads and writes nested ASN.1 structures, where tag 48 is a SEQUENCE and 160 and 161 are the
 * context-specific constructed tags [0] and [1]. Most classes build their body by calling each
 * field's UO in declaration order on a fresh CCy, then call u with their own tag on that buffer
 * and pass content.kI() to output.q, so nested classes reach the caller only through their
 * parent's buffer. Reading in fa follows the same order, handing each field the offset the
 * previous one returned and stopping at the first field whose R is false, then finishing with Y.
 * Optional fields are found by peeking at a tag byte once per instance, and the list classes check
 * each item's type before writing it.
 */
namespace draleRex {
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Sequence of B, t and n, then an optional [0] field O and an optional [1] field L, then cqb;
    /// whether O and L are present is decided by the tag byte found where each could start.
    /// </summary>
    internal sealed class
    CMB :
    CCM {

    internal CUB B = new CUB();

    internal CMy t = new CMy();

    internal CMV n = new CMV();

    internal CMg O = new CMg();

    internal CCP L = new CCP();

    internal CMt cqb = new CMt();

    public CMB()
      : base() {
      // O.T is set to 160, the same value CheckExplicitTag compares against.
      this.T = 48;
      this.O.T = 160;
      // L.g(false) is the call CheckOptionalTag makes when no 161 tag follows, so a new instance
      // starts in that state until reading finds otherwise.
      this.L.g(false);
    }

    /// <summary>
    /// Same setup as the parameterless constructor, except that n is built from value.
    /// </summary>
    public CMB(CVP value)
      : base() {
      n = new CMV(value);
      this.T = 48;
      this.O.T = 160;
      this.L.g(false);
    }

    /// <summary>
    /// The body goes into a local buffer so that the outer tag is applied only once its contents
    /// are finished; O and L are written only when their b() is true, and their tags 160 and 161
    /// are reapplied through m on each encode.
    /// </summary>
    public override void
    UO(
    CCy output) {
      CCy content = new CCy();
      // B.T is overwritten with 1 on each encode, whatever value it held before.
      B.T = 1;
      B.UO(content);
      t.UO(content);
      n.UO(content);
      if (O.b()) {
        O.m(160);
        O.UO(content);
      }
      if (L.b()) {
        L.m(161);
        L.UO(content);
      }
      cqb.UO(content);
      content.u(T);
      output.q(content.kI());
    }

    /// <summary>
    /// Each field receives the offset returned by the one before it, so the order of these calls
    /// must match the order in UO.
    /// </summary>
    protected internal override int
    fa(
      byte[] data,
      int offset) {

      offset = B.fE(data, offset);
      // An early return leaves offset where the failing field stopped and skips Y.
      if (!B.R) {
        return offset;
      }
      offset = t.fE(data, offset);
      if (!t.R) {
        return offset;
      }
      offset = n.fE(data, offset);
      if (!n.R) {
        return offset;
      }
      // The peek runs once per instance: after explicitTagChecked is set, a later fa on the same
      // object reuses the first result. If the data ends right after n, reading stops here, and O,
      // L and cqb are never read.
      if (!explicitTagChecked) {
        if (offset >= data.Length) {
          return offset;
        }
        CheckExplicitTag(data, offset);
      }
      if (O.b()) {
        offset = O.fE(data, offset);
      }
      // The [1] peek looks at the byte after O when O was present, and otherwise at the same byte
      // CheckExplicitTag saw, so a 161 at either place is found.
      if (!optionalTagChecked) {
        if (offset >= data.Length) {
          return offset;
        }
        CheckOptionalTag(data, offset);
      }
      if (L.b()) {
        offset = L.fE(data, offset);
      }
      offset = cqb.fE(data, offset);
      if (!cqb.R) {
        return offset;
      }
      offset = Y(data, offset);
      return offset;
    }

    /// <summary>
    /// O is marked present only when the byte at offset, read through m, equals 160; any other
    /// value, such as 161 for L, marks it absent.
    /// </summary>
    private void
    CheckExplicitTag(byte[] data, int offset) {
      if (m(
        data,
        offset) ==
        160) {
        O.g(true);
      }
      else {
        O.g(false);
      }
      explicitTagChecked = true;
    }

    private void
    CheckOptionalTag(byte[] data, int offset) {
      if (m(
        data,
        offset) ==
        161) {
        L.g(true);
      }
      else {
        L.g(false);
      }
      optionalTagChecked = true;
    }

    private bool explicitTagChecked = false;
    private bool optionalTagChecked = false;
    }

    /// <summary>
    /// Adds no members; it behaves as its base CCD.
    /// </summary>
    internal sealed class
    CMz :
    CCD {
      public CMz()
        : base() {
      }
    }

    /// <summary>
    /// Two-field sequence under tag 48: i, then cqd, written and read in that order.
    /// </summary>
    internal sealed class
    CPF :
    CCM {
      internal CMn i = new CMn();

      internal CMz cqd = new CMz();

      public CPF()
        : base() {
        this.T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        i.UO(content);
        cqd.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
        byte[] data,
        int offset) {
          offset = i.fE(
          data,
          offset);
          if (!i.R) {
            return offset;
          }
          offset = cqd.fE(
          data,
          offset);
          if (!cqd.R) {
            return offset;
          }
          offset = Y(
          data,
          offset);
          return offset;
        }
    }

    /// <summary>
    /// Adds no members; it behaves as CUy.
    /// </summary>
    internal sealed class
    CPR :
    CUy {

      public CPR()
        : base() {
      }
    }

    /// <summary>
    /// Sequence of L, H and B; the second constructor only replaces B with one built from value.
    /// </summary>
    internal sealed class
    CPC :
    CCM {
      internal CUB L = new CUB();

      internal CPR H = new CPR();

      internal CMV B = new CMV();

      public CPC()
        : base() {
        T = 48;
      }

      public CPC(CVP value)
        : base() {
        this.T = 48;
        B = new CMV(value);
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        L.UO(content);
        H.UO(content);
        B.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
        byte[] data,
        int offset) {

        offset = L.fE(
        data,
        offset);
        if (!L.R) {
          return offset;
        }

        offset = H.fE(
        data,
        offset);
        if (!H.R) {
          return offset;
        }

        offset = B.fE(
        data,
        offset);
          if (!B.R) {
            return offset;
          }
        offset = Y(data, offset);
        return offset;
      }
    }

    /// <summary>
    /// Sequence of N, then i, under tag 48; both must end with R true before Y runs.
    /// </summary>
    internal sealed class
    CPi :
    CCM {

    internal CUB N = new CUB();

    internal CMC i = new CMC();

    public CPi()
      : base() {
        this.T = 48;
      }

      public override void
      UO(
      CCy output) {
        CCy content = new CCy();
        N.UO(content);
        this.i.UO(
        content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
        byte[] data,
        int offset) {
        offset = N.fE(
        data,
        offset);
        if (!N.R) {
          return offset;
        }
        offset = this.i.fE(
        data,
        offset);
        if (!this.i.R) {
          return offset;
        }
        offset = Y(
        data,
        offset);
        return offset;
      }
    }

    internal sealed class
    CPK :
    CUy
    {

      public CPK()
        : base() {
      }
    }

    /// <summary>
    /// Sequence of Q, an optional element b with tag 1, and p; on reading, b is detected by
    /// comparing the tag byte that follows Q with 1.
    /// </summary>
    internal sealed class
    CPL :
    CCM {

      internal CCE Q = new CCE();

      internal CCM b = new CCM();

      internal CCD p = new CCD();
      private bool optionalTagChecked = false;

      public CPL()
        : base() {
        this.T = 48;

        // b's tag is set to 1, the value CheckOptionalTag looks for; when b.b() is false, b is
        // left out of the output entirely.
        b.m(1);
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        Q.UO(content);
        if (b.b()) {
          b.UO(content);
        }
        p.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
      byte[] data,
      int offset) {
        offset = Q.fE(
        data,
        offset);
        if (!Q.R) {
          return offset;
        }
        // If the data ends right after Q, the method returns here, so p and Y are never reached.
        if (!optionalTagChecked) {
          if (offset >= data.Length) {
            return offset;
          }
          CheckOptionalTag(data, offset);
        }
        if (b.b()) {
          offset = b.fE(
          data,
          offset);
        }
        offset = p.fE(
        data,
        offset);
        if (!p.R) {
          return offset;
        }
        offset = Y(
        data,
        offset);
        return offset;
    }

    private void
    CheckOptionalTag(byte[] data, int offset) {
        if (m(
          data,
          offset) ==
          1) {
          b.g(true);
        }
        else {
          b.g(false);
        }
           optionalTagChecked = true;
    }
  }

    /// <summary>
    /// List of CPL items under tag 48; items are written in index order, and the first item that is
    /// not a CPL throws CRg 222, so output.q is never reached and output gets nothing from this
    /// call.
    /// </summary>
    internal sealed class
    CPV :
    CCn {

      public CPV()
        : base() {
        this.T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        for (int index = 0; index < this.w.H(); index++) {
          if (
          !(this.w.g(index) is
          draleRex.CPL)) {
            throw new
            CRg(222, "Type validation error in Extensions.");
          }
          ((CPL)this.w.g(index)).UO(content);
        }
        content.u(T);
        output.q(content.kI());
      }

      /// <summary>
      /// Returns a new CPL on each call, so no two items share an instance.
      /// </summary>
      protected internal override CCM
      Uj() {
        draleRex.CCM item = new CPL();
        return item;
      }

    }

    /// <summary>
    /// Same pattern as CPV, but items must be CPM, and Uj creates CPM.
    /// </summary>
    internal sealed class
    CPU :
    CCn {

      public CPU()
        : base() {
        this.T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        for (int index = 0; index < this.w.H(); index++) {
          if (
          !(this.w.g(index) is
          draleRex.CPM)) {
            throw new
            CRg(222, "Type validation error in Extensions.");
          }
          ((CPM)this.w.g(index)).UO(content);
        }
        content.u(T);
        output.q(content.kI());
      }

      protected internal override CCM
      Uj() {
        draleRex.CCM item = new CPM();
        return item;
      }
    }

    /// <summary>
    /// Holds one name as text in G, with F set to the low four bits of the tag T; that number
    /// selects how G is turned into bytes and back.
    /// </summary>
    internal sealed class
    CPM :
    CCM {

      internal string G = "";
      internal int F = 0;

      public CPM()
        : base() {
        // Left at 160, T gives 160 & 15 = 0, which UO rejects with a throw, so T must be set to a
        // supported value before encoding.
        T = 160;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        // Here u(T) comes before the value is written, the reverse of the order in the sequence
        // classes.
        content.u(T);
        // F is refreshed from T on each encode; for example, T = 130 gives 130 & 15 = 2, the
        // string case.
        F = T & 15;
        switch (T & 15) {
          case 1:
          case 2:
          case 6:
            content.o(CRa.yb(G));
            break;
          case 7: {
              string[] parts = CRa.J(G, ".");
              if (parts.Length != 4) {
                throw new CRg(G + " not supported");
              }
              byte[] address = new byte[4];
              address[0] = (byte)(int.Parse(parts[0]) & 255);
              address[1] = (byte)(int.Parse(parts[1]) & 255);
              address[2] = (byte)(int.Parse(parts[2]) & 255);
              address[3] = (byte)(int.Parse(parts[3]) & 255);
              content.o(address);
            }
            break;
          default:
            throw new CRg("SubjectAltName:" + T + " not supported.");
        }
        output.q(content.kI());
      }

      /// <summary>
      /// Decoding reads one general name from the low four bits of its tag: 0 is parsed as an
      /// other-name structure, 1, 2 and 6 as strings, 7 as an octet string. Any other tag is not
      /// decoded, so the starting offset is returned.
      /// </summary>
      public override int
      fE(
        byte[] data,
        int offset) {
        // At or past the end of the data nothing is read, and the offset comes back unchanged.
        if (offset >= data.Length) {
          return offset;
        }
        int start = offset;
        CCM choice = null;
        // Only the low four bits select the case, so the class and constructed bits are dropped;
        // 130 (0x82) and 162 (0xA2) both select case 2.
        int tag = m(data, offset) & 15;
        F = tag;
        switch (tag) {
          case 0:
            choice = new CPP();
            break;
          case 1:
            choice = new CCa();
            break;
          case 2:
            choice = new CCa();
            break;
          case 6:
            choice = new CCa();
            break;
          case 7:
            choice = new CCD();
            break;
          default:
            return start;
        }
        // T is rebuilt as the number plus 128: a byte of 130 gives tag 2 and T = 130, while 160
        // gives tag 0 and T = 128.
        T = tag | 128;
        // The chosen element gets the raw tag byte, not the masked number, before its fE runs.
        choice.m(m(data, offset));
        offset = choice.fE(data, offset);
        // A failed element returns the starting offset, so the caller sees no bytes consumed.
        if (!choice.R) {
          return start;
        }
        // For tag 0 with the first identifier CPP recognises, G takes the nested bytes up to the
        // first zero byte or the end; for example, bytes 65, 66, 0, 67 give length 2.
        if (tag == 0 && ((CPP)choice).v.F.Equals("1.3.6.1.4.1.311.20.2.3")) {
          byte[] value = ((CPP)choice).M.J.I;
          int length;
          for (length = 0; length < value.Length && value[length] != 0; length++) {
          }
          G = CRa.PP(value, 0, length);
        }
        else if (tag == 7) {
          if (choice.I.Length != 4) {
            throw new CRg(446, "Error decoding.");
          }
          G = (choice.I[0] & 255) +
            "." +
            (choice.I[1] & 255) +
            "." +
            (choice.I[2] & 255) +
            "." +
            (choice.I[3] & 255);
        }
        else {
          // All remaining cases, including tag 0 with a different identifier, take G from choice.I
          // through CRa.ye.
          G = CRa.ye(choice.I);
        }
        this.Q = choice.Q;
        N = choice.N;
        offset = Y(data, offset);
        return offset;
      }
    }

    /// <summary>
    /// Sequence of an identifier v and an element M built with 160; the identifier read first
    /// decides which type M.V reads inside M.
    /// </summary>
    internal sealed class
    CPP :
    CCM {

      internal CCE v = new CCE();

      internal CMK M = new CMK(160);

      public CPP()
        : base() {
        T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        v.UO(content);
        M.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
      byte[] data,
      int offset) {
        offset = v.fE(
        data,
        offset);
        if (!v.R) {
          return offset;
        }
        draleRex.CRg s = null;
        // The first identifier reads M's content as a CCS and the second as a CCD; for any other
        // identifier, M is not read at all, and the method goes straight to Y.
        if (v.F.Equals("1.3.6.1.4.1.311.20.2.3")) {
          offset = M.V(data, offset, new draleRex.CCS());
          if (!M.R) {
            return offset;
          }
        }
        else
        if (v.F.Equals("1.3.6.1.4.1.311.25.1")) {
          offset = M.V(data, offset, new draleRex.CCD());
          if (!M.R) {
            return offset;
          }
        }
        else {
          s = new draleRex.CRg(224, "Unrecognized Content-Type object identifier " + v.F);
        }
        offset = Y(
        data,
        offset);
        return offset;
      }
    }

    internal sealed class
    CPQ :
    CCD
    {

      public CPQ()
        : base() {
      }
    }

    internal sealed class
    CPh :
    CUy
    {

      public CPh()
        : base() {
      }
    }

    /// <summary>
    /// Nine integer fields in order, L and V through w, then an optional list J of CPw items.
    /// </summary>
    internal sealed class
    CPJ :
    CCM {

      internal CUB L = new CUB();

      internal CCJ V = new CCJ();

      internal CCJ N = new CCJ();
      internal CCJ P = new CCJ();
      /// <summary>
      /// This field named T hides the inherited tag T, which is why the class uses base.T for its
      /// own tag.
      /// </summary>
      internal CCJ T = new CCJ();
    
      internal CCJ s = new CCJ();
      internal CCJ u = new CCJ();

      internal CCJ f = new CCJ();
      internal CCJ w = new CCJ();

      internal CPE J = new CPE();

      private bool otherPrimesChecked = false;

      public CPJ()
        : base() {
      base.T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        this.L.UO(
        content);
        this.V.UO(
        content);
        N.UO(
        content);
        P.UO(
        content);
        T.UO(
        content);
        s.UO(
        content);
        u.UO(
        content);
        f.UO(
        content);
        this.w.UO(
        content);
        // The extra-prime list is written only when present, under its SEQUENCE tag 48, after all
        // nine integers.
        if (J.b()) {
          this.J.m(48);
          J.UO(
          content);
        }
        content.u(base.T);
        output.q(content.kI());
      }

    protected internal override int
      fa(
      byte[] data,
      int offset) {
        offset = this.L.fE(
        data,
        offset);
        if (!this.L.R) {
          return offset;
        }
        offset = this.V.fE(data, offset);
        if (!this.V.R) {
          return offset;
        }
        offset = N.fE(data, offset);
        if (!N.R) {
          return offset;
        }
        offset = P.fE(data, offset);
        if (!P.R) {
          return offset;
        }
        offset = T.fE(data, offset);
        if (!T.R) {
          return offset;
        }
        offset = s.fE(data, offset);
        if (!s.R) {
          return offset;
        }
        offset = u.fE(data, offset);
        if (!u.R) {
          return offset;
        }
        offset = f.fE(data, offset);
        if (!f.R) {
          return offset;
        }
        offset = this.w.fE(data, offset);
        if (!this.w.R) {
          return offset;
        }
        // When the data ends right after w, Y still runs before returning, unlike the optional
        // checks in CMB and CPL, which return without it.
        if (!otherPrimesChecked) {
          if (offset >= data.Length) {
            return Y(data, offset);
          }
          CheckOtherPrimes(data, offset);
        }
        if (J.b()) {
          offset = J.fE(data, offset);
        }
        offset = Y(data, offset);
        return offset;
      }

    /// <summary>
    /// Only a byte equal to 48 marks J present; for any other byte, J.g is not called, so J keeps
    /// whatever state it already had.
    /// </summary>
    private void
    CheckOtherPrimes(byte[] data, int offset) {
        if (m(data, offset) == 48) {
          this.J.g(true);
        }
        otherPrimesChecked = true;
    }
    }

    /// <summary>
    /// List of CPw items under tag 48, with the same per-item type check and error code 222 as CPV.
    /// </summary>
    internal sealed class
    CPE :
    CCn {

      public CPE()
        : base() {
        this.T = 48;
      }

      public override void
      UO(
      CCy output) {
        CCy content = new CCy();
        for (int index = 0; index < this.w.H(); index++) {
          if (
            !(
              this.w.g(index) is
          draleRex.CPw)) {
            throw new
            CRg(222, "Type validation error in OtherPrimeInfos.");
          }
          ((CUR)this.w.g(index)).UO(content);
        }
        content.u(T);
        output.q(content.kI());
      }

      protected internal override CCM
      Uj() {
        draleRex.CCM item = new CPw();
        return item;
      }
    }

    /// <summary>
    /// Three CCh fields in order; reading stops at the first one whose R is false.
    /// </summary>
    internal sealed class
    CPw :
    CCM {

      internal CCh I = new CCh();

      internal CCh n = new CCh();

      internal CCh Q = new CCh();


      public CPw()
        : base() {
        this.T = 48;
      }

      public override void
      UO(
        CCy output) {
        CCy content = new CCy();
        I.UO(content);
        n.UO(content);
        this.Q.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
        byte[] data,
        int offset) {
        offset = I.fE(
        data,
        offset);
        if (!I.R) {
          return offset;
        }
        offset = n.fE(
        data,
        offset);
        if (!n.R) {
          return offset;
        }
        offset = this.Q.fE(
        data,
        offset);
        if (!this.Q.R) {
          return offset;
        }

        offset = Y(
        data,
        offset);
        return offset;
      }
    }

    /// <summary>
    /// Adds no members; it behaves as CCJ.
    /// </summary>
    internal sealed class
    CPD :
    CCJ
    {
      public CPD()
        : base() {
      }
    }

    /// <summary>
    /// Two CCJ fields, M then V, under tag 48.
    /// </summary>
    internal sealed class
    CPa :
    CCM {

      internal CCJ M = new CCJ();

      internal CCJ V = new CCJ();

      public CPa()
        : base() {
        T = 48;
      }

      public override void
      UO(
          CCy output) {
        CCy content = new CCy();
        M.UO(content);
        V.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
          byte[] data,
          int offset) {
        offset = M.fE(
          data,
          offset);
        if (!M.R) {
          return offset;
        }
        offset = V.fE(
          data,
          offset);
        if (!V.R) {
          return offset;
        }
        offset = Y(
          data,
          offset);
        return offset;
      }
    }
    /// <summary>
    /// Three CCJ fields, E, g and F, in that order under tag 48.
    /// </summary>
    internal sealed class
    CPS :
    CCM {

      internal CCJ E = new CCJ();

      internal CCJ g = new CCJ();

      internal CCJ F = new CCJ();

      public CPS()
        : base() {
        T = 48;
      }

      public override void
      UO(
          CCy output) {
        CCy content = new CCy();
        this.E.UO(content);
        this.g.UO(content);
        this.F.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
          byte[] data,
          int offset) {
        offset = this.E.fE(
              data,
              offset);
        if (!this.E.R) {
          return offset;
        }
        offset = this.g.fE(
              data,
              offset);
        if (!this.g.R) {
          return offset;
        }
        offset = this.F.fE(
              data,
              offset);
        if (!this.F.R) {
          return offset;
        }
        offset = Y(
              data,
              offset);
        return offset;
      }
    }

    /// <summary>
    /// Both constructors forward to CCg, and the second passes data on unchanged.
    /// </summary>
    internal sealed class
    CPg :
    CCg
    {

      public CPg()
        : base() { }
      public CPg(byte[] data)
        : base(data) { }
    }

    /// <summary>
    /// Two CCJ fields, e then y, under tag 48.
    /// </summary>
    internal sealed class
    CPn :
    CCM {

      internal CCJ e = new CCJ();

      internal CCJ y = new CCJ();

      public CPn()
        : base() {
        T = 48;
      }

      public override void
      UO(
          CCy output) {
        CCy content = new CCy();
        e.UO(content);
        y.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
          byte[] data,
          int offset) {
        offset = e.fE(
          data,
          offset);
        if (!e.R) {
          return offset;
        }
        offset = y.fE(
          data,
          offset);
        if (!y.R) {
          return offset;
        }
        offset = Y(
          data,
          offset);
        return offset;
      }
    }

    /// <summary>
    /// Sequence of a CPo, a CUy and a CCg; the CPo is the nested four-field sequence declared next.
    /// </summary>
    internal sealed class
    CPy :
    CCM {

      internal CPo E = new CPo();

      internal CUy S = new CUy();

      internal CCg x = new CCg();

      public CPy()
        : base() {
          this.T = 48;
      }

      public override void
      UO(
          CCy output) {
        CCy content = new CCy();
        this.E.UO(content);
        this.S.UO(content);
        this.x.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
      fa(
          byte[] data,
          int offset) {
        offset = this.E.fE(
              data,
              offset);
        if (!this.E.R) {
          return offset;
        }
        offset = this.S.fE(
              data,
              offset);
        if (!this.S.R) {
          return offset;
        }
        offset = this.x.fE(
              data,
              offset);
        if (!this.x.R) {
          return offset;
        }
        offset = Y(
              data,
              offset);
        return offset;
      }
    }

    /// <summary>
    /// Four required fields N, h, cqg and B; B's tag is set to 160 in the constructor, and a failed
    /// B stops reading before Y.
    /// </summary>
    internal sealed class
    CPo :
    CCM {

      internal CUB N = new CUB();

      internal CUS h = new CUS();

      internal CMP cqg = new CMP();

      internal CUw B = new CUw();

      public CPo()
        : base() {
          T = 48;
          B.T = 160;
        }

      public override void
      UO(
          CCy output) {
        CCy content = new CCy();
        N.UO(content);
        h.UO(content);
        cqg.UO(content);
        B.UO(content);
        content.u(T);
        output.q(content.kI());
      }

      protected internal override int
        fa(
        byte[] data,
        int offset) {

        offset = N.fE(
            data,
            offset);
        if (
          !N.R) {
          return offset;
        }

        offset = h.fE(
          data,
          offset);
        if (
          !h.R) {
          return offset;
        }

        offset = cqg.fE(
          data,
          offset);
        if (
          !cqg.R) {
          return offset;
        }

        offset = this.B.fE(
            data,
            offset);
        if (
          !this.B.R) {
          return offset;
        }
        offset = Y(
          data,
          offset);
        return offset;
    }
   }
}
