/*
 * Declares the contracts for this namespace: internal interfaces, two delegates, plain data
 * structs, a static class that binds Windows ODBC installer functions, and a small class whose
 * static constructor seeds three values. The interfaces carry no code and only fix method shapes.
 * Other types implement them and pass one another through these signatures, as CTW and Cln do with
 * each other. The EQl methods call straight into ODBCCP32.DLL, using the wide-character entry
 * points for every function that takes strings.
 */
namespace eo160m
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal interface CTA
    {
        CTm ar();
        int aB();
        void Ti(CTC parameter, int commandTimeout);
        void aV();
        void hk(CTA connection);
        bool hi(bool skipValidation);
        /// <summary>
        /// Shares the name hi with the bool overload above, and C# picks between them by argument
        /// type, so a collection argument binds here and a bool binds to the other.
        /// </summary>
        CGr<CGW> hi(CGr<CGW> errorHandlers);
        CGr<CGW> aJ();
        int az();
        CAI[] Mn();
        bool ho(bool nativeExecution);
        bool ML();
        void hp(CyG command);
        CGW hE(CGW handler);
    }

    internal interface CTC
    {
        bool aM();
        CGr<CmI> EJ(int i);
        CGr<CGK> ad();
        CGr<CGK> aG();
        CGr<CGK> @as();
        int af();
        ClQ aX();
        void CJ(int size, int precision);
        ClJ<ClC, Crv> Cz(CmI qualifier, int definedColumns);
        string Ez(CmI qualifier);
        CGr<CAA> hn(CmI qualifier);
        void Tn(int size, CGr<CmI> qualifiers);
        void hL(bool includeColumn);
        void TL(CGr<CAA> parameters, CrU rowSet);
        void TC(ClJ<string, Clv> errors, bool warn);
        void T(bool readOnly, bool fresh, CGr<CmI> descriptorOrder, ClW<string, CAI> variableMapping, CAI[] parameters, int rowSetId);
        void hC(int i);
        int aw();
        void hT(int i);
        int ay();
        bool hQ(CmI qualifier);
    }

    internal interface CTW<CTS>
    {
        /// <summary>
        /// Cln's TG takes a CTW with the same type argument as this interface, so an implementation
        /// of hG can hand itself to the action as its reader.
        /// </summary>
        void hG<W>(Cln<W, CTS> action);
        CTW<CTS> MC();
    }

    /// <summary>
    /// FF is already inherited through CyJ, so naming it again adds no members.
    /// </summary>
    internal interface CTZ : CyJ, FF
    {
        CTA n(CoC properties, bool readOnly, int rowSetType, int concurrency, int queryTimeout, int responseBufferSize, CmI rowSetQualifier, int fetchSize, CIH fileDsn);
        Fr w(CJS source, CGr<CAA> context, int blockSize, CrU resultSet);
    }

    internal interface CTm
    {
        CGr<CGW> au();
    }

    internal interface CUl
    {
        void Cp(CFn obj, CXE line);
    }

    internal interface CWE
    {
        string QQ(CFH table, string[] candidateNames);
        string aM(CFH table);
        string My();
        string Mu();
    }

    internal interface CWQ : CUl
    {
        void af(CFn obj);
        void Qp(CFn obj, HK line);
        void aX(CFn obj);
    }

    internal interface CWX
    {
        void aB(CFn driverInfo);
        void aV(CHJ connection);
    }

    internal interface CWm
    {
        void ad(string driverInfoName);
        void LE(string driverInfoName, string binaryName, string architecture);
        /// <summary>
        /// The three Lh overloads differ only in their second parameter (string[], CFH or string),
        /// so a call that passes a bare null literal there is ambiguous and will not compile
        /// without a cast.
        /// </summary>
        string Lh(string commandText, string[] candidateNames, string[] alternativeNames);
        string Lh(string commandText, CFH table, string[] alternativeNames);
        string Lh(string commandText, string columnName, string[] alternativeNames);
        CFH aG(string commandText);
        void Qi(string commandText, CFH table);
    }

    internal interface CWo
    {
        string Qk(CFH db, string[] candidateNames);
        string Mr();
    }

    internal interface CWp
    {
        /// <summary>
        /// The @ prefix lets the C# keyword as serve as a method name, and calls must use the same
        /// prefix; the Exception and string overloads are chosen by argument type.
        /// </summary>
        void @as(Exception parameter);
        void @as(string parameter);
        void Qo(string condition, string message);
    }

    internal interface CXX
    {
        CZX da();
        void Mw(CFn driverInfo);
    }

    internal interface CZB : CZd
    {
        CSH dz();
    }

    internal interface CZd
    {
        CZd dE(string table);
        CZv kf(string column, int baseIndex);
    }

    internal interface CZp
    {
        void Ly(string condition, string leftColumn, string rightColumn);
        CZv ks(string columns, int baseIndex);
    }

    internal interface ClB
    {
        void y(CmI qualifier, ClC descriptor, Crv data, bool owned);
        ClJ<ClC, Crv> Td(CmI qualifier, int definedColumns);
        void Clear();
    }

    internal interface ClC : CGn, CGK, CGQ, CGp
    {
        CmI MT();
        void hf(CmI qualifier);
        string MQ();
        Cov Mk();
        Cov Mi();
        bool Mo();
        void hX(int n);
        int Mp();
        void Th(int position, CAI value);
        void hw(ClC target);
        ClC Ta(int index, CrT.yJ.yr desiredType);
        /// <summary>
        /// Overloads object.Equals instead of replacing it, so this member is chosen only when the
        /// argument's static type is ClC, and other calls still go to the object version.
        /// </summary>
        bool Equals(ClC descriptor);
        int ME();
        CrT.yJ.yr Mh();
        string Ma();
    }

    /// <summary>
    /// Implementers must supply full IList&lt;CGp&gt; behaviour as well as CGW. Naming ICollection
    /// and IEnumerable as well adds nothing, because IList&lt;T&gt; already includes them.
    /// </summary>
    internal interface ClK : CGW, IList<CGp>, ICollection<CGp>, IEnumerable<CGp>, System.Collections.IEnumerable
    {
        int hu(ClK target);
        ClK MG();
        void hr(ClK target);
    }

    internal interface ClQ
    {
        CGr<CAA> MM();
        CGr<ClC> hy(string s);
        CrU Md();
    }

    internal interface Cln<ClG, ClT>
    {
        ClG TG(CTW<ClT> reader, ClT filter);
    }

    internal interface Clv
    {
        int Ms();
        void hB(int fetchedCount);
        void hV(ClC descriptor);
        CGr<ClC> Mf();
    }

    internal interface CyB
    {
        void oX(CFH table);
    }

    internal interface CyF
    {
        Sp oy(string restriction);
        CmA ou(string qualifierName);
    }

    internal interface CyG
    {
        void oz();
    }

    internal interface CyI
    {
        string oE();
        Fp.KF oh();
        CAI oa();
        CGr<string> oM();
        void op(string value);
        void oE(Fp.KF value);
        void oh(CAI value);
        void oa(CGr<string> value);
    }

    internal interface CyJ : FF
    {
        CAo od();
        void oM(SF p);
        bool oG();
        void od(bool p);
        void os();
        void of();
        void oX();
        int ow();
        void oG(int p);
        string[] oy();
        CAd[] os(string p);
        CAv[] CC(string s, string p);
        CAv[] CT(string s, string p);
        CAI[] B(string s, string p, string p2);
        CAB[] CQ(string s, string p);
        CAQ[] V(string s, string p, string p2);
        Fr of(CAK p);
        Fr J(CAK p, CGr<CAA> p1, int p2);
        void ou();
        void or();
        void oB();
        CyJ oV();
    }

    internal interface Cyv
    {
        CCp ow(CAK type);
        SF oJ();
        void oM(SF p);
    }

    internal interface EBF
    {
        string g();
        bool X(EBX y);
        void R(EBH y);
        Control T();
        string n();
        void s(string s);
    }

    internal interface EBG
    {
        void E(string obj, CFH objInfo, EBn requestor);
        CFH[] i(string obj, CFH objInfo);
    }

    internal interface EBH
    {
        string Gk();
        string Gi();
        string Go();
    }

    internal interface EBT
    {
        object j();
        object K();
        object w();
    }

    internal interface EBn
    {
        void o(CFH[] branches);
    }

    /// <summary>
    /// Has the same parameters as a row-updating handler on System.Data.Common data adapters, with
    /// the provider-neutral RowUpdatingEventArgs.
    /// </summary>
    internal delegate void EEQ(object sender, RowUpdatingEventArgs e);
    /// <summary>
    /// The matching form for the row-updated event, with RowUpdatedEventArgs.
    /// </summary>
    internal delegate void EEd(object sender, RowUpdatedEventArgs e);

    /// <summary>
    /// C# structs default to sequential layout, so when one of these is marshalled the field order
    /// here is the native memory order; reordering or retyping fields changes what native code
    /// reads.
    /// </summary>
    internal struct EKG
    {
        public short J;
        public ushort cud;
        public ushort t;
        public ushort i;
        public ushort w;
        public ushort f;
        public uint cue;
    }

    internal struct EKT
    {
        public byte J;
        public byte t;
        public byte i;
        /// <summary>
        /// Marshalled inline as 16 bytes inside the struct, not as a pointer, so those bytes count
        /// toward the struct's native size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]
        public byte[] cuf;
    }

    internal struct EKn
    {
        public ushort K;
        public ushort l;
        public ushort d;
    }

    internal struct EKv
    {
        public short a;
        public ushort U;
        public ushort M;
    }

    /// <summary>
    /// Both members share one signature, and the out parameter means every implementation must
    /// assign ptempstringA on every return path.
    /// </summary>
    internal interface EQC
    {
        int r(int fUnicode, int mode, IntPtr pString, int wStringLength, out byte[] ptempstringA);
        int n(int fUnicode, int mode, IntPtr pString, int wStringLength, out byte[] ptempstringA);
    }

    /// <summary>
    /// Every string argument and buffer below is an IntPtr, so callers must allocate their own
    /// null-terminated UTF-16 memory, keep it alive for the call and free it afterwards. The
    /// bool-returning functions report failure with false, and details then come from m.
    /// </summary>
    internal static class EQl
    {
        /// <summary>
        /// cbRetBuff is the size of the caller's buffer, and the int result is the number of
        /// characters written into it.
        /// </summary>
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetPrivateProfileStringW")]
        public static extern int O(IntPtr pszSect, IntPtr pszEntry, IntPtr pszDefault, IntPtr pszRetBuff, int cbRetBuff, IntPtr pszFilename);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
        public static extern bool R(IntPtr pszSection, IntPtr pszEntry, IntPtr pszString, IntPtr pszFilename);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLReadFileDSNW")]
        public static extern bool E(IntPtr pszDSNFile, IntPtr pszAppName, IntPtr pszKeyName, IntPtr pszString, int nString, IntPtr pszFilename);
        /// <summary>
        /// Takes no strings, so it has no wide variant. The mode applies to later installer calls
        /// in the process, so reading the current mode first with D lets a caller restore it.
        /// </summary>
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
        public static extern bool v(short wMode);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
        public static extern bool D(ref short pwMode);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteDSNToIniW")]
        public static extern bool j(IntPtr lpszDSN, IntPtr lpszDriver);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteFileDSNW")]
        public static extern bool l(IntPtr lpszDSN, IntPtr lpszDriver, IntPtr lpszPath, IntPtr lpszFile);
        /// <summary>
        /// Checks only the form of the name (its length and characters), not whether such a data
        /// source exists.
        /// </summary>
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLValidDSNW")]
        public static extern bool A(IntPtr lpszDSN);
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLRemoveDSNFromIniW")]
        public static extern bool Y(IntPtr lpszDSN);
        /// <summary>
        /// Reads one queued error after a failed installer call. iError selects the entry, and
        /// pcbErrorMsg returns the message length, which lets a caller see whether cbErrorMsgMax
        /// was too small.
        /// </summary>
        [DllImport("ODBCCP32.DLL", EntryPoint = "SQLInstallerErrorW")]
        public static extern int m(int iError, ref int pfErrorCode, IntPtr lpszErrorMsg, int cbErrorMsgMax, ref int pcbErrorMsg);
    }

    internal interface EUd
    {
        void LB(byte[] buffer, int start, int amount);
        byte[] GT();
        long GQ();
    }

    internal interface EUl
    {
        void Q(string s);
        void a(string message);
        void r(int level, string message);
        void R(string s);
        void s(string message);
    }

    internal interface EUr
    {
        void y(int severity, string message);
        void x(int code);
    }

    internal struct Edm
    {
        public string j;
        public string K;
        public string w;
        public int n;
        public System.Type coz;
        public string O;
    }

    /// <summary>
    /// The four lookup tables have no initializers, so they stay null until some code assigns them,
    /// and any read before that throws a NullReferenceException.
    /// </summary>
    internal sealed class EvC
    {
        internal static System.Collections.Generic.Dictionary<string, int> cwf;
        internal static System.Collections.Generic.Dictionary<string, int> czv;
        internal static System.Collections.Generic.Dictionary<string, int> czw;
        internal static System.Collections.Generic.Dictionary<string, int> dag;
    }

    internal sealed class Tl : AW
    {
        /// <summary>
        /// Runs once, before the first use of Tl, and sets the inherited static members x, Y and R
        /// to 0, 1 and 2. A static constructor can assign only static members, so these three are
        /// shared by every user of the type.
        /// </summary>
        static Tl()
        {
            x = 0;
            Y = 1;
            R = 2;
        }
    }
}
