#pragma warning disable 1591

namespace fendavel {
using System;

using System.ComponentModel;

/// <summary>
/// Adapter around an Mcf component. LJ and Lc pass their arguments on to the Gvl listener, and C
/// reads settings through Ku.
/// </summary>
internal class GvZ : MoY, Moi, System.IDisposable {

  /// <summary>
  /// With no listener, every relay method in this instance does nothing, and the component gets
  /// this adapter as its sender.
  /// </summary>
  public GvZ() : this(null)
  {
  }

  public GvZ(Gvl handler) : this(handler, null)
  {
  }

  /// <summary>
  /// Null if creation failed or after Dispose. None of the members below check it for null, so they
  /// must not be called in either state.
  /// </summary>
  private Mcf component = null;
  /// <summary>
  /// Set once in the constructor and never replaced. If it is null, the relay methods just return.
  /// </summary>
  private Gvl listener = null;

  /// <summary>
  /// The two shorter constructors chain into this one with null for the missing arguments.
  /// </summary>
  public GvZ(Gvl handler, object sender) {
    listener = handler;
    // An MhD from creation or from any setter ends this block early and is swallowed. Setters
    // after the one that failed keep whatever value the component had, and if creation failed,
    // component stays null.
    try {
    // A null sender is replaced by this adapter, so the component always gets a non-null sender.
    component = new Mcf(this, (sender == null) ? this : sender);
    // Starting values: R and G are 0, the strings are empty, the three byte setters get
    // zero-length arrays rather than null, and Y and p are false.
    component.R(0);
    component.s("");
    component.a(new byte[0]);
    component.U(new byte[0]);
    component.k(new byte[0]);
    component.n("");
    component.i("");
    component.Y(false);
    component.G(0);
    component.p(false);
    } catch (MhD e) { }
  }

  /// <summary>
  /// The null check and the reset to null make a second call do nothing, instead of disposing the
  /// component twice.
  /// </summary>
  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Returns whatever Ku gives for the named setting. Only MhD is turned into Gfo, with the
  /// original as its argument; any other exception reaches the caller unchanged.
  /// </summary>
  public string C(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Arguments reach listener.P in the same order, so here the int code comes before the string.
  /// </summary>
  public virtual void LJ(int first, string second) {
    if (listener != null) listener.P(first, second);
  }

  public virtual void Lc(long first, int second) {
    if (listener != null) listener.E(first, second);
  }

}

/// <summary>
/// Adapter around an EBk component. It has five callback relays to a Gat listener and a settings
/// lookup through R.
/// </summary>
internal class GaU : MRZ, System.IDisposable {

  public GaU() : this(null)
  {
  }

  public GaU(Gat handler) : this(handler, null)
  {
  }

  private EBk component = null;
  private Gat listener = null;

