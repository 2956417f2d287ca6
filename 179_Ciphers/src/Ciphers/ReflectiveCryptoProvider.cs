/*
 * Exposes a type whose name is given to the constructor as an AlgorithmRegistry by calling that
 * type's methods through reflection. Each list query calls a parameterless method on the stored
 * target and casts the result to IList. Each factory passes the algorithm name as the only
 * argument and casts the returned object to the matching System.Security.Cryptography base type.
 * Lookup or invocation failures come back as CryptographicException, which two members catch to
 * fall back to another call. The static constructor registers a resource resolver before any
 * member of the class is used.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
    internal sealed class ReflectiveCryptoProvider : AlgorithmRegistry
    {
        /// <summary>
        /// Holds the provider's name and the resolved target that every reflective call runs
        /// against; it is set once in the constructor.
        /// </summary>
        private CoreStream.ProviderState providerState;
        /// <summary>
        /// Keeps the input when the flag check on its first character passes. Otherwise it rebuilds
        /// the name from a transformed first character plus the rest of the string from index 1.
        /// </summary>
        private static string ToMethodName(string name)
        {
            char first = PrivateKeyDecoder.ReadCharAt<string>(name, 0, 122, '6');
            if (!CertificateTools.CheckFlags(first, 168, '\u0080'))
                name = PageWriter.TransformChar(first, 793, 770) + MelmeTro.core.j2cs.Converter.GetSubstring(name, 1);
            return name;
        }
        /// <summary>
        /// Looks up a method by its converted name and by the runtime types of the arguments. A
        /// null args array gives an empty type list, so only a parameterless overload can match.
        /// </summary>
        private static object InvokeByName(object target, string methodName, object[] args)
        {
            Type[] types;
            int i;
            object result;
            try
            {
                methodName = ToMethodName(methodName);
                types = new Type[0];
                if (args != null)
                {
                    types = new Type[args.Length];
                    for (i = 0; i < args.Length; i++)
                    {
                        // Each argument's own type forms the signature, so an overload declared
                        // with a base-type parameter may not be found.
                        types[i] = KeyedBlockDecryptor.ResolveType<object>(args[i], 'ǐ', 415);
                    }
                }
                Type targetType = KeyedBlockDecryptor.ResolveType<object>(target, 'ǿ', 432) as Type;
                MethodInfo method = (MethodInfo)JavaFile.FindMethod<string, Type>(targetType, methodName, types, 78, 53);
                result = CryptContextHandle.InvokeMethod<object, MethodBase>(method, target, args, '\u0011', 49);
            }
            catch (Exception)
            {
                // Any failure in conversion, lookup or invocation is rethrown as
                // CryptographicException. The message carries methodName, which holds the
                // converted name once conversion has succeeded.
                throw new CryptographicException(StringResolver.DecodeString(null, 1, null, 985239999) + methodName + EncodedRecord.DecodeString(null, 2130588018, 0, 14));
            }
            return result;
        }
        /// <summary>
        /// Calls a one-argument factory method and adds the category in kind, the algorithm name
        /// and the inner error's message. Callers therefore see a single exception type whatever
        /// went wrong.
        /// </summary>
        private static object CreateByName(object target, string methodName, string algorithmName, string kind)
        {
            object result;
            try
            {
                result = InvokeByName(target, methodName, new object[] { algorithmName });
            }
            catch (Exception ex)
            {
                throw new CryptographicException(CertificateUtilities.JoinStrings(new string[]
                {
                    StringTable2.DecodeString(1617503543, typeof(CertificateStoreWriter), 2), kind, Program.DecryptString(620696764, typeof(ChaCha20Algorithm), 8, null), algorithmName, CertificateSlot.ResolveString(9L, 7, 417225904), TextCodecException.FormatMessage(ex)
                }, 'ʯ', 659));
            }
            return result;
        }
        public ReflectiveCryptoProvider(string typeName)
        {
            // Name first gets a default and is replaced by typeName only after the target has been
            // resolved without throwing.
            providerState = new CoreStream.ProviderState();
            providerState.Name = (StringTable.DecodeString(1115147792, 2, null) as string);
            providerState.Target = null;
            providerState.Target = AlgorithmRegistry.ResolveTypeObject(ListWriter.ResolveType<string>(typeName, 546, 522));
            providerState.Name = typeName;
        }
        public override string GetName()
        {
            return providerState.Name as string;
        }
        public override IList GetHashNames()
        {
            // The returned object is cast directly, so a result that is not an IList throws
            // InvalidCastException instead of CryptographicException.
            object names = InvokeByName(providerState.Target, StringTable.DecodeString(1115147815, 3, null), null);
            return (IList)names;
        }
        public override IList GetKeyedHashNames()
        {
            object names = InvokeByName(providerState.Target, SecureBlobLoader.DecodeString(3, 1889560824, '\u0088'), null);
            return (IList)names;
        }
        public override IList GetRandomNumberGeneratorNames()
        {
            IList names;
            try
            {
                // If this call fails, the keyed-hash list is returned instead. A failure in that
                // fallback propagates to the caller.
                names = (IList)InvokeByName(providerState.Target, CertificateSlot.ResolveString(5L, 5, 417225908), null);
            }
            catch (CryptographicException)
            {
                names = GetKeyedHashNames();
            }
            return names;
        }
        public override IList GetSymmetricNames()
        {
            object names = InvokeByName(providerState.Target, CertificateSlot.ResolveString(1L, 6, 417225868), null);
            return (IList)names;
        }
        public override IList GetExtensions()
        {
            object names = InvokeByName(providerState.Target, Program.DecryptString(620696778, typeof(BoundaryFactory), 5, null), null);
            return (IList)names;
        }
        public override IList GetAliases()
        {
            object names = InvokeByName(providerState.Target, StringTable2.DecodeString(1617503509, typeof(IEntryWriter), 0), null);
            return (IList)names;
        }
        public override AsymmetricAlgorithm CreateAsymmetric(string name)
        {
            // The inner cast throws InvalidCastException for an object of the wrong type, so the
            // later as never returns null for that reason. A null result passes through both casts
            // as null.
            object algorithm = (AsymmetricAlgorithm)CreateByName(providerState.Target, StringDecoder.DecodeString(657492030, typeof(AesCipher3), 1), name, StringTable2.DecodeString(1617503612, typeof(AesCipher3), 6));
            return algorithm as AsymmetricAlgorithm;
        }
        public override HashAlgorithm CreateHash(string name)
        {
            object algorithm = (HashAlgorithm)CreateByName(providerState.Target, ConfigWriter.DecodeString(1221377396, 12L, 6), name, StringDecoder.DecodeString(657491986, typeof(FileReadStream), 2));
            return (HashAlgorithm)algorithm;
        }
        public override HashAlgorithm CreateHash2(string name)
        {
            HashAlgorithm algorithm;
            try
            {
                // Only CryptographicException leads to the fallback through CreateHash. An
                // InvalidCastException from the cast escapes.
                algorithm = (HashAlgorithm)CreateByName(providerState.Target, ConfigWriter.DecodeString(1221377398, 0L, 4), name, EncodedRecord.DecodeString(null, 2130587792, 6, 2));
            }
            catch (CryptographicException)
            {
                algorithm = CreateHash(name);
            }
            return algorithm;
        }
        public override KeyedHashAlgorithm CreateKeyedHash(string name)
        {
            object algorithm = (KeyedHashAlgorithm)CreateByName(providerState.Target, StringResolver.DecodeString(null, 8, null, 985239896), name, EncodedRecord.DecodeString(null, 2130587814, 5, 7));
            return algorithm as KeyedHashAlgorithm;
        }
        public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            // No inner cast is made here. A wrong result type fails only at the return cast.
            object generator = CreateByName(providerState.Target, StringTable.DecodeString(1115147978, 8, null), name, StringResolver.DecodeString(null, 6, null, 985239886));
            return (RandomNumberGenerator)generator;
        }
        public override SymmetricAlgorithm CreateSymmetric(string name)
        {
            object algorithm = (SymmetricAlgorithm)CreateByName(providerState.Target, SecureBlobLoader.DecodeString(4, 1889560723, '¡'), name, StringTable2.DecodeString(1617503602, typeof(TwofishDecryptor), 8));
            return algorithm as SymmetricAlgorithm;
        }
        [SecuritySafeCritical]
        static ReflectiveCryptoProvider()
        {
            // Runs once, before the first use of any member of this class.
            ResourceProvider.RegisterResourceResolver();
        }
        [SecuritySafeCritical]
        internal static Process[] FindProcessesByName<T0>(T0 processName, char c, char e) where T0 : class
        {
            // Returns null unless c XOR e equals 124, for example c = '|' (124) with e = '\0'.
            if ((c ^ e) - 124 != 0)
                return null;
            return Process.GetProcessesByName((string)(object)processName);
        }
        [SecuritySafeCritical]
        internal static byte[] GetCertExtensionValue(nint extension, char c, short e)
        {
            // Returns null unless e XOR c equals 40, for example c = '(' (40) with e = 0.
            // Otherwise it returns the extension value as a byte array.
            if ((e ^ c) - 40 != 0)
                return null;
            return (byte[])CertLib.GetExtensionValue(extension);
        }
    }
}
