/*
 * Holds static provider settings. The static constructor fills dfj with values keyed by rXE codes:
 * a timestamp pattern, the oEr type, a flag, a COUNT list and table-qualified column names. It
 * also maps two upper-case operation names to XU and oyD in g. m hands gax and config to oyH.x
 * with a null third argument, and l returns a new oyz.
 */
using ba;
using System;

namespace ba
{
    internal class oEP
    {
        public static wEn<string, Type> g = new wEn<string, Type>();

        public static wEn<String, Type> U = null;

        public static rXy dfj = new rXy();

        static oEP()
        {

            dfj.w((rXE)86, new String[] {"yyyy-MM-dd'T'HH:mm:ss.fffZ"});
            dfj.w((rXE)73, rDt.a);
            dfj.w((rXE)94, typeof(oEr));
            dfj.w((rXE)129, rrr.C);
            dfj.w((rXE)39, (object)true);
            dfj.w((rXE)118, new String[] {"COUNT"});
            dfj.w((rXE)40, new String[] {"CreateSchema.RSB"});
            dfj.w((rXE)107, new String[] { "RecruitingCESitespages.CreationDate", "RecruitingCEJobApplicationDrafts.CreationDate", "RecruitingCEJobApplicationDrafts.ModificationDate" });

            g.i("COREOPS.CREATESCHEMA", typeof(XU));
            g.i("MELMETRO.ORACLEHCMADOOPS.PROVIDEROPERATIONCALLER", typeof(oyD));
        }

        public static Py m(DQ gax, rXs config)
        {
            Py pain = oyH.x(gax, config, (Py)null);
            return pain;
        }

        public static oyE l()
        {
            oyE rp = new oyz();
            return rp;
        }
    }
}
