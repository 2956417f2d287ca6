/*
 * Declares the contracts that types in the rxo220u namespace implement and call through: mostly
 * interfaces, plus two delegates and four structs. No member here has a body, so all behavior
 * lives in implementing classes. Several interfaces extend others: JO sits under many of them, SIe
 * under AXS, AXc and SIR, and IX under SMQ and SMS. An implementer of a derived interface must
 * therefore also supply every inherited member. JId, JOk, JXd, JYB and Ou are public and the rest
 * are internal, so changing a signature forces matching edits in each implementer and caller.
 */
using rxo220u;
namespace rxo220u{
#region AVQ.cs
/// <summary>
/// Every member except the final y(WZM,bool) ends with an int[] status parameter. Arrays are
/// reference types, so whatever the callee writes into status elements is visible to the caller
/// after return. The two i overloads differ only by the leading bool flag, and the two y overloads
/// by their whole parameter lists, so the compiler picks one from the arguments given.
/// </summary>
internal interface AVQ{void u(string name,int count,string[]names,string[]values,int[]status);void R(string name,bool flag,int count,AVV item,int[]status);void i(string name,bool flag,AVV item,int[]status);void i(string name,AVV item,int[]status);void m(string name,int[]status);void A(string name,string[]names,int[]status);void b(string name,string[]names,AVV item,int[]status);void W(string name,int first,int second,AVV item,string[]names,int[]status);void l(string name,int[]status);int y(string name,long position,int count,byte[]buffer,int[]status);void U(string name,byte[]buffer,long position,int[]status);void K(string name,string text,int count,int[]status);void w(string name,int[]status);void y(WZM item,bool flag);}
#endregion
#region AWA.cs
internal interface AWA{void re(int id,string text);void Xt(int id);}//AWA
#endregion
#region AWB.cs
/// <summary>
/// Because it inherits JO, an implementer must also provide JO's D and L. Here i, r and G are each
/// overloaded twice, and the two forms of each differ in parameter count, so a call resolves by how
/// many arguments it passes.
/// </summary>
internal interface AWB:JO{void W(string source,string ContextDatabase,string[]names,string[]values);void i(string[]names,string[]values);void b(int id,string text);void i(string name,int id,string text);void U(int id,string text);void r(int id);void K(int id,string text);void E(string name,string source);void G(string name,bool[]flags);void m(string name,string first,string second,string third,string fourth,bool flag);void A(string name,int ContextRecordNumber,string text);void r(int id,string ContextCollectionName,string ContextRestrictionValues);void G(int CommitAsWriteIndex);void n(int Tipo,long Datos,int Count,byte[]Buffer);}
#endregion
#region AWS.cs
internal interface AWS{void P(int OperationId,string Value);void e(int OperationId,string Value);void s(int OperationId,string First,string Second);}
#endregion
#region AWW.cs
internal interface AWW{void XB(int OperationId);void rN(int OperationId,string Value);void yI(int OperationId,string Name,byte[]Value);}//AWW
#endregion
#region AWc.cs
internal interface AWc{void yD(byte[]Typ,int Index,int Length);}
#endregion
#region AWd.cs
internal interface AWd{void e(byte[]source,string type,int Length);void s(int Stream,string FileName);void p();}
#endregion
#region AWl.cs
/// <summary>
/// AYd below declares twelve members whose parameter lists match the first twelve here one for one
/// and in the same order. This interface adds only Zs(string). Matching shapes do not make the
/// interfaces interchangeable: a class must list each one it is to be used as.
/// </summary>
internal interface AWl{void XP(string name);void XQ(string name);void Dy(string ContextDatabase,string ContextSchema,string name,bool flag);void Xg(string name);void ro(int id,string name);void rr(string command,string[]args);void XX(string name);void XZ(string name);void ZL(string name);void rv(string ContextCollectionName,string ContextRestrictionValues);void Da(string ContextCatalog,string ContextSchema,string name,bool flag);void ru(string ContextCollectionName,string ContextRestrictionValues);void Zs(string name);}
#endregion
#region AWp.cs
internal interface AWp:JO{void V(int OperationId,string Value);void U(string name,int OperationId,string Value);void d(int OperationId,string Value);void q(string name,string Value);void s(string name,bool[]flags);void m(string name,string first,string second,string third,string fourth,bool flag);void o(string name,int ContextRecordNumber,string text);void n(int id);void i(int CommitAsWriteIndex,long Tipo,int Datos);void u(int id);void g(int id,string first);void l(int CommitAsWriteIndex,string first,string second);}//AWp
#endregion
#region AXM.cs
internal interface AXM{long sWW();}
#endregion
#region AXS.cs
/// <summary>
/// Adds many overloads on top of SIe. Counting SIe's own y, an implementer supplies five y methods
/// and two each of G, H and u, told apart only by their parameter lists. Thirteen of the twenty-two
/// members declared here begin with the same name, id and key triple of string, int and string.
/// </summary>
internal interface AXS:SIe{void W(int id,string text);void i(string name,int id,string text);void G(int id,string text);void y(string name,int ContextRecordNumber,string first,string second,string third);void y(string name,byte[]data);void A(string name,byte[]data);void f(string name,string Value,string text,bool flag,long size,string SecureString,bool CaseSensitive);void n(string name,int id,string key,string first,string second);void H(string name,int id,string key,string first,string second,string[]values);void J(string name,int id,string key,string first,string second,long Style,int Length,byte[]Buffer,bool[]flags);void u(string name,int id,string key,int offset);void r(string name,int id,string key,string first,string second,string Range);void G(string name,int id,string key,string first,string second,string extra);void q(string name,int id,string key,string first,string second,string Tables);void H(string name,int id,string key,string first,string second);void u(string name,int id,string key,string first,string second);void R(string name,int id,string key,string first);void y(string name,int id,string key,string TipoPreparado);void X(string name,int id,string key,string first,string second);void y(string ContextDatabase,int ContextRecordNumber,string ContextCollectionName,string ContextRestrictionValues,string first,string second);void m(string name,int id,string key,string first,string second);}
#endregion
#region AXc.cs
/// <summary>
/// Inherits SIe, so its five members must be implemented as well. W and r take identical parameter
/// lists of string, string, byte[] and bool[], so a caller can tell them apart only by name. e is
/// overloaded as a three-argument form and a name-only form.
/// </summary>
internal interface AXc:SIe{void p(int id,string first);void e(string name,int id,string text);void C(int id,string text);void k(int id,string second);void P(string name);void n(string name,byte[]data);void W(string name,string Value,byte[]data,bool[]flags);void e(string name);void r(string name,string Value,byte[]data,bool[]flags);void G(string name,string Value,byte[]data);void a(string name);void Y(string name);}//AXc
#endregion
#region AYd.cs
internal interface AYd{void gI(string name);void gH(string name);void DW(string ContextDatabase,string ContextSchema,string name,bool flag);void gy(string name);void NX(int id,string name);void rs(string command,string[]args);void ga(string name);void gN(string name);void ge(string name);void rW(string ContextCollectionName,string ContextRestrictionValues);void DD(string ContextCatalog,string ContextSchema,string name,bool flag);void rD(string ContextCollectionName,string ContextRestrictionValues);}//AYd
#endregion
#region AcM.cs
internal interface AcM{void HX(byte[]source,int Long,int size);byte[]XJ();long XF();}
#endregion
#region AdW.cs
internal interface AdW{void u(int id,string text);void W(int id,string key,string text,bool flag,string first,string SecureString,string second);void G(int id,int count);void D(byte[]data,string text,byte[]extra,string InputModifiers,int offset,int count);}
#endregion
#region AeR.cs
internal interface AeR{string sWt();string sWP();string sWQ();}//AeR
#endregion
#region AeX.cs
/// <summary>
/// Has the parameter list of the handler for the RowUpdated event that ADO.NET data adapters raise
/// after a row's update command runs, so a matching method group converts to it. Delegate types are
/// nominal, though, so an AeX instance cannot be assigned directly to a RowUpdatedEventHandler
/// without wrapping it.
/// </summary>
internal delegate void AeX(object sender,System.Data.Common.RowUpdatedEventArgs e);
#endregion
#region Aen.cs
/// <summary>
/// Counterpart of AeX for RowUpdating, which data adapters raise before a row's command executes.
/// The same nominal-type rule applies: it is not convertible to RowUpdatingEventHandler by
/// assignment.
/// </summary>
internal delegate void Aen(object sender,System.Data.Common.RowUpdatingEventArgs e);
#endregion
#region Aeu.cs
/// <summary>
/// L, s and W are each overloaded between a form that returns a value and a form that takes one.
/// s() returns a System.Windows.Forms.Control, so implementers depend on the Windows Forms library.
/// </summary>
internal interface Aeu{string L();bool L(AeG item);void s(AeR item);System.Windows.Forms.Control s();string W();void W(string value);}//Aeu
#endregion
#region AfB.cs
internal interface AfB{Aff Q(int index);void L(int index);}
#endregion
#region AfZ.cs
/// <summary>
/// Under C#'s default sequential layout, N sits at offset 0, the five ushorts at 2, 4, 6, 8 and 10,
/// and the uint R at 12, for 16 bytes with no padding. Reordering or retyping any field shifts
/// those offsets. A default instance has every field zero.
/// </summary>
internal struct AfZ{public short N;public ushort W;public ushort K;public ushort G;public ushort i;public ushort P;public uint R;}
#endregion
#region Afk.cs
/// <summary>
/// Three ushorts at offsets 0, 2 and 4 give 6 bytes, and each field holds 0 to 65535.
/// </summary>
internal struct Afk{public ushort l;public ushort q;public ushort N;}//Afk
#endregion
#region Afu.cs
/// <summary>
/// Also 6 bytes, but X is a signed short (−32768 to 32767) ahead of two ushorts. Storing a ushort
/// value above 32767 into X needs an explicit cast and wraps negative.
/// </summary>
internal struct Afu{public short X;public ushort h;public ushort q;}//Afu
#endregion
#region AhM.cs
/// <summary>
/// An implementer is itself an AQc and also accepts another AQc through ssu, so one instance can be
/// handed to another of the same kind.
/// </summary>
internal interface AhM:AQc{void ssu(AQc item);}//AhM
#endregion
#region AlO.cs
/// <summary>
/// AlZ and Alk below repeat the same two parameter shapes, (int, string) and (long, int), under
/// other method names. None of the three can stand in for another without a class implementing each
/// separately.
/// </summary>
internal interface AlO{void rP(int index,string value);void rQ(long position,int count);}//AlO
#endregion
#region AlQ.cs
internal interface AlQ:All{void i(string name,string text,bool flag,bool flag2,bool flag3);}//AlQ
#endregion
#region AlS.cs
/// <summary>
/// JO is already inherited through SMX, so listing it again adds no members. y is overloaded as a
/// name-only form and a ten-parameter form.
/// </summary>
internal interface AlS:SMX,JO{void u(string name,string text,string ParseType,string extra);void f(string name,string CommitToOrigin);void y(string name,string text,long size,string first,string second,string third,string ClonePassword,string Path,bool ParseType,bool flag);void y(string name);}//AlS
#endregion
#region AlV.cs
/// <summary>
/// f and A take identical parameter lists of a name, a buffer, an offset and a count, so only the
/// method name distinguishes them at a call site.
/// </summary>
internal interface AlV{void f(string name,byte[]buffer,int offset,int count);bool W();void A(string name,byte[]buffer,int offset,int count);int G();void H(int Stream,string FileName,string text);}//AlV
#endregion
#region AlZ.cs
internal interface AlZ{void vL(int index,string value);void vs(long position,int count);}//AlZ
#endregion
#region Alk.cs
internal interface Alk{void rX(int index,string value);void rZ(long position,int count);}//Alk
#endregion
#region All.cs
internal interface All{void rt(int index,string value);void Do(string name,string text,string extra,string FailIfExists);void Dr(string name,string FileName,string text,byte[]Content);}//All
#endregion
#region Alu.cs
internal interface Alu{void rg(int index,string value);}
#endregion
#region Anp.cs
internal interface Anp{void ssk(byte[]data);void caldaVio(byte[]data);void ve(int id,string text);}
#endregion
#region ApZ.cs
/// <summary>
/// Members mostly come in pairs shaped like a getter and setter: a parameterless method returning a
/// type, then a void method taking that type. Several names are reused across pairs with different
/// types. ZN() returns object while ZN(bool) takes a bool, and Ze() returns string while Ze(long)
/// takes a long. Overload resolution therefore goes by argument list, and renaming one member of a
/// pair can silently retarget calls.
/// </summary>
internal interface ApZ{object ZN();void ZW(object value);string Ze();void ZD(string value);int Zo();void ZI(int value);string Zr();void ZH(string value);int Zv();void Zy(int value);bool Zu();bool Zk();void Za(bool value);bool ZM();void ZN(bool value);long ZJ();void Ze(long value);bool ZF();void Zo(bool value);bool Zc();void Zr(bool value);bool ZB();void Zv(bool value);int Zt();void Zu(int value);bool ZP();void Zk(bool value);int ZQ();void ZM(int value);bool Zg();void ZJ(bool value);bool ZX();void ZF(bool value);int ZZ();void Zc(int value);bool sLL();void ZB(bool value);bool sLs();void Zt(bool value);bool sLW();void ZP(bool value);int sLD();void ZQ(int value);int sLI();void Zg(int value);int sLH();void ZX(int value);int sLy();void ZZ(int value);byte[]sLa();void sLL(byte[]value);int sLN();void sLs(int value);bool sLe();void sLW(bool value);bool sLo();void sLD(bool value);bool sLr();void sLI(bool value);bool sLv();void sLH(bool value);bool sLu();void sLy(bool value);void sLk();void sLa(bool value);void rk(bool value,bool other);void sLN(byte[]value);void yH(byte[]buffer,int offset,int count);void DN(byte[]buffer,int offset,int count,int size);int sLM();void sLe(byte[]value);void sLJ();void sLo(ASJ row);ASJ sLF();void sLc();void sLr(Adl handler);void sLv(Adl handler);void rM(byte[]source,bool flag);void PQ(Adl handler);void sLB();void rJ(int index,byte[]source);}
#endregion
#region BQ.cs
internal interface BQ{void st(string value);}
#endregion
#region Bh.cs
internal interface Bh{void Q(char[]values,int offset,int count);}
#endregion
#region Bn.cs
internal interface Bn{void g(byte[]buffer,int offset,int count);}
#endregion
#region Gd.cs
/// <summary>
/// Getter-shaped and setter-shaped members appear in the same order for string, IV.HA, JOl and
/// JQl&lt;string&gt;. aN pairs with yW, ae with yD, ao with yI, and ar with yH.
/// </summary>
internal interface Gd{string aN();IV.HA ae();JOl ao();JQl<string>ar();void yW(string value);void yD(IV.HA value);void yI(JOl value);void yH(JQl<string>value);}
#endregion
#region GG.cs
internal interface GG{int aP();}//GG
#endregion
#region GI.cs
internal interface GI{bool ak();object DW(lO item,int index);string yo(lO item);JOl aM();}//GI
#endregion
#region GO.cs
internal interface GO{bool yr(int value);int aJ();void yv(int value);int aF();bool ac();bool aB();bool at();}//GO
#endregion
#region GA.cs
internal interface GA{void HZ(object value);void yL(JGc value);}//GA
#endregion
#region GX.cs
internal interface GX{void yy(bool value);bool av();bool au();string ya(string value);Jhh yN(JhX value);bool ye(JnJ value);}//GX
#endregion
#region IX.cs
/// <summary>
/// SMQ and SMS both extend IX and redeclare yI with the same signature. A class implementing either
/// with one public yI satisfies both declarations, but explicit implementations must be written per
/// interface, as IX.yI and SMQ.yI or SMS.yI.
/// </summary>
internal interface IX{void yI();}//IX
#endregion
#region Ie.cs
internal interface Ie{void X(JQp first,JMk second,JhX third,JOl fourth);void a(JQp first,JMk second,JhX third,Af fourth,bool[]flags);}//Ie
#endregion
#region Il.cs
internal interface Il{eV Wy(tB info,int index,string name);eV WM(tB info,JMV item);}//Il
#endregion
#region II.cs
/// <summary>
/// All three members take the same (JMk, JtR) pair. WJ returns a JMk, and the other two return
/// bool.
/// </summary>
internal interface II{JMk WJ(JMk first,JtR second);bool WF(JMk first,JtR second);bool Wc(JMk first,JtR second);}//II
#endregion
#region Iu.cs
internal interface Iu{cIZ Wa(tB info,JOl column,cOA item);}//Iu
#endregion
#region JAJ.cs
internal interface JAJ{string aX(string value);}//JAJ
#endregion
#region JAR.cs
internal interface JAR{void DX(cOY first,cRI second);}//JAR
#endregion
#region JAf.cs
internal interface JAf{void NW(int value);}//JAf
#endregion
#region JG.cs
internal interface JG:JO{void W(int Index,string value);void L(string name,int Index,string text);void D(int Index,string text);void I(int CommitAsWriteIndex);void I(int Index,string extra);void H(string name,string text);void s(int Index,string text,string extra);void y(string name,bool[]flags);void L(string name,string first,string second,string third,string fourth,bool flag);void W(string name,int CommitAsWriteIndex,string label);void H(int id);void L(int Tipo,long Datos,int Count,byte[]Buffer);}//JG
#endregion
#region JIV.cs
internal interface JIV{bool IN(JhV first,JhV second);JhV Ie(JhV first,JhV second);}
#endregion
#region JIY.cs
internal interface JIY{void Ia(JXk first,JId second);}//JIY
#endregion
#region JId.cs
/// <summary>
/// All three members take the same source, database and text triple of strings. DL returns JOl[],
/// while Ds and DW both return JGM[]. Since the interface is public, every type named in its
/// signatures must itself be public.
/// </summary>
public interface JId{JOl[]DL(string source,string ContextDatabase,string text);JGM[]Ds(string source,string ContextDatabase,string text);JGM[]DW(string source,string ContextDatabase,string text);}
#endregion
#region JJG.cs
internal interface JJG{bool H(System.Exception exception);void R(System.Exception exception);}//JJG
#endregion
#region JJI.cs
/// <summary>
/// Takes the same source, database and text triple as JId's members. P returns a single JGM, while
/// e returns a JOl[] array. Through JYX it also carries the aD/Nv pair over Xl.
/// </summary>
internal interface JJI:JYX{JGM P(string source,string ContextDatabase,string text);JOl[]e(string source,string ContextDatabase,string text);}//JJI
#endregion
#region JJJ.cs
internal interface JJJ{JOl[]k();}
#endregion
#region JJO.cs
/// <summary>
/// v hands back four out values alongside its bool. C# requires an implementation to assign buffer,
/// offset, count and encoding on every normal return, including when it returns false.
/// </summary>
internal interface JJO{bool DB(int first,int second);bool v(int index,out byte[]buffer,out int offset,out int count,out System.Text.Encoding encoding);}
#endregion
#region JJR.cs
/// <summary>
/// Since JJn extends JJh, the JJn that eM returns can be used wherever au's JJh result is expected.
/// The converse is not true without a cast.
/// </summary>
internal interface JJR{void Dc(int Index,string[]Value);JJn eM();void av(JJn Row);JJh au(int Length);void ak(JJn Row);void eJ();}
#endregion
#region JJS.cs
/// <summary>
/// Every member takes a JcY writer first. Dv, Du and WQ also take a JJc, whose own aa accepts a
/// JcY, and WQ adds an Exception.
/// </summary>
internal interface JJS{void aN(JcY Writer);void ae(JcY Writer);void ao(JcY Writer);void Dv(JcY Writer,JJc Attribute);void Du(JcY Writer,JJc Attribute);void WQ(JcY Writer,JJc Attribute,System.Exception Exception);}
#endregion
#region JJV.cs
internal interface JJV{void Ng();bool NX();string NZ();JQl<cOA>eL();JQl<cOA>es();OY eW();System.Exception eD();}
#endregion
#region JJX.cs
internal interface JJX:JJV{JJh eI();}
#endregion
#region JJZ.cs
internal interface JJZ{bool h();}
#endregion
#region JJc.cs
internal interface JJc{string NQ();void aa(JcY writer);}//JJc
#endregion
#region JJe.cs
internal interface JJe{void DF(int Index,JQl<cOA>Columns);}
#endregion
#region JJf.cs
internal interface JJf{JGh[]G(tB ContextInfo,JGh Parameters);}
#endregion
#region JJh.cs
/// <summary>
/// Dk takes the same (Index, Width) int pair as JOf.G, but returns a string where G returns an
/// object.
/// </summary>
internal interface JJh{string[]eH();int ey();int ea();string Dk(int Index,int Width);void eN();}//JJh
#endregion
#region JJk.cs
internal interface JJk{void X();void f();long v();}
#endregion
#region JJn.cs
internal interface JJn:JJh{void ee();void DM(int Index,string value);bool eo();void er();}//JJn
#endregion
#region JJt.cs
internal interface JJt{clp<string,string>ev();JQl<string>eu();string ar(bool format);string DJ(string text,bool decode);void ek();}//JJt
#endregion
#region JJu.cs
internal interface JJu{void Dt(string key,IX value);IX aM(string key);void aJ(string key);void eF();}
#endregion
#region JO.cs
/// <summary>
/// Base for AWB, AWp, JG and SMX, and listed again beside SMX or JG by AlS, SIV, SIZ and SMh. Any
/// member added here must be implemented by every class behind all of those.
/// </summary>
internal interface JO{void D(string message);void L(byte[]data,string first,string second,string third,bool[]flags);}
#endregion
#region JOZ.cs
internal interface JOZ{System.Collections.Generic.List<JGn>L();void T();}//JOZ
#endregion
#region JOf.cs
internal interface JOf{object G(int Index,int Width);}
#endregion
#region JOk.cs
/// <summary>
/// Each typed member pairs an object source with a default value of its own return type. sB
/// differs: it takes two ints and returns object. Being public, it needs AG to be public too.
/// </summary>
public interface JOk{string Iv(object source,string defaultValue);long Iu(object source,long defaultValue);int Ik(object source,int defaultValue);short IM(object source,short defaultValue);byte IJ(object source,byte defaultValue);bool IF(object source,bool defaultValue);double Ic(object source,double defaultValue);float IB(object source,float defaultValue);decimal It(object source,decimal defaultValue);AG IP(object source,AG defaultValue);object sB(object source,int first,int second,object fallback);}
#endregion
#region JOp.cs
internal interface JOp{string eu(string value);string[]rB();}
#endregion
#region JOu.cs
internal interface JOu{XZ rQ();}//JOu
#endregion
#region JQ.cs
internal interface JQ{void Q(string value,int count);}
#endregion
#region JQM.cs
internal interface JQM{string[]oB();string[]ot();}
#endregion
#region JQk.cs
internal interface JQk{void sM(string first,string second,string third,string Allocation);void v(int id);void M(int id,string text);void WZ(int count,int val,bool[]flags);void J(string name,string Loading);void o(int id,string label,string text);void Is(string loc,string pwd);void L(string name,string text,string Separator,long StmtHandle,string first,string second,string third,string fourth,string fifth,bool StartFlow,bool FlagNull);void D(int Flags,string Fields,string Tables,long Conditions,string structorder,string distinct,string distinct2);void IW(string driver,string parameter);void sJ(int id,long offset,long count,int size);void s(byte[]source,string file,string first,string second,bool[]flags);void u(string name);void k(int id);void s(int Name,long position,int offset,byte[]data);}//JQk
#endregion
#region JV.cs
internal interface JV{void s(JGt Result);}
#endregion
#region JVS.cs
/// <summary>
/// sF and sc take identical parameter lists of three strings and a bool, and Iy matches JQk.Is's
/// shape of two strings.
/// </summary>
internal interface JVS{void NM(string name);void NJ(string name);void sF(string location,string credential,string text,bool flag);void NF(string name);void ID(int Length,string Value);void II(string text,string[]Args);void Nc(string name);void NB(string name);void Nt(string name);void IH(string text,string Input);void sc(string location,string credential,string text,bool flag);void Iy(string loc,string pwd);}//JVS
#endregion
#region JXA.cs
internal interface JXA{object oQ();}
#endregion
#region JXB.cs
internal interface JXB{void NP(JXd visitor);}
#endregion
#region JXd.cs
/// <summary>
/// The NQ overload is fixed at compile time from the argument's static type, not its runtime type.
/// JXB.NP, which receives a JXd, is the shape through which an element can call NQ with its own
/// type known.
/// </summary>
public interface JXd{void NQ(JMk item);void NQ(JXk item);void NQ(JhX item);void NQ(JhI item);}
#endregion
#region JXp.cs
internal interface JXp{JtV R(JhV value);}
#endregion
#region JYB.cs
public interface JYB{JOl Ne();JtV No();}
#endregion
#region JYG.cs
internal interface JYG{tV R();}//JYG
#endregion
#region JYO.cs
internal interface JYO{void O(JQp first,Jhf second);}
#endregion
#region JYR.cs
internal interface JYR{JGd Nu();JGh Nk();JQl<object>NM();clp<JGJ,JQl<object>>NJ();clp<object,object>NF();}
#endregion
#region JYV.cs
/// <summary>
/// The @ prefix lets the keyword as serve as the method's name. Callers must write x.@as(...), and
/// the member's actual name is as.
/// </summary>
internal interface JYV{void @as(string value);JOh[]Nr();string aW(JOl column);bool Dr(JOl column,int index);object WP(object value,JOl column,int index);}
#endregion
#region JYX.cs
internal interface JYX{void aD(Xl value);Xl Nv();}
#endregion
#region JYZ.cs
internal interface JYZ<T>{T E(XV value);}
#endregion
#region JYc.cs
/// <summary>
/// The constraint restricts T to types implementing JXB, so aL can call NP on its argument without
/// a cast. With no class constraint, a struct implementing JXB also qualifies.
/// </summary>
internal interface JYc<T>where T:JXB{int aL(T value);}
#endregion
#region JYk.cs
internal interface JYk{bool ay(Xl value);fV Nt();fV NP();}
#endregion
#region JYt.cs
/// <summary>
/// aa and ys have the getter and setter shape over Xl, like JYX's Nv and aD. aI and aH share a
/// signature and both return JYR.
/// </summary>
internal interface JYt{JYR aI(JGh value);JYR aH(JGh value);Xl aa();void ys(Xl value);}
#endregion
#region JYu.cs
internal interface JYu{void Nc();JQl<cOA>NB();}
#endregion
#region JZ.cs
internal interface JZ{void s(string name,byte[]values,string pass,string nombre,string alg,bool[]flags);void a(string value,string text);void L(string dbName,string tableName,string text,int[]lengths,string[]first,string[]second,string[]third);}
#endregion
#region JcM.cs
internal interface JcM{void Dg(int val,int count);}
#endregion
#region JcY.cs
internal interface JcY{object ec();void aF(object value);}
#endregion
#region Jcc.cs
internal interface Jcc{void DQ(int count,bool[]idx);void ac(int count);void u(string text,int Name,int Length,string Value,bool[]flags);void DP(string[]Compare,bool[]rngKeysOperatorValue);void sk(byte[]file,string text,long length,int count);}
#endregion
#region Jcf.cs
internal interface Jcf{JSQ ag(JMk command);}//Jcf
#endregion
#region Jcn.cs
internal interface Jcn{void aP(JMV value);void eB();void aQ(bool value);JQl<cOA>et();}
#endregion
#region Jcp.cs
/// <summary>
/// Both members look up by the same string key. aB yields a System.Type, while at yields an object.
/// </summary>
internal interface Jcp{System.Type aB(string key);object at(string key);}
#endregion
#region Jed.cs
internal interface Jed{JhV ea(JhX value);bool eN(JhX value);}
#endregion
#region JfX.cs
internal interface JfX{bool Io(JhX first,JhX second);}//JfX
#endregion
#region Jfh.cs
internal interface Jfh{bool Ir(JMk first,JMk second);}//Jfh
#endregion
#region Jn.cs
internal interface Jn{string W(string value);JQl<string>y();}
#endregion
#region JpQ.cs
internal interface JpQ{void oW();Xl oD();object ND(JOt value);}
#endregion
#region Mc.cs
internal interface Mc{Mn IQ(JhV value);}//Mc
#endregion
#region Mn.cs
internal interface Mn{object Wr(Of first,lO second);JXO HL(Of value);tI Hs(Of value);bool Hv();}
#endregion
#region OG.cs
internal interface OG{int ay();}
#endregion
#region Ou.cs
/// <summary>
/// All nine members start with an int Index and a string BufferName. N has three overloads and Wo
/// two, distinguished by whether the third argument is a string or a byte[] and by the parameters
/// that follow.
/// </summary>
public interface Ou{void Wo(int Index,string BufferName,string FileName);void N(int Index,string BufferName,string Content,string InputModifiers,string ByteOrder);void Wo(int Index,string BufferName,byte[]Content);void N(int Index,string BufferName,byte[]Content,string FileName,string OutputModifiers);void N(int Index,string BufferName,byte[]Content,int offset,int count);void W(int Index,string BufferName,byte[]data,int offset,int length,string compressionMethod,string extra);void ss(int Index,string BufferName,string BufferPath,string[]Paths);void y(int Index,string BufferName,string BufferPath,string[]Paths,string CertificationMethod,string Tag);void Wr(int Index,string BufferName,System.Exception Exception);}
#endregion
#region QG.cs
internal interface QG{void Do(System.Data.Common.DbTransaction Transaction);void Dr(JMk Command);void Dv(JOl[]Columns);string DX();void Du(System.Data.DataTable dt);void DZ();}
#endregion
#region QO.cs
/// <summary>
/// args is a plain object[] with no params modifier, so callers must build the array explicitly
/// rather than pass loose arguments.
/// </summary>
internal interface QO{void f(string text,object[]args);}
#endregion
#region Qk.cs
internal interface Qk{void g(Xd value);}//Qk
#endregion
#region SBO.cs
/// <summary>
/// Unlike the three layout structs above, this one holds strings and a System.Type, which are
/// references. A default instance has them null and s zero, and assigning the struct copies the
/// references, not the objects they point to.
/// </summary>
internal struct SBO{public string M;public string q;public string o;public int s;public System.Type p;public string T;}
#endregion
#region SGJ.cs
internal interface SGJ{void sD(string name,string first,string second,bool flag,string third);void sI(string first,string second,string third,string fourth,string fifth);void sH(string name,string source,string text,string extra,int count);void L(string name,int id,int count,string label,string text,string first,string second,int size,string extra);void Wk(string first,string name,string second,string third);void ek(string name,string text);void eM(int level,string message);}
#endregion
#region SI.cs
internal interface SI{void N(cef value);void w(cef value);}
#endregion
#region SIR.cs
internal interface SIR:SIe{void eH(int Name,string text);void IQ(string key,int index,string text);void o(string UID,string PWD,bool Integrated,long timeout,string svFile,bool flag);void ey(int Name,string text);void Ig(int Name,string text,string extra);void WN(int Name,string first,string second,string third);void IX(int Name,string first,string second);void a(int Name,string first,string second,long size,int count,byte[]data,bool[]flags);}
#endregion
#region SIV.cs
internal interface SIV:SMX,JO{void Wa(string origin,string text,string first,string second);void It(int count,int size,bool[]flags);void eD(string UID,string PWD);void s(string username,string password,string domain,long timeout,string svFile,string text,string ClonePassword,string path,string extra,bool flag,bool flag2);void H(int Stream,string FileName,string text,long MaxLength,string DbfType,string LogPath,string ClonePassword);void eI(string name,string Args);}
#endregion
#region SIZ.cs
internal interface SIZ:JG,JO{void r(string name,string source,string text,long size,string extra,string SecureString);void L(string name,string source,string text,string first,string second,string third,string fourth,bool flag);}
#endregion
#region SIe.cs
internal interface SIe{void P(string name,string first,string CommitStmt,string[]values,bool flag);void ck(string name);void IP(int handle,string text,string ContextNamespace);void y(byte[]data,string first,string second,string third,string fourth,string fifth,bool[]flags);void cM(string[]values);}
#endregion
#region SM.cs
internal interface SM{void sL(cef item);void ss(JQl<cOA>Columns);}//SM
#endregion
#region SMQ.cs
/// <summary>
/// Redeclares yI from IX with the same signature, so one public method covers both.
/// </summary>
internal interface SMQ:IX{void Fr(SeS value);SIl Fv(SeS value);void Bk();bool Fu(SeS value);void NP(SeS first,SeS second);void NQ(SeS first,SeS second);void Ng(SeS first,cIZ second);void yI();}
#endregion
#region SMS.cs
/// <summary>
/// Also redeclares IX's yI. It pairs int-returning reads Fy and Ik with void counterparts Fa and IM
/// over the same buffer shapes.
/// </summary>
internal interface SMS:IX{bool By();bool Ba();bool BN();bool Be();bool Bo();void Nt(long position,SMB origin);int Fy(byte[]buffer);int Ik(byte[]buffer,int offset,int count);void Fa(byte[]buffer);void IM(byte[]buffer,int offset,int count);void FN(long position);void Fe(long value);void Fo(int value);void Br();void yI();void Bv();long Bu();}
#endregion
#region SMX.cs
/// <summary>
/// Ws(int, long, long, int) and WW(int, long, int, byte[]) share their parameter shapes with the sJ
/// and s members found in JQk, SeA, Sed and Sel.
/// </summary>
internal interface SMX:JO{void Fk(int id);void NX(int id,string name);void NZ(string name,string LocalAddress);void IJ(int handle,string source,string text);void Ws(int id,long offset,long count,int size);void FM(int id);void WW(int id,long position,int offset,byte[]data);}
#endregion
#region SMh.cs
internal interface SMh:SMX,JO{void L(string name,string source,int count,string text,long size,string first,string second,string third,string fourth,bool flag,bool flag2,int Index);void IF(int Name,int count,bool[]flags);void Ic(string name,int id,int value);void c(string name,string source,string text,bool flag,int id);void B(string UID,string PWD,string Server,string SVFile,string name);void FJ(string name);}
#endregion
#region SOp.cs
internal interface SOp{void BW(SGe CurrentState);}
#endregion
#region SQ.cs
/// <summary>
/// X is overloaded as (int, string) and a name-only (string) form.
/// </summary>
internal interface SQ{void I(byte[]data,string first,string SecurityPath,string second,int count,int Size);void D(byte[]data,string first,string SecurityPath,string second,bool flag);void X(int Name,string text);void W(string name,int Name,string text,int Length);void c(int handle,string Value,string InputModifiers);void X(string name);}
#endregion
#region SQZ.cs
internal interface SQZ{void K(int idx,byte[]body,Af col);void G(string name);}
#endregion
#region SRG.cs
internal interface SRG{void M(string first,string second,string name,long offset,string text,string message);void W(string SVFile,string Decrypt,string key,string password,string text,string first,string second,bool flag);}
#endregion
#region SS.cs
/// <summary>
/// u, k and s are each overloaded twice. Here s's second form takes (int, byte[], int, int), not
/// the (int, long, int, byte[]) shape used in the Se interfaces.
/// </summary>
internal interface SS{void u(int Index,string Name);void e(string name,int Name,string Args);void k(int Name,string arg);void M(int CommitAsWriteIndex,string text);void J(string name,string Content);void o(int Index,string BufferName,string text);void F(string name,bool[]flags);void W(string name,string BufferName,string text,string CommonName,string extra,bool flag);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void v(int id);void r(string name,int id,string text);void s(int Name,byte[]values,int offset,int count);}
#endregion
#region SV.cs
internal interface SV{void Z(ckS value);void Z(ckS value,string BufferPath);}
#endregion
#region SXW.cs
internal interface SXW{void FW(cef value);void FD(cOA value);void FI(cOA value);bool BD();bool BI();bool BH();void FH(cef value);}
#endregion
#region SZI.cs
internal interface SZI{void BX(string value);}
#endregion
#region SZf.cs
internal interface SZf{void sa(string value);void sN(string value);void D(string name,string Value,string text,bool flag);void se(string value);void ss(int id,string value);void sW(string value,string[]args);void so(string value);void sr(string value);void sv(string value);void sD(string name,string Value);void I(string first,string second,string third,bool flag);void sI(string first,string second);void BZ(string value);}
#endregion
#region SZk.cs
internal interface SZk:SZI{void HD(char[]values,int Long,int size);}//SZk
#endregion
#region SeA.cs
/// <summary>
/// SeA, SeB, Sed, Sel, Sep and JQk each declare v(int), M(int, string), u(string), k(int) and
/// s(int, long, int, byte[]) with the same parameter types. They remain unrelated interfaces, so an
/// object is usable through one only if its class lists that one.
/// </summary>
internal interface SeA{void Wo(string text,bool flag,long offset,string FileName);void v(int id);void M(int id,string text);void o(int Index,string BufferName,string text);void sJ(int id,long offset,long count,int size);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void s(int id,long offset,int count,byte[]data);}
#endregion
#region SeB.cs
internal interface SeB{void e(string name,int Name,string text);void g(string name,string source,bool flag,long size,string SecureString);void v(int Name);void M(int CommitAsWriteIndex,string text);void ea(int Index,string Value);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void s(int Name,long offset,int count,byte[]data);}
#endregion
#region SeI.cs
internal interface SeI{void Wv(byte[]data,string text,long length,int count);void eN(string[]Compare,bool[]rngKeysOperatorValue);void sL(string load,int Owner,int Length,string field,bool[]flags);void ee(int idx,bool[]flags);void BL(int idx);}
#endregion
#region SeQ.cs
internal interface SeQ{void cB(byte[]data);void ct(byte[]data);void M(int CommitAsWriteIndex,string text);}//SeQ
#endregion
#region SeW.cs
/// <summary>
/// e is overloaded as a three-parameter form and a seven-parameter form that ends with a byte[] and
/// a bool[].
/// </summary>
internal interface SeW{void u(int Name,string text);void e(string name,int Name,string Args);void v(string name,string text,bool flag,long size,string extra,bool flag2);void k(int Name,string arg);void IZ(int Name,string name,string Value);void We(int Name,string name,string text,string extra);void o(int id,string text,string extra);void cJ(string[]Compare);void Q(string name,string value,string text,string[]values,bool flag);void N(byte[]source,string file,string name,string Id,string first,string second,bool[]flags);void cF(string key);void HL(int Name,string name,string Value);void e(int handle,string source,string text,long MaxLength,int size,byte[]data,bool[]flags);}
#endregion
#region Sed.cs
internal interface Sed{void s(string name,string Name,int Length,string text,long size,string SecureString,string first,string second,string third,bool flag,bool flag2,int CommitAsWriteIndex);void Hs(string source,int count,int count2);void X(string key,string value,string text,bool flag,int id);void v(int Name);void M(int CommitAsWriteIndex,string text);void WZ(int count,int val,bool[]flags);void J(string name,string Content);void o(int Index,string BufferName,string text);void Z(string name,string text,string label,string first,string second);void cc(string name);void sJ(int Name,long offset,long count,int size);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void s(int id,long offset,int count,byte[]data);}
#endregion
#region Sef.cs
/// <summary>
/// Extends SeI, so an implementer supplies SeI's five members plus eo.
/// </summary>
internal interface Sef:SeI{void eo(int idx,string[]Values);}
#endregion
#region Sel.cs
internal interface Sel{void v(int Name);void M(int CommitAsWriteIndex,string text);void WZ(int count,int val,bool[]flags);void J(string name,string Content);void o(int Index,string BufferName,string text);void sJ(int Name,long offset,long count,int size);void o(string name,string LocalAddress,string text,int id,string extra,long size,string SecureString);void Wr(string name,string column,string text,int id);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void s(int id,long offset,int count,byte[]data);}
#endregion
#region Sep.cs
/// <summary>
/// u and s each have three overloads and k two, so a call's argument types alone select the target.
/// </summary>
internal interface Sep{void u(int Index,string Name);void e(string name,int Name,string Args);void k(int Name,string arg);void s(string name,string Value,string text,string Type,string extra,string FailIfExists,string key,bool flag);void v(int Name);void M(int CommitAsWriteIndex,string text);void J(string name,string Content);void o(int Index,string BufferName,string text);void F(string name,bool[]flags);void W(string name,string BufferName,string text,string CommonName,string extra,bool flag);void s(byte[]Content,string first,string second,string third,bool[]flags);void u(string name);void k(int id);void r(string name,int id,string text);void s(int id,long offset,int count,byte[]data);void u(string name,string LocalAddress,string text,long size,string ContextPath,string first);}
#endregion
#region Sf.cs
internal interface Sf{void sW(char[]values);void B(char[]values,int Long,int size);void J();void F();}
#endregion
#region SfW.cs
internal interface SfW{void ss(string name,string source,string first,string second,string third);void J(string name,bool flag,string source,string first,long size,string second);void D(string message,string name,bool flag,bool flag2,string text,string Separator,string decimalSeparator,string extra);void er(int val,string text);}
#endregion
#region Sfl.cs
internal interface Sfl{void Bs(string value);void Wu(int id,string first,string text,string second);void eu(int id,string text);}//Sfl
#endregion
#region Sfp.cs
internal interface Sfp{void ev(int id,string text);void sW(string first,string second,string third,string fourth,bool flag);}
#endregion
#region SkV.cs
/// <summary>
/// Like several interfaces above, its only member is keyed by a leading int id.
/// </summary>
internal interface SkV{void eP(int id,string Pid);}
#endregion
}
