/*
 * Declares nested value types and delegate signatures inside the partial class yKA, with no method
 * bodies of their own. The structs are plain public-field records that are copied by value on
 * assignment. The delegates fix only the parameter and return shapes that callbacks must match, so
 * any behaviour and call order come from the code that creates and invokes them.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

namespace eo230H
{
    internal partial class yKA
    {
        /// <summary>
        /// Being a struct, a default brZ holds r as false and A at its type's default value.
        /// </summary>
        public struct brZ
        {
            public yKA.bTr A;
            public bool r;
        }

        public delegate void Za(Object sMessage);

        public struct bbr
        {
            public int M;
            public yKA.bTl m;
        }

        public struct brV
        {
            public yKA.bTJ j;
            public yKA.bTJ w;
        }

        /// <summary>
        /// The ref parameter lets a handler replace the caller's bbN variable, not just read it.
        /// </summary>
        public delegate void brT(ref yKA.bbN instance);

        public delegate void brs(yKA.bbN sender, uint n);

        public delegate void brb(yKA.bbN sender, yKA.bbF tuple, uint a, uint b);

        public delegate void brr(yKA.bbN sender, yKA.bbF tuple, bool b);

        public struct bsb
        {
            public yKA.bbZ y;
            public int K;
            public string Q;
        }
        public delegate IntPtr uf(yKA.bbH instance, string name);

        public delegate void un(yKA.bbF opaque);

        public delegate void Vx(ref yKA.fc header);

        /// <summary>
        /// Returns an int and can also overwrite the caller's format string through ref.
        /// </summary>
        public delegate int uj(yKA.bbH instance, int wait, ref string format);

        public delegate int ZC(yKA.bKE request, ref yKA.bTJ response);

        public delegate int ZE();


        public delegate void ZF(yKA.brx opaque);

        public delegate void ZH(yKA.bbN instance, int sm);


        public delegate void ZI(ref yKA.bKw request);


        public delegate byte[] ZJ(byte[] bytes, int count);

        /// <summary>
        /// With ref, the callee may swap in a different array, not only change its elements.
        /// </summary>
        public delegate void ZK(ref int[] request);



        public delegate yKA.bbN ZM(int remotePort, bool disablePush);

        public delegate int ZN(int portId);

        public delegate void ZT(ref byte[] bytes);

        public delegate int ZU(byte[] data);

        public delegate int ZV(yKA.bbN instance);

        public delegate yKA.bbF ZZ(yKA.bbN instance, uint browseOffset, int b);

        public delegate int[] Zb(int remotePort);

        public delegate void Zd(yKA.brx opaque);

        public delegate bool Zg(yKA.brx opaque);

        public delegate yKA.brx Zl(int index);

        public delegate bool Zo(yKA.brx opaque);

        public delegate int Zp(yKA.brx extraData);

        public delegate int Zq(object instance);

        public delegate byte[] Zr(int len);

        public delegate yKA.bKw Zs(yKA.bKw response);

        public delegate void Zw(yKA.brx cacheObj);

        public delegate int Zx(yKA.bKE instance, yKA.bTM buf);

        public delegate int Zy();
    }
}
