/*
 * Declares internal contracts only, with no implementations, so callers depend only on the member
 * signatures. The sole concrete type is ParameterMetadata, which holds readonly values. Several
 * interfaces also implement IList<tEa> or IComparer<tIy>, which adds the standard collection and
 * comparison members to what implementers must supply. Many members are overloads that differ only
 * in parameter shape. Changing one parameter type can therefore silently rebind existing callers
 * to a different overload.
 */
using System;
using System.Collections.Generic;

namespace Ado.Email {
    /// <summary>
    /// Extends SessionContext and also exposes sR(), which returns another SessionContext.
    /// Implementers therefore provide both their own context members and a way to reach a separate
    /// context object.
    /// </summary>
    internal interface tQR : SessionContext {
        tWC lx(ProcedureMetadata procedure, tVb context, TableRef table, DII descriptor);
        DataCursor fi(tQX command, int index, bool flag);
        EM sa();
        DtV Bi(CommandHandle command);
        SessionContext sR();
        void Bp(CommandHandle command);
        tQy sQ();
        /// <summary>
        /// lW builds a tQX from a CommandHandle, a parser, a parameter cache and a tJQ value. Bp
        /// takes a CommandHandle without returning anything.
        /// </summary>
        tQX lW(CommandHandle command, SqlParser parser, ParameterCache parameters, tJQ level);
    }
    /// <summary>
    /// Since tQX extends CommandHandle, any tQX can be passed wherever lW or Bp expect a
    /// CommandHandle. The su() member goes the other way and returns a CommandHandle.
    /// </summary>
    internal interface tQX : CommandHandle {
        /// <summary>
        /// BV stores a tJQ value and Depth returns a tJQ value, so the two form a setter/getter
        /// pair over that type.
        /// </summary>
        void BV(tJQ level);
        tJQ Depth();
        bool IsEmpty();
        void Bh(TableRef table);
        TableRef CurrentPath();
        /// <summary>
        /// iV and Bx are keyed by the same string name and deal in the same tVE type. Similarly, ih
        /// and BW are keyed by TableRef and deal in RowData.
        /// </summary>
        void iV(string name, tVE cursor);
        tVE Bx(string name);
        CommandHandle su();
        /// <summary>
        /// Returns a two-level store whose outer values are themselves stores keyed by string.
        /// </summary>
        ContextVariableStore<object, ContextVariableStore<string, object>> Attributes();
        void ih(TableRef table, RowData row);
        RowData BW(TableRef table);
    }
    internal interface IVisitor<T> {
        void Accept<TResult>(IElementHandler<TResult, T> handler);
        IVisitor<T> GetInner();
    }
    /// <summary>
    /// Adds only BM to the members inherited from five base interfaces, so an implementer must
    /// satisfy all five contracts.
    /// </summary>
    internal interface tQk : tJV, tEH, tEJ, tEE, tEa {
        void BM(TableRef table);
    }
    /// <summary>
    /// Several members share a name but not a signature, such as h(int) with h(string, bool[]) and
    /// k(string, int, string) with k(int, long, int, byte[]). Calls are resolved by argument types.
    /// </summary>
    internal interface tU : DC {
        void G(int index, string value);
        void k(string name, int index, string value);
        void i(int index, string value);
        void h(int index);
        void p(int index, string value);
        void V(string name, string value);
        void l(int index, string name, string value);
        void h(string name, bool[] flags);
        void Y(string first, string second, string third, string fourth, string fifth, bool flag);
        void D(string name, int index, string value);
        void x(int index);
        void k(int index, long offset, int length, byte[] data);
    }
    internal interface tUE {
        CommandHandle MG();
    }
    /// <summary>
    /// Every field is readonly, so it can be assigned only in a field initializer or a constructor
    /// of this class.
    /// </summary>
    internal sealed class ParameterMetadata {
        public readonly string R;
        public readonly int x;
        public readonly int S;
        public readonly int i;
        public readonly int O;
        public readonly int G;
        public readonly bool P;
    }
    /// <summary>
    /// Each conversion takes the source object plus a fallback of the same type it returns. Da
    /// additionally takes an Encoding, and li additionally takes a type code and a size and works
    /// in object.
    /// </summary>
    public interface tUJ {
        string cT(object value, string defaultValue);
        long cu(object value, long defaultValue);
        int cj(object value, int defaultValue);
        short cZ(object value, short defaultValue);
        byte GY(object value, byte defaultValue);
        byte[] Da(object value, System.Text.Encoding encoding, byte[] defaultValue);
        bool Gk(object value, bool defaultValue);
        double Gl(object value, double defaultValue);
        float GD(object value, float defaultValue);
        decimal Gf(object value, decimal defaultValue);
        DateTimeValue Gc(object value, DateTimeValue defaultValue);
        object li(object value, int typeCode, int size, object defaultValue);
    }
    internal interface WarningSink {
        System.Collections.Generic.List<ConnectionWarning> f();
        void a();
    }
    internal interface tUy {
        object M(int row, int column);
    }
    /// <summary>
    /// Extends DataCursor, so an implementer must also provide every navigation and value member
    /// declared there.
    /// </summary>
    internal interface tVE : DataCursor {
        void el(ColumnInfo[] columns);
        void eD(ResultList<tEC> items);
        bool RY();
        void Rk();
    }
    internal interface tVH : tEJ, tEE {
        ResultList<tEJ> eG(ResultList<tEJ> items);
        tEa fh(tEC left, tEC right, int index);
        void ie(tEC item, int index);
        ResultList<tEC> ei(tVb context);
        void ep(int index);
        bool Rf();
    }
    /// <summary>
    /// TResult is chosen by the handler, not by the visitor, which lets one visitor serve handlers
    /// with different result types.
    /// </summary>
    internal interface IElementHandler<TResult, TNode> {
        TResult @is(IVisitor<TNode> visitor, TNode node);
    }
    /// <summary>
    /// IList&lt;tEa&gt; already implies ICollection&lt;tEa&gt; and both IEnumerable types. Listing
    /// them again adds no members, but implementers still owe the full list contract plus m, O and
    /// p.
    /// </summary>
    internal interface tVJ : tEC, System.Collections.Generic.IList<tEa>, System.Collections.Generic.ICollection<tEa>, System.Collections.Generic.IEnumerable<tEa>, System.Collections.IEnumerable {
        int m(tVJ other, tVb context);
        tVJ O();
        void p(tVJ other);
    }
    internal interface tVQ : tEa {
        tVQ eV(int index);
        int Rc();
        bool RG();
    }
    internal interface tVR : tVg, tEC, System.Collections.Generic.IList<tEa>, System.Collections.Generic.ICollection<tEa>, System.Collections.Generic.IEnumerable<tEa>, System.Collections.IEnumerable {
        ResultList<tEC> A();
    }
    /// <summary>
    /// Being an IComparer&lt;tIy&gt;, Compare must give a consistent ordering if the comparer is
    /// handed to sorting or ordered collections. Ri exposes a tVb.
    /// </summary>
    internal interface tVV : System.Collections.Generic.IComparer<tIy> {
        tVb Ri();
    }
    internal interface tVW {
        int Rl();
        void ef(int index);
        void ec(tJV item);
        ResultList<tJV> RD();
    }
    /// <summary>
    /// tVb reaches most other types in this file. Examples are aW for the tQX, au for the tVV
    /// comparer, BN and BT for a ValueFormatter or tUJ selected by a flag, and fV, Bj, BZ and eY,
    /// which all take a string name.
    /// </summary>
    internal interface tVb {
        tQX aW();
        EM aM();
        ParameterCache aB();
        int ae();
        tMD @as();
        tJQ aa();
        Parameter BO(string name);
        TableRef aR();
        tIt aQ();
        tQy aO();
        ValueFormatter BN(bool flag);
        tUJ BT(bool flag);
        bool aN();
        tVa aT();
        tVV au();
        bool aj();
        bool aZ();
        void Bu(bool flag);
        void fV(string name, tPE entry, tCD handler);
        bool Bj(string name);
        void BZ(string name);
        bool eY(string name);
    }
    internal interface tVg : tEC, System.Collections.Generic.IList<tEa>, System.Collections.Generic.ICollection<tEa>, System.Collections.Generic.IEnumerable<tEa>, System.Collections.IEnumerable {
        bool af();
        void ac();
        tJX aG();
    }
    /// <summary>
    /// tWC already extends tWM, so naming tWM here adds nothing. The only new member is ek.
    /// </summary>
    internal interface tVk : tWC, tWM {
        void ek(tVE cursor);
    }
    /// <summary>
    /// Declares GetHashCode as an interface member. The public GetHashCode that every class
    /// inherits from object satisfies it unless a class supplies its own.
    /// </summary>
    internal interface tVn : tEC, System.Collections.Generic.IList<tEa>, System.Collections.Generic.ICollection<tEa>, System.Collections.Generic.IEnumerable<tEa>, System.Collections.IEnumerable {
        void ai();
        tEC ap();
        void BQ(tEC item);
        int GetHashCode();
        int hG();
    }
    internal interface tVs {
        bool aV();
        tEC ah();
        bool fp(tEC item, bool first, bool second);
        bool ax();
    }
    internal interface tVt : tQI<tJX, tVg> {
        void iB(tJX key, tVg value);
        tVg Ba(tJX key);
        bool aD();
        void BR(ResultList<tJX> keys);
    }
    internal interface tW : DC {
        void W(string name, int index, string value);
        void O(string value);
        void O(int index, string value);
        void N(int index);
        void l(int index, long offset, int length, byte[] data);
        void T(int index);
        void N(int index, string value);
    }
    /// <summary>
    /// MB is overloaded: one version maps a bool to a bool, and the other maps a
    /// ResultList&lt;tEC&gt; to a ResultList&lt;tEC&gt;.
    /// </summary>
    internal interface tWC : tWM {
        void lh(int first, int second, int third, int fourth);
        tWI si();
        int sp();
        void fc(tJb source, int count, ColumnInfo[] columns);
        void MW(bool flag);
        void MM(tWC other);
        bool MB(bool flag);
        ResultList<tEC> MB(ResultList<tEC> items);
        ResultList<tEC> sV();
        int sh();
        ColumnInfo[] sx();
        bool Me(bool flag);
        bool sW();
        bool sM();
        void Ms(FetchOptions options);
        tEC Ma(tEC item);
        void MR(TableRef table);
        DII sB();
    }
    internal interface tWI {
        ResultList<tEC> sc();
    }
    internal interface tWM {
        tHD sG();
    }
    internal interface tX {
        void s(int index, string value);
        void M(string value);
        void B(string value);
        void e(string value);
        void s(string value);
        void a(string value);
        void e();
        void s();
    }
    internal interface tXM {
        string Gi(string[] names, string[] values);
        string Mx();
    }
    internal interface tZV {
        string RR();
    }
    /// <summary>
    /// pl and pf are overloaded. pl takes either a CommandHandle or a ProcedureMetadata with text,
    /// and pf takes either text with a tZC or an int code with text.
    /// </summary>
    internal interface tZW {
        void lM(CommandHandle command, string text, bool flag, int count);
        void pl(CommandHandle command, string text);
        void fW(CommandHandle command, string text, int count);
        void pl(ProcedureMetadata procedure, string text);
        void sl(string text);
        void pD(System.Exception exception, DataCursor cursor);
        void pf(string text, tZC item);
        void pf(int code, string text);
        void pc(DtV item, tUQ info);
        void sD(CommandHandle command);
        void Re();
        string Rs();
        void Ra();
    }
    internal interface ta : tf {
        void f(string name, int index, string value);
        void c(string name, int index, bool[] flags);
        void G(string name, byte[] data, bool flag);
        void i(string name, int index, string value);
        void p(string name, int index, string value);
        void W(string name);
    }
    internal interface tb : DC {
        void h(string name, int index, string value);
        void a(string name, string value);
        void x(int index, string value, int count);
        void R(int index, string value);
        void R(int index);
        void k(int index, long offset, int length, byte[] data, bool flag);
        void Q(int index);
        void Q(int index, string value);
    }
    internal interface tf {
        void k(string name, byte[] data, string first, string second, string third, bool[] flags);
        void x(string name, string value);
        void Y(string first, string second, string third, int[] indexes, string[] names, string[] values, string[] extras);
    }
    internal interface tn : DC {
        void W(int index, string value);
        void V(string name, int index, string value);
        void M(byte[] data, bool flag);
        void B(int index, string value);
        void e(int index, string value);
        void B();
    }
    internal interface ttJ {
        string xV(string name);
        string[] MD();
    }
    internal interface yn {
        void lT(ResultList<object> items, object value);
        string lD(string catalog, string schema, string table);
        string lf(string catalog, string schema, string table);
        string lc(string catalog, string schema, string table);
        DataCursor lu(CommandHandle command, ParameterCache parameters);
        int kl(string catalog, string schema, string table, object value);
        void kD(string catalog, string schema, string table, object value);
        bool fs();
        bool fa();
        bool fR();
    }
    /// <summary>
    /// Navigation methods return bool. GetValue takes only a column, whereas GetValueAt takes an
    /// explicit row and column.
    /// </summary>
    internal interface DataCursor {
        bool MovePrevious();
        bool MoveNext();
        bool SetRowPosition(int row);
        void CloseAll();
        ColumnInfo[] GetColumnMetadata();
        object GetValue(int column);
        object GetValueAt(int row, int column);
        int GetFieldCount();
        int GetDepth();
        void ApplyOptions(FetchOptions options);
    }
}
