/*
 * Wraps native calls made through an IOdbcApi object, marshaling .NET strings into unmanaged
 * UTF-16 buffers and reading results back as strings or numbers. Each call-through method
 * allocates HGlobal memory for its inputs and output, invokes the api, converts the result and
 * frees every buffer in a finally block. DriverConnectWithRetry calls DriverConnectInto
 * repeatedly, doubling the capacity until the returned length leaves room to spare. The api object
 * is created once in the constructor from the fixed V2 mode.
 */
using System;
using System.Runtime.InteropServices;

namespace DataProvider
{
    /// <summary>
    /// DSN情報制御用API 
    /// </summary>
    internal sealed class OdbcDriverManager
    {
        /// <summary>
        /// DSN一覧のキー名
        /// </summary>
        public static readonly String DataSourcesKeyName = "ODBC Data Sources";

        /// <summary>
        /// ODBC.INIのキー名
        /// </summary>
        public static readonly String OdbcIniKeyName = "ODBC.INI";

        /// <summary>
        /// ドライバ一覧のキー名
        /// </summary>
        public static readonly String DriversKeyName = "ODBC Drivers";

        /// <summary>
        /// ODBCINST.INIのキー名
        /// </summary>
        public static readonly String OdbcInstIniKeyName = "ODBCINST.INI";

        /// <summary>
        /// ODBC.INIのレジストリパス
        /// </summary>
        public static readonly String OdbcIniRegistryPath = "Software\\ODBC\\ODBC.INI\\";

        /// <summary>
        /// 制御モード
        /// </summary>
        private OdbcVersion mode = OdbcVersion.V2;

        /// <summary>
        /// API接続先クラス
        /// </summary>
        private IOdbcApi api;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OdbcDriverManager() {
            // The mode is fixed to V2 here, and CreateApi returns a non-null api only for V2.
            this.mode = OdbcVersion.V2;
            this.api = CreateApi(this.mode);
        }

        /// <summary>
        /// 制御モード変更
        /// </summary>
        /// <param name="m">制御モード</param>
        public void SetEnvironmentVersion(OdbcVersion m) {
        }

        /// <summary>
        /// インストール済DSNを参照する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="entry">エントリ名</param>
        /// <param name="def">エントリ値</param>
        /// <param name="ret">格納値</param>
        /// <returns>処理結果</returns>
        public Boolean TryDriverConnect(String section, String entry, String def, out String ret) {
            IntPtr v1 = IntPtr.Zero;
            IntPtr v2 = IntPtr.Zero;
            IntPtr v3 = IntPtr.Zero;
            // 2048 bytes hold 1024 UTF-16 characters; eD is given 512 as its length argument
            // below.
            IntPtr v4 = Marshal.AllocHGlobal(2048);
            ret = String.Empty;

            // Despite its name, ptr holds eD's Boolean result, which decides whether ret is
            // filled.
            Boolean ptr = false;
            try {
                v1 = ToNativeString(section);
                v2 = ToNativeString(entry);
                v3 = ToNativeString(def);
                ptr = this.api.eD(v1, v2, v3, v4, 512, IntPtr.Zero);
                if (ptr) {
                    // The count of -1 makes FromNativeString read up to the first null character.
                    ret = FromNativeString(v4, -1);
                }
                return ptr;
            }
            finally {
                // FreeMemory skips the zero pointers that ToNativeString returns for null
                // arguments, so the buffers can be freed here without checking.
                FreeMemory(v1);
                FreeMemory(v2);
                FreeMemory(v3);
                FreeMemory(v4);
            }
        }

        /// <summary>
        /// インストール済DSNを参照する
        /// </summary>
        /// <param name="section">セクション名</param>
        /// <param name="entry">エントリ名</param>
        /// <param name="def">エントリ値</param>
        /// <param name="ret">格納値</param>
        /// <param name="file">ODBCドライバ構成インストール
        /// アプリケーションが DSN を格納するファイル名
        /// NULL の場合は、iniFile に入力(登録または検索)</param>
        /// <returns>処理結果</returns>
        public Int32 DriverConnectWithRetry(String section, String entry, String def, out String ret, String file) {
            // c is the starting capacity in characters.
            Int32 c = 2048;
            Int32 r = 0;

            while (true) {
                r = this.DriverConnectInto(section, entry, def, out ret, file, c);

                // The loop stops once the result is at least 3 below the capacity; for example,
                // c=2048 and r=2047 leaves 1, so c becomes 4096, and a second result of r=3000
                // leaves 1096 and ends the loop.
                if (c - r > 2) {
                    break;
                }
                else {
                    c += c;
                }
            }
            return r;
        }

