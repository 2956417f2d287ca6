/*
 * Static facade over NtlmNativeMethods for authentication token exchange, message encryption and
 * decryption, attribute queries and handle release. The credentials and security context handles
 * are passed by ref, so each token step updates the caller's copies. Those same handles are later
 * passed to EncryptMessage, DecryptMessage and FreeHandles. All three GetAuthenticationToken
 * overloads reach one native call. Where the caller gives no value, they fill in a null channel
 * context, extended protection off and flags of 0.
 */
using System;
using nsoftware.Sys.Internal;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    internal sealed class SystemNTLM {
        
		#region "Public static methods"
            
            public static void FreeHandles (ref SecHandle credentials, ref SecHandle securityContext) {
                NtlmNativeMethods.FreeHandles(ref credentials, ref securityContext);
            }

            /// <summary>
            /// Creates a local null schannelContext and passes extendedProtection as false;
            /// whatever the native call writes into that local context is lost on return.
            /// </summary>
            public static byte[] GetAuthenticationToken(String auth, String remoteHost, String userName, String domainName, String password, byte[] inputAuthenticationToken, bool serverSide, ref SecHandle credentials, ref SecHandle securityContext) {
                SecHandle schannelContext = null;

               return GetAuthenticationToken(auth, remoteHost, userName, domainName, password,
                                       inputAuthenticationToken, serverSide, ref credentials, ref securityContext, 
                                       ref schannelContext, false);
                }

            /// <summary>
            /// Forwards flags as 0; call the twelve-argument overload to pass other flags.
            /// </summary>
            public static byte[] GetAuthenticationToken(String auth, String remoteHost, String userName,
                                            String domainName, String password,
                                            byte[] inputAuthenticationToken, bool serverSide, ref SecHandle credentials,
                                            ref SecHandle securityContext, ref SecHandle schannelContext,
                                            bool extendedProtection){
                return NtlmNativeMethods.GetAuthenticationToken(auth, remoteHost, userName, domainName, password, inputAuthenticationToken, serverSide, ref credentials, ref securityContext, ref schannelContext, extendedProtection, 0);
            }

            public static byte[] GetAuthenticationToken(String auth, String remoteHost, String userName,
                                            String domainName, String password,
                                            byte[] inputAuthenticationToken, bool serverSide, ref SecHandle credentials,
                                            ref SecHandle securityContext, ref SecHandle schannelContext,
                                            bool extendedProtection, int flags){
                return NtlmNativeMethods.GetAuthenticationToken(auth, remoteHost, userName, domainName, password, inputAuthenticationToken, serverSide, ref credentials, ref securityContext, ref schannelContext, extendedProtection, flags);
            }

            /// <summary>
            /// signedOnly is by ref, so the native call reports through it; seqNum is forwarded
            /// unchanged.
            /// </summary>
            public static byte[] DecryptMessage(SecHandle securityContext, byte[] toDecrypt, int seqNum, ref bool signedOnly){
                return NtlmNativeMethods.DecryptMessage(securityContext, toDecrypt, seqNum, ref signedOnly);
            }

            public static byte[] EncryptMessage(SecHandle securityContext, bool signOnly, byte[] toEncrypt, int seqNum){
                return NtlmNativeMethods.EncryptMessage(securityContext, signOnly, toEncrypt, seqNum);
            }
            
            public static String QueryContextAttrNames(SecHandle securityContext){
                return NtlmNativeMethods.QueryContextAttrNames(securityContext);
            }
            
            public static String QueryCredentialsAttrNames(SecHandle phCredential){
                return NtlmNativeMethods.QueryCredentialsAttrNames(phCredential);
            }
        #endregion
    }
}
