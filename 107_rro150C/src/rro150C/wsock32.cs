using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace rro150C
{
    #region Support classes

    internal class WsockException : Exception
    {
        /// <summary>
        /// The code given here is what ErrorCode_get returns. Code 0 is used where no underlying
        /// socket code exists.
        /// </summary>
        public WsockException(Exception ex, int Code, string Mess) : base(Mess, ex) {
            ErrorCode = Code;
        }

        public WsockException(int Code, string Mess) : this(null, Code, Mess) {}

        /// <summary>
        /// The code is taken from the inner exception. It is kept from a nested WsockException,
        /// taken from a SocketException's ErrorCode, and otherwise set to 700.
        /// </summary>
        public WsockException(Exception ex, string Mess) : this(ex, GetErrorCode(ex), Mess) {}

        /// <summary>
        /// If the inner exception is itself a WsockException, its message is reused unchanged. Any
        /// other exception gets a "System error: " prefix.
        /// </summary>
        public WsockException(Exception ex) : this(ex, GetSystemMessage(ex)) {}
       
        public static string GetMessage (Exception e) { 
            string s = e.Message;
            return s; 
        }
 
        public static int GetCode(Exception e) { 
            int s = GetErrorCode(e); 
            return s;
        }

        // Return the error code for the exception; this is important only for WsockException;
        // for other exceptions we return some made up code
        private static int GetErrorCode(Exception e)
        {
            int s;
            // A WsockException has to be tested first so that its stored code passes through
            // unchanged.
            if (e is WsockException) s = ((WsockException) e).ErrorCode_get();
            else if (e is SocketException) s = ((SocketException) e).ErrorCode; 
            else s = 700;      
            return s;
        }

        // Return a legible system message
        private static string GetSystemMessage (Exception e)
        {
            string s;
            if (e is WsockException) s = ((WsockException) e).ExceptionMessage_get();
            else s = "System error: " + GetMessage(e);            
            return s;
        }


        /// <summary> The winsock-style code is stored here. </summary>
        private int ErrorCode = 0;

        /// <summary> Returns the winsock-style error code.</summary>
        public virtual int ErrorCode_get() 
        {
            int s = ErrorCode;
            return s;
        }
      
        /// <summary> Returns the legible message. </summary>
        public virtual string ExceptionMessage_get() 
        {
            string s = this.Message;
            return s;
        }
    } 


    /// <summary> 
    /// Routines requiring non-trivial implementation are being 
    /// re-implemented in the WsockHelper class. All methods in this 
    /// class are static. 
    /// </summary>
    internal sealed class WsockHelper
    {

        #region Threading routines

        /// <summary> Copies a range of bytes from one array to another </summary>
        public static void CopyArray(byte[] src, int srcOff, byte[] dest, int destOff, int len) {
            System.Array.Copy(src, srcOff, dest, destOff, len);
        } //CopyArray()


        /// <summary>Returns the current thread.</summary>
        public static Thread CurrentThread_get() 
        {
            Thread s = Thread.CurrentThread;
            return s;
        } //CurrentThread_get()


        /// <summary> Wakes all threads waiting on an object </summary>
        public static void NotifyAll (object Lock) 
        {
            // The caller must hold the lock on Lock; otherwise Monitor throws
            // SynchronizationLockException.
            Monitor.PulseAll(Lock);
        } //NotifyAll


        /// <summary> Waits on an object for at most the specified timeout. </summary>
        public static void Wait(object Lock, int Timeout) 
        {      
            // Timeout is in milliseconds, and Timeout.Infinite (-1) waits without limit. The bool
            // result of Monitor.Wait is discarded, so the caller cannot tell a pulse from a
            // timeout. The lock must be held on entry.
            Monitor.Wait(Lock, Timeout);
        } //Wait

        #endregion

        #region IP and hostname routines
     
        /// <summary> 
        /// Returns the hostname of the local computer. This is the simple
        /// hostname, not the FQDN.
        /// </summary>
        public static string GetComputerName() 
        { 
            string s = Dns.GetHostName();
            return s;
        }

        
        /// <summary> 
        /// Tells whether supplied IP address is IPv6. Does not check for null argument.
        /// </summary>
        public static bool IsIPv6Address(IPAddress Address) 
        {
            bool s = Address.AddressFamily == AddressFamily.InterNetworkV6;
            return s;
        } //IsIPv6Address


        /// <summary>
        /// Returns the first IP address for the specified hostname. If flagged, 
        /// returns an IPv6 address.  Note that the method throws a WsockException.
        /// </summary>
        public static IPAddress GetHostAddress(string HostName, bool IPv6)
        {
            IPAddress[] Addresses = null;
            try {
                // A failed lookup is rethrown as a WsockException. For a SocketException it
                // carries the socket error code; other failures get code 700.
                Addresses = Dns.GetHostAddresses(HostName);
            } catch(Exception e) {
                throw new WsockException(e);
            }

            // The addresses are scanned in resolver order, and the first one of the requested
            // family wins. An IPv4 request accepts any address that is not IPv6.
            for (int i = 0; i < Addresses.Length; ++i)
            {
                if (IPv6 && IsIPv6Address(Addresses[i])) {
                    return Addresses[i];
                } else if (!IPv6 && !IsIPv6Address(Addresses[i])) {
                    return Addresses[i];
                }
            }

            // This is reached when the lookup returns no address of the requested family,
            // including an empty result. The thrown exception has code 0.
            throw new WsockException(0, "Could not detect an IPv" + (IPv6 ? "6" : "4") + " address for" +
                             " hostname \"" + HostName + "\".");
        } //GetHostAddress


        /// <summary> Returns as a string the IP address for the specified hostname.</summary>
        public static string GetHostAddressAsString(string HostName, bool IPv6) 
        {
            string s = GetHostAddress(HostName, IPv6).ToString();
            return s;        
        } //GetHostAddressString

        #endregion

        #region Dictionary routines

        /// <summary> Returns the object associated with the key in the dictionary.</summary>
        public static object Get(IDictionary Dict, object Key) 
        {
            object s = Dict[Key];
            return s;
        } //Get



        /// <summary> Puts a value into the dictionary for the specified key. </summary>
        public static void Put(IDictionary Dict, object Key, object Value) 
        {
            Dict[Key] = Value;
        } //Put


        /// <summary>
        /// Return an enumerator for the keys of the dictionary.
        /// </summary>
        public static IEnumerator GetKeys(IDictionary Dict) 
        {
            IEnumerator s;
            // A WgQ is enumerated through the object its Clone returns, not through the dictionary
            // passed in.
            if (Dict is WgQ) Dict = (IDictionary) ((WgQ) Dict).Clone();
            s = GetEnumerator(Dict.Keys);
            return s;
        } //GetKeys



        /// <summary> Return an enumerator for the specified collection. </summary>
        public static IEnumerator GetEnumerator(ICollection Collection) 
        {
            IEnumerator s = Collection.GetEnumerator();
            return s;
        } //GetEnumerator


        /// <summary>
        /// Return the size of the specified dictionary.
        /// </summary>
        public static int Size(IDictionary Dict) 
        {
            int s = Dict.Count;
            return s;
        }
        #endregion

        #region Socket Routines

        /// <summary>
        /// Returns the IP address of the socket's peer, or an empty string if
        /// the socket is null or the peer hasn't connected.
        /// </summary>
        public static string SocketPeerAddress_get (Socket s)
        {
            string s2;
            if (s == null || s.RemoteEndPoint == null) {
                s2 = "";
            } else {
                // The cast assumes the remote endpoint is an IPEndPoint, and throws
                // InvalidCastException for any other endpoint type.
                s2 = ((IPEndPoint) s.RemoteEndPoint).Address.ToString();
            }
            return s2;
        }


        /// <summary>
        /// Returns the IP port of the peer endpoint of specified socket, or 0 if
        /// the socket is null or the peer hasn't connected.
        /// </summary>
        public static int SocketPeerPort_get(Socket s)
        {
            int s2;
            if (s == null || s.RemoteEndPoint == null) {
                s2 = 0;
            } else {
                s2 = ((IPEndPoint) s.RemoteEndPoint).Port;
            }
            return s2;
        }


        #endregion

        /// <summary> Create a new instance of the specified type. </summary>
        public static object CreateInstance(Type Class) 
        {
            object s = Activator.CreateInstance(Class);
            return s;
        }

        /// <summary> 
        /// Returns true if the specified string is a literal IP address.
        /// </summary>
        public static bool IsLiteralAddress(string Addr)
        {
            // Null and empty strings are rejected before WgB is constructed.
            if (Addr == null || Addr.Length == 0) {
                return false;
            }
            // avoid crash with NULL char in string
            if (Addr.IndexOf('\0') >= 0) {
                return false;
            }
            // Strings containing a NUL character never reach WgB.
            return new WgB(Addr).M();
        }


    }
   
    internal sealed class WsockMatcher
    {    
        private MatchCollection Matches      = null; 
        private int             matchIndex   = 0; 
        private Match           curMatch     = null; 
        private int             groupStart   = 0; 
        private int             end          = 0; 
        private int             regionStart  = 0; 
        private bool            hasMatches   = false;
        private string          input        = "";

        /// <summary>
        /// A null matches collection is allowed. In that case find always returns false and
        /// hasMatches stays false.
        /// </summary>
        public WsockMatcher(string input, MatchCollection matches) {
            this.input = input;
            this.Matches = matches;
            // reset already advances to the first match, so curMatch is set right after
            // construction whenever there is one.
            this.reset();
        }


        public bool GetHasMatches ()
        {
            bool b = hasMatches;
            return b;
        }


        public bool find()
        { 
            bool result = false; 
            if (Matches != null) {
                result = matchIndex < Matches.Count;
                if (result) {
                    curMatch    = Matches[matchIndex++];
                    // regionStart takes the end of the previous match, so preMatch covers the gap
                    // between two matches. For example, with matches at index 2 (length 3) and
                    // index 8 (length 1), the first find gives regionStart 0, groupStart 2 and end
                    // 5. The second gives regionStart 5, groupStart 8 and end 9.
                    regionStart = end;                  
                    groupStart  = curMatch.Index; 
                    end         = groupStart + curMatch.Length;
                } else {
                    // After the last match curMatch is null, so group and appendReplacement throw
                    // NullReferenceException until reset is called.
                    curMatch = null;
                }
            } 
            return result;
        } 
 
        public string group(int g) { 
            // Group 0 is the whole match.
            string b = curMatch.Groups[g].Value;
            return b;
        }

        public void reset () 
        {
            matchIndex      = 0;
            curMatch        = null; 
            groupStart      = 0; 
            end             = 0; 
            regionStart     = 0; 
            // hasMatches records only whether a first match exists. It is not updated by later
            // calls to find.
            hasMatches      = find(); 
        }


        public string preMatch () 
        {
            string s = WgZ.o(this.input, regionStart, groupStart);
            return s;
        }

          
        public void appendReplacement(WtM buff, string replacement) 
        {
                // Match.Result expands substitutions such as $1 and ${name} in the replacement.
                buff.LD(curMatch.Result(replacement) );
        }


        public string postMatch () 
        {
            string s = WgZ.a(this.input, end);
            return s;
        }


        public void StringReplace (WtM buff, string replacement)
        {
            // The leading reset makes the replacement start at the first match, whatever position
            // earlier find calls left behind.
            reset();
            buff.LD(preMatch());
            if (hasMatches) {
                do {
                    appendReplacement(buff, replacement);
                } while (find());
            }
            buff.LD(postMatch());
            // The trailing reset puts the matcher back on its first match, so it can be used
            // again.
            reset();
        }


        public string replaceAll (string replacement)
        {
            // replaceAll builds its result in a fresh buffer, so it does not depend on the
            // caller's state.
            WtM sb = new WtM();
            this.StringReplace(sb, replacement);
            string s = sb.ToString();
            return s;
        }
    }
    
    #endregion
}
