/*
 * Wraps file streams and Windows security APIs for the rest of the library. RandomAccessFile opens
 * a file from a mode string and then offers seeking, byte and line reads, writes and length
 * changes over one Stream, with end of data signalled by -1. InteropException and
 * KeyImportException carry an integer error code beside the message, and their static helpers turn
 * any exception into a code and a text. CryptoContext holds a CryptoAPI provider handle and a key
 * handle; the provider must be acquired before keys are generated or imported, and both handles
 * are freed on Release or finalization. SecurityInterop and CertificateStoreHelper forward to
 * WinSSL, SystemNTLM, CertMgrLib and similar layers, unboxing SSPI handles passed as object and
 * boxing the updated handles back.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using System.Security;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using nsoftware;
using nsoftware.Sys.Internal.Public;

namespace QueryRewriting
{
    /// <summary>
    /// File access over a single Stream field; every member except the constructors dereferences
    /// that field, so an instance made with the parameterless constructor needs its stream set by
    /// other means before use.
    /// </summary>
    internal sealed class RandomAccessFile
    {
        /// <summary>
        /// Mode strings are matched case-sensitively. "r" opens an existing file read-only while
        /// still letting others read and write it. "w" uses File.OpenWrite, which creates a missing
        /// file and does not truncate an existing one. "rw" opens or creates the file for reading
        /// and writing. Any other mode throws IOException.
        /// </summary>
        private void Open(string path, string mode)
        {
            try
            {
                bool flag = !mode.Equals("r");
                if (!flag)
                {
                    this.stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                else
                {
                    bool flag2 = !mode.Equals("w");
                    if (!flag2)
                    {
                        this.stream = File.OpenWrite(path);
                    }
                    else
                    {
                        bool flag3 = !mode.Equals("rw");
                        if (!flag3)
                        {
                            this.stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        }
                        else
                        {
                            throw new IOException("Invalid argument to RandomAccessFile constructor.");
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access denials are turned into IOException with the same message, so callers
                // have to catch only IOException.
                throw new IOException(ex.Message);
            }
        }

        internal long GetLength()
        {
            long length = this.stream.Length;
            return length;
        }

        internal RandomAccessFile()
        {
        }

        internal RandomAccessFile(FileLocator file, string mode)
        {
            // The path comes from the locator's Gb result.
            this.Open(file.Gb(), mode);
        }

        internal RandomAccessFile(string path, string mode)
        {
            this.Open(path, mode);
        }

        /// <summary>
        /// The given stream is adopted as is, and Close on this object closes it.
        /// </summary>
        internal RandomAccessFile(FileStream fileStream)
        {
            this.stream = fileStream;
        }

        public void Close()
        {
            this.stream.Close();
        }

        public long GetPosition()
        {
            long position = this.stream.Position;
            return position;
        }

        public int ReadByte()
        {
            int result = this.stream.ReadByte();
            return result;
        }

        public int Read(byte[] buffer)
        {
            int num = this.ReadBuffer(buffer, 0, buffer.Length);
            return num;
        }

        /// <summary>
        /// Unlike Stream.Read, end of data comes back as -1, while a zero count returns 0 without
        /// touching the stream. This lets callers tell "nothing requested" apart from "nothing
        /// left".
        /// </summary>
        public int ReadBuffer(byte[] buffer, int offset, int count)
        {
            int result;
            bool flag = count == 0;
            if (flag)
            {
                result = 0;
            }
            else
            {
                int num = this.stream.Read(buffer, offset, count);
                result = ((num == 0) ? -1 : num);
            }
            return result;
        }

        /// <summary>
        /// Reads one line and accepts LF, CRLF or a lone CR as the terminator, none of which is
        /// included in the result. For "ab\r\ncd" it returns "ab" and leaves the position at 'c'.
        /// For "ab\rcd" it reads the 'c' after the CR, then steps back one byte so the next read
        /// starts there. At end of stream the loop stops at once and whatever bytes were gathered,
        /// possibly none, are converted.
        /// </summary>
        public string ReadLine()
        {
            ByteAccumulator accumulator = new ByteAccumulator();
            int num = -1;
            while ((num = this.stream.ReadByte()) != -1)
            {
                bool flag = num == 13;
                if (flag)
                {
                    int num2 = this.stream.ReadByte();
                    num = num2;
                    // A byte after CR that is neither LF nor end of stream belongs to the next
                    // line. Moving Position back relies on the stream being seekable.
                    bool flag2 = num2 != 10 && num != -1;
                    if (flag2)
                    {
                        this.stream.Position -= 1L;
                    }
                    break;
                }
                bool flag3 = num == 10;
                if (flag3)
                {
                    break;
                }
                accumulator.i((byte)num);
            }
            string result = StringHelper2.ic(accumulator.g());
            return result;
        }

        /// <summary>
        /// Unlike ReadByte, running past the end throws IOException("EOF") instead of returning -1.
        /// </summary>
        public byte ReadRequiredByte()
        {
            int num = this.stream.ReadByte();
            bool flag = num == -1;
            if (flag)
            {
                throw new IOException("EOF");
            }
            byte result = (byte)num;
            return result;
        }

        public void SetPosition(long position)
        {
            this.stream.Seek(position, SeekOrigin.Begin);
        }

        /// <summary>
        /// If SetLength throws but the stream already has the requested length, the exception is
        /// swallowed. For example, truncating a read-only stream to its current size still
        /// succeeds.
        /// </summary>
        public void SetLength(long length)
        {
            try
            {
                this.stream.SetLength(length);
            }
            catch (Exception ex)
            {
                bool flag = this.stream.Length == length;
                if (!flag)
                {
                    throw ex;
                }
            }
        }

        public void WriteByte(int value)
        {
            // Only the low 8 bits of value are written; 0x1FF is written as 0xFF.
            this.stream.WriteByte((byte)value);
        }

        public void Write(byte[] buffer)
        {
            this.WriteRange(buffer, 0, buffer.Length);
        }

        public void WriteRange(byte[] buffer, int offset, int count)
        {
            this.stream.Write(buffer, offset, count);
        }

        private Stream stream;
    }
}
namespace QueryRewriting
{
    /// <summary>
    /// Exception with an integer error code. Its static helpers derive a code and a message from
    /// any exception, so foreign exceptions can be rewrapped with consistent codes.
    /// </summary>
    internal class InteropException : Exception
    {
        /// <summary>
        /// A TypeInitializationException's own message does not say what failed, so the inner
        /// exception's message is appended on a new line.
        /// </summary>
        public static string GetFullMessage(Exception exception)
        {
            string result;
            bool flag = exception is TypeInitializationException;
            if (flag)
            {
                result = exception.Message + "\r\n" + exception.InnerException.Message;
            }
            else
            {
                result = exception.Message;
            }
            return result;
        }

        /// <summary>
        /// With trim set, strips spaces, tabs, CR and LF from both ends. For "  err\r\n" the scans
        /// stop at indices 2 and 4, and 2 and 5 are passed to StringHelper2.rF. Text that is all
        /// whitespace gives "". With trim false, or a null message, the full message is returned
        /// unchanged.
        /// </summary>
        public static string TrimMessage(Exception exception, bool trim)
        {
            string text = InteropException.GetFullMessage(exception);
            bool flag = text != null && trim;
            if (flag)
            {
                int num = 0;
                int num2 = text.Length - 1;
                while (num <= num2 && (text[num] == ' ' || text[num] == '\t' || text[num] == '\r' || text[num] == '\n'))
                {
                    num++;
                }
                while (num <= num2 && (text[num2] == ' ' || text[num2] == '\t' || text[num2] == '\r' || text[num2] == '\n'))
                {
                    num2--;
                }
                bool flag2 = num > num2;
                if (flag2)
                {
                    text = "";
                }
                else
                {
                    text = StringHelper2.rF(text, num, num2 + 1);
                }
            }
            string result = text;
            return result;
        }

        public static int GetErrorCode(Exception exception)
        {
            int result = InteropException.GetErrorCodeFromException(exception);
            return result;
        }

        /// <summary>
        /// InteropException subclasses may override ErrorCode, and socket errors keep their OS
        /// code. Any other exception, including null, maps to 700.
        /// </summary>
        private static int GetErrorCodeFromException(Exception exception)
        {
            int result;
            bool flag = exception is InteropException;
            if (flag)
            {
                result = ((InteropException)exception).ErrorCode();
            }
            else
            {
                bool flag2 = exception is SocketException;
                if (flag2)
                {
                    result = ((SocketException)exception).ErrorCode;
                }
                else
                {
                    result = 700;
                }
            }
            return result;
        }

        /// <summary>
        /// Text from an InteropException is reused as is; any other exception is prefixed with
        /// "System error: " and includes the inner message of a type-initializer failure.
        /// </summary>
        private static string GetDefaultMessage(Exception exception)
        {
            string result;
            bool flag = exception is InteropException;
            if (flag)
            {
                result = ((InteropException)exception).GetMessageText();
            }
            else
            {
                result = "System error: " + InteropException.GetFullMessage(exception);
            }
            return result;
        }

        public InteropException(Exception innerException, int errorCode, string message) : base(message, innerException)
        {
            this.errorCode = errorCode;
        }

        public InteropException(int errorCode, string message) : this(null, errorCode, message)
        {
        }

        /// <summary>
        /// A message-only exception carries error code 0.
        /// </summary>
        public InteropException(string message) : this(0, message)
        {
        }

        /// <summary>
        /// The code is taken from the inner exception by the same rules as GetErrorCode, so
        /// rewrapping keeps a socket or interop code.
        /// </summary>
        public InteropException(Exception innerException, string message) : this(innerException, InteropException.GetErrorCodeFromException(innerException), message)
        {
        }

        /// <summary>
        /// With no message given, the text comes from GetDefaultMessage.
        /// </summary>
        public InteropException(Exception innerException) : this(innerException, InteropException.GetDefaultMessage(innerException))
        {
        }

        public virtual int ErrorCode()
        {
            int result = this.errorCode;
            return result;
        }

        public virtual string GetMessageText()
        {
            string message = base.Message;
            return message;
        }

        private int errorCode = 0;
    }
}
namespace QueryRewriting
{
    /// <summary>
    /// Raised by CryptoContext.ImportKey with the OS last-error value as its code, so callers can
    /// tell import failures apart from other interop errors.
    /// </summary>
    internal sealed class KeyImportException : InteropException
    {
        public KeyImportException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }
}
namespace QueryRewriting
{
    internal sealed class CertificateStoreHelper
    {
        /// <summary>
        /// Returns a nonzero store handle or throws InteropException with code 271 and the
        /// formatted last OS error. The caller receives the open handle.
        /// </summary>
        internal static IntPtr OpenCertificateStore(int flags, string storeName)
        {
            IntPtr intPtr = WinSSL.CertOpenStore(10, 0, IntPtr.Zero, flags, storeName);
            bool flag = intPtr == IntPtr.Zero;
            if (flag)
            {
                string message = "Cannot open certificate store: " + NSSystem.FormatLastError();
                throw new InteropException(271, message);
            }
            IntPtr result = intPtr;
            return result;
        }
    }
}
namespace QueryRewriting
{
    /// <summary>
    /// Holds one CryptoAPI provider handle and one key handle, with IntPtr.Zero meaning "none".
    /// AcquireContext must succeed before GenerateKey or ImportKey, which pass the provider handle
    /// to the OS and store the new key handle.
    /// </summary>
    internal sealed class CryptoContext
    {
        internal CryptoContext()
        {
            this.providerHandle = IntPtr.Zero;
            this.keyHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Frees native handles if Release was not called explicitly; Release is safe to repeat
        /// because each handle is zeroed after freeing.
        /// </summary>
        ~CryptoContext()
        {
            this.Release();
        }

        internal IntPtr GetProviderHandle()
        {
            IntPtr result = this.providerHandle;
            return result;
        }

        internal void Release()
        {
            this.ReleaseProvider();
            this.DestroyKey();
        }

        private void ReleaseProvider()
        {
            bool flag = this.providerHandle != IntPtr.Zero;
            if (flag)
            {
                WinSSL.CryptReleaseContext.Invoke(this.providerHandle, 0U);
                this.providerHandle = IntPtr.Zero;
            }
        }

        private void DestroyKey()
        {
            bool flag = this.keyHandle != IntPtr.Zero;
            if (flag)
            {
                WinSSL.CryptDestroyKey.Invoke(this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Works out the provider-type number passed to CryptAcquireContext. A name of the form
        /// "Name:24" returns 24 and rewrites the caller's variable to "Name". A colon at index 0 or
        /// a suffix that is not a number is ignored, and the whole name goes on to the table. Known
        /// provider names are compared case-insensitively, and unrecognized names, like a name
        /// accepted by StringHelper2.LL, give 1.
        /// </summary>
        public static uint ParseProviderType(ref string providerName)
        {
            bool flag = StringHelper2.LL(providerName);
            uint result;
            if (flag)
            {
                result = 1U;
            }
            else
            {
                int num = providerName.IndexOf(':');
                bool flag2 = num > 0;
                if (flag2)
                {
                    try
                    {
                        uint num2 = uint.Parse(providerName.Substring(num + 1));
                        providerName = providerName.Substring(0, num);
                        result = num2;
                        return result;
                    }
                    catch (Exception)
                    {
                    }
                }
                flag2 = string.Compare(providerName, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true) == 0;
                if (flag2)
                {
                    result = 13U;
                }
                else
                {
                    flag2 = string.Compare(providerName, "Microsoft Base DSS Cryptographic Provider", true) == 0;
                    if (flag2)
                    {
                        result = 3U;
                    }
                    else
                    {
                        flag2 = string.Compare(providerName, "Microsoft DH SChannel Cryptographic Provider", true) == 0;
                        if (flag2)
                        {
                            result = 18U;
                        }
                        else
                        {
                            flag2 = string.Compare(providerName, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true) == 0;
                            if (flag2)
                            {
                                result = 13U;
                            }
                            else
                            {
                                flag2 = string.Compare(providerName, "Microsoft Enhanced RSA and AES Cryptographic Provider", true) == 0;
                                if (flag2)
                                {
                                    result = 24U;
                                }
                                else
                                {
                                    flag2 = string.Compare(providerName, "Microsoft RSA SChannel Cryptographic Provider", true) == 0;
                                    if (flag2)
                                    {
                                        result = 12U;
                                    }
                                    else
                                    {
                                        result = 1U;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal void AcquireContext(string providerName, string containerName)
        {
            this.AcquireContextWithFlags(providerName, containerName, 0U);
        }

        /// <summary>
        /// Releases any previously held handles first, so reacquiring does not keep the old
        /// provider or key. An empty provider name is replaced with null before parsing and the
        /// native call.
        /// </summary>
        internal void AcquireContextWithFlags(string providerName, string containerName, uint flags)
        {
            this.Release();
            bool flag = providerName == null || providerName.Length != 0;
            if (!flag)
            {
                providerName = null;
            }
            uint num = CryptoContext.ParseProviderType(ref providerName);
            bool flag2 = WinSSL.CryptAcquireContext.Invoke(ref this.providerHandle, containerName, providerName, num, flags);
            if (!flag2)
            {
                // If the acquire fails and bit 16 is set in flags, this method returns without
                // throwing or retrying.
                flag2 = ((flags & 16U) == 16U);
                if (!flag2)
                {
                    // If the failure code matches this value, the call is retried once with bit 8
                    // added, which the error text ties to creating a new keyset. Any other failure
                    // throws InteropException with code 221.
                    flag2 = (-2146893802 == NSSystem.GetLastError());
                    if (flag2)
                    {
                        flag2 = WinSSL.CryptAcquireContext.Invoke(ref this.providerHandle, containerName, providerName, num, 8U | flags);
                        if (!flag2)
                        {
                            string message = string.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());
                            throw new InteropException(221, message);
                        }
                    }
                    else
                    {
                        string message = string.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());
                        throw new InteropException(221, message);
                    }
                }
            }
        }

        internal void GenerateKey(int algorithmId, uint keyLength)
        {
            this.GenerateKeyWithOptions(algorithmId, keyLength, 1);
        }

        /// <summary>
        /// The key length goes into the upper 16 bits and options into the lower bits of the native
        /// flags. For 2048 bits with options 1, 2048 &lt;&lt; 16 | 1 gives 0x08000001.
        /// </summary>
        internal void GenerateKeyWithOptions(int algorithmId, uint keyLength, int options)
        {
            bool flag = !WinSSL.CryptGenKey.Invoke(this.providerHandle, algorithmId, keyLength << 16 | (uint)options, ref this.keyHandle);
            if (flag)
            {
                throw new InteropException(222, "Could not generate key.");
            }
        }

        /// <summary>
        /// Imports with no decrypting key (IntPtr.Zero) and the blob's full length. A failure
        /// carries the OS last-error value in the KeyImportException.
        /// </summary>
        internal void ImportKey(byte[] keyBlob, uint flags)
        {
            bool flag = !WinSSL.CryptImportKey.Invoke(this.providerHandle, keyBlob, keyBlob.Length, IntPtr.Zero, flags, ref this.keyHandle);
            if (flag)
            {
                throw new KeyImportException(NSSystem.GetLastError(), "Could not import key.");
            }
        }

        private IntPtr providerHandle;

        private IntPtr keyHandle;
    }
}
namespace QueryRewriting
{
    /// <summary>
    /// Forwards to native security layers. SSPI handles travel as object so callers need not
    /// reference SecHandle. Each wrapper unboxes them, which throws if the boxed value is not a
    /// SecHandle, and boxes any updated values back through the ref parameters.
    /// </summary>
    internal static class SecurityInterop
    {
        public static string GetLastErrorText()
        {
            string result = NSSystem.FormatLastError();
            return result;
        }

        /// <summary>
        /// The handles after freeing are written back so callers keep the values that SystemNTLM
        /// left.
        /// </summary>
        public static void FreeHandles(ref object credentialsHandle, ref object contextHandle)
        {
            SecHandle secHandle = (SecHandle)credentialsHandle;
            SecHandle secHandle2 = (SecHandle)contextHandle;
            SystemNTLM.FreeHandles(ref secHandle, ref secHandle2);
            credentialsHandle = secHandle;
            contextHandle = secHandle2;
        }

        /// <summary>
        /// Prefers the context handle's attribute names and falls back to the credentials handle
        /// when StringHelper2.LL accepts the context result.
        /// </summary>
        public static string GetAttrNamesOrDefault(object contextHandle, object credentialsHandle)
        {
            string text = SecurityInterop.GetContextAttrNames(contextHandle);
            bool flag = StringHelper2.LL(text);
            if (flag)
            {
                text = SecurityInterop.GetCredentialsAttrNames(credentialsHandle);
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// One step of an SSPI handshake: inputToken is the peer's last reply and firstCall marks
        /// the start. Only the credentials and context handles are written back to the caller;
        /// changes to the local copy of existingHandle stay here.
        /// </summary>
        public static byte[] GetAuthenticationToken(string user, string password, string domain, string packageName, string targetName, byte[] inputToken, bool firstCall, ref object credentialsHandle, ref object contextHandle, object existingHandle, bool useDefaultCredentials, int contextFlags, AuthOptions options)
        {
            SecHandle secHandle = (SecHandle)credentialsHandle;
            SecHandle secHandle2 = (SecHandle)contextHandle;
            SecHandle secHandle3 = (SecHandle)existingHandle;
            byte[] authenticationToken = SystemNTLM.GetAuthenticationToken(user, password, domain, packageName, targetName, inputToken, firstCall, ref secHandle, ref secHandle2, ref secHandle3, useDefaultCredentials, contextFlags);
            credentialsHandle = secHandle;
            contextHandle = secHandle2;
            byte[] result = authenticationToken;
            return result;
        }

        /// <summary>
        /// flag is passed by reference so SystemNTLM can report a value back to the caller
        /// alongside the returned bytes.
        /// </summary>
        public static byte[] DecryptMessage(object contextHandle, byte[] data, int length, ref bool flag)
        {
            SecHandle secHandle = (SecHandle)contextHandle;
            byte[] result = SystemNTLM.DecryptMessage(secHandle, data, length, ref flag);
            return result;
        }

        public static byte[] EncryptMessage(object contextHandle, bool flag, byte[] data, int length)
        {
            SecHandle secHandle = (SecHandle)contextHandle;
            byte[] result = SystemNTLM.EncryptMessage(secHandle, flag, data, length);
            return result;
        }

        public static string GetContextAttrNames(object contextHandle)
        {
            SecHandle secHandle = (SecHandle)contextHandle;
            string result = SystemNTLM.QueryContextAttrNames(secHandle);
            return result;
        }

        public static string GetCredentialsAttrNames(object credentialsHandle)
        {
            SecHandle secHandle = (SecHandle)credentialsHandle;
            string result = SystemNTLM.QueryCredentialsAttrNames(secHandle);
            return result;
        }

        public static string GetDefaultDomainController(string[] domains)
        {
            string result = Kerberos.GetDefaultDC(domains);
            return result;
        }

        /// <summary>
        /// Binds the public delegate fields to the WinSSL entry points once, before the class is
        /// first used. Because the fields are public and writable, other code can replace them.
        /// </summary>
        static SecurityInterop()
        {
            SecurityInterop.AcquireContextDelegate = new SecurityInterop.AcquireContextHandler(WinSSL.CryptAcquireContext.Invoke);
            SecurityInterop.GetKeyParamDelegate = new SecurityInterop.GetKeyParamHandler(WinSSL.CryptGetKeyParam.Invoke);
            SecurityInterop.GetProvParamDelegate = new SecurityInterop.GetProvParamHandler(WinSSL.CryptGetProvParam.Invoke);
            SecurityInterop.ReleaseContextDelegate = new SecurityInterop.ReleaseContextHandler(WinSSL.CryptReleaseContext.Invoke);
        }

        /// <summary>
        /// The caller's callback is wrapped in the WinSSL delegate type; the wrapper is held in a
        /// local only for the duration of the native enumeration call.
        /// </summary>
        public static bool EnumSystemStores(int flags, IntPtr location, IntPtr argument, SecurityInterop.CertStoreEnumCallback callback)
        {
            WinSSL.StoreEnumCallbackDelegate storeEnumCallbackDelegate = new WinSSL.StoreEnumCallbackDelegate(callback.Invoke);
            bool result = WinSSL.CertEnumSystemStore(flags, location, argument, storeEnumCallbackDelegate);
            return result;
        }

        public static void FreeCertificateChain(IntPtr chainContext)
        {
            WinSSL.CertFreeCertificateChain(chainContext);
        }

        /// <summary>
        /// NSSystemException is rewrapped as InteropException with the same message and a code
        /// derived by GetErrorCodeFromException.
        /// </summary>
        public static IntPtr GetChainContext(IntPtr certificateContext)
        {
            try
            {
                return CertMgrLib.GetChainContext(certificateContext);
            }
            catch (NSSystemException ex)
            {
                throw new InteropException(ex, ex.Message);
            }
        }

        /// <summary>
        /// Copies the chain's error and info status words into a managed struct; both start at 0
        /// and are then overwritten from CertMgrLib's result.
        /// </summary>
        public static SecurityInterop.TrustStatus GetTrustStatus(IntPtr chainContext)
        {
            SecurityInterop.TrustStatus result;
            result.ErrorStatus = 0;
            result.InfoStatus = 0;
            CERT_TRUST_STATUS cert_TRUST_STATUS = CertMgrLib.GetTrustStatus(chainContext);
            result.ErrorStatus = cert_TRUST_STATUS.dwErrorStatus;
            result.InfoStatus = cert_TRUST_STATUS.dwInfoStatus;
            SecurityInterop.TrustStatus result2 = result;
            return result2;
        }

        /// <summary>
        /// On success the algorithm id is written into algorithmId, and the return value reports
        /// whether the name was translated.
        /// </summary>
        public static bool TranslateCipherName(string cipherName, ref uint algorithmId)
        {
            bool result = CertLib.TransCipherName(cipherName, ref algorithmId);
            return result;
        }

        public static int[] GetWin32NTVersion()
        {
            int[] win32NTVersionEx = RtlLib.GetWin32NTVersionEx();
            return win32NTVersionEx;
        }

        public static bool IsServerOS()
        {
            bool result = RtlLib.IsServerOS();
            return result;
        }

        /// <summary>
        /// Defaults are set in the static constructor. These four fields let callers invoke the
        /// matching CryptoAPI functions through a replaceable indirection.
        /// </summary>
        public static SecurityInterop.AcquireContextHandler AcquireContextDelegate;

        public static SecurityInterop.GetKeyParamHandler GetKeyParamDelegate;

        public static SecurityInterop.GetProvParamHandler GetProvParamDelegate;

        public static SecurityInterop.ReleaseContextHandler ReleaseContextDelegate;

        public delegate bool CertStoreEnumCallback(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument);

        public delegate bool ReleaseContextHandler(IntPtr provider, uint flags);

        public delegate bool AcquireContextHandler(ref IntPtr provider, string container, string providerName, uint providerType, uint flags);

        /// <summary>
        /// Managed copy of a chain's trust status: ErrorStatus and InfoStatus hold the two native
        /// status words unchanged.
        /// </summary>
        public struct TrustStatus
        {
            public int ErrorStatus;

            public int InfoStatus;
        }

        /// <summary>
        /// data may be sized by the caller, and dataLength carries the buffer size in and the byte
        /// count out.
        /// </summary>
        public delegate bool GetKeyParamHandler(IntPtr key, uint parameter, byte[] data, ref int dataLength, uint flags);

        public delegate bool GetProvParamHandler(IntPtr provider, uint parameter, byte[] data, ref int dataLength, uint flags);
    }
}
