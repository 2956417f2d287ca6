/*
 * Declares delegate types nested in the partial class NBt, each fixing a method shape that can be
 * bound to it. Most return an int and take an instance of uNN, upI, upu or ZW first. Several pass
 * arrays, strings or numbers by ref, so the bound method can write back to the caller's variable.
 */
using System;

namespace ruo240C
{
    internal partial class NBt
    {
        #region Delegates
        public delegate int uuY(uNN uNN_, string f, int val);
        public delegate byte[] uuZ(ZW zw, byte[] data, uint len, int val);
        public delegate int uub(uNN uNN_, int id, ref byte[] data);
        /// <summary>
        /// Same parameters and return type as uul, yet as separate delegate types neither converts
        /// implicitly to the other.
        /// </summary>
        public delegate int uuc(uNN uNN_, string f, long val);
        public delegate int uud(uNN uNN_, int id, string val);
        public delegate int uuf(uNN uNN_, ref long id);
        public delegate int uuh(object obj);
        public delegate int uuk(uNN uNN_, ref double id);
        public delegate int uul(uNN uNN_, string f, long val);
        public delegate int uuo(upI upI_, int id, int val, int val2);
        public delegate void uup(upI upI_);
        public delegate int uuq(uNN uNN_, IntPtr handle);
        public delegate int uur(uNN uNN_, int id, ref string str);
        public delegate int uuu(upI upI_, byte[] b, int len, long val);
        public delegate void uuv(upW upW_);
        /// <summary>
        /// The ref object lets the target hand back any value, boxed if it is a value type.
        /// </summary>
        public delegate int uux(upI upI_, int id, int val, int val2, ref object val3);

        /// <summary>
        /// Through ref the target may replace the caller's array outright, not only change its
        /// elements.
        /// </summary>
        public delegate void uxA(ref int[] data);
        public delegate int uxE(byte[] b);
        public delegate uYv uxG(uYv uYv_);
        public delegate void uxI(ZW zw, int id, short val);
        public delegate bool uxJ(upu upu_);
        public delegate byte[] uxM(int len);
        public delegate void uxN();
        public delegate int[] uxS(int len);
        public delegate int uxT(object pHwnd);
        public delegate void uxW(upu upu_);
        public delegate void uxY(object object_);
        public delegate bool uxZ(upu upu_);
        public delegate byte[] uxb(byte[] data, int len);
        public delegate void uxc(upu upu_);
        /// <summary>
        /// The target can assign a new array to the caller's buffer variable.
        /// </summary>
        public delegate void uxd(ref byte[] deflatedOutBuf);
        public delegate int uxf();
        public delegate int uxh(upu upu_);
        public delegate int uxk(int id);
        public delegate upu uxl(int id);
        public delegate int uxo(uNS uNSs, int id, uYv[] uYvs, long uYva);
        public delegate int uxp(uNl uNl_, ref string str, uol uIls);
        public delegate void uxq(ref uYv uYv_);
        public delegate int uxr();
        public delegate void uxu(ref ZW zw);
        public delegate void uxv(upu upu_);
        public delegate int uxx(object obj, upW upW_);

        #endregion


    }
}
