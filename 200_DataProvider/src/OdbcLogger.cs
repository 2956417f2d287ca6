using System;
using System.Collections.Generic;
using System.Text;

namespace DataProvider
{
    /// <summary>
    /// ODBCログ出力クラス
    /// </summary>
    internal sealed class OdbcLogger
    {
        /// <summary>
        /// ログレベル(常に出力)
        /// </summary>
        public static readonly int Unconditional = 9999;

        /// <summary>
        /// ログレベル(Critical)
        /// </summary>
        public static readonly int Critical = 1;

        /// <summary>
        /// ログレベル(Error)
        /// </summary>
        public static readonly int Error = 2;

        /// <summary>
        /// ログレベル(Warning)
        /// </summary>
        public static readonly int Warning = 3;

        /// <summary>
        /// ログレベル(Info)
        /// </summary>
        public static readonly int Info = 4;

        /// <summary>
        /// ログレベル(Debug)
        /// </summary>
        public static readonly int Debug = 5;

        /// <summary>
        /// ファイルログのコアアクセスオブジェクト
        /// </summary>
        private EmbeddedScriptBase Q;

        /// <summary>
        /// ハンドラID文字列
        /// </summary>
        private string u;

        /// <summary>
        /// ソース名
        /// </summary>
        private string b;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="strSize">ログサイズの上限</param>
        /// <param name="nRolls">Rolls</param>
        /// <param name="strFile">ファイル文字コード(指定しない場合は未使用)</param>
        /// <param name="ncnt">ログレベル</param>
        /// <param name="sv">ハンドル</param>
        /// <param name="strEcho">エコー文字列</param>
        public OdbcLogger(string strPath, string strSize, int nRolls, string strFile, int ncnt, OdbcHandleBase sv, string strEcho) {
            // The file log is shared through Logger2.GetOrCreate, so several loggers with the same
            // arguments may write to one file; strEcho is handed to the wrapper with it.
            this.Q = new EmbeddedScriptBase(Logger2.GetOrCreate(strPath, strSize, nRolls, strFile, ncnt), strEcho);
            // The handle id is taken once here and repeated in every Unconditional entry; sv must
            // not be null.
            this.u = sv.U().ToString();
        }

        /// <summary>
        /// シンプルログ出力
        /// </summary>
        /// <param name="ncnt">出力レベル</param>
        /// <param name="strSource">出力ソース名</param>
        /// <param name="strMsg">出力メッセージ</param>
        public void Log(int ncnt, string strSource, string strMsg) {
            // Every Log overload checks the level first, so formatting and buffer dumps cost
            // nothing when the entry would be dropped.
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">出力レベル</param>
        /// <param name="strSource">出力ソース名</param>
        /// <param name="strMsg">出力メッセージ</param>
        /// <param name="v1">パラメータ</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        /// <param name="v6">v6</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5, object v6) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5, v6);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        /// <param name="v6">v6</param>
        /// <param name="v7">v7</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5, object v6, object v7) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5, v6, v7);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        /// <param name="v6">v6</param>
        /// <param name="v7">v7</param>
        /// <param name="v8">v8</param>
        /// <param name="v9">v9</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5, object v6, object v7, object v8, object v9) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5, v6, v7, v8, v9);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        /// <param name="v6">v6</param>
        /// <param name="v7">v7</param>
        /// <param name="v8">v8</param>
        /// <param name="v9">v9</param>
        /// <param name="v10">v10</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5, object v6, object v7, object v8, object v9, object v10) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10);
            }
        }

