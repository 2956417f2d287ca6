/*
 * Declares delegate signatures nested in the partial class LvP, so its methods can be passed and
 * stored as typed callbacks, and a static switch whose Value method returns false on every call.
 * The delegates hold no state and need no order of calls.
 */
using System.IO.Compression;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Microsoft.Win32;
using System.Management;
using System.Security;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
namespace rcp200q {
    internal partial class LvP {
        public delegate void AbsAction(abs p0);
        public delegate void OxIntShortAction(ox p0, int p1, short p2);
        public delegate byte[] ByteArrayFactory(int p0);
        public delegate byte[] OxBufferTransform(ox p0, byte[] p1, uint p2, int p3);
        public delegate int IntProvider();
        public delegate zj ZjTransform(zj p0);
        public delegate void ObjectAction(object p0);
        public delegate int IntTransform(int p0);
        public delegate void AcoAction(aco p0);
        public delegate int ObjectEzFunction(object p0, ez p1);
        public delegate abs AbsFactory(int p0);
        public delegate int ObjectIntFunction(object p0);
        /// <summary>
        /// Takes ox by reference, so a target can replace the caller's variable itself, not only
        /// change what it refers to.
        /// </summary>
        public delegate void OxRefAction(ref ox p0);
        public delegate byte[] BufferTransform(byte[] p0, int p1);
        public delegate void IntArrayRefAction(ref int[] p0);
        public delegate int ObjectIntSelector(object p0);
        public delegate void Callback();
        public delegate int BufferToInt(byte[] p0);
        public delegate void AbsCallback(abs p0);
    }
    internal static class DefaultSwitch {
        /// <summary>
        /// Reads no input and keeps no state, so every caller gets false.
        /// </summary>
        public static bool Value() {
            bool result = false;
            return result;
        }
    }
}
