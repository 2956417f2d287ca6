/*
 * Turns function calls from a rewritten select list into value nodes for evaluation after the rows
 * arrive. Calls named in SWe.e have each argument compiled through Yc and become eIr or SWI nodes.
 * Any other call becomes an Mf node that yields a fixed value. SWe.ExecuteWithFunctions hands an
 * instance to evh as the builder.
 */
using EvdeFen.Raldebex.SDK.CSV;
using EvdeFen.Raldebex.SDK.Core;

namespace rvp220H {
    internal sealed class SWC : SrY {
        /// <summary>
        /// Nodes that are not function calls produce no evaluator.
        /// </summary>
        protected internal override StX Yh(eQd node){
            StX result = null;
            return result;
        }

        protected internal override StX Yh(eQW function)
        {
            string name = function.F();
            eYZ<eQC> arguments = function.I();
            for (int index = 0; index < SWe.e.Length; ++index) {
                if (ShP.yW(SWe.e[index], name)) {
                    eKe<StX> compiled = new eKe<StX>(arguments.J());
                    for (int argumentIndex = 0; argumentIndex < arguments.J(); ++argumentIndex) {
                        compiled.Add(this.Yc(arguments.Gd(argumentIndex)));
                    }
                    // JSON_AVG, XML_EXTRACT and EXPR are listed in SWe.e but not here, so they
                    // fall through to SWI.
                    if (ShP.yW("JSON_EXTRACT", name) || ShP.yW("JSON_COUNT", name) || ShP.yW("JSON_SUM", name) || ShP.yW("JSON_MIN", name) || ShP.yW("JSON_MAX", name))
                    {
                        StX extractor = new eIr(function, name, compiled);
                        return extractor;
                    }
                    StX evaluator = new SWI(function, SWe.e[index], compiled);
                    return evaluator;
                }
            }
            // An unlisted function name does not fail; it evaluates to the Mf placeholder, whose
            // YO returns a "Dummy" Suj with zero values.
            StX placeholder = new SWC.Mf();
            return placeholder;
        }

        public SWC() {
        }

        internal sealed class Mf : SWI {
            public Mf() : base(null, null, null) {
            }

            public override Sua YO(eSn context)
            {
                Sua value = new Suj("Dummy", 0, 0, 0);
                return value;
            }

        }

    }

}