        /// <summary>
        /// パラメータ付きログ出力
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v1">v1</param>
        /// <param name="v2">v2</param>
        /// <param name="v3">v3</param>
        /// <param name="v4">v4</param>
        /// <param name="v5">v5</param>
        /// <param name="v6">v6</param>
        /// <param name="v7">v7</param>
        /// <param name="v8">v8</param>
        /// <param name="v9">v9</param>
        /// <param name="v10">v10</param>
        /// <param name="v11">v11</param>
        /// <param name="v12">v12</param>
        /// <param name="v13">v13</param>
        public void Log(int ncnt, string strSource, string strMsg, object v1, object v2, object v3, object v4, object v5, object v6, object v7, object v8, object v9, object v10, object v11, object v12, object v13) {
            if (this.IsLevelEnabled(ncnt)) {
                this.WriteEntry(ncnt, strSource, strMsg, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13);
            }
        }

        /// <summary>
        /// 有効なログならTRUEを返す
        /// </summary>
        /// <param name="ncnt">種別ID</param>
        /// <returns>処理結果</returns>
        internal bool IsLevelEnabled(int ncnt) {
            Boolean tmp = false;

            // With no file log every level is off, including Unconditional.
            if (this.Q == null) {
                tmp = false;
            }
            else if (this.Q.GetThreshold() < OdbcLogger.Info) {
                if (ncnt == OdbcLogger.Error) {
                    tmp = true;
                }
                else {
                    tmp = false;
                }
            }
            else if (ncnt == OdbcLogger.Unconditional) {
                tmp = true;
            }
            else if (this.Q.GetThreshold() >= ncnt) {
                tmp = true;
            }
            else {
                tmp = false;
            }

            return tmp;
        }

        /// <summary>
        /// ログファイルを出力する。
        /// </summary>
        /// <param name="ncnt">ncnt</param>
        /// <param name="strSource">strSource</param>
        /// <param name="strMsg">strMsg</param>
        /// <param name="v">param</param>
        internal unsafe void WriteEntry(int ncnt, string strSource, string strMsg, params object[] v) {
            string msg = null;
            // The normal log channel is the default; only the Unconditional branch switches to the
            // debug channel.
            IStringBuilderChain lvl = LogEntry.OdbcLog;

            try {
                if (ncnt == OdbcLogger.Unconditional) {
                    // An Unconditional call with a null source writes the last source stored in b
                    // instead of a new message, and writes nothing before any source has been
                    // stored.
                    if (strSource == null) {
                        msg = this.b;
                    }
                    else {
                        // The source is stored even when strMsg is null, so a later call with a
                        // null source repeats it.
                        this.b = strSource;
                        if (strMsg != null) {
                            for (int n = 0; n < v.Length; n++) {
                                if (v[n] == null) {
                                    // Nulls are replaced first so that String.Format shows a
                                    // marker instead of an empty field.
                                    v[n] = "<NULL>";
                                }
                            }
                            StringBuilder sb = new StringBuilder();
                            sb.Append(strSource).Append("(Handler: ").Append(this.u);
                            // An empty formatted message leaves just "source(Handler: id)" without
                            // the trailing comma part.
                            String ex = String.Format(strMsg, v);
                            if (ex.Length > 0) {
                                sb.Append(", ").Append(ex);
                            }
                            sb.Append(")");
                            msg = sb.ToString();
                            lvl = LogEntry.OdbcDebugLog;
                            // Once formatted, the entry is sent at Debug level on the debug
                            // channel, not at level 9999.
                            ncnt = OdbcLogger.Debug;
                        }
                    }
                }
                else if (ncnt <= this.Q.GetThreshold()) {
                    for (int n = 0; n < v.Length; n++) {
                        if (v[n] == null) {
                            v[n] = "<NULL>";
                        }
                        else if (v[n] is Byte[]) {
                            StringBuilder sb = new StringBuilder("0x");
                            bool endZero = false;
                            byte[] bBytes = v[n] as Byte[];
                            // The dump stops at the second zero in a row and adds "...". For
                            // example {0x41, 0x00, 0x00, 0x42} gives "0x4100...", and the first
                            // zero is still printed.
                            for (int m = 0; m < bBytes.Length; m++) {
                                byte b = bBytes[m];
                                if (b == 0 && endZero) {
                                    sb.Append("...");
                                    break;
                                }
                                else {
                                    sb.Append(String.Format("{0:x2}", b));
                                }
                                endZero = (b == 0);
                            }
                            v[n] = sb.ToString().TrimEnd(new char[] { ',' });
                        }
                        else if (v[n] is IntPtr && n + 2 < v.Length) {
                            IntPtr p = (IntPtr)v[n];
                            List<byte> b = null;
                            if (p != IntPtr.Zero) {
                                // Convert.ToInt32 throws on values it cannot convert; that throw
                                // is outside the inner try and ends in the outer catch.
                                Int32 maxLength = Convert.ToInt32(v[n + 1]);
                                Int32 c = Convert.ToInt32(v[n + 2]);
                                try {
                                    // A length of -3 means read up to the terminator and work out
                                    // the byte count from the encoding code; any other negative
                                    // length reads nothing.
                                    Int32 maxSize = Math.Max(0, maxLength == -3 ? CalculateLimitedByteCount(p, maxLength, c) : maxLength);
                                    b = new List<byte>();
                                    byte* ptr = (byte*)p;
                                    byte* end = ptr + maxSize;
                                    while (ptr < end) {
                                        b.Add(*ptr);
                                        ptr += 1;
                                    }
                                }
                                catch {
                                    // This marker is overwritten just below, because b was already
                                    // created before the failing read.
                                    v[n] = "(Reading memory failure)";
                                }
                            }
                            // The pointer slot becomes a byte array, or null for a null pointer,
                            // and the index steps back one place.
                            v[n] = (b == null ? null : b.ToArray());
                            // Stepping back makes the loop see the same slot again, so the byte
                            // array is dumped as hex and a null becomes "<NULL>". The length and
                            // encoding values that follow are then formatted as plain numbers.
                            n--;
                        }
                    }
                    // An empty or null message writes nothing, even when parameters were given.
                    if (!String.IsNullOrEmpty(strMsg)) {
                        if (v.Length > 0) {
                            msg = String.Format(strMsg, v);
                        }
                        else {
                            msg = strMsg;
                        }
                        if (strSource != null) {
                            msg = strSource + " -- " + msg;
                        }
                    }
                }
            }
            catch (Exception e) {
                // A formatting or reading failure is logged as the exception text at the requested
                // level instead of being thrown to the caller.
                msg = e == null ? "" : e.Message;
            }
            // An empty message, such as one from a level that was filtered out, leads to no write
            // at all.
            if (!String.IsNullOrEmpty(msg)) {
                if (this.Q != null) {
                    this.Q.Log(ncnt, lvl, msg, new object[0]);
                }
            }
        }

