/*
 * Static setup for the calendar component: a table of option values filled by the static
 * constructor, a map from operation names to the types that run them, and a factory that builds a
 * chain of Jhy objects.
 */
using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQJ {
        /// <summary>
        /// Maps each fully qualified operation name to the type that handles it. The static
        /// constructor fills it once.
        /// </summary>
        public static RFJ<string, System.Type> l = new RFJ<string, System.Type>();

        public static RFJ<string, System.Type> D = null;

        /// <summary>
        /// Settings table. Each entry is written once, in the static constructor below.
        /// </summary>
        public static gCh v = new gCh();

        /// <summary>
        /// Builds the chain from the inside out. Each new object receives owner and the object
        /// built before it, and the outermost one is returned.
        /// </summary>
        public static Jhy m(JwA owner, gCe mode) {
            Jhy first;
            Jhy second;
            Jhy third;
            Jhy fourth;
            Jhy fifth;
            Jhy sixth;
            Jhy result;
            // This is a reference comparison. Only the exact gCe.G instance gets the six-link
            // chain ending in Mhl. Any other mode, null included, gets a four-link chain that
            // leaves out RTD and Mhl.
            if (object.ReferenceEquals(mode, gCe.G))
            {
                first = new gFw(owner, null);
                second = new gFQ(owner, first);
                third = new RTD(owner, second);
                fourth = new gJy(owner, third);
                fifth = new JZQ(owner, fourth);
                sixth = new Mhl(owner, fifth);
                result = sixth;
            } else {
                first = new gFw(owner, null);
                second = new gFQ(owner, first);
                fourth = new gJy(owner, second);
                fifth = new JZQ(owner, fourth);
                result = fifth;
            }
            return result;
        }

        static MQJ() {
            v.w((gCQ)161, (object)"*");
            v.w((gCQ)71, (object)gOM.dwv);
            v.w((gCQ)84, (object)new string[] {"yyyy-MM-dd'T'HH:mm:sszzz"});
            v.w((gCQ)87, (object)new string[] {"SearchTerms", "SingleEvents"});
            v.w((gCQ)58, (object)true);
            v.w((gCQ)92, (object)typeof(Mhk));
            v.w((gCQ)127, (object)ggw.C);
            v.w((gCQ)7, (object)true);

            l.p("MELMETRO.GOOGLECALENDARADOOPS.SELECT", typeof(MhA));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.INSERT", typeof(Mhy));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.UPDATE", typeof(MQs));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.DELETE", typeof(Mhu));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.OAUTH", typeof(MhC));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.LISTTABLES", typeof(MhB));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.LISTTABLECOLUMNS", typeof(MhD));
            l.p("MELMETRO.GOOGLECALENDARADOOPS.TESTCONNECTION", typeof(MhZ));
        }
    }
}
