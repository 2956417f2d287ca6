/*
 * Declares delegate signatures and one small struct inside the partial class jyA; the file holds
 * no logic, only the shapes that other members of jyA use.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
using System.Linq.Expressions;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Xml.XPath;
namespace dxo230F {
    internal partial class jyA {
        public delegate byte[] ud(ct context,byte[] data,uint flags,int length);
        public delegate int ue(vtB handle,string text,long value);
        public delegate int ui(object target);
        /// <summary>
        /// Here, in uk and in uy, the value is passed by ref, so an implementation can replace the
        /// caller's string, array or long, not only read it.
        /// </summary>
        public delegate int uj(vtB handle,int index,ref string text);
        public delegate int uk(vtB handle,int index,ref byte[] data);
        public delegate int ur(vtZ entry, int count, vkH[] items, long value);
        public delegate void us(vvx target);
        public delegate int ut(vtB handle,int index,string text);
        public delegate void uu(object target);
        public delegate IntPtr uv(vtB handle,IntPtr pointer,string text);
        public delegate int ux(vtB handle,int index);
        public delegate int uy(vtB handle, ref long value);
        /// <summary>
        /// Because vtZ is a struct, it is copied when passed by value, as ur's entry parameter is,
        /// so changes made inside the callee don't reach the caller.
        /// </summary>
        public struct vtZ{public vtu y;public int Y;public string d;}
    }
}