  /// <summary>
  /// Same construction flow as the other adapters: store the listener, create the component with
  /// this adapter or the given sender, then write the defaults.
  /// </summary>
  public GaU(Gat handler, object sender) {
    listener = handler;
    try {
    component = new EBk(this, (sender == null) ? this : sender);
    // Only two starting values here: j is 0 and Ky is 60.
    component.j(0);
    component.Ky(60);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string R(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void oy(int first, string second) {
    if (listener != null) listener.P(first, second);
  }

  public virtual void gL(int first, string second, string third) {
    if (listener != null) listener.g(first, second, third);
  }

  /// <summary>
  /// Positional relay: the int in third position stays third on listener.V, and the bool stays
  /// last.
  /// </summary>
  public virtual void ut(int first, string second, int third, string fourth, bool fifth) {
    if (listener != null) listener.V(first, second, third, fourth, fifth);
  }

  /// <summary>
  /// Arrays are passed as the same references, so the listener sees the very byte and bool arrays
  /// the caller supplied.
  /// </summary>
  public virtual void E(string first, int second, byte[] third, string fourth, string fifth, string sixth, bool[] seventh) {
    if (listener != null) listener.t(first, second, third, fourth, fifth, sixth, seventh);
  }

  public virtual void gI(string first, int second, string third) {
    if (listener != null) listener.O(first, second, third);
  }

}

/// <summary>
/// Adapter around an EEi component for a Gak listener. Besides the callbacks, it can send values
/// into the component through Kc, using either form of EcB.
/// </summary>
internal class GaR : ERo, RcY, kt, System.IDisposable {

  public GaR() : this(null)
  {
  }

  public GaR(Gak handler) : this(handler, null)
  {
  }

  private EEi component = null;
  private Gak listener = null;

  public GaR(Gak handler, object sender) {
    listener = handler;
    try {
    // The starting values here match the ones GsU writes into its EEY: empty rd and a, Y and WX at
    // 0, l false, and Ky 60.
    component = new EEi(this, (sender == null) ? this : sender);
    component.rd("");
    component.Y(0);
    component.a("");
    component.l(false);
    component.WX(0);
    component.Ky(60);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Wraps the single string in an EcB and hands it to Kc. An MhD from Kc comes back out as Gfo.
  /// </summary>
  public void p(string value) {
    try {
      component.Kc(new EcB(value));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// The four-part EcB takes the int first and then the three strings, in the order received.
  /// </summary>
  public void B(int first, string second, string third, string fourth) {
    try {
      component.Kc(new EcB(first, second, third, fourth));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public string R(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Takes a single int and forwards it to listener.t. The name t is also used on the listener for
  /// other argument lists, such as the ten-argument call below.
  /// </summary>
  public virtual void h(int first) {
    if (listener != null) listener.t(first);
  }

  public virtual void J(int first, string second) {
    if (listener != null) listener.J(first, second);
  }

  public virtual void XN(int first, int second, bool[] third) {
    if (listener != null) listener.O(first, second, third);
  }

  public virtual void hg(string first, string second) {
    if (listener != null) listener.p(first, second);
  }

  public virtual void XM(int first, string second, string third) {
    if (listener != null) listener.C(first, second, third);
  }

  public virtual void MI(int first, long second, long third, int fourth) {
    if (listener != null) listener.g(first, second, third, fourth);
  }

  /// <summary>
  /// One of two u overloads. This ten-argument form goes to listener.t, while the four-argument
  /// form further down goes to listener.O. The compiler picks the overload from the argument list.
  /// </summary>
  public virtual void u(string first, string second, string third, int fourth, string fifth, long sixth, int seventh, string eighth, string ninth, bool tenth) {
    if (listener != null) listener.t(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth, tenth);
  }

  public virtual void g(string first, string second, string third, string fourth, int fifth, int sixth, string seventh) {
    if (listener != null) listener.G(first, second, third, fourth, fifth, sixth, seventh);
  }

  /// <summary>
  /// The bool array in last position is forwarded as the same reference, not a copy.
  /// </summary>
  public virtual void W(byte[] first, string second, string third, string fourth, bool[] fifth) {
    if (listener != null) listener.t(first, second, third, fourth, fifth);
  }

  public virtual void F(string first) {
    if (listener != null) listener.U(first);
  }

  public virtual void E(int first) {
    if (listener != null) listener.k(first);
  }

  /// <summary>
  /// The four-argument u overload: int, long, int and a byte array, passed to listener.O in that
  /// order.
  /// </summary>
  public virtual void u(int first, long second, int third, byte[] fourth) {
    if (listener != null) listener.O(first, second, third, fourth);
  }

}

/// <summary>
/// Adapter around an Mcv component. Its only relays are Lh and LE, which go to listener.d and
/// listener.Y.
/// </summary>
internal class GaM : Moq, System.IDisposable {

  public GaM() : this(null)
  {
  }

  public GaM(GaE handler) : this(handler, null)
  {
  }

  private Mcv component = null;
  private GaE listener = null;

  public GaM(GaE handler, object sender) {
    listener = handler;
    try {
    component = new Mcv(this, (sender == null) ? this : sender);
    // q starts at 2. The other starting values are zero-length arrays for G, B and n, an empty
    // string for k, and false for e.
    component.q(2);
    component.G(new byte[0]);
    component.B(new byte[0]);
    component.k("");
    component.n(new byte[0]);
    component.e(false);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Same lookup as the other adapters: Ku does the work, and MhD becomes Gfo.
  /// </summary>
  public string R(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void Lh(int first, string second) {
    if (listener != null) listener.d(first, second);
  }

  /// <summary>
  /// The long comes first and the int second, the reverse of the order Lh uses.
  /// </summary>
  public virtual void LE(long first, int second) {
    if (listener != null) listener.Y(first, second);
  }

}

/// <summary>
/// Adapter around an Mcs component. It writes fifteen starting values and relays two callbacks to a
/// GaG listener.
/// </summary>
internal class GaW : MoJ, System.IDisposable {

  public GaW() : this(null)
  {
  }

  public GaW(GaG handler) : this(handler, null)
  {
  }

  private Mcs component = null;
  private GaG listener = null;

  public GaW(GaG handler, object sender) {
    listener = handler;
    try {
    component = new Mcs(this, (sender == null) ? this : sender);
    // The integer starting values are OO at 1, Y at 0, and i, a and j at 2. The three flags start
    // false.
    component.OO(1);
    component.Y(0);
    component.i(2);
    component.OV(false);
    component.C(new byte[0]);
    component.O(new byte[0]);
    component.a(2);
    component.q("");
    component.D(new byte[0]);
    component.x(new byte[0]);
    // U is the only string setter here given non-empty text. q and n start empty.
    component.U("KDF2");
    component.j(2);
    component.n("");
    component.T(false);
    component.Og(false);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Named e on this adapter. Each adapter's lookup method has its own name, but they all wrap Ku
  /// in the same way.
  /// </summary>
  public string e(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void Lo(int first, string second) {
    if (listener != null) listener.Q(first, second);
  }

  public virtual void LA(long first, int second) {
    if (listener != null) listener.a(first, second);
  }

}

/// <summary>
/// Adapter around a Man component. It implements MYs and MYa and relays twelve callbacks to a Gah
/// listener. GaY uses the same callback names, but they reach different listener methods.
/// </summary>
internal class Gaf : MYs, MYa, System.IDisposable {

  public Gaf() : this(null)
  {
  }

  public Gaf(Gah handler) : this(handler, null)
  {
  }

  private Man component = null;
  private Gah listener = null;

  public Gaf(Gah handler, object sender) {
    listener = handler;
    try {
    // T and O start at 0, and q and i start as empty strings.
    component = new Man(this, (sender == null) ? this : sender);
    component.T(0);
    component.q("");
    component.O(0);
    component.i("");
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string p(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void XA(string first, string second, int third, string fourth) {
    if (listener != null) listener.B(first, second, third, fourth);
  }

  public virtual void Jh(string first, string second, string third) {
    if (listener != null) listener.k(first, second, third);
  }

  /// <summary>
  /// Takes no arguments and only signals listener.d. Like every relay, it returns quietly when
  /// there is no listener.
  /// </summary>
  public virtual void uXh() {
    if (listener != null) listener.d();
  }

  public virtual void Xo(string first, string second, int third, string fourth) {
    if (listener != null) listener.M(first, second, third, fourth);
  }

  public virtual void dg(int first, string second) {
    if (listener != null) listener.C(first, second);
  }

  public virtual void dF(string first, string second) {
    if (listener != null) listener.y(first, second);
  }

  public virtual void XP(string first, string second, string third, string fourth) {
    if (listener != null) listener.S(first, second, third, fourth);
  }

  public virtual void Jc(string first, string second, string third) {
    if (listener != null) listener.W(first, second, third);
  }

  public virtual void JJ(string first, string second, string third) {
    if (listener != null) listener.h(first, second, third);
  }

  public virtual void uyQ(string first) {
    if (listener != null) listener.O(first);
  }

  public virtual void XE(string first, string second, string third, string fourth) {
    if (listener != null) listener.G(first, second, third, fourth);
  }

  /// <summary>
  /// The eight arguments are passed straight through to listener.P, with ints in first, third and
  /// eighth position.
  /// </summary>
  public virtual void M(int first, string second, int third, string fourth, string fifth, string sixth, string seventh, int eighth) {
    if (listener != null) listener.P(first, second, third, fourth, fifth, sixth, seventh, eighth);
  }

}

/// <summary>
/// Adapter around a MaZ component for a Gav listener. Its callback set is the same shape as Gaf's,
/// under different method names.
/// </summary>
internal class Gaa : MYp, MYi, System.IDisposable {

  /// <summary>
  /// A static field, so one array reference is shared by every Gaa instance. Neither the
  /// constructor nor Dispose touches it.
  /// </summary>
  internal static byte[] A;

  public Gaa() : this(null)
  {
  }

  public Gaa(Gav handler) : this(handler, null)
  {
  }

  private MaZ component = null;
  private Gav listener = null;

  public Gaa(Gav handler, object sender) {
    listener = handler;
    try {
    component = new MaZ(this, (sender == null) ? this : sender);
    // Only three starting values: w and U are false, and O is 0.
    component.w(false);
    component.O(0);
    component.U(false);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string O(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void XI(string first, string second, int third, string fourth) {
    if (listener != null) listener.q(first, second, third, fourth);
  }

  public virtual void JA(string first, string second, string third) {
    if (listener != null) listener.V(first, second, third);
  }

  /// <summary>
  /// The argument-free callback here relays to listener.Q.
  /// </summary>
  public virtual void uXE() {
    if (listener != null) listener.Q();
  }

  public virtual void XL(string first, string second, int third, string fourth) {
    if (listener != null) listener.S(first, second, third, fourth);
  }

  public virtual void dJ(int first, string second) {
    if (listener != null) listener.y(first, second);
  }

  public virtual void dc(string first, string second) {
    if (listener != null) listener.K(first, second);
  }

  public virtual void XS(string first, string second, string third, string fourth) {
    if (listener != null) listener.T(first, second, third, fourth);
  }

  /// <summary>
  /// Goes to the three-string listener.y. dJ above also calls a listener.y, but with an int and a
  /// string, so the two reach different overloads.
  /// </summary>
  public virtual void Jo(string first, string second, string third) {
    if (listener != null) listener.y(first, second, third);
  }

  public virtual void JE(string first, string second, string third) {
    if (listener != null) listener.M(first, second, third);
  }

  public virtual void uyK(string first) {
    if (listener != null) listener.C(first);
  }

  public virtual void Xd(string first, string second, string third, string fourth) {
    if (listener != null) listener.j(first, second, third, fourth);
  }

  public virtual void N(int first, string second, int third, string fourth, string fifth, string sixth, string seventh, int eighth) {
    if (listener != null) listener.Y(first, second, third, fourth, fifth, sixth, seventh, eighth);
  }

}

/// <summary>
/// Adapter around an MsU component. It relays three callbacks, including a raw byte-array one, to a
/// Gas listener.
/// </summary>
internal class Gai : MYY, Max, System.IDisposable {

  public Gai() : this(null)
  {
  }

  public Gai(Gas handler) : this(handler, null)
  {
  }

  private MsU component = null;
  private Gas listener = null;

  public Gai(Gas handler, object sender) {
    listener = handler;
    try {
    component = new MsU(this, (sender == null) ? this : sender);
    // l and O start at 0, and e starts as an empty string.
    component.l(0);
    component.e("");
    component.O(0);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string e(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void J(int first, string second) {
    if (listener != null) listener.g(first, second);
  }

  /// <summary>
  /// Passes the byte array reference unchanged to listener.I. The seven-argument d below also calls
  /// a listener.I, through a different overload.
  /// </summary>
  public virtual void uNP(byte[] first) {
    if (listener != null) listener.I(first);
  }

  public virtual void d(int first, string second, int third, string fourth, string fifth, string sixth, int seventh) {
    if (listener != null) listener.I(first, second, third, fourth, fifth, sixth, seventh);
  }

}

/// <summary>
/// Adapter around a MaD component that implements only MYa. It uses the same callback names as Gaf,
/// but relays them to Gap listener methods with other names.
/// </summary>
internal class GaY : MYa, System.IDisposable {

  public GaY() : this(null)
  {
  }

  public GaY(Gap handler) : this(handler, null)
  {
  }

  private MaD component = null;
  private Gap listener = null;

  public GaY(Gap handler, object sender) {
    listener = handler;
    try {
    component = new MaD(this, (sender == null) ? this : sender);
    // Same starting values as Gaf, plus uMZ set to 0 right after T.
    component.T(0);
    component.uMZ(0);
    component.q("");
    component.O(0);
    component.i("");
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string B(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void XA(string first, string second, int third, string fourth) {
    if (listener != null) listener.O(first, second, third, fourth);
  }

  public virtual void Jh(string first, string second, string third) {
    if (listener != null) listener.l(first, second, third);
  }

  public virtual void uXh() {
    if (listener != null) listener.C();
  }

  public virtual void Xo(string first, string second, int third, string fourth) {
    if (listener != null) listener.w(first, second, third, fourth);
  }

  public virtual void dg(int first, string second) {
    if (listener != null) listener.W(first, second);
  }

  /// <summary>
  /// dF and uyQ both call a listener method named b, one with two strings and one with a single
  /// string.
  /// </summary>
  public virtual void dF(string first, string second) {
    if (listener != null) listener.b(first, second);
  }

  public virtual void XP(string first, string second, string third, string fourth) {
    if (listener != null) listener.F(first, second, third, fourth);
  }

  public virtual void Jc(string first, string second, string third) {
    if (listener != null) listener.c(first, second, third);
  }

  public virtual void JJ(string first, string second, string third) {
    if (listener != null) listener.U(first, second, third);
  }

  public virtual void uyQ(string first) {
    if (listener != null) listener.b(first);
  }

  public virtual void XE(string first, string second, string third, string fourth) {
    if (listener != null) listener.A(first, second, third, fourth);
  }

  public virtual void M(int first, string second, int third, string fourth, string fifth, string sixth, string seventh, int eighth) {
    if (listener != null) listener.h(first, second, third, fourth, fifth, sixth, seventh, eighth);
  }

}

/// <summary>
/// Adapter around an Mcp component. Besides a callback and a lookup, it exposes two integer
/// setters, a byte-array getter and an action method.
/// </summary>
internal class GaJ : Moc, System.IDisposable {

  public GaJ() : this(null)
  {
  }

  public GaJ(Gaq handler) : this(handler, null)
  {
  }

  private Mcp component = null;
  private Gaq listener = null;

  public GaJ(Gaq handler, object sender) {
    listener = handler;
    try {
    component = new Mcp(this, (sender == null) ? this : sender);
    // Starting values: k is 0, B is 100, R is 0, C is 16, and T is a zero-length array.
    component.k(0);
    component.B(100);
    component.R(0);
    component.C(16);
    component.T(new byte[0]);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Writes k, replacing the 0 the constructor set. An MhD raised by the component for the value
  /// comes back as Gfo.
  /// </summary>
  public void B(int value) {
    try {
      component.k(value);

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Reads U from the component and returns that array reference as is. This method has no catch,
  /// so an MhD from U reaches the caller untranslated.
  /// </summary>
  public byte[] q() {
    byte[] result = component.U();
    return result;
  }

  /// <summary>
  /// Writes C, replacing the starting value of 16. Failures come back as Gfo.
  /// </summary>
  public void G(int value) {
    try {
      component.C(value);

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Overloads the argument-free q: given a setting name, it returns text from Ku instead of the
  /// byte array from U.
  /// </summary>
  public string q(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Calls the component's l with no arguments and wraps any MhD in Gfo.
  /// </summary>
  public void T() {
    try {
      component.l();

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void LP(int first, string second) {
    if (listener != null) listener.j(first, second);
  }

}

/// <summary>
/// Adapter around an EBp component that implements MEt and kt. It can send EcB values through Kc,
/// and its nine callbacks go to a Gac listener.
/// </summary>
internal class Gao : MEt, kt, System.IDisposable {

  public Gao() : this(null)
  {
  }

  public Gao(Gac handler) : this(handler, null)
  {
  }

  private EBp component = null;
  private Gac listener = null;

  public Gao(Gac handler, object sender) {
    listener = handler;
    try {
    component = new EBp(this, (sender == null) ? this : sender);
    component.WH("");
    component.ry("");
    component.R(false);
    // WB is the only flag here that starts true. R starts false.
    component.WB(true);
    component.WX("");
    component.WC("");
    component.KL("");
    component.WL("");
    // WX was already set to an empty string above. This call passes 0, so it uses the int overload
    // of WX.
    component.WX(0);
    // Wu starts at 3, Ky at 60 and WD at 0. The other strings, WN among them, start empty.
    component.Wu(3);
    component.Ky(60);
    component.WD(0);
    component.WN("");
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public void e(string value) {
    try {
      component.Kc(new EcB(value));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Same four-part EcB construction as in GaR and GsU: int first, then three strings, handed to
  /// Kc.
  /// </summary>
  public void k(int first, string second, string third, string fourth) {
    try {
      component.Kc(new EcB(first, second, third, fourth));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public string f(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// One of two u overloads. This (string, int, string) form goes to listener.I, and the (int,
  /// long, int, byte[]) form at the end goes to listener.x.
  /// </summary>
  public virtual void u(string first, int second, string third) {
    if (listener != null) listener.I(first, second, third);
  }

  public virtual void ub(string first, string second, bool third, long fourth, string fifth) {
    if (listener != null) listener.V(first, second, third, fourth, fifth);
  }

  public virtual void h(int first) {
    if (listener != null) listener.F(first);
  }

  public virtual void J(int first, string second) {
    if (listener != null) listener.N(first, second);
  }

  public virtual void hS(int first, string second) {
    if (listener != null) listener.h(first, second);
  }

  public virtual void W(byte[] first, string second, string third, string fourth, bool[] fifth) {
    if (listener != null) listener.R(first, second, third, fourth, fifth);
  }

  public virtual void F(string first) {
    if (listener != null) listener.S(first);
  }

  public virtual void E(int first) {
    if (listener != null) listener.M(first);
  }

  public virtual void u(int first, long second, int third, byte[] fourth) {
    if (listener != null) listener.x(first, second, third, fourth);
  }

}

/// <summary>
/// Adapter around an EBl component that implements MEU and kW. It has the largest set of callback
/// relays in the file, many of which carry parallel string and int arrays to a GaB listener.
/// </summary>
internal class GaD : MEU, kW, System.IDisposable {

  public GaD() : this(null)
  {
  }

  public GaD(GaB handler) : this(handler, null)
  {
  }

  private EBl component = null;
  private GaB listener = null;

  public GaD(GaB handler, object sender) {
    listener = handler;
    try {
    component = new EBl(this, (sender == null) ? this : sender);
    // bS starts at 0, Kd at 21, Kh false and Wu at 3.
    component.bS(0);
    component.Kd(21);
    component.Kh(false);
    component.Wu(3);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string m(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// The string array is passed as the same reference.
  /// </summary>
  public virtual void NZ(string first, string second, string third, string[] fourth) {
    if (listener != null) listener.Y(first, second, third, fourth);
  }

  public virtual void uWF(string first) {
    if (listener != null) listener.g(first);
  }

  public virtual void gK(string first, int second, bool[] third) {
    if (listener != null) listener.f(first, second, third);
  }

  public virtual void S(string first, string second, string third, bool fourth, int[] fifth, string[] sixth) {
    if (listener != null) listener.U(first, second, third, fourth, fifth, sixth);
  }

  public virtual void uV(string first, string second, bool third, int[] fourth, string[] fifth) {
    if (listener != null) listener.v(first, second, third, fourth, fifth);
  }

  /// <summary>
  /// One of two W overloads. This eight-argument form goes to listener.m, and the seven-argument
  /// form further down goes to listener.V.
  /// </summary>
  public virtual void W(string first, string second, string third, bool fourth, string[] fifth, string[] sixth, int[] seventh, string[] eighth) {
    if (listener != null) listener.m(first, second, third, fourth, fifth, sixth, seventh, eighth);
  }

  public virtual void uZ(string first, string second, bool third, int[] fourth, string[] fifth) {
    if (listener != null) listener.F(first, second, third, fourth, fifth);
  }

  public virtual void uWJ(string first) {
    if (listener != null) listener.O(first);
  }

  public virtual void MM(string first, string second, int third, int fourth, string fifth) {
    if (listener != null) listener.H(first, second, third, fourth, fifth);
  }

  public virtual void gS(string first, int second, string third) {
    if (listener != null) listener.p(first, second, third);
  }

  public virtual void MW(string first, string second, bool third, int[] fourth, string[] fifth) {
    if (listener != null) listener.Y(first, second, third, fourth, fifth);
  }

  public virtual void o(string first, string second, long third, bool fourth, string[] fifth, int[] sixth, string[] seventh) {
    if (listener != null) listener.D(first, second, third, fourth, fifth, sixth, seventh);
  }

  /// <summary>
  /// K and Q take identical argument lists but relay to different listener methods, L and o.
  /// </summary>
  public virtual void K(string first, string second, bool third, string[] fourth, int[] fifth, string[] sixth) {
    if (listener != null) listener.L(first, second, third, fourth, fifth, sixth);
  }

  public virtual void Q(string first, string second, bool third, string[] fourth, int[] fifth, string[] sixth) {
    if (listener != null) listener.o(first, second, third, fourth, fifth, sixth);
  }

  public virtual void r(string first, string second, string third, bool fourth, int[] fifth, string[] sixth) {
    if (listener != null) listener.p(first, second, third, fourth, fifth, sixth);
  }

  /// <summary>
  /// Nine arguments with three bools in a row. The order must match listener.N exactly, because
  /// swapping two bools would still compile.
  /// </summary>
  public virtual void M(string first, string second, long third, bool fourth, bool fifth, bool sixth, string[] seventh, int[] eighth, string[] ninth) {
    if (listener != null) listener.N(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth);
  }

  public virtual void NV(string first, int second, string third, string fourth) {
    if (listener != null) listener.o(first, second, third, fourth);
  }

  public virtual void gQ(string first, int second, string third) {
    if (listener != null) listener.v(first, second, third);
  }

  /// <summary>
  /// The six-argument u goes to listener.H. The eight-argument u near the end goes to listener.S.
  /// </summary>
  public virtual void u(string first, byte[] second, string third, string fourth, string fifth, bool[] sixth) {
    if (listener != null) listener.H(first, second, third, fourth, fifth, sixth);
  }

  public virtual void W(string first, string second, string third, int[] fourth, string[] fifth, string[] sixth, string[] seventh) {
    if (listener != null) listener.V(first, second, third, fourth, fifth, sixth, seventh);
  }

  public virtual void E(string first, string second) {
    if (listener != null) listener.J(first, second);
  }

  public virtual void gr(string first, string second, int third) {
    if (listener != null) listener.d(first, second, third);
  }

  /// <summary>
  /// A byte array arrives last, after an int and a long, and goes to listener.Q in the same order.
  /// </summary>
  public virtual void Mu(string first, string second, int third, long fourth, byte[] fifth) {
    if (listener != null) listener.Q(first, second, third, fourth, fifth);
  }

  public virtual void u(string first, string second, int third, string fourth, string fifth, string[] sixth, string[] seventh, bool[] eighth) {
    if (listener != null) listener.S(first, second, third, fourth, fifth, sixth, seventh, eighth);
  }

}

/// <summary>
/// Adapter around an MsJ component that relays two callbacks to a Gan listener.
/// </summary>
internal class Gax : MYq, System.IDisposable {

  public Gax() : this(null)
  {
  }

  public Gax(Gan handler) : this(handler, null)
  {
  }

  private MsJ component = null;
  private Gan listener = null;

  public Gax(Gan handler, object sender) {
    listener = handler;
    try {
    component = new MsJ(this, (sender == null) ? this : sender);
    // Every string starts empty except s, which is set to the text ok. v and f start as
    // zero-length arrays.
    component.C("");
    component.v(new byte[0]);
    component.w("");
    component.m("");
    component.s("ok");
    component.f(new byte[0]);
    component.G("");
    component.n("");
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public string C(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void dh(int first, string second) {
    if (listener != null) listener.C(first, second);
  }

  /// <summary>
  /// Forwards the string and the byte array reference to listener.n.
  /// </summary>
  public virtual void dE(string first, byte[] second) {
    if (listener != null) listener.n(first, second);
  }

}

/// <summary>
/// Adapter around an Msc component that implements MYJ and kt. It has Kc value input, a settings
/// lookup, and eleven callback relays to a Gal listener.
/// </summary>
internal class GaZ : MYJ, kt, System.IDisposable {

  public GaZ() : this(null)
  {
  }

  public GaZ(Gal handler) : this(handler, null)
  {
  }

  private Msc component = null;
  private Gal listener = null;

  public GaZ(Gal handler, object sender) {
    listener = handler;
    try {
    // Sixteen starting values, several of them fixed text literals: i, k, O and Hf get non-empty
    // strings, and the rest start empty. DC and DD start as zero-length arrays, e and U are false,
    // WX is 0 and Ky is 60.
    component = new Msc(this, (sender == null) ? this : sender);
    component.R("");
    component.w("");
    component.e(false);
    component.i("1.6");
    component.x("");
    component.DC(new byte[0]);
    component.k("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5");
    component.H("");
    component.O("gisb-acknowledgement-receipt");
    component.DD(new byte[0]);
    component.U(false);
    component.WX(0);
    component.G("");
    component.Ky(60);
    component.Mf("");
    component.Hf("IPWorks EDI GISBSender Component - www.nsoftware.com");
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  /// <summary>
  /// Single-string EcB sent through Kc, with MhD turned into Gfo.
  /// </summary>
  public void Y(string value) {
    try {
      component.Kc(new EcB(value));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public void U(int first, string second, string third, string fourth) {
    try {
      component.Kc(new EcB(first, second, third, fourth));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public string G(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// The @ prefix lets the C# keyword do serve as a method name.
  /// </summary>
  public virtual void @do(int first, string second) {
    if (listener != null) listener.h(first, second);
  }

  public virtual void dA(int first, string second) {
    if (listener != null) listener.M(first, second);
  }

  /// <summary>
  /// uyr and dA both call a listener method named M, one with a single int and one with an int and
  /// a string.
  /// </summary>
  public virtual void uyr(int first) {
    if (listener != null) listener.M(first);
  }

  public virtual void dP(int first, string second) {
    if (listener != null) listener.a(first, second);
  }

  public virtual void dd(string first, string second) {
    if (listener != null) listener.V(first, second);
  }

  public virtual void dL(string first, byte[] second) {
    if (listener != null) listener.U(first, second);
  }

  public virtual void uX(string first, string second, string third, string fourth, string fifth, bool sixth) {
    if (listener != null) listener.A(first, second, third, fourth, fifth, sixth);
  }

  public virtual void W(byte[] first, string second, string third, string fourth, bool[] fifth) {
    if (listener != null) listener.I(first, second, third, fourth, fifth);
  }

  public virtual void F(string first) {
    if (listener != null) listener.o(first);
  }

  /// <summary>
  /// Passes the int to the single-argument listener.A. The six-argument uX above also calls
  /// listener.A, through another overload.
  /// </summary>
  public virtual void uyt(int first) {
    if (listener != null) listener.A(first);
  }

  public virtual void XQ(int first, long second, int third, byte[] fourth) {
    if (listener != null) listener.G(first, second, third, fourth);
  }

}

/// <summary>
/// Adapter around an EEY component that implements ERD, RcY and kt. It has the same starting values
/// and Kc input as GaR, but its callback list is longer.
/// </summary>
internal class GsU : ERD, RcY, kt, System.IDisposable {

  public GsU() : this(null)
  {
  }

  public GsU(Gst handler) : this(handler, null)
  {
  }

  private EEY component = null;
  private Gst listener = null;

  public GsU(Gst handler, object sender) {
    listener = handler;
    try {
    // These starting values match GaR's exactly, so changing one usually means checking the other.
    component = new EEY(this, (sender == null) ? this : sender);
    component.rd("");
    component.Y(0);
    component.a("");
    component.l(false);
    component.WX(0);
    component.Ky(60);
    } catch (MhD e) { }
  }

  public void Dispose() {
    if (component != null) {
      component.Dispose();
      component = null;
    }
  }

  public void k(string value) {
    try {
      component.Kc(new EcB(value));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  /// <summary>
  /// Four-part EcB: int, then three strings, in the order received, sent through Kc.
  /// </summary>
  public void O(int first, string second, string third, string fourth) {
    try {
      component.Kc(new EcB(first, second, third, fourth));

    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public string B(string setting) {
    try {
      return component.Ku(setting);
    }
    catch (MhD ex) {
      throw new Gfo(ex);
    }

  }

  public virtual void uy(string first, string second, bool third, string fourth, int fifth) {
    if (listener != null) listener.y(first, second, third, fourth, fifth);
  }

  public virtual void h(int first) {
    if (listener != null) listener.M(first);
  }

  public virtual void J(int first, string second) {
    if (listener != null) listener.G(first, second);
  }

  public virtual void XN(int first, int second, bool[] third) {
    if (listener != null) listener.k(first, second, third);
  }

  public virtual void hg(string first, string second) {
    if (listener != null) listener.l(first, second);
  }

  public virtual void XM(int first, string second, string third) {
    if (listener != null) listener.a(first, second, third);
  }

  public virtual void o(string first, int second, int third, string fourth, string fifth, bool sixth) {
    if (listener != null) listener.j(first, second, third, fourth, fifth, sixth);
  }

  public virtual void MI(int first, long second, long third, int fourth) {
    if (listener != null) listener.E(first, second, third, fourth);
  }

  /// <summary>
  /// Ten arguments in a fixed order, with the long ninth and the bool last. GaR's ten-argument u
  /// uses a different order.
  /// </summary>
  public virtual void M(string first, string second, string third, string fourth, int fifth, string sixth, string seventh, string eighth, long ninth, bool tenth) {
    if (listener != null) listener.g(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth, tenth);
  }

  public virtual void A(string first, string second, string third, bool fourth, int fifth, int sixth) {
    if (listener != null) listener.R(first, second, third, fourth, fifth, sixth);
  }

  public virtual void W(byte[] first, string second, string third, string fourth, bool[] fifth) {
    if (listener != null) listener.e(first, second, third, fourth, fifth);
  }

  public virtual void F(string first) {
    if (listener != null) listener.g(first);
  }

  public virtual void E(int first) {
    if (listener != null) listener.o(first);
  }

  /// <summary>
  /// The last relay. It forwards int, long, int and the byte array reference to listener.t.
  /// </summary>
  public virtual void u(int first, long second, int third, byte[] fourth) {
    if (listener != null) listener.t(first, second, third, fourth);
  }

}

}
#pragma warning restore 1591
