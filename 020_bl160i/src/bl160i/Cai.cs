/*
 * Registers the provider's procedures and capabilities and builds its reader chain. The static
 * constructor maps the SELECT and TESTCONNECTION names in h to bl160iSelectProcedure and
 * bl160iSchemaProcedure, leaves c null, and fills i with features, a UNIX platform and no
 * transaction support.
 */
using System;

namespace bl160i
{
    /// <summary>
    /// Provider for Google Search
    /// </summary>
    internal class Cai
    {
        public static Vfz<string, Type> h;
        public static Vfz<string, Type> c;
        public static Vpp i;

        /// <summary>
        /// Builds the chain of readers for the given mode.
        /// </summary>
        public static VCp v(VCi mode)
        {
            VCp basereader = new VDL(null);
            VCp reader = new VDf(basereader);
            // Extended mode inserts VfN between VDf and the outer VJN.
            if (mode == VCi.Extended)
            {
                reader = new VfN(reader);
            }
            return new VJN(reader);
        }

        static Cai()
        {
            h = new Vfz<string, Type>();
            c = null;
            i = new Vpp();
            i.Q(VpO.SupportedFeatures, VBz.btt);
            i.Q(VpO.Platforms, new string[] { "UNIX" });
            i.Q(VpO.SupportsTransactions, false);
            h.E("MELMETRO.GOOGLESEARCHADOOPS.SELECT", typeof(bl160iSelectProcedure));
            h.E("MELMETRO.GOOGLESEARCHADOOPS.TESTCONNECTION", typeof(bl160iSchemaProcedure));
        }
    }
}