        /// <summary>
        /// インストール済DSNを参照する
        /// </summary>
        /// <param name="section">section</param>
        /// <param name="entry">entry</param>
        /// <param name="def">def</param>
        /// <param name="ret">ret</param>
        /// <param name="file">file</param>
        /// <param name="length">length</param>
        /// <returns>処理結果</returns>
        public unsafe Int32 DriverConnectInto(String section, String entry, String def, out String ret, String file, Int32 length) {
            ret = String.Empty;
            IntPtr s = ToNativeString(section);
            IntPtr e = ToNativeString(entry);
            IntPtr d = ToNativeString(def);
            // The buffer is six bytes per requested character and zeroed, so length 2048 gives
            // 12288 bytes, while ee is told only length.
            Int32 b = length * 6;
            IntPtr r = AllocateZeroed(b);
            IntPtr f = ToNativeString(file);
            Int32 l = 0;
            try {
                l = this.api.ee(s, e, d, r, length, f);

                // When ee returns 0 but an entry name was given, the length is recounted from the
                // buffer contents instead.
                if (l == 0 && entry != null) {
                    char* c = (char*)r;
                    // A leading null followed by a non-null is counted and stepped over, so a
                    // buffer holding "\0ab\0" gives l=1 here, then 3 after the loop.
                    if (*c == '\0') {
                        if (length > 1 && *(c + 1) != '\0') {
                            l++;
                            c += 1;
                        }
                    }
                    while (l <= length && *c != '\0') {
                        l++;
                        c += 1;
                    }
                }

                // Exactly l characters are read from the buffer start, so a skipped leading null
                // is kept in ret.
                ret = Marshal.PtrToStringUni(r, l);
                return l;
            }
            finally {
                FreeMemory(s);
                FreeMemory(e);
                FreeMemory(d);
                FreeMemory(r);
                FreeMemory(f);
            }
        }

        /// <summary>
        /// バージョンがサポートされているかを返す
        /// </summary>
        /// <param name="a">バージョン</param>
        /// <returns>処理結果</returns>
        public Boolean IsVersionSupported(Int16 a) {
            // The result of byb is returned unchanged.
            Boolean br = this.api.byb(a);
            return br;
        }

        /// <summary>
        /// インストール済バージョンを返す
        /// </summary>
        /// <returns>処理結果</returns>
        public Int16 GetInstalledVersion() {
            // s starts at -1, but if bye fails the method returns 1 instead of s.
            Int16 s = -1;
            Boolean bl = this.api.bye(ref s);
            if (bl) {
                return s;
            }
            else {
                return 1;
            }
        }

        /// <summary>
        /// API制御クラス取得
        /// </summary>
        /// <param name="mode">制御モード</param>
        /// <returns>制御クラスを返す</returns>
        private static IOdbcApi CreateApi(OdbcVersion mode) {
            // Any mode other than V2 yields null.
            if (mode == OdbcVersion.V2) {
                return new OdbcApiV2();
            }
            return null;
        }

        /// <summary>
        /// メモリを確保する
        /// </summary>
        /// <param name="a">メモリサイズ</param>
        /// <returns>メモリアドレスを返す</returns>
        private static unsafe IntPtr AllocateZeroed(Int32 a) {
            // AllocHGlobal does not clear memory, so every byte is zeroed here; DriverConnectInto
            // relies on this when it scans the buffer for a null.
            IntPtr p = Marshal.AllocHGlobal(a);
            Byte* m = (Byte*)p;
            Byte* e = m + a;
            while (m < e) {
                *m = 0;
                m++;
            }
            return p;
        }

        /// <summary>
        /// メモリを解放する
        /// </summary>
        /// <param name="a">メモリアドレス</param>
        private static void FreeMemory(IntPtr a) {
            // The zero check lets callers free pointers made from null strings without a test of
            // their own.
            if (a != IntPtr.Zero) {
                Marshal.FreeHGlobal(a);
            }
        }

        /// <summary>
        /// ネイティブ文字列にポインタ変換する
        /// </summary>
        /// <param name="a">文字列</param>
        /// <returns>ポインタを返す</returns>
        private static IntPtr ToNativeString(String a) {
            if (a == null) {
                return IntPtr.Zero;
            }
            else {
                // The native copy is null-terminated UTF-16, and the caller owns it and must pass
                // it to FreeMemory.
                return Marshal.StringToHGlobalUni(a);
            }
        }

        /// <summary>
        /// ポインタから文字列に変換する
        /// </summary>
        /// <param name="a">メモリアドレス</param>
        /// <param name="c">文字数</param>
        /// <returns>文字列を返す</returns>
        private static String FromNativeString(IntPtr a, Int32 c) {
            // A count of zero or more reads exactly that many characters, a negative count reads
            // up to the first null, and a zero pointer yields null.
            if (c >= 0) {
                return a == IntPtr.Zero ? null : Marshal.PtrToStringUni(a, c);
            }
            else {
                return a == IntPtr.Zero ? null : Marshal.PtrToStringUni(a);
            }
        }
    }
}
