/*
 * Provides the static helpers the connector uses for file access, escaping, parsing, encoding and
 * settings work. File reads and writes go through a FileService that GetFileService fetches from
 * the connection under the key "file.service", and most failures are rethrown as
 * ConnectorException. Escaping and encoding come in matched pairs: XML, JSON, Base64, and
 * separator-escaped joining and splitting. Each inverse depends on the same character rules as its
 * partner, so a change to one side usually needs the same change on the other. Calls share state
 * through the culture stored by SetCulture, which EqualsIgnoreCase reads, and through the XML
 * entity table built on the first EscapeXml call.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace SapConnector
{
    /// <summary>
    /// Every member is static and the class defines no constructor, so callers reach everything as
    /// CommonHelpers.Member and all static fields are shared by every thread in the process.
    /// </summary>
    class CommonHelpers
    {
        /// <summary>
        /// The field is public and not readonly, so any caller can reassign it for the whole
        /// process; BuildCsv reads System.Environment.NewLine directly and does not use this field.
        /// </summary>
        public static string NewLine = System.Environment.NewLine;

        /// <summary>
        /// This is a custom format string: four-digit year through milliseconds, a literal T
        /// between date and time, and a zzzz offset specifier at the end.
        /// </summary>
        public static string IsoDateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

        /// <summary>
        /// ParseByteSize checks these suffixes in array order with EndsWith on the lower-cased
        /// input. Each index pairs with the same index in SizeMultipliers, so both arrays must keep
        /// the same length and order.
        /// </summary>
        private static string[] SizeSuffixes = new string[]
        { 
            "k", 
            "kb", 
            "m", 
            "mb", 
            "g", 
            "gb"
        };

        /// <summary>
        /// These are the byte counts for the suffix at the same index: 1024 for k, 1024 * 1024 for
        /// m and 1024 * 1024 * 1024 for g. Each b form repeats the value of its single-letter form.
        /// </summary>
        private static int[] SizeMultipliers = new int[]
        { 
            1024, 
            1024, 
            1048576, 
            1048576, 
            1073741824, 
            1073741824
        };

        /// <summary>
        /// SetCulture stores the chosen culture here. Null means no culture has been chosen. While
        /// the field is set, EqualsIgnoreCase compares under it whatever the current thread culture
        /// is.
        /// </summary>
        private static System.Globalization.CultureInfo customCulture = null;

        /// <summary>
        /// The table is filled on the first EscapeXml call and reused afterwards. Its keys are
        /// decimal character codes written as text.
        /// </summary>
        private static NameIndex xmlEntities = null;

        /// <summary>
        /// WriteHexDigits uses this table when lower case is requested; index n holds the digit for
        /// nibble value n.
        /// </summary>
        private static char[] LowerHexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

        /// <summary>
        /// WriteHexDigits uses this table when upper case is requested; index n holds the digit for
        /// nibble value n, as in the lower-case table.
        /// </summary>
        private static char[] UpperHexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// A null or empty name leaves any earlier choice in place. A name that
        /// CultureInfo.GetCultureInfo rejects is swallowed by the empty catch, so this method only
        /// ever assigns a non-null culture to the field.
        /// </summary>
        public static void SetCulture(string h)
        {
            bool k = !IsNullOrEmpty(h);
            if (!k)
            {
            }
            else
            {
                try
                {
                    customCulture = System.Globalization.CultureInfo.GetCultureInfo(h);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The result is true when the current thread culture's LCID equals 1055. It is read on
        /// every EqualsIgnoreCase call, so it follows culture changes made at any time.
        /// </summary>
        private static bool IsTurkishCulture
        {
            get
            {
                bool h = System.Globalization.CultureInfo.CurrentCulture.LCID == 1055;
                return h;
            }
        }

        /// <summary>
        /// Opens path i through the connection's file service, passing mode "r" and false to P. Any
        /// exception is rethrown as a new ConnectorException built from its message text only,
        /// without the inner exception. That includes the ConnectorException GetFileService throws
        /// when the service is absent.
        /// </summary>
        public static System.IO.Stream OpenReadStream(ITableConnection h, string i)
        {
            try
            {
                FileService k = GetFileService(h);
                return k.P(i, "r", false);
            }
            catch (System.Exception r)
            {
                throw new ConnectorException(r.Message);
            }
        }

        /// <summary>
        /// Asks the file service through CQ first. If that throws for any reason, a missing service
        /// included, the method scans backwards for the last backslash, slash or colon and returns
        /// the text after it. For example, C:\data\a.txt and C:a.txt both give a.txt, dir/ gives an
        /// empty string, and a path with no separator comes back unchanged.
        /// </summary>
        public static string GetFileNameFromPath(ITableConnection h, string i)
        {
            try
            {
                FileService k = GetFileService(h);
                return k.CQ(i);
            }
            catch (System.Exception)
            {
                int y = i.Length;
                for (int z = y - 1; z >= 0; z--)
                {
                    char s = i[z];
                    bool C = s != '\\' && s != '/' && s != ':';
                    if (!C)
                    {
                        return i.Substring(z + 1, y - z - 1);
                    }
                }
                return i;
            }
        }

        /// <summary>
        /// The path goes through ToLocalPath before FileHandle sees it, so an absolute URI is
        /// resolved first; the result is whatever M() returns for that handle.
        /// </summary>
        public static string GetResourceFileName(string h)
        {
            FileHandle i = new FileHandle(ToLocalPath(h));
            string k = i.M();
            return k;
        }

        /// <summary>
        /// The path goes through the same ToLocalPath step as GetResourceFileName before the handle
        /// is built; the result is whatever B() returns for it.
        /// </summary>
        public static long GetResourceSize(string h)
        {
            FileHandle i = new FileHandle(ToLocalPath(h));
            long k = i.B();
            return k;
        }

        /// <summary>
        /// The input comes back unchanged unless Uri.TryCreate accepts it as absolute; only then is
        /// UriResolver asked. If the resolver's constructor or u() throws, the input is returned as
        /// is. On Windows a drive path such as C:\x also parses as an absolute file URI and so goes
        /// through the resolver, while relative text never does. A null input fails TryCreate and
        /// comes back as null.
        /// </summary>
        public static string ToLocalPath(string h)
        {
            string i = h;
            bool k = true;
            System.Uri r = null;
            k = System.Uri.TryCreate(h, System.UriKind.Absolute, out r);
            bool y = !k;
            if (!y)
            {
                try
                {
                    UriResolver z = new UriResolver(h);
                    i = z.u();
                }
                catch (System.Exception)
                {
                }
            }
            string s = i;
            return s;
        }

        /// <summary>
        /// Each call waits at most once, so a longer wait takes repeated calls. A negative i counts
        /// as an expired timeout and throws RfcException while the lock is held; the finally block
        /// still releases the lock. With k true the Windows Forms message queue is pumped before
        /// waiting. A positive i waits at most 20 ms: i = 150 waits 20, i = 5 waits 5, and i = 0
        /// does not wait.
        /// </summary>
        public static void WaitForLock(object h, int i, bool k)
        {
            bool r = false;
            object y = default(object);
            try
            {
                // The ref overload of Monitor.Enter sets r only once the lock is actually taken,
                // so the finally block exits only a monitor this call owns; y keeps the object
                // that was entered.
                System.Threading.Monitor.Enter(y = h, ref r);
                bool z = i >= 0;
                if (!z)
                {
                    throw new RfcException("UtilitiesDoEvents", "Timeout.");
                }
                z = !k;
                if (!z)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                z = i <= 0;
                if (!z)
                {
                    // Monitor.Wait releases h's lock for the wait and takes it back before
                    // returning, so a Pulse on h ends the wait early. The cap of 20 keeps each
                    // call short.
                    System.Threading.Monitor.Wait(h, i > 20 ? 20 : i);
                }
            }
            finally
            {
                bool z = !r;
                if (!z)
                {
                    System.Threading.Monitor.Exit(y);
                }
            }
        }

        /// <summary>
        /// The result is the lock path, GetResourceFileName(i) plus ".lock" inside directory h, or
        /// an empty string when the lock was not taken. A null h puts the lock in
        /// GetParentDirectory(i). An existing lock file gives "" at once. Otherwise the directory
        /// is created if needed, and the path is returned only when c() on a handle for it returns
        /// true. ReleaseLockFile takes this returned path.
        /// </summary>
        public static string AcquireLockFile(string h, string i)
        {
            bool k = !(h == null);
            if (!k)
            {
                h = CommonHelpers.GetParentDirectory(i);
            }
            string r = CommonHelpers.CombinePath(h, CommonHelpers.GetResourceFileName(i) + ".lock");
            bool y = !CommonHelpers.FileExists(r);
            string z;
            if (!y)
            {
                z = "";
            }
            else
            {
                CommonHelpers.EnsureDirectory(h);
                bool @as = new FileHandle(r).c();
                z = (@as ? r : "");
            }
            return z;
        }

        /// <summary>
        /// Calls t() on a handle for h only when FileExists is true; FileExists also gives false
        /// when building or checking the handle throws, and in that case nothing happens.
        /// </summary>
        public static void ReleaseLockFile(string h)
        {
            bool i = !CommonHelpers.FileExists(h);
            if (!i)
            {
                new FileHandle(h).t();
            }
        }

        /// <summary>
        /// Opens the path through the file service and drains it with ReadStreamToEnd. The stream
        /// is cast to InputByteStream, so a service that returns another stream type fails with
        /// InvalidCastException. That error, like every other here, is rethrown as a
        /// ConnectorException wrapping the original.
        /// </summary>
        public static byte[] ReadAllBytes(ITableConnection h, string i)
        {
            try
            {
                FileService k = GetFileService(h);
                return CommonHelpers.ReadStreamToEnd((InputByteStream)(k.P(i, "r", false)));
            }
            catch (System.Exception r)
            {
                throw new ConnectorException(r);
            }
        }

        /// <summary>
        /// The loop continues while EL returns a positive count, and exactly that many bytes are
        /// passed to the builder on each pass; the builder's x() gives the result. Read errors,
        /// including a null h, are rethrown as a ConnectorException wrapping the cause. The finally
        /// block calls CE on a non-null h whether reading succeeded or not and ignores CE's own
        /// errors, so they never replace the result or the original read error.
        /// </summary>
        internal static byte[] ReadStreamToEnd(InputByteStream h)
        {
            ByteBuilder i = new ByteBuilder();
            byte[] k;
            int r;
            bool by;
            try
            {
                // One buffer serves every pass, which is why only the first r bytes, as counted by
                // that pass, are handed on each time.
                k = new byte[10240];
                while ((r = h.EL(k, 0, 10240)) > 0)
                {
                    i.o(k, 0, r);
                }
            }
            catch (System.Exception y)
            {
                throw new ConnectorException(y);
            }
            finally
            {
                try
                {
                    by = h != null;
                    if (by)
                    {
                        h.CE();
                    }
                }
                catch (System.Exception)
                {
                }
            }
            byte[] @as = i.x();
            return @as;
        }

        /// <summary>
        /// Builds a sibling name for h with the current local time inserted and makes the candidate
        /// handle from the original's g() and that name. The name is rebuilt on every pass until
        /// j() on the candidate returns false; that candidate is then passed to x on the original
        /// and the loop ends. If M() returns app.log, the candidate is app- plus the stamp plus
        /// .log. z is the first dot, so for a multi-dot name the split happens there, and a name
        /// with no dot just gets the hyphen and stamp appended.
        /// </summary>
        public static void RollLogFile(string h)
        {
            FileHandle i = new FileHandle(h);
            for (; ; )
            {
                // The stamp only has one-second resolution, so passes made within the same second
                // produce the same candidate name.
                string k = System.DateTime.Now.ToString("yyyyMMddHH-mmss");
                string r = i.M();
                string y = "";
                int z = r.IndexOf(".");
                bool cd = z > -1;
                if (cd)
                {
                    y = StringSlicer.x(r, z + 1);
                    r = StringSlicer.p(r, 0, z);
                }
                string @as = r + "-" + k;
                cd = y.Length > 0;
                if (cd)
                {
                    @as = @as + "." + y;
                }
                FileHandle by = new FileHandle(i.g(), @as);
                cd = by.j();
                if (!cd)
                {
                    i.x(by);
                    break;
                }
            }
        }

        /// <summary>
        /// Turns text such as 10k, 5MB or 2g into a byte count, and returns -1 for null, empty or
        /// unparsable text. The first suffix in SizeSuffixes that the lower-cased text ends with is
        /// cut off and sets the multiplier; with no suffix the multiplier is 1. Apart from -1, the
        /// result is never below 102400. For example, 10k gives 10 * 1024 = 10240, which is raised
        /// to 102400, while 5mb gives 5 * 1048576 = 5242880 and 200000 stays 200000.
        /// </summary>
        public static long ParseByteSize(string h)
        {
            bool k = h == null || h.Length <= 0;
            long z;
            if (k)
            {
                z = -1L;
            }
            else
            {
                h = h.ToLower();
                int i = 1;
                string @as = h;
                int r = 0;
                while (r < CommonHelpers.SizeSuffixes.Length)
                {
                    // Checking k before kb does no harm, because text like 10kb does not end with
                    // k; it matches kb at its own index instead.
                    bool by = h.EndsWith(CommonHelpers.SizeSuffixes[r]);
                    if (by)
                    {
                        @as = StringSlicer.p(@as, 0, @as.Length - CommonHelpers.SizeSuffixes[r].Length);
                        i = CommonHelpers.SizeMultipliers[r];
                        break;
                    }
                    r++;
                }
                try
                {
                    // long.Parse uses the current culture and the default integer style, so a sign
                    // and surrounding white space are accepted: 10 kb parses as 10 * 1024 and is
                    // raised to 102400, while 1.5m throws and gives -1. A negative value such as
                    // -5 is raised to 102400 by Math.Max.
                    z = System.Math.Max(102400L, (long)i * long.Parse(@as));
                }
                catch (System.Exception)
                {
                    z = -1L;
                }
            }
            return z;
        }

        /// <summary>
        /// Reads the whole file at local path h with StreamReader's default encoding detection. Any
        /// failure, such as a missing file or a null path, becomes a ConnectorException carrying
        /// only the message. The reader is closed in finally even when reading fails.
        /// </summary>
        public static string ReadAllText(string h)
        {
            string i = null;
            System.IO.TextReader k = null;
            string text ;
            try
            {
                k = new System.IO.StreamReader(h);
                i = k.ReadToEnd();
            }
            catch (System.Exception r)
            {
                throw new ConnectorException(r.Message);
            }
            finally
            {
                bool s = k == null;
                if (!s)
                {
                    k.Close();
                }
            }
            text = i;
            return text;
        }

        /// <summary>
        /// Writes text i to path k through the file service as US-ASCII, so each non-ASCII
        /// character becomes the encoder's replacement '?'. Note the text comes before the path.
        /// With r true the mode is fw+ instead of fw, and r is passed inverted as the third
        /// argument to z. Only IOException is wrapped in ConnectorException; other errors, such as
        /// a missing file service, propagate as thrown. The stream is closed in finally, with close
        /// errors ignored.
        /// </summary>
        public static void WriteFileText(ITableConnection h, string i, string k, bool r)
        {
            byte[] y = CommonHelpers.GetEncodedBytes(i, "US-ASCII");
            System.IO.Stream z = null;
            try
            {
                FileService @as = GetFileService(h);
                string by = "fw";
                bool cd = !r;
                if (!cd)
                {
                    by += "+";
                }
                z = @as.z(k, by, !r);
                z.Write(y, 0, y.Length);
            }
            catch (System.IO.IOException s)
            {
                throw new ConnectorException(s);
            }
            finally
            {
                try
                {
                    bool cd = z == null;
                    if (!cd)
                    {
                        z.Close();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Appends h and a line terminator to the file at path i, creating the file if it is
        /// absent; note the text comes before the path. StreamWriter's default UTF-8 encoding
        /// applies, and any failure becomes a ConnectorException with the message only.
        /// </summary>
        public static void AppendLine(string h, string i)
        {
            System.IO.TextWriter k = null;
            try
            {
                k = new System.IO.StreamWriter(i, true);
                k.WriteLine(h);
            }
            catch (System.Exception r)
            {
                throw new ConnectorException(r.Message);
            }
            finally
            {
                bool y = k == null;
                if (!y)
                {
                    k.Close();
                }
            }
        }

        /// <summary>
        /// Joins h and i unless i can stand alone. A null i gives null, an empty h gives i
        /// unchanged, and a rooted i is returned as is. For example, C:\logs with a.txt gives
        /// C:\logs\a.txt, while C:\logs with D:\b.txt gives D:\b.txt.
        /// </summary>
        public static string CombinePath(string h, string i)
        {
            string k;
            string text ;
            bool r = !(i == null);
            if (!r)
            {
                text = null;
            }
            else
            {
                r = !CommonHelpers.IsNullOrEmpty(h);
                if (!r)
                {
                    text = i;
                }
                else
                {
                    k = i;
                    r = (System.IO.Path.IsPathRooted(i) || h == null);
                    if (!r)
                    {
                        k = System.IO.Path.Combine(h, i);
                    }
                    text = k;
                }
            }
            return text;
        }

        /// <summary>
        /// The result is j() on a handle for h. Any exception while building the handle or calling
        /// j() counts as false, so malformed path text reads the same as a false result.
        /// </summary>
        public static bool FileExists(string h)
        {
            bool text ;
            try
            {
                text = new FileHandle(h).j();
            }
            catch (System.Exception)
            {
                bool text2 = false;
                return text2;
            }
            return text;
        }

        /// <summary>
        /// Returns true when the first space-separated word, upper-cased, is EXEC or EXECUTE; white
        /// space around the whole text is trimmed first. Only the space character separates words,
        /// so exec followed by a tab and a name is one word and gives false. EXECUTED x also gives
        /// false. A null h throws NullReferenceException from ToUpper.
        /// </summary>
        public static bool IsExecCommand(string h)
        {
            string i = h.ToUpper();
            string[] k = CommonHelpers.SplitByString(i, false, " ");
            bool text;
            bool r = k.Length <= 0 || (!k[0].Equals("EXEC") && !k[0].Equals("EXECUTE"));
            if (!r)
            {
                text = true;
            }
            else
            {
                text = false;
            }
            return text;
        }

        /// <summary>
        /// Returns the absolute form of h's directory part, with relative paths resolved against
        /// the process's current directory. For a root such as C:\ GetDirectoryName returns null
        /// and GetFullPath throws ArgumentNullException. For a bare name such as a.txt the
        /// directory part is empty, and GetFullPath rejects it with ArgumentException;
        /// AcquireLockFile meets this case when its directory argument is null.
        /// </summary>
        public static string GetParentDirectory(string h)
        {
            string i = System.IO.Path.GetDirectoryName(h);
            string text = System.IO.Path.GetFullPath(i);
            return text;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent directories; the Exists check
        /// only avoids the call when the directory is already present.
        /// </summary>
        public static void EnsureDirectory(string h)
        {
            bool i = System.IO.Directory.Exists(h);
            if (!i)
            {
                System.IO.Directory.CreateDirectory(h);
            }
        }

        /// <summary>
        /// The result is the same as GetFileNameWithoutExtension(i) and does not depend on h.
        /// </summary>
        public static string GetFileBaseName(ITableConnection h, string i)
        {
            string text = CommonHelpers.GetFileNameWithoutExtension(i);
            return text;
        }

        /// <summary>
        /// Path.GetFileNameWithoutExtension drops only the last extension, so a.tar.gz gives a.tar
        /// and a path ending in a separator gives an empty string.
        /// </summary>
        public static string GetFileNameWithoutExtension(string h)
        {
            string i = System.IO.Path.GetFileNameWithoutExtension(h);
            return i;
        }

        /// <summary>
        /// Lists the files directly inside directory h whose names match wildcard pattern i, with h
        /// as given prefixed to each; subdirectories are not searched.
        /// </summary>
        public static string[] GetFilesMatching(string h, string i)
        {
            string[] text = System.IO.Directory.GetFiles(h, i);
            return text;
        }

        /// <summary>
        /// File.Delete does not throw when the file is already absent, but it does throw when the
        /// directory is missing or the file is in use.
        /// </summary>
        public static void DeleteFile(string h)
        {
            System.IO.File.Delete(h);
        }

        /// <summary>
        /// Builds the handle on h as given, without the ToLocalPath step the resource helpers
        /// apply, and returns H() for it.
        /// </summary>
        public static bool IsDirectoryPath(string h)
        {
            bool text = new FileHandle(h).H();
            return text;
        }

        /// <summary>
        /// Null and empty input come back unchanged, and a path that GetFullPath rejects is
        /// returned exactly as passed, so the result can still be relative or malformed.
        /// </summary>
        public static string GetFullPathSafe(string h)
        {
            bool k = h != null && h.Length > 0;
            string text;
            if (!k)
            {
                text = h;
            }
            else
            {
                try
                {
                    h = System.IO.Path.GetFullPath(h);
                }
                catch (System.Exception)
                {
                }
                text = h;
            }
            return text;
        }

        /// <summary>
        /// Path.GetPathRoot gives C:\ for C:\a\b, an empty string for a relative path, and null for
        /// null input.
        /// </summary>
        public static string GetPathRoot(string h)
        {
            h = System.IO.Path.GetPathRoot(h);
            string text = h;
            return text;
        }

        public static bool IsRootedPath(string h)
        {
            bool text = System.IO.Path.IsPathRooted(h);
            return text;
        }

        /// <summary>
        /// Uses the current culture and the default floating-point style, so 1,5 passes or fails
        /// depending on that culture's decimal separator, 1e3 passes, and null gives false.
        /// </summary>
        public static bool IsNumeric(string h)
        {
            double i = 0.0;
            bool text = double.TryParse(h, out i);
            return text;
        }

        /// <summary>
        /// Trims the string h.GetFieldType(i) returns, converts it with BoolParser.M and casts the
        /// result to int. Any failure, including a null string whose Trim throws, becomes a
        /// ConnectorException whose message names i.
        /// </summary>
        public static int GetIntegerSetting(ITableConnection h, string i, string k)
        {
            int i2;
            try
            {
                i2 = (int)BoolParser.M(h.GetFieldType(i).Trim());
            }
            catch (System.Exception)
            {
                string text = "You must provide an integer value for " + i;
                throw new ConnectorException(text);
            }
            return i2;
        }

        /// <summary>
        /// Uses int.Parse under the current culture. Null, overflowing and badly formatted input
        /// all become a ConnectorException whose message quotes the input.
        /// </summary>
        public static int ParseInteger(string h)
        {
            int i2;
            try
            {
                i2 = int.Parse(h);
            }
            catch (System.Exception)
            {
                string text = "The value " + h + " is not a valid integer.";
                throw new ConnectorException(text);
            }
            return i2;
        }

        /// <summary>
        /// Fixes the culture to invariant: 1,234.5 gives 1234.5 on any machine, and null or empty
        /// text gives default i.
        /// </summary>
        public static double ParseDouble(string h, double i)
        {
            double text = CommonHelpers.ParseDoubleWithCulture(h, i, System.Globalization.CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>
        /// Null or empty h returns default i untouched; anything else must parse, or a
        /// ConnectorException quoting h is thrown. NumberStyles.Any also accepts currency symbols,
        /// thousands separators, exponents and parentheses, so (5) gives -5. A string of only
        /// spaces is not empty and therefore throws.
        /// </summary>
        public static double ParseDoubleWithCulture(string h, double i, System.Globalization.CultureInfo k)
        {
            double text;
            bool r = !CommonHelpers.IsNullOrEmpty(h);
            if (!r)
            {
                text = i;
            }
            else
            {
                r = double.TryParse(h, NumberStyles.Any, k, out text);
                if (!r)
                {
                    string text2 = "Error parsing double value [" + h + "].";
                    throw new ConnectorException(text2);
                }
            }
            return text;
        }

        /// <summary>
        /// Follows the same rule as ParseDoubleWithCulture, but int.TryParse uses the current
        /// culture and the default integer style. Surrounding spaces and a leading sign pass, while
        /// 1,000 and values outside int range throw a ConnectorException.
        /// </summary>
        public static int ParseIntOrDefault(string h, int i)
        {
            int text;
            bool r = !CommonHelpers.IsNullOrEmpty(h);
            if (!r)
            {
                text = i;
            }
            else
            {
                r = int.TryParse(h, out text);
                if (!r)
                {
                    string text2 = "Error parsing int value [" + h + "].";
                    throw new ConnectorException(text2);
                }
            }
            return text;
        }

        /// <summary>
        /// Follows the same rule for long. ParseDateTimeWithFormat catches the exception this
        /// throws for digit strings too long for a long.
        /// </summary>
        public static long ParseLongOrDefault(string h, long i)
        {
            long text;
            bool r = !CommonHelpers.IsNullOrEmpty(h);
            if (!r)
            {
                text = i;
            }
            else
            {
                r = long.TryParse(h, out text);
                if (!r)
                {
                    string text2 = "Error parsing long value [" + h + "].";
                    throw new ConnectorException(text2);
                }
            }
            return text;
        }

        /// <summary>
        /// Null or empty input gives i. Otherwise the trimmed, lower-cased text must be 1, y, yes
        /// or true, which give true, or 0, n, no or false, which give false. Anything else throws
        /// ConnectorException, including a string of only spaces, which is non-empty before
        /// trimming and empty after.
        /// </summary>
        public static bool ParseBoolOrDefault(string h, bool i)
        {
            bool text;
            bool r = !CommonHelpers.IsNullOrEmpty(h);
            if (!r)
            {
                text = i;
            }
            else
            {
                h = h.Trim().ToLower();
                r = (!h.Equals("1") && !h.Equals("y") && !h.Equals("yes") && !h.Equals("true"));
                if (!r)
                {
                    text = true;
                }
                else
                {
                    r = (!h.Equals("0") && !h.Equals("n") && !h.Equals("no") && !h.Equals("false"));
                    if (!r)
                    {
                        text = false;
                    }
                    else
                    {
                        string text2 = "Error parsing boolean value [" + h + "].";
                        throw new ConnectorException(text2);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Both shorter overloads end in ResolveConfigValue: this one passes a null type name, and
        /// GetTypedConfigValue passes false for the flag.
        /// </summary>
        public static ConfigValue GetConfigValue(string h, ConfigValue i)
        {
            ConfigValue text = CommonHelpers.GetTypedConfigValue(h, i, null);
            return text;
        }

        public static ConfigValue GetTypedConfigValue(string h, ConfigValue i, string k)
        {
            ConfigValue text = CommonHelpers.ResolveConfigValue(h, i, k, false);
            return text;
        }

        /// <summary>
        /// Null or empty h returns default i unchanged, with no call made. Otherwise ConfigValue.a
        /// receives the text, type name k and flag r.
        /// </summary>
        public static ConfigValue ResolveConfigValue(string h, ConfigValue i, string k, bool r)
        {
            ConfigValue text;
            bool y = !CommonHelpers.IsNullOrEmpty(h);
            if (!y)
            {
                text = i;
            }
            else
            {
                text = ConfigValue.a(h, k, r);
            }
            return text;
        }

        /// <summary>
        /// An empty string counts as missing, so both null and "" give i.
        /// </summary>
        public static string GetStringOrDefault(string h, string i)
        {
            string text = (CommonHelpers.IsNullOrEmpty(h) ? i : h);
            return text;
        }

        /// <summary>
        /// The invariant culture keeps output stable across machines: 1234.5 becomes "1234.5"
        /// whatever the system culture.
        /// </summary>
        public static string ToInvariantString(object h)
        {
            string text = CommonHelpers.FormatValue(h, System.Globalization.CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>
        /// Null gives an empty string. A DateTime uses the fixed pattern yyyy-MM-dd HH:mm:ss, with
        /// 24-hour time and no fraction or offset. Any other IFormattable uses its general format
        /// in culture i, and everything else uses plain ToString. For example, 1234.5 gives 1234,5
        /// under a culture whose decimal separator is a comma.
        /// </summary>
        public static string FormatValue(object h, System.Globalization.CultureInfo i)
        {
            bool k = h == null;
            string text;
            if (k)
            {
                text = "";
            }
            else
            {
                // The DateTime test must come before the IFormattable test, because DateTime also
                // implements IFormattable and would otherwise get the culture's general date
                // format.
                bool r = h is System.DateTime;
                if (r)
                {
                    text = ((System.DateTime)h).ToString("yyyy-MM-dd HH:mm:ss", i);
                }
                else
                {
                    bool y = h is System.IFormattable;
                    if (y)
                    {
                        text = ((System.IFormattable)h).ToString(null, i);
                    }
                    else
                    {
                        text = h.ToString();
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Picks the comparison in a fixed order. A culture stored by SetCulture always wins.
        /// Without one, a current culture with LCID 1055 gets a current-culture case-insensitive
        /// compare. Every other case goes to StringSlicer.j. In the first two branches
        /// String.Compare treats null as equal only to null.
        /// </summary>
        public static bool EqualsIgnoreCase(string h, string i)
        {
            bool k = !CommonHelpers.IsTurkishCulture || CommonHelpers.customCulture != null;
            bool text;
            if (!k)
            {
                text = (System.String.Compare(h, i, System.StringComparison.CurrentCultureIgnoreCase) == 0);
            }
            else
            {
                k = CommonHelpers.customCulture == null;
                if (!k)
                {
                    text = (System.String.Compare(h, i, CommonHelpers.customCulture, System.Globalization.CompareOptions.IgnoreCase) == 0);
                }
                else
                {
                    text = StringSlicer.j(h, i);
                }
            }
            return text;
        }

        /// <summary>
        /// Always returns True or False with a capital letter, whatever the culture.
        /// </summary>
        public static string BoolToString(bool h)
        {
            string i = (h ? "True" : "False");
            return i;
        }

        public static string IntToString(int h)
        {
            string i = h.ToString();
            return i;
        }

        public static string LongToString(long h)
        {
            string i = h.ToString();
            return i;
        }

        /// <summary>
        /// Unlike ToInvariantString, this uses the current culture, so 1.5 can come out as 1,5.
        /// </summary>
        public static string DoubleToString(double h)
        {
            string i = h.ToString();
            return i;
        }

        public static bool IsNullOrEmpty(string h)
        {
            bool i = h == null || !(h.Length > 0);
            return i;
        }

        /// <summary>
        /// The result of ScriptEncoder.w has every apostrophe replaced with %27.
        /// </summary>
        public static string EscapeSingleQuotes(string h)
        {
            string i = ScriptEncoder.w(h).Replace("'", "%27");
            return i;
        }

        public static string EncodeScript(string h)
        {
            string i = ScriptEncoder.u(h);
            return i;
        }

        /// <summary>
        /// Calls ToSlug with lower-casing off, so capital letters are kept.
        /// </summary>
        public static string ToSimpleSlug(string h)
        {
            string text = CommonHelpers.ToSlug(h, false);
            return text;
        }

        /// <summary>
        /// Builds an identifier-like string from h one character at a time. Lower-case letters,
        /// digits and hyphens are copied, and capitals are copied as they are or lower-cased when i
        /// is true. Any other character up to 'z' becomes one '_', and runs of such characters
        /// collapse to one. A character above 'z' (all non-ASCII text, plus {, |, } and ~) is
        /// replaced by its UTF-8 bytes, each written as two letters from 'a' to 'p'. For example,
        /// Hello World gives Hello_World, or hello_world with i true. sc tracks the last character
        /// written, and y records that a colon has already been kept.
        /// </summary>
        public static string ToSlug(string h, bool i)
        {
            TextBuilder k = new TextBuilder();
            char[] r = h.ToCharArray();
            bool y = false;
            bool z = false;
            char sc = '.';
            int j = 0;
            while (j < r.Length)
            {
                char s = r[j];
                bool C = (s >= 'a' && s <= 'z') || (s >= '0' && s <= '9') || s == '-' || s == '_' || s == ':';
                if (C)
                {
                    bool br = s == ':';
                    if (br)
                    {
                        // Only the first colon is kept, and only when it is not the last character
                        // of h. A later or trailing colon is treated like any other disallowed
                        // character: it becomes '_' unless the last character written was already
                        // '_'.
                        bool ag = !y && j < h.Length - 1;
                        if (ag)
                        {
                            sc = s;
                            k.VJ(s);
                            y = true;
                        }
                        else
                        {
                            bool cx = sc != '_';
                            if (cx)
                            {
                                k.VJ('_');
                                sc = '_';
                                z = false;
                            }
                        }
                    }
                    else
                    {
                        // z is true when the last '_' came from a real underscore in h and false
                        // when it replaced another character. So a__b keeps both underscores,
                        // while "a _b" gives a_b: the space's replacement is written, and the real
                        // underscore right after it is dropped.
                        bool co = s == '_';
                        if (co)
                        {
                            bool w = sc != '_' || z;
                            if (w)
                            {
                                k.VJ(s);
                            }
                            z = true;
                            sc = '_';
                        }
                        else
                        {
                            sc = s;
                            k.VJ(s);
                        }
                    }
                }
                else
                {
                    bool ag = s >= 'A' && s <= 'Z';
                    if (ag)
                    {
                        sc = s;
                        bool ce = i;
                        if (ce)
                        {
                            // Adding 97 - 65 = 32 maps 'A'..'Z' onto 'a'..'z', so 'H' (72) becomes
                            // 'h' (104).
                            k.VJ((char)((int)s + 97 - 65));
                        }
                        else
                        {
                            k.VJ(s);
                        }
                    }
                    else
                    {
                        bool cs = s <= 'z';
                        if (!cs)
                        {
                            byte[] cl = null;
                            try
                            {
                                // Each byte writes its low nibble first, each nibble added to 'a'.
                                // 'é' is UTF-8 0xC3 0xA9, so 0xC3 gives 'd' (3) then 'm' (12), and
                                // 0xA9 gives 'j' (9) then 'k' (10), which makes "dmjk". sc then
                                // holds a letter, so a following disallowed character still gets
                                // its '_'.
                                cl = CommonHelpers.GetEncodedBytes(System.String.Concat((object)s), "utf-8");
                            }
                            catch (System.Exception)
                            {
                            }
                            for (int x = 0; x < cl.Length; x++)
                            {
                                int cj = ((int)cl[x]) & 15;
                                int a = (((int)cl[x]) >> 4) & 15;
                                k.VJ((char)(cj + 97));
                                k.VJ((char)(a + 97));
                                sc = (char)(a + 97);
                            }
                        }
                        else
                        {
                            bool ad = sc != '_';
                            if (ad)
                            {
                                k.VJ('_');
                                sc = '_';
                                z = false;
                            }
                        }
                    }
                }
                j++;
            }
            string text = k.ToString();
            return text;
        }

        /// <summary>
        /// Keeps ASCII letters, digits and underscores, turns every other character into '_', and
        /// never writes two '_' in a row, whether they come from h or from replacements. k is the
        /// last character accepted or written. For a--b__c, the first '-' writes '_' and the second
        /// is dropped; the real '_' after b is kept and the next one dropped, giving a_b_c.
        /// </summary>
        public static string ToSafeName(string h)
        {
            TextBuilder i = new TextBuilder();
            char k = '.';
            for (int r = 0; r < h.Length; r++)
            {
                char y = h[r];
                bool z = (y < 'a' || y > 'z') && (y < 'A' || y > 'Z') && (y < '0' || y > '9') && y != '_';
                if (!z)
                {
                    bool ab = k != '_' || y != '_';
                    if (ab)
                    {
                        i.VJ(y);
                    }
                    k = y;
                }
                else
                {
                    bool ab = k != '_';
                    if (ab)
                    {
                        i.VJ('_');
                        k = '_';
                    }
                }
            }
            string text = i.ToString();
            return text;
        }

        /// <summary>
        /// Null becomes an empty string rather than null, so callers can chain string calls on the
        /// result.
        /// </summary>
        public static string TrimOrEmpty(string h)
        {
            bool k = h == null;
            string text;
            if (k)
            {
                text = "";
            }
            else
            {
                text = h.Trim();
            }
            return text;
        }

        /// <summary>
        /// Replaces the apostrophe, double quote, ampersand, less-than and greater-than with named
        /// entities and copies everything else. The table is filled through u on first use, keyed
        /// by each character's decimal code as text ("38" for '&amp;'). Each character of h is
        /// looked up by formatting its code the same way, and H supplies the replacement. For
        /// example, a&lt;b &amp; 'c' gives a&amp;lt;b &amp;amp; &amp;apos;c&amp;apos;.
        /// </summary>
        public static string EscapeXml(string h)
        {
            bool k = CommonHelpers.xmlEntities == null;
            if (k)
            {
                CommonHelpers.xmlEntities = new NameIndex();
                CommonHelpers.xmlEntities.u("39", "&apos;");
                CommonHelpers.xmlEntities.u("34", "&quot;");
                CommonHelpers.xmlEntities.u("38", "&amp;");
                CommonHelpers.xmlEntities.u("60", "&lt;");
                CommonHelpers.xmlEntities.u("62", "&gt;");
            }
            TextBuilder i = new TextBuilder();
            for (int r = 0; r < h.Length; r++)
            {
                char y = h[r];
                bool z = CommonHelpers.xmlEntities.ContainsKey(System.String.Concat((object)((int)y)));
                if (z)
                {
                    i.VJ(CommonHelpers.xmlEntities.H(System.String.Concat((object)((int)y))));
                }
                else
                {
                    i.VJ(y);
                }
            }
            string text = i.ToString();
            return text;
        }

        /// <summary>
        /// Decodes the five named entities plus hexadecimal (&amp;#x..;) and decimal (&amp;#..;)
        /// references; text with no '&amp;' is returned as is. Named entities must match exactly in
        /// lower case, while the &amp;#x prefix matches in any case. Any other '&amp;' is copied
        /// through along with what follows, so &amp;nbsp; stays unchanged. For example,
        /// &amp;lt;b&amp;gt; gives &lt;b&gt;, and &amp;#x41; and &amp;#65; each give A.
        /// </summary>
        public static string UnescapeXmlEntities(string h)
        {
            bool i = h.IndexOf('&') == -1;
            string text;
            if (i)
            {
                text = h;
            }
            else
            {
                TextBuilder k = new TextBuilder();
                for (int r = 0; r < h.Length; r++)
                {
                    bool y = h[r] == '&';
                    if (y)
                    {
                        bool z = h.Length >= r + 4 && StringSlicer.p(h, r, r + 4).Equals("&lt;");
                        if (z)
                        {
                            k.VJ('<');
                            // r moves on by the entity length minus one, because the loop's own
                            // r++ supplies the last step.
                            r += 3;
                            continue;
                        }
                        bool @as = h.Length >= r + 4 && StringSlicer.p(h, r, r + 4).Equals("&gt;");
                        if (@as)
                        {
                            k.VJ('>');
                            r += 3;
                            continue;
                        }
                        bool by = h.Length >= r + 5 && StringSlicer.p(h, r, r + 5).Equals("&amp;");
                        if (by)
                        {
                            k.VJ('&');
                            r += 4;
                            continue;
                        }
                        bool ce = h.Length >= r + 6 && StringSlicer.p(h, r, r + 6).Equals("&apos;");
                        if (ce)
                        {
                            k.VJ('\'');
                            r += 5;
                            continue;
                        }
                        bool cl = h.Length >= r + 6 && StringSlicer.p(h, r, r + 6).Equals("&quot;");
                        if (cl)
                        {
                            k.VJ('"');
                            r += 5;
                            continue;
                        }
                        bool cr = h.Length >= r + 3 && StringSlicer.p(h, r, r + 3).ToLower().Equals("&#x");
                        if (cr)
                        {
                            // A cut-off hex reference drops only the '&' through continue, and the
                            // characters after it are then copied as plain text: &#x41 with no ';'
                            // gives #x41.
                            bool L = r + 3 < h.Length;
                            if (!L)
                            {
                                continue;
                            }
                            int cx = h.IndexOf(';', r + 3);
                            bool a = cx == -1;
                            if (a)
                            {
                                continue;
                            }
                            string su = StringSlicer.p(h, r + 3, cx);
                            bool cy = su.Length == 0;
                            if (cy)
                            {
                                continue;
                            }
                            // ParseHexLong throws FormatException for a non-hex digit such as
                            // &#xZZ;, and nothing here catches it, so the exception leaves the
                            // method. The value is cast to char, which keeps only its low 16 bits:
                            // &#x1F600; gives char 0xF600.
                            long cb = CommonHelpers.ParseHexLong(su);
                            k.VJ((char)cb);
                            r = cx;
                        }
                        else
                        {
                            // A decimal reference that int.Parse rejects, such as &#abc;, is
                            // swallowed by the catch. Because r still moves to the ';', the whole
                            // reference disappears from the output. A missing ';' drops only the
                            // '&', as in the hex case.
                            bool dd = h.Length > r + 1 && h[r + 1] == '#';
                            if (dd)
                            {
                                bool hasDigits = r + 2 < h.Length;
                                if (!hasDigits)
                                {
                                    continue;
                                }
                                int cf = h.IndexOf(';', r + 2);
                                bool u0 = cf == -1;
                                if (u0)
                                {
                                    continue;
                                }
                                string cc;
                                try
                                {
                                    cc = StringSlicer.p(h, r + 2, cf);
                                    bool cj = cc.Length == 0;
                                    if (cj)
                                    {
                                        continue;
                                    }
                                    k.VJ((char)int.Parse(cc));
                                }
                                catch (System.Exception)
                                {
                                }
                                r = cf;
                            }
                            else
                            {
                                k.VJ('&');
                            }
                        }
                    }
                    else
                    {
                        k.VJ(h[r]);
                    }
                }
                text = k.ToString();
            }
            return text;
        }

        /// <summary>
        /// Adds the surrounding double quotes: input a"b gives "a\"b", quotes included.
        /// </summary>
        public static string EscapeJson(string h)
        {
            string text = CommonHelpers.EscapeJsonString(h, true);
            return text;
        }

        /// <summary>
        /// Null or empty input returns an empty string with no quotes even when i asks for them, so
        /// an empty value never comes back as a pair of quote marks. A double quote or backslash
        /// gets a backslash, the five common control characters get their short escapes, and '/' is
        /// escaped only right after '&lt;', turning &lt;/ into &lt;\/. r carries the previous
        /// character into sc for that check.
        /// </summary>
        public static string EscapeJsonString(string h, bool i)
        {
            bool k = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (k)
            {
                text = "";
            }
            else
            {
                char r = '\0';
                TextBuilder y = new TextBuilder();
                bool z = i;
                if (z)
                {
                    y.VJ('"');
                }
                for (int index = 0; index < h.Length; index++)
                {
                    char sc = r;
                    r = h[index];
                    char s = r;
                    char sw = s;
                    switch (sw)
                    {
                        case '"':
                        case '\\':
                            y.VJ('\\').VJ(r);
                            break;
                        case '/':
                            bool cx = sc == '<';
                            if (cx)
                            {
                                y.VJ('\\');
                            }
                            y.VJ(r);
                            break;
                        case '\b':
                            y.VJ("\\b");
                            break;
                        case '\t':
                            y.VJ("\\t");
                            break;
                        case '\n':
                            y.VJ("\\n");
                            break;
                        case '\f':
                            y.VJ("\\f");
                            break;
                        case '\r':
                            y.VJ("\\r");
                            break;
                        default:
                            bool ce = r >= ' ' && (r < 128 || r >= 160) && (r < 8192 || r >= 8448);
                            if (!ce)
                            {
                                string x00 = "000" + CommonHelpers.LongToHex((long)r, 4, false);
                                y.VJ("\\u" + StringSlicer.x(x00, x00.Length - 4));
                            }
                            else
                            {
                                y.VJ(r);
                            }
                            break;
                    }
                }
                bool ag = i;
                if (ag)
                {
                    y.VJ('"');
                }
                text = y.ToString();
            }
            return text;
        }

        public static string UnescapeJson(string h)
        {
            bool k = !(h == null);
            string text;
            if (!k)
            {
                text = "";
            }
            else
            {
                char[] i = new char[h.Length];
                int r = 0;
                for (int y = 0; y < h.Length; y++)
                {
                    char z = h[y];
                    bool cd = z == '\\' && y < h.Length - 1;
                    if (cd)
                    {
                        char @as = h[y + 1];
                        switch (@as)
                        {
                            case '"':
                                i[r] = '"';
                                r++;
                                y++;
                                continue;
                            case '\\':
                                i[r] = '\\';
                                r++;
                                y++;
                                continue;
                            case '/':
                                i[r] = '/';
                                r++;
                                y++;
                                continue;
                            case 'b':
                                i[r] = '\b';
                                r++;
                                y++;
                                continue;
                            case 'f':
                                i[r] = '\f';
                                r++;
                                y++;
                                continue;
                            case 'n':
                                i[r] = '\n';
                                r++;
                                y++;
                                continue;
                            case 'r':
                                i[r] = '\r';
                                r++;
                                y++;
                                continue;
                            case 't':
                                i[r] = '\t';
                                r++;
                                y++;
                                continue;
                            default:
                                bool cj = @as == 'u' && y < h.Length - 5;
                                if (cj)
                                {
                                    char by = h[y + 2];
                                    char ce = h[y + 3];
                                    char cl = h[y + 4];
                                    char cr = h[y + 5];
                                    bool cx = CommonHelpers.IsHexDigit(by) && CommonHelpers.IsHexDigit(ce) && CommonHelpers.IsHexDigit(cl) && CommonHelpers.IsHexDigit(cr);
                                    if (cx)
                                    {
                                        // The four digits fill the value from the top down: 0041
                                        // gives (0 << 12) + (0 << 8) + (4 << 4) + 1 = 65, the
                                        // letter A.
                                        char cy = (char)(((int)CommonHelpers.HexDigitValue(by) << 12) + ((int)CommonHelpers.HexDigitValue(ce) << 8) + ((int)CommonHelpers.HexDigitValue(cl) << 4) + (int)CommonHelpers.HexDigitValue(cr));
                                        i[r] = cy;
                                        r++;
                                        y += 5;
                                        continue;
                                    }
                                }
                                break;
                        }
                    }
                    i[r] = z;
                    r++;
                }
                text = new string(i, 0, r);
            }
            return text;
        }

        /// <summary>
        /// Accepts both letter cases, matching the mapping HexDigitValue applies.
        /// </summary>
        private static bool IsHexDigit(char h)
        {
            bool text = (h >= '0' && h <= '9') || (h >= 'A' && h <= 'F') || (h >= 'a' && h <= 'f');
            return text;
        }

        /// <summary>
        /// Maps a character already known to be a hex digit to 0..15 by arithmetic on its code. For
        /// example, '7' is 55 - 48 = 7; 'B' is 66 - 48 = 18, minus 7 = 11; and 'b' is 98 - 48 - 32
        /// = 18, minus 7 = 11. Other characters give meaningless values, which is why UnescapeJson
        /// checks IsHexDigit first.
        /// </summary>
        private static int HexDigitValue(char h)
        {
            int i = (int)h - 48;
            bool k = h >= 'a' && h <= 'f';
            if (k)
            {
                i -= 32;
            }
            bool r = i <= 9;
            if (!r)
            {
                i -= 7;
            }
            int text = i;
            return text;
        }

        /// <summary>
        /// Null or empty text is returned without the pattern being used, so an invalid pattern
        /// throws ArgumentException only when there is text. i is a .NET regular expression, and k
        /// may use $1-style group references.
        /// </summary>
        public static string RegexReplace(string h, string i, string k)
        {
            bool r = h != null && h.Length > 0;
            string text;
            if (!r)
            {
                text = h;
            }
            else
            {
                text = System.Text.RegularExpressions.Regex.Replace(h, i, k);
            }
            return text;
        }

        /// <summary>
        /// Splits on the whole string i, not on its separate characters, and keeps empty pieces.
        /// </summary>
        public static string[] SplitAndTrim(string h, string i)
        {
            string[] text = CommonHelpers.SplitByString(h, false, i);
            return text;
        }

        /// <summary>
        /// Splits on commas without backslash escaping; i drops empty pieces.
        /// </summary>
        public static string[] SplitCommaList(string h, bool i)
        {
            string[] text = CommonHelpers.SplitByCharEscaped(h, i, ',', false);
            return text;
        }

        /// <summary>
        /// Null gives null. The whole text is trimmed, split on the string k, and each piece
        /// trimmed. With i true, RemoveEmptyEntries drops empty pieces before the trimming, so a
        /// piece of only spaces survives as "". For example, "a; ;b" on ";" gives a, "" and b
        /// either way, while a;;b with i true gives a and b.
        /// </summary>
        public static string[] SplitByString(string h, bool i, string k)
        {
            bool r = !(h == null);
            string[] text;
            if (!r)
            {
                text = null;
            }
            else
            {
                h = CommonHelpers.TrimOrEmpty(h);
                string[] z = h.Split(new string[] { k }, i ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None);
                for (int @as = 0; @as < z.Length; @as++)
                {
                    z[@as] = CommonHelpers.TrimOrEmpty(z[@as]);
                }
                text = z;
            }
            return text;
        }

        /// <summary>
        /// Splits on one character with no escaping and keeps empty pieces.
        /// </summary>
        public static string[] SplitByChar(string h, char i)
        {
            string[] text = CommonHelpers.SplitByCharEscaped(h, false, i, false);
            return text;
        }

        /// <summary>
        /// Splits on one character with no escaping; i drops empty pieces.
        /// </summary>
        public static string[] SplitByCharFiltered(string h, bool i, char k)
        {
            string[] text = CommonHelpers.SplitByCharEscaped(h, i, k, false);
            return text;
        }

        /// <summary>
        /// Null gives null. Splits the trimmed text on character k and trims each piece. With r
        /// true, a backslash makes the next character literal, so a\,b,c gives "a,b" and "c", and a
        /// doubled backslash gives a single one, which reverses JoinStringsEscaped. With i true
        /// empty pieces are dropped, but the test runs before trimming, so a piece of only spaces
        /// is kept as "". For example, a,b, gives a, b and "" with i false, and a and b with i
        /// true.
        /// </summary>
        public static string[] SplitByCharEscaped(string h, bool i, char k, bool r)
        {
            bool y = !(h == null);
            string[] text;
            if (!y)
            {
                text = null;
            }
            else
            {
                ColumnSet<string> z = new ColumnSet<string>();
                TextBuilder @as = new TextBuilder();
                h = CommonHelpers.TrimOrEmpty(h);
                bool cd = false;
                for (int i2 = 0; i2 < h.Length; i2++)
                {
                    char s = h[i2];
                    // cd is the pending-escape flag. The first backslash sets it and is not
                    // written; the next character, even k or a second backslash, is then written
                    // as a literal and clears the flag.
                    bool cl = r && s == '\\';
                    if (cl)
                    {
                        cd = !cd;
                    }
                    bool cr = s != k || cd;
                    if (!cr)
                    {
                        string x = @as.ToString();
                        bool cx = !i || (i && !CommonHelpers.IsNullOrEmpty(x));
                        if (cx)
                        {
                            z.Add(CommonHelpers.TrimOrEmpty(x));
                        }
                        @as = new TextBuilder();
                    }
                    else
                    {
                        bool a = s == '\\' && cd;
                        if (!a)
                        {
                            @as.VJ(s);
                            cd = false;
                        }
                    }
                }
                // The last piece has no separator after it, so it is added here under the same
                // empty-piece rule.
                bool cy = i && (i && CommonHelpers.IsNullOrEmpty(@as.ToString()));
                if (!cy)
                {
                    z.Add(CommonHelpers.TrimOrEmpty(@as.ToString()));
                }
                string[] cb = z.s(typeof(string));
                string[] cs = cb;
                text = cs;
            }
            return text;
        }

        /// <summary>
        /// Puts a backslash before each backslash and each occurrence of i's first character: with
        /// separator "," the value a,b\c becomes a\,b\\c. i must be non-empty, because i[0] is
        /// read.
        /// </summary>
        private static string EscapeSeparator(string h, string i)
        {
            bool k = h == null;
            string text;
            if (k)
            {
                text = null;
            }
            else
            {
                TextBuilder r = new TextBuilder();
                for (int y = 0; y < h.Length; y++)
                {
                    char z = h[y];
                    bool @as = z == '\\' || z == i[0];
                    if (@as)
                    {
                        r.VJ('\\');
                    }
                    r.VJ(z);
                }
                text = r.ToString();
            }
            return text;
        }

        /// <summary>
        /// Joins every element with separator h; a null array gives an empty string.
        /// </summary>
        public static string JoinStrings(string h, string[] i)
        {
            string text = CommonHelpers.JoinRange(h, i, 0, (i != null) ? i.Length : 0, false);
            return text;
        }

        /// <summary>
        /// Joins every element with separator h, escaping each element through EscapeSeparator when
        /// k is true; a null array gives an empty string.
        /// </summary>
        public static string JoinStringsEscaped(string h, string[] i, bool k)
        {
            string text = CommonHelpers.JoinRange(h, i, 0, (i != null) ? i.Length : 0, k);
            return text;
        }

        /// <summary>
        /// Joins r elements starting at index k, with separator h between them but not after the
        /// last. r is first turned into an end index clamped to the array: with 5 elements, k = 3
        /// and r = 10, r becomes 3 + min(10, 2) = 5, so elements 3 and 4 are joined. With y true
        /// each element goes through EscapeSeparator, so SplitByCharEscaped with escaping on and
        /// the same one-character separator splits the result back.
        /// </summary>
        public static string JoinRange(string h, string[] i, int k, int r, bool y)
        {
            bool z = i == null;
            string text;
            if (z)
            {
                text = "";
            }
            else
            {
                r = k + System.Math.Min(r, i.Length - k);
                TextBuilder @as = new TextBuilder();
                while (k < r)
                {
                    string by = i[k];
                    bool cd = y;
                    if (cd)
                    {
                        by = CommonHelpers.EscapeSeparator(by, h);
                    }
                    @as.VJ(by);
                    bool cr = k < r - 1;
                    if (cr)
                    {
                        @as.VJ(h);
                    }
                    k++;
                }
                text = @as.ToString();
            }
            return text;
        }

        /// <summary>
        /// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core,
        /// so bytes outside ASCII decode differently by platform; the hex helpers pass only ASCII
        /// digits through it.
        /// </summary>
        public static string BytesToString(byte[] h)
        {
            string text = CommonHelpers.DecodeBytes(h, 0, h.Length);
            return text;
        }

        public static string DecodeBytes(byte[] h, int i, int k)
        {
            string text = System.Text.Encoding.Default.GetString(h, i, k);
            return text;
        }

        /// <summary>
        /// Returns i bytes holding h in big-endian order: LongToBytes(258, 4) gives 00 00 01 02.
        /// With i below 8 the high bytes are dropped. With i above 8 the extra leading bytes repeat
        /// the sign, 0x00 or 0xFF, because &gt;&gt;= on a long is an arithmetic shift.
        /// </summary>
        public static byte[] LongToBytes(long h, int i)
        {
            byte[] k = new byte[i];
            CommonHelpers.WriteLongBigEndian(h, k, 0, i);
            byte[] text = k;
            return text;
        }

        /// <summary>
        /// Fills i[k] through i[k + r - 1] from the end backwards, taking h's low byte and shifting
        /// h right by 8 each step, so the last position gets the least significant byte.
        /// </summary>
        public static void WriteLongBigEndian(long h, byte[] i, int k, int r)
        {
            int y = k + r - 1;
            while (y >= k)
            {
                i[y] = (byte)(h & 255L);
                y--;
                h >>= 8;
            }
        }

        /// <summary>
        /// Gives 2 * i hex characters for h, upper case when k is true: LongToHex(255, 2, true)
        /// gives 00FF.
        /// </summary>
        public static string LongToHex(long h, int i, bool k)
        {
            string text = CommonHelpers.BytesToString(CommonHelpers.ToHexBytes(CommonHelpers.LongToBytes(h, i), k));
            return text;
        }

        public static byte[] ToHexBytes(byte[] h, bool i)
        {
            byte[] text = CommonHelpers.ToHexBytesRange(h, 0, h.Length, i);
            return text;
        }

        /// <summary>
        /// Reduces count k so that the range from i stays inside h, then allocates two output bytes
        /// per input byte.
        /// </summary>
        public static byte[] ToHexBytesRange(byte[] h, int i, int k, bool r)
        {
            bool y = i + k <= h.Length;
            if (!y)
            {
                k = h.Length - i;
            }
            byte[] @as = new byte[k * 2];
            CommonHelpers.WriteHexDigits(h, i, @as, 0, k, r);
            byte[] text = @as;
            return text;
        }

        /// <summary>
        /// Writes two ASCII hex digit bytes per source byte, high nibble first, and returns the
        /// number of bytes written. The count y is clamped twice: first to what h holds after i,
        /// then to the whole pairs that fit in k after r. For example, source byte 0xAB with z true
        /// writes 'A' and 'B' and returns 2; with only 3 bytes of room, y drops to 3 / 2 = 1.
        /// </summary>
        public static int WriteHexDigits(byte[] h, int i, byte[] k, int r, int y, bool z)
        {
            bool @as = i + y <= h.Length;
            if (!@as)
            {
                y = h.Length - i;
            }
            bool by = r + y * 2 <= k.Length;
            if (!by)
            {
                y = (k.Length - r) / 2;
            }
            char[] ce = z ? CommonHelpers.UpperHexDigits : CommonHelpers.LowerHexDigits;
            int cl = i + y;
            while (i < cl)
            {
                byte cs = h[i];
                k[r++] = (byte)ce[(int)(cs >> 4) & 15];
                k[r++] = (byte)ce[(int)cs & 15];
                i++;
            }
            int text = y * 2;
            return text;
        }

        /// <summary>
        /// Accepts bare hex digits without a 0x prefix and throws FormatException or
        /// OverflowException for anything else; sixteen F digits parse as -1, because the hex style
        /// reads two's complement.
        /// </summary>
        internal static long ParseHexLong(string h)
        {
            long text = long.Parse(h, NumberStyles.HexNumber);
            return text;
        }

        /// <summary>
        /// Escapes text for an attribute value. Double quote, ampersand, less-than and greater-than
        /// become named entities, and every character from 160 upward becomes a decimal reference,
        /// so 'é' (233) gives &amp;#233;. A character outside the Basic Multilingual Plane becomes
        /// two references, one per UTF-16 half. Apostrophes and control characters are copied
        /// unchanged. With i true, r records whether the previous character was a space taken by
        /// this branch, so the two space appends alternate through a run of spaces.
        /// </summary>
        public static string EscapeXmlAttribute(string h, bool i)
        {
            TextBuilder k = new TextBuilder(h.Length);
            bool r = false;
            int y = h.Length;
            int z = 0;
            while (z < y)
            {
                char @as = h[z];
                bool by = @as == ' ' && i;
                if (by)
                {
                    bool ce = r;
                    if (ce)
                    {
                        r = false;
                        k.VJ(" ");
                    }
                    else
                    {
                        r = true;
                        k.VJ(' ');
                    }
                }
                else
                {
                    r = false;
                    bool cl = @as == '"';
                    if (cl)
                    {
                        k.VJ("&quot;");
                    }
                    else
                    {
                        bool cr = @as == '&';
                        if (cr)
                        {
                            k.VJ("&amp;");
                        }
                        else
                        {
                            bool ce = @as == '<';
                            if (ce)
                            {
                                k.VJ("&lt;");
                            }
                            else
                            {
                                bool cx = @as == '>';
                                if (cx)
                                {
                                    k.VJ("&gt;");
                                }
                                else
                                {
                                    int u0 = 65535 & (int)@as;
                                    bool cf = u0 >= 160;
                                    if (!cf)
                                    {
                                        k.VJ(@as);
                                    }
                                    else
                                    {
                                        k.VJ("&#");
                                        k.VJ(CommonHelpers.IntToString(u0));
                                        k.VJ(';');
                                    }
                                }
                            }
                        }
                    }
                }
                z++;
            }
            string text = k.ToString();
            return text;
        }

        /// <summary>
        /// Decodes the text between an '&amp;' and the next ';'. A name starting with '#' is parsed
        /// as decimal. Any other name is passed with lt, gt, apos, quot and amp in turn to
        /// StringSlicer.j, and the matching character is appended. A name matching none of them
        /// produces nothing, so &amp;nbsp; disappears. Hex references are not handled: &amp;#x41;
        /// sends x41 to int.Parse, which throws FormatException.
        /// </summary>
        public static string UnescapeXmlNumericEntities(string h)
        {
            bool i = h.IndexOf('&') == -1;
            string text;
            if (i)
            {
                text = h;
            }
            else
            {
                TextBuilder k = new TextBuilder();
                TextBuilder r = new TextBuilder();
                bool y = false;
                for (int z = 0; z < h.Length; z++)
                {
                    char @as = h[z];
                    bool by = y;
                    if (by)
                    {
                        bool ce = @as == ';';
                        if (ce)
                        {
                            string cl = r.ToString();
                            bool cr = cl.StartsWith("#");
                            if (cr)
                            {
                                k.VJ((char)int.Parse(StringSlicer.x(cl, 1)));
                            }
                            else
                            {
                                bool cx = StringSlicer.j(cl, "lt");
                                if (cx)
                                {
                                    k.VJ('<');
                                }
                                else
                                {
                                    bool a = StringSlicer.j(cl, "gt");
                                    if (a)
                                    {
                                        k.VJ('>');
                                    }
                                    else
                                    {
                                        bool cy = StringSlicer.j(cl, "apos");
                                        if (cy)
                                        {
                                            k.VJ('\'');
                                        }
                                        else
                                        {
                                            bool cb = StringSlicer.j(cl, "quot");
                                            if (cb)
                                            {
                                                k.VJ('"');
                                            }
                                            else
                                            {
                                                bool cs = StringSlicer.j(cl, "amp");
                                                if (cs)
                                                {
                                                    k.VJ('&');
                                                }
                                                else
                                                {
                                                    bool x0 = StringSlicer.j(cl, "gt");
                                                    if (x0)
                                                    {
                                                        k.VJ('>');
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            y = false;
                            r.R(0);
                            continue;
                        }
                        r.VJ(@as);
                        continue;
                    }
                    else
                    {
                        bool amp = @as == '&';
                        if (amp)
                        {
                            y = true;
                            continue;
                        }
                        k.VJ(@as);
                    }
                }
                // Text gathered after an '&' that never reached a ';' is written back here,
                // without the '&' itself.
                bool cj = r.f() > 0;
                if (cj)
                {
                    k.VJ(r.ToString());
                }
                text = k.ToString();
            }
            return text;
        }

        /// <summary>
        /// The text becomes UTF-8 bytes and then standard padded Base64: Man gives TWFu and M gives
        /// TQ==. Null or empty text gives an empty string.
        /// </summary>
        public static string EncodeBase64String(string h)
        {
            string text = CommonHelpers.ToBase64String(CommonHelpers.GetEncodedBytes(h, "utf-8"));
            return text;
        }

        /// <summary>
        /// Null or empty input gives an empty string rather than null; the encoder's ASCII output
        /// bytes are read back as UTF-8.
        /// </summary>
        public static string ToBase64String(byte[] h)
        {
            bool i = h == null || !(h.Length > 0);
            string text;
            if (!i)
            {
                text = CommonHelpers.GetUtf8String(CommonHelpers.EncodeBase64Bytes(h));
            }
            else
            {
                text = "";
            }
            return text;
        }

        public static byte[] EncodeBase64Bytes(byte[] h)
        {
            byte[] text = CommonHelpers.EncodeBase64Core(h, false);
            return text;
        }

        /// <summary>
        /// Encodes each 3 input bytes as 4 symbols from a 64-character table. i picks the URL-safe
        /// table, with '-' and '_' in place of '+' and '/', and also turns off '=' padding (byte
        /// 61). A final single byte gives 2 symbols plus ==, and a final pair gives 3 symbols plus
        /// =. The builder starts at (n / 3 + 1) * 4 bytes, which covers the padded output.
        /// </summary>
        public static byte[] EncodeBase64Core(byte[] h, bool i)
        {
            int k = (h.Length / 3 + 1) * 4;
            ByteBuilder r = new ByteBuilder(k);
            char[] y = new char[64];
            int z = 0;
            y[z++] = 'A';
            y[z++] = 'B';
            y[z++] = 'C';
            y[z++] = 'D';
            y[z++] = 'E';
            y[z++] = 'F';
            y[z++] = 'G';
            y[z++] = 'H';
            y[z++] = 'I';
            y[z++] = 'J';
            y[z++] = 'K';
            y[z++] = 'L';
            y[z++] = 'M';
            y[z++] = 'N';
            y[z++] = 'O';
            y[z++] = 'P';
            y[z++] = 'Q';
            y[z++] = 'R';
            y[z++] = 'S';
            y[z++] = 'T';
            y[z++] = 'U';
            y[z++] = 'V';
            y[z++] = 'W';
            y[z++] = 'X';
            y[z++] = 'Y';
            y[z++] = 'Z';
            y[z++] = 'a';
            y[z++] = 'b';
            y[z++] = 'c';
            y[z++] = 'd';
            y[z++] = 'e';
            y[z++] = 'f';
            y[z++] = 'g';
            y[z++] = 'h';
            y[z++] = 'i';
            y[z++] = 'j';
            y[z++] = 'k';
            y[z++] = 'l';
            y[z++] = 'm';
            y[z++] = 'n';
            y[z++] = 'o';
            y[z++] = 'p';
            y[z++] = 'q';
            y[z++] = 'r';
            y[z++] = 's';
            y[z++] = 't';
            y[z++] = 'u';
            y[z++] = 'v';
            y[z++] = 'w';
            y[z++] = 'x';
            y[z++] = 'y';
            y[z++] = 'z';
            y[z++] = '0';
            y[z++] = '1';
            y[z++] = '2';
            y[z++] = '3';
            y[z++] = '4';
            y[z++] = '5';
            y[z++] = '6';
            y[z++] = '7';
            y[z++] = '8';
            y[z++] = '9';

            bool URLSafe = i;
            if (URLSafe)
            {
                y[z++] = '-';
                y[z++] = '_';
            }
            else
            {
                y[z++] = '+';
                y[z++] = '/';
            }
            int @as = 0;
            while (@as < h.Length)
            {
                bool by = h.Length - @as == 1;
                if (by)
                {
                    // For a last single byte 77 ('M'): 77 >> 2 = 19 gives 'T', and (77 << 4) & 48
                    // = 16 gives 'Q'.
                    r.o((byte)y[(int)(h[@as] >> 2) & 63]);
                    r.o((byte)y[(int)(h[@as] << 4) & 48]);
                    bool NoPadding = i;
                    if (!NoPadding)
                    {
                        r.o((byte)61);
                        r.o((byte)61);
                    }
                    break;
                }
                bool ce = h.Length - @as == 2;
                if (ce)
                {
                    r.o((byte)y[(int)(h[@as] >> 2) & 63]);
                    r.o((byte)y[(int)((h[@as] << 4) & 48) + (int)((h[@as + 1] >> 4) & 15)]);
                    r.o((byte)y[(int)(h[@as + 1] << 2) & 60]);
                    bool NoPadding = i;
                    if (!NoPadding)
                    {
                        r.o((byte)61);
                    }
                    break;
                }
                // Each full group splits 24 bits into four 6-bit indexes: bytes 77, 97 and 110
                // give 19, 22, 5 and 46, which is TWFu.
                r.o((byte)y[(int)(h[@as] >> 2) & 63]);
                r.o((byte)y[(int)((h[@as] << 4) & 48) + (int)((h[@as + 1] >> 4) & 15)]);
                r.o((byte)y[(int)((h[@as + 1] << 2) & 60) + (int)((h[@as + 2] >> 6) & 3)]);
                r.o((byte)y[h[@as + 2] & 63]);
                @as += 3;
            }
            byte[] text = r.x();
            return text;
        }

        /// <summary>
        /// Null or empty input gives an empty string. The decoded bytes are read as UTF-8, and
        /// errors in either step surface as ConnectorException.
        /// </summary>
        public static string DecodeBase64String(string h)
        {
            bool i = !CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (i)
            {
                byte[] k = CommonHelpers.DecodeBase64ToBytes(h);
                text = CommonHelpers.GetStringWithEncoding(k, "utf-8");
            }
            else
            {
                text = "";
            }
            return text;
        }

        /// <summary>
        /// Null or empty input gives null, unlike DecodeBase64String's empty string. The text
        /// becomes UTF-8 bytes and is decoded with the standard alphabet, and any failure becomes a
        /// ConnectorException wrapping the cause.
        /// </summary>
        public static byte[] DecodeBase64ToBytes(string h)
        {
            bool i = CommonHelpers.IsNullOrEmpty(h);
            byte[] text;
            if (i)
            {
                text = null;
            }
            else
            {
                try
                {
                    byte[] k = CommonHelpers.DecodeBase64Bytes(CommonHelpers.GetUtf8Bytes(h));
                    text = k;
                }
                catch (System.Exception r)
                {
                    throw new ConnectorException(r);
                }
            }
            return text;
        }

        public static byte[] DecodeBase64Bytes(byte[] h)
        {
            byte[] text = CommonHelpers.DecodeBase64Core(h, false);
            return text;
        }

        /// <summary>
        /// Collects four table values at a time into k and skips carriage return, line feed, space
        /// and tab. Any other byte without an entry of 0 or more throws ConnectorException, and
        /// that includes every byte from 128 up. When the input runs out in the middle of a group,
        /// the remaining slots are filled with 99 and the outer loop stops. With i true, values 62
        /// and 63 move from codes 43 and 47 to codes 45 and 95, the '-' and '_' the URL-safe
        /// encoder writes.
        /// </summary>
        public static byte[] DecodeBase64Core(byte[] h, bool i)
        {
            sbyte[] k = new sbyte[4];
            // The starting capacity of three quarters of the input length matches 3 output bytes
            // for every 4 symbols.
            int r = (int)(h.Length * 0.75);
            ByteBuilder y = new ByteBuilder(r);
            
            sbyte[] base64To = new sbyte[128];
            int p = 0;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = 62;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = 63;
            base64To[p++] = 52;
            base64To[p++] = 53;
            base64To[p++] = 54;
            base64To[p++] = 55;
            base64To[p++] = 56;
            base64To[p++] = 57;
            base64To[p++] = 58;
            base64To[p++] = 59;
            base64To[p++] = 60;
            base64To[p++] = 61;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = 99;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = 0;
            base64To[p++] = 1;
            base64To[p++] = 2;
            base64To[p++] = 3;
            base64To[p++] = 4;
            base64To[p++] = 5;
            base64To[p++] = 6;
            base64To[p++] = 7;
            base64To[p++] = 8;
            base64To[p++] = 9;
            base64To[p++] = 10;
            base64To[p++] = 11;
            base64To[p++] = 12;
            base64To[p++] = 13;
            base64To[p++] = 14;
            base64To[p++] = 15;
            base64To[p++] = 16;
            base64To[p++] = 17;
            base64To[p++] = 18;
            base64To[p++] = 19;
            base64To[p++] = 20;
            base64To[p++] = 21;
            base64To[p++] = 22;
            base64To[p++] = 23;
            base64To[p++] = 24;
            base64To[p++] = 25;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = -1;
            base64To[p++] = 26;
            base64To[p++] = 27;
            base64To[p++] = 28;
            base64To[p++] = 29;
            base64To[p++] = 30;
            base64To[p++] = 31;
            base64To[p++] = 32;
            base64To[p++] = 33;
            base64To[p++] = 34;
            base64To[p++] = 35;
            base64To[p++] = 36;
            base64To[p++] = 37;
            base64To[p++] = 38;
            base64To[p++] = 39;
            base64To[p++] = 40;
            base64To[p++] = 41;
            base64To[p++] = 42;
            base64To[p++] = 43;
            base64To[p++] = 44;
            base64To[p++] = 45;
            base64To[p++] = 46;
            base64To[p++] = 47;
            base64To[p++] = 48;
            base64To[p++] = 49;
            base64To[p++] = 50;
            base64To[p++] = 51;
            bool URLSafe = i;
            if (URLSafe)
            {
                base64To[43] = -1;
                base64To[47] = -1;
                base64To[45] = 62;
                base64To[95] = 63;
            }
            int cx = 0;
            bool cs = true;
            while (cs && cx < h.Length)
            {
                int m = 0;
                while (m < 4)
                {
                    bool more = cx < h.Length;
                    if (!more)
                    {
                        while (m < 4)
                        {
                            k[m++] = 99;
                        }
                        cs = false;
                        break;
                    }
                    int pp = (int)h[cx++];
                    // A table entry of 99 also passes the >= 0 test and is stored just like the
                    // fill value, so it shortens the output of the group it ends.
                    bool cl = pp < base64To.Length && base64To[pp] >= 0;
                    if (cl)
                    {
                        k[m++] = base64To[pp];
                    }
                    else
                    {
                        bool by = pp == 13 || pp == 10 || pp == 32 || pp == 9;
                        if (!by)
                        {
                            throw new ConnectorException("Invalid character in base64 data.");
                        }
                    }
                }
                // A group whose first slot holds 99 produces nothing and ends decoding; trailing
                // white space after the last full group ends the input this way.
                if (k[0] == 99)
                {
                    break;
                }
                // The byte count follows from where the 99 markers start: none gives 3 bytes, one
                // in the last slot gives 2, and two gives 1. For example, TQ at the end of the
                // input fills slots 2 and 3 with 99 and gives the single byte (19 << 2) | (16 >>
                // 4) = 77.
                int c7 = k[3] == 99 ? k[2] == 99 ? 1 : 2 : 3;
                int ce = c7;
                switch (ce)
                {
                    case 1:
                        // Each output byte joins the low bits of one 6-bit value with the high
                        // bits of the next; & 255 cuts off bits shifted above the byte.
                        y.o((byte)((((int)k[0] << 2) | ((int)k[1] >> 4)) & 255));
                        break;
                    case 2:
                        y.o((byte)((((int)k[0] << 2) | ((int)k[1] >> 4)) & 255));
                        y.o((byte)((((int)k[1] << 4) | ((int)k[2] >> 2)) & 255));
                        break;
                    case 3:
                        y.o((byte)((((int)k[0] << 2) | ((int)k[1] >> 4)) & 255));
                        y.o((byte)((((int)k[1] << 4) | ((int)k[2] >> 2)) & 255));
                        y.o((byte)((((int)k[2] << 6) | (int)k[3]) & 255));
                        break;
                }
            }
            byte[] text = y.x();
            return text;
        }

        /// <summary>
        /// Null or empty h comes back as is. Otherwise string.Replace runs, which throws
        /// ArgumentException when i is empty and ArgumentNullException when i is null.
        /// </summary>
        public static string ReplaceIfNotEmpty(string h, string i, string k)
        {
            bool r = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (r)
            {
                text = h;
            }
            else
            {
                text = h.Replace(i, k);
            }
            return text;
        }

        /// <summary>
        /// Passing an empty char array makes TrimEnd remove white space, exactly as TrimEnd with no
        /// arguments would.
        /// </summary>
        public static string TrimTrailing(string h)
        {
            bool i = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (i)
            {
                text = h;
            }
            else
            {
                text = h.TrimEnd(new char[0]);
            }
            return text;
        }

        /// <summary>
        /// Passing an empty char array makes TrimStart remove white space, exactly as TrimStart
        /// with no arguments would.
        /// </summary>
        public static string TrimLeading(string h)
        {
            bool i = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (i)
            {
                text = h;
            }
            else
            {
                text = h.TrimStart(new char[0]);
            }
            return text;
        }

        /// <summary>
        /// Regex.Escape escapes metacharacters and white space so the text matches literally; null
        /// and empty text pass through untouched.
        /// </summary>
        public static string EscapeRegex(string h)
        {
            bool i = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (i)
            {
                text = h;
            }
            else
            {
                text = System.Text.RegularExpressions.Regex.Escape(h);
            }
            return text;
        }

        /// <summary>
        /// An empty format gives an empty string without formatting. The string array is passed as
        /// String.Format's object array, so {0} and {1} take its elements: {0}-{1} with a and b
        /// gives a-b. A placeholder beyond the array throws FormatException.
        /// </summary>
        public static string FormatWithArgs(string h, string[] i)
        {
            bool k = CommonHelpers.IsNullOrEmpty(h);
            string text;
            if (k)
            {
                text = "";
            }
            else
            {
                text = String.Format(h, i);
            }
            return text;
        }

        public static byte[] GetUtf8Bytes(string h)
        {
            byte[] text = CommonHelpers.GetEncodedBytes(h, "utf-8");
            return text;
        }

        /// <summary>
        /// Null text gives null. An encoding name that Encoding.GetEncoding does not know, or any
        /// other failure, is rethrown as a ConnectorException wrapping the cause. Encodings
        /// obtained by name use replacement fallbacks, so unmappable characters become '?' instead
        /// of throwing.
        /// </summary>
        public static byte[] GetEncodedBytes(string h, string i)
        {
            bool k = h == null;
            byte[] text;
            if (k)
            {
                text = null;
            }
            else
            {
                try
                {
                    text = Encoding.GetEncoding(i).GetBytes(h);
                }
                catch (System.Exception r)
                {
                    throw new ConnectorException(r);
                }
            }
            return text;
        }

        public static string GetUtf8String(byte[] h)
        {
            bool i = h == null;
            string text;
            if (i)
            {
                text = null;
            }
            else
            {
                text = CommonHelpers.GetUtf8StringRange(h, 0, h.Length);
            }
            return text;
        }

        /// <summary>
        /// An out-of-range i or k makes GetString throw; that arrives here as ConnectorException
        /// and is turned into an empty string, while a null h still gives null.
        /// </summary>
        public static string GetUtf8StringRange(byte[] h, int i, int k)
        {
            string r = "";
            try
            {
                r = CommonHelpers.GetStringWithEncodingRange(h, i, k, "utf-8");
            }
            catch (ConnectorException)
            {
            }
            string text = r;
            return text;
        }

        public static string GetStringWithEncoding(byte[] h, string i)
        {
            bool k = h == null;
            string text;
            if (k)
            {
                text = null;
            }
            else
            {
                text = CommonHelpers.GetStringWithEncodingRange(h, 0, h.Length, i);
            }
            return text;
        }

        /// <summary>
        /// Null bytes give null; an unknown encoding name or a bad range is rethrown as a
        /// ConnectorException wrapping the cause.
        /// </summary>
        public static string GetStringWithEncodingRange(byte[] h, int i, int k, string r)
        {
            bool y = h == null;
            string text;
            if (y)
            {
                text = null;
            }
            else
            {
                try
                {
                    string z = Encoding.GetEncoding(r).GetString(h, i, k);
                    text = z;
                }
                catch (System.Exception @as)
                {
                    throw new ConnectorException(@as);
                }
            }
            return text;
        }

        /// <summary>
        /// Rebuilds a semicolon-separated settings string with secret values replaced, so
        /// "Server=x; Password=abc" gives Server=x;Password=*****. Pieces are trimmed and rejoined
        /// with ';' and no spaces, and each piece is divided at its first '=', so an '=' inside a
        /// value survives. A piece with no '=', or one starting with '=', writes nothing. Once the
        /// builder holds text the separator is still added before such a piece, so a=1;junk;b=2
        /// gives a=1;;b=2.
        /// </summary>
        public static string MaskSensitiveSettings(string h)
        {
            TextBuilder i = new TextBuilder();
            string[] k = CommonHelpers.SplitAndTrim(h, ";");
            string[] r = k;
            for (int y = 0; y < r.Length; y++)
            {
                string z = r[y];
                bool @as = i.f() > 0;
                if (@as)
                {
                    i.VJ(";");
                }
                int by = z.IndexOf('=');
                bool cd = by > 0;
                if (cd)
                {
                    string cl = StringSlicer.p(z, 0, by);
                    i.VJ(cl).VJ("=").VJ(CommonHelpers.MaskValue(cl, StringSlicer.x(z, by + 1)));
                }
            }
            string text = i.ToString();
            return text;
        }

        /// <summary>
        /// Masks the value when the name contains password or secret in any case, so ProxyPassword
        /// and client_secret both match. A value starting with a double quote becomes "*****" with
        /// the quotes kept, and every other value, empty ones included, becomes *****. Other names
        /// return the value unchanged.
        /// </summary>
        public static string MaskValue(string h, string i)
        {
            bool k = h.ToLower().Contains("password") || h.ToLower().Contains("secret");
            string text;
            if (k)
            {
                bool r = !string.IsNullOrEmpty(i) && i[0] == '"';
                if (r)
                {
                    text = "\"*****\"";
                }
                else
                {
                    text = "*****";
                }
            }
            else
            {
                text = i;
            }
            return text;
        }

        public static string GetExceptionMessage(System.Exception h)
        {
            string i = h.Message;
            return i;
        }

        /// <summary>
        /// StackTrace is null for an exception that was created but never thrown.
        /// </summary>
        public static string GetStackTraceText(System.Exception h)
        {
            string i = h.StackTrace;
            return i;
        }

        /// <summary>
        /// Casts whatever ReadScalar("file.service") returns on the connection. Null gives a
        /// ConnectorException, while an object of another type makes the cast throw
        /// InvalidCastException. OpenReadStream, GetFileNameFromPath, ReadAllBytes and
        /// WriteFileText all go through here.
        /// </summary>
        public static FileService GetFileService(ITableConnection h)
        {
            FileService i = (FileService)h.ReadScalar("file.service");
            bool k = i == null;
            if (k)
            {
                throw new ConnectorException("The Service 'file.service' can not be found.");
            }
            FileService text = i;
            return text;
        }

        /// <summary>
        /// Parses with the invariant culture and no exact formats, so only the general and fallback
        /// steps of ParseDateTimeWithFormat apply.
        /// </summary>
        public static System.DateTime ParseDateTime(string h)
        {
            System.DateTime text = CommonHelpers.ParseDateTimeInvariant(h, false);
            return text;
        }

        public static System.DateTime ParseDateTimeInvariant(string h, bool i)
        {
            System.DateTime text = CommonHelpers.ParseDateTimeWithFormat(h, i, null, CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>
        /// Tries four steps in order. First come the exact formats in k, separated by semicolons,
        /// with empty entries dropped. Next is DateTime.TryParse under provider r, then a
        /// digits-only string read as a Windows file time in UTC and converted to local time, and
        /// last DateParser.N. A digit string that is zero, too long for a long, or outside the file
        /// time range skips the file time step and goes to DateParser.N. FormatDateTime's "file"
        /// output comes back through the digits-only step.
        /// </summary>
        public static System.DateTime ParseDateTimeWithFormat(string h, bool i, string k, System.IFormatProvider r)
        {
            System.DateTime text;
            bool y = CommonHelpers.IsNullOrEmpty(k);
            if (!y)
            {
                bool z = System.DateTime.TryParseExact(h, CommonHelpers.SplitByString(k, true, ";"), r, System.Globalization.DateTimeStyles.None, out text);
                if (z)
                {
                    return text;
                }
            }
            bool @as = System.DateTime.TryParse(h, r, System.Globalization.DateTimeStyles.None, out text);
            if (!@as)
            {
                try
                {
                    // Char.IsDigit also accepts non-ASCII decimal digits. long.TryParse rejects
                    // those, the resulting exception lands in the empty catch, and the text goes
                    // on to DateParser.N.
                    bool by = CommonHelpers.IsAllDigits(h);
                    if (by)
                    {
                        long ce = CommonHelpers.ParseLongOrDefault(h, -1L);
                        bool cl = ce > 0L;
                        if (cl)
                        {
                            text = System.DateTime.FromFileTimeUtc(ce).ToLocalTime();
                            return text;
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                text = DateParser.N(h, r);
            }
            return text;
        }

        /// <summary>
        /// Null or empty input gives false. Otherwise every character must pass Char.IsDigit, so a
        /// sign, a space or a decimal point makes the result false.
        /// </summary>
        public static bool IsAllDigits(string h)
        {
            bool i = CommonHelpers.IsNullOrEmpty(h);
            bool text;
            if (i)
            {
                text = false;
            }
            else
            {
                for (int k = 0; k < h.Length; k++)
                {
                    bool r = System.Char.IsDigit(h[k]);
                    if (!r)
                    {
                        text = false;
                        return text;
                    }
                }
                text = true;
            }
            return text;
        }

        /// <summary>
        /// Converts to UTC first, because the "r" (RFC 1123) pattern always writes GMT without
        /// converting; ToUniversalTime treats a DateTime of unspecified kind as local.
        /// </summary>
        public static string FormatHttpDate(System.DateTime h)
        {
            string text = h.ToUniversalTime().ToString("r");
            return text;
        }

        /// <summary>
        /// A null or empty i gives the current culture's default format. "file" in any case gives
        /// the Windows file time number after conversion to UTC, and "r" or "R" gives
        /// FormatHttpDate's output. Anything else is used as a .NET format string in the current
        /// culture.
        /// </summary>
        public static string FormatDateTime(System.DateTime h, string i)
        {
            bool k = string.IsNullOrEmpty(i);
            string text;
            if (k)
            {
                text = h.ToString();
            }
            else
            {
                bool r = i.ToLower().Equals("file");
                if (r)
                {
                    text = CommonHelpers.LongToString(h.ToUniversalTime().ToFileTimeUtc());
                }
                else
                {
                    bool y = i.Equals("r") || i.Equals("R");
                    if (y)
                    {
                        text = CommonHelpers.FormatHttpDate(h);
                    }
                    else
                    {
                        text = h.ToString(i);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Writes each element of h as one row and that element's own entries as its fields, with
        /// separator i between fields and Environment.NewLine after every row, the last included.
        /// Null fields are empty and inner double quotes are doubled. A field is wrapped in quotes
        /// when k is true or when it contains a quote, the separator or a newline. For example,
        /// with separator "," the value He said "hi" becomes "He said ""hi""", and 1,2 becomes
        /// "1,2".
        /// </summary>
        public static string BuildCsv(ColumnIndex h, string i, bool k)
        {
            string r = "\"";
            string y = System.Environment.NewLine;
            TextBuilder z = new TextBuilder();
            for (int @as = 0; @as < h.w(); @as++)
            {
                ColumnIndex by = (ColumnIndex)h.g(@as);
                bool cd = true;
                for (int cl = 0; cl < by.w(); cl++)
                {
                    object cr = by.g(cl);
                    bool cx = cd;
                    if (!cx)
                    {
                        z.VJ(i);
                    }
                    cd = false;
                    string x = "";
                    bool cs = cr != null;
                    if (cs)
                    {
                        x = cr.ToString();
                        x = x.Replace(r, r + r);
                    }
                    // The newline test looks for the whole Environment.NewLine, so where that is
                    // CR LF, a field holding only a bare line feed is not quoted.
                    bool a = !k && x.IndexOf(r) == -1 && x.IndexOf(i) == -1 && x.IndexOf(y) == -1;
                    if (!a)
                    {
                        z.VJ(r + x + r);
                    }
                    else
                    {
                        z.VJ(x);
                    }
                }
                z.VJ(y);
            }
            string text = z.ToString();
            return text;
        }

        /// <summary>
        /// Returns false on every call.
        /// </summary>
        public static bool IsDisabledByDefault()
        {
            bool h = false;
            bool test = h;
            bool text = test;
            return text;
        }

        /// <summary>
        /// Type.ToString gives the full name, namespace included; a generic type appears in its
        /// backtick-arity form with its type arguments in brackets.
        /// </summary>
        public static string GetTypeName(object h)
        {
            bool i = h == null;
            string text;
            if (i)
            {
                text = "";
            }
            else
            {
                text = h.GetType().ToString();
            }
            return text;
        }

        /// <summary>
        /// Each source name i.Vi returns a non-empty string for is passed to h.mC with that string
        /// under a mapped key, and empty or null values are skipped. Most keys are lower-case forms
        /// of the source names. UseHTTPLight maps to UsePlatformHTTP and HTTPTestFile to
        /// __httptestfile, while SSLCert keeps its case. FirewallType, ProxyAutoDetect and
        /// ProxyAuthScheme are upper-cased before they are passed on.
        /// </summary>
        public static void CopyConfigSettings(ColumnInfo2 h, ColumnInfo2 i)
        {
            bool k = CommonHelpers.IsNullOrEmpty(i.Vi("SSLCert"));
            if (!k)
            {
                h.mC("SSLCert", i.Vi("SSLCert"));
            }
            bool r = CommonHelpers.IsNullOrEmpty(i.Vi("Logfile"));
            if (!r)
            {
                h.mC("logfile", i.Vi("Logfile"));
            }
            bool y = CommonHelpers.IsNullOrEmpty(i.Vi("Verbosity"));
            if (!y)
            {
                h.mC("verbosity", i.Vi("Verbosity"));
            }
            bool z = CommonHelpers.IsNullOrEmpty(i.Vi("FirewallServer"));
            if (!z)
            {
                h.mC("firewall_server", i.Vi("FirewallServer"));
            }
            string @as = i.Vi("FirewallType");
            // A firewall type of NONE, in any case, is treated the same as no value and is not
            // passed on.
            bool by = CommonHelpers.IsNullOrEmpty(@as) || @as.ToUpper().Equals("NONE");
            if (!by)
            {
                h.mC("firewall_type", @as.ToUpper());
            }
            bool cd = CommonHelpers.IsNullOrEmpty(i.Vi("FirewallUser"));
            if (!cd)
            {
                h.mC("firewall_user", i.Vi("FirewallUser"));
            }
            bool cl = CommonHelpers.IsNullOrEmpty(i.Vi("FirewallPassword"));
            if (!cl)
            {
                h.mC("firewall_password", i.Vi("FirewallPassword"));
            }
            bool cr = CommonHelpers.IsNullOrEmpty(i.Vi("FirewallPort"));
            if (!cr)
            {
                h.mC("firewall_port", i.Vi("FirewallPort"));
            }
            bool cx = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyAutoDetect"));
            if (!cx)
            {
                h.mC("proxy_auto", i.Vi("ProxyAutoDetect").ToUpper());
            }
            bool a = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyAuthScheme"));
            if (!a)
            {
                h.mC("proxy_authscheme", i.Vi("ProxyAuthScheme").ToUpper());
            }
            bool cy = CommonHelpers.IsNullOrEmpty(i.Vi("ProxySSLType"));
            if (!cy)
            {
                h.mC("proxy_ssltype", i.Vi("ProxySSLType"));
            }
            bool cb = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyServer"));
            if (!cb)
            {
                h.mC("proxy_server", i.Vi("ProxyServer"));
            }
            bool cs = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyUser"));
            if (!cs)
            {
                h.mC("proxy_user", i.Vi("ProxyUser"));
            }
            bool x0 = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyPassword"));
            if (!x0)
            {
                h.mC("proxy_password", i.Vi("ProxyPassword"));
            }
            bool cj = CommonHelpers.IsNullOrEmpty(i.Vi("ProxyPort"));
            if (!cj)
            {
                h.mC("proxy_port", i.Vi("ProxyPort"));
            }
            bool co = CommonHelpers.IsNullOrEmpty(i.Vi("Timeout"));
            if (!co)
            {
                h.mC("timeout", i.Vi("Timeout"));
            }
            bool cf = CommonHelpers.IsNullOrEmpty(i.Vi("HTTPTestFile"));
            if (!cf)
            {
                h.mC("__httptestfile", i.Vi("HTTPTestFile"));
            }
            bool ce = CommonHelpers.IsNullOrEmpty(i.Vi("UseHTTPLight"));
            if (!ce)
            {
                h.mC("UsePlatformHTTP", i.Vi("UseHTTPLight"));
            }
            bool cc = CommonHelpers.IsNullOrEmpty(i.Vi("Localhost"));
            if (!cc)
            {
                h.mC("localhost", i.Vi("Localhost"));
            }
            bool cl2 = CommonHelpers.IsNullOrEmpty(i.Vi("UseManagedSecurityAPI"));
            if (!cl2)
            {
                h.mC("usemanagedsecurityapi", i.Vi("UseManagedSecurityAPI"));
            }
            bool cd2 = CommonHelpers.IsNullOrEmpty(i.Vi("UseHTTPKeepAlive"));
            if (!cd2)
            {
                h.mC("usehttpkeepalive", i.Vi("UseHTTPKeepAlive"));
            }
            bool ce2 = CommonHelpers.IsNullOrEmpty(i.Vi("RecordToFile"));
            if (!ce2)
            {
                h.mC("recordtofile", i.Vi("RecordToFile"));
            }
            // Each name returned by i.VX("IntConfig*") is passed under the single key
            // internalconfig# as suffix=value, where the suffix is the name after the IntConfig
            // prefix. For example, IntConfigFoo with value 1 gives Foo=1. An empty suffix or empty
            // value throws RfcException, and any settings handled before it have already been
            // passed to h.
            string[] cf2 = i.VX("IntConfig*");
            string[] names = cf2;
            for (int n = 0; n < names.Length; n++)
            {
                string name = names[n];
                string c9 = StringSlicer.x(name, "IntConfig".Length);
                string te = i.Vi(name);
                bool tj = CommonHelpers.IsNullOrEmpty(c9) || CommonHelpers.IsNullOrEmpty(te);
                if (!tj)
                {
                    h.mC("internalconfig#", c9 + "=" + te);
                }
                else
                {
                    throw new RfcException("Connection Exception", "Internal config name and value cannot be empty.");
                }
            }
        }

        /// <summary>
        /// Both items must agree on Ci(), or RfcException is thrown before anything is copied. When
        /// both report true, each key from h's NameIndex gives an int position into h's
        /// ColumnIndex, and a position that is not below w() leaves the value null. A null or
        /// string value goes to i.mC, a ColumnIndex goes to i.mK, and any other type is skipped.
        /// Otherwise h.Vb(name) gives a count for each name from h.VX("*"), and each index below it
        /// is passed to i.Ey with h.mL(name, index).
        /// </summary>
        public static void CopyItems(ColumnInfo2 h, ColumnInfo2 i, bool k)
        {
            bool r = h.Ci() ^ i.Ci();
            if (r)
            {
                throw new RfcException("rsb:item", "You can only copy from similar items.");
            }
            bool y = h.Ci();
            if (y)
            {
                NameIndex z = (NameIndex)h.Cb();
                ColumnIndex @as = (ColumnIndex)h.CX();
                KeyEnumerator by = CommonHelpers.GetEntryCursor(z);
                while (by.Cr())
                {
                    string ce = (string)by.CS();
                    int cl = (int)z.H(ce);
                    object cr = null;
                    bool cx = @as.w() > cl;
                    if (cx)
                    {
                        cr = @as.g(cl);
                    }
                    bool a = cr != null && !(cr is System.String);
                    if (!a)
                    {
                        i.mC(ce, (string)cr);
                    }
                    else
                    {
                        bool cy = cr is ColumnIndex;
                        if (cy)
                        {
                            i.mK(ce, (ColumnIndex)cr);
                        }
                    }
                }
            }
            else
            {
                string[] cb = h.VX("*");
                foreach (string cs in cb)
                {
                    int x0 = h.Vb(cs);
                    string cj = cs;
                    bool co = k;
                    if (co)
                    {
                        // With k true the text up to and including the first colon is removed from
                        // the target name only, so ns:name is still read from h under ns:name but
                        // written to i as name.
                        int cf = cs.IndexOf(":");
                        bool ce = cf != -1;
                        if (ce)
                        {
                            cj = StringSlicer.x(cs, cf + 1);
                        }
                    }
                    for (int u2 = 0; u2 < x0; u2++)
                    {
                        i.Ey(cj, h.mL(cs, u2), u2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns h.k() as it is; CopyItems steps through the result with Cr and CS.
        /// </summary>
        public static KeyEnumerator GetEntryCursor(NameIndex h)
        {
            KeyEnumerator text = h.k();
            return text;
        }
    }
}