        /// <summary>
        /// 終端まで読む場合の文字列のバイト数を返す
        /// </summary>
        /// <param name="p">メモリアドレス</param>
        /// <param name="length">指定長</param>
        /// <param name="encoding">文字コード種別</param>
        /// <returns>バイト数</returns>
        private static int CalculateLimitedByteCount(IntPtr p, int length, int encoding) {
            // Only a negative length means a terminated string; callers use -3.
            if (length >= 0) {
                return 0;
            }
            if (p == IntPtr.Zero) {
                return 0;
            }
            if (encoding == -1) {
                // Code -1 counts two-byte characters, so 5 characters give 10 bytes.
                return ZenraRa.OdbcEncoding.GetCharCountUCS2(p) * 2;
            }
            else if (encoding == -2) {
                // Code -2 counts four-byte characters, so 5 characters give 20 bytes.
                return ZenraRa.OdbcEncoding.GetCharCountUCS4(p) * 4;
            }
            else if (encoding == -4) {
                // Code -4 counts single bytes up to the terminator, since UTF-8 has no zero byte
                // inside a character.
                return ZenraRa.OdbcEncoding.GetCharCountA(p);
            }
            else {
                // Any other code counts single bytes.
                return ZenraRa.OdbcEncoding.GetCharCountA(p);
            }
        }
    }
}
