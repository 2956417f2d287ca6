/*
 * Provides a factory for the execution chain and, in its static constructor, stores this
 * provider's settings in dfn and registers extra functions and handlers. X always wraps an EUr in
 * a VEW, and puts an OTW between them only when c is VzI.W.
 */
using System;
using System.Data.Common;

namespace fensato
{   
    internal class EJT
    {
        public static Ky X(IO a, VzI c)
        {
            bool flag = c == VzI.W;
            Ky result;
            if (flag)
            {
                EUr euR = new EUr(a);
                OTW otW = new OTW(a, euR);
                VEW vew = new VEW(a, otW);
                result = vew;
            }
            else
            {
                EUr euR = new EUr(a);
                VEW vew = new VEW(a, euR);
                result = vew;
            }
            return result;
        }

        /// <summary>
        /// Static field initializers run before this body, so dfn already exists when the settings
        /// are stored. The list under VzM.eX holds seven names, JSON and TOKEN among them, and JSON
        /// is also registered with VEP through an MC.
        /// </summary>
        static EJT()
        {
            EJT.dfn.V(VzM.R, "General");
            EJT.dfn.V(VzM.bX, "${Server}:${Port}/${Database}");
            EJT.dfn.V(VzM.hX, true);
            EJT.dfn.V(VzM.eX, new string[]
            {
                "AVG",
                "COUNT",
                "MAX",
                "MIN",
                "SUM",
                "JSON",
                "TOKEN"
            });
            EJT.dfn.V(VzM.kX, "UnregisteredFunction");
            EJT.dfn.V(VzM.Q, "\"");
            EJT.dfn.V(VzM.F, "\"");
            EJT.dfn.V(VzM.A, true);
            EJT.dfn.V(VzM.d, VIM.U("-CoreFunctionSubstitute,+FunctionSubstitute"));
            EJT.dfn.V(VzM.p, true);
            EJT.dfn.V(VzM.h, "database");
            EJT.dfn.V(VzM.j, "Customized");
            EJT.dfn.V(VzM.yf, typeof(ETP));
            EJT.dfn.V(VzM.D, new string[]
            {
                "Server",
                "Database"
            });
            EJT.dfn.V(VzM.XB, "BatchSize=100");
            EJT.dfn.V(VzM.Xd, typeof(EUK));
            VEP.Q(new MC("JSON", 16, 1, 1));
            VgL.b.Add(new Vgz());
            VgL.b.Add(new VNW());
            VgL.b.Add(new VNV());
            VgL.b.Add(new VNO());
            VgL.b.Add(new VNE());
            VgL.b.Add(new VNQ());
            VgL.b.Add(new VNy());
            VgL.b.Add(new VNh());
        }
        public static OJM<string, Type> r = new OJM<string, Type>();
        /// <summary>
        /// Left null here, unlike r.
        /// </summary>
        public static OJM<string, Type> b = null;
        public static VzC dfn = new VzC();
    }
}
