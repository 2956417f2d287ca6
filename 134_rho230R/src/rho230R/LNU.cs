/*
 * Flattens nested sources in a query's source list after running an LQL visitor over it; an LGM is
 * handled by applying the step to its c() and V() parts. Each source that reports KK() is replaced
 * by the output of Unnest. A source that LEM.o flags is unnested again when LEM.T accepts it, and
 * otherwise raises a normalization exception. Unnest strips nesting down through A() and then
 * reattaches joins one at a time with LNN.V, which appends each new join at the innermost end of
 * the chain. The list is written back through query.D only when some entry was replaced.
 */
namespace rho230R {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Normalization step that flattens nested sources of a query.
    /// </summary>
    /// <seealso cref="rho230R.LUU" />
    internal sealed class LNU : LUU {
        /// <summary>
        /// Initializes a new instance of the <see cref="LNU">LNU</see> class.
        /// </summary>
        /// <param name="previous">The previous step.</param>
        /// <param name="errors">The collected errors.</param>
        public LNU(LUU previous, System.Collections.Generic.IList<System.Exception> errors)
            : base(previous, errors) { }

        /// <summary>
        /// Flattens the nested sources of the specified statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="context">The context.</param>
        public override void GE(LOA statement, EA context) {
            if (!(statement is LGK)) {
                return;
            }

            if (statement is LGM) {
                this.GE(((LGM)(statement)).c(), context);
                this.GE(((LGM)(statement)).V(), context);
                return;
            }

            LGy query = (LGy)statement;

            LQL visitor = new LQL(this, this.x, context);
            query.Uq(visitor);
            LOj<LGB> sources = query.o();
            bool change = false;
            for (int index = 0; index < sources.x(); index++) {
                LGB source = sources.L(index);

                if (source.KK()) {
                    LGB unnested = LNU.Unnest(source);
                    sources.H(index, unnested);
                    change = true;
                    // The LEM.o check below must see the unnested source, not the original one.
                    source = unnested;
                }

                if (LEM.o(source)) {
                    // A source that LEM.o flags and LEM.T rejects stops the whole step with an
                    // exception that carries the query text.
                    bool supported = LEM.T(source);
                    if (supported) {
                        LGB unnested = LNU.Unnest(source);
                        sources.H(index, unnested);
                        change = true;
                    } else {
                        throw LEV.H(
                            "Normalization No Support Exception",
                            "Normalization is not supported for the SQL statement '{0}'.",
                            new object[1] { query.ToString() });
                    }
                }
            }

            if (change) {
                query.D(sources);
            }
        }

        /// <summary>
        /// Flattens the specified <see cref="T:LGB">LGB</see>.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns><see cref="T:LGB">LGB</see>.</returns>
        private static LGB Unnest(LGB source) {
            LGB result = source;
            // For a KK() source, the inner A() source is unnested first. When the outer source
            // reports KE(), the outer u() value replaces the inner one. Everything else, including
            // any joins already attached, comes from the inner result.
            if (source.KK()) {
                LGB inner = source.A();
                result = LNU.Unnest(inner);

                if (source.KE()) {
                    result =
                        new LGB(
                            result.N(),
                            result.K(),
                            result.r(),
                            source.u(),
                            result.V(),
                            result.A(),
                            result.w(),
                            result.D(),
                            result.H(),
                            result.Z());
                }
            } else {
                // A plain source is copied with its join and A() slots set to null, so its joins
                // are added back one by one below.
                result =
                    new LGB(source.N(), source.K(), source.r(), source.u(), null, null, source.w(),
                    source.D(), source.H(), source.Z());
            }

            bool flatten = LEM.T(source);
            if (flatten) {
                LOj<LHr> joins = new LOj<LHr>();
                // When LEM.T accepts the source, its own join and the joins that LQp.w gathers
                // from that join's target go into one list. Each target is walked down through A()
                // while it reports KK(), copied without join or A(), and then appended. Passing
                // e() and then A() to LNN.V produces an LHr with the same f(), P(), A() and e() as
                // the old join.
                if (source.KG()) {
                    joins.Add(source.V());
                    LQp.w(joins, source.V().B());
                }

                for (int index = 0; index < joins.x(); index++) {
                    LHr join = joins.L(index);
                    LGB target = join.B();
                    while (target.KK()) {
                        target = target.A();
                    }

                    LGB plainTarget =
                        new LGB(
                            target.N(),
                            target.K(),
                            target.r(),
                            target.u(),
                            null,
                            null,
                            target.w(),
                            target.D(),
                            target.H(),
                            target.Z());
                    result =
                        LNN.V(result, plainTarget, join.f(), join.e(), join.A(), join.P());
                }
            } else {
                // This branch reads source.V(). A source without a join is returned as rebuilt
                // above.
                LHr join = source.V();
                if (object.Equals(null, join)) {
                    return result;
                }

                // Only this one join is appended here, with its target unnested when it reports
                // KK(). That recursive Unnest brings the target's own joins along with it.
                LGB target = join.B();
                if (!object.Equals(null, target) && target.KK()) {
                    target = LNU.Unnest(target);
                }

                result =
                    LNN.V(result, target, join.f(), join.e(), join.A(), join.P());
            }

            return result;
        }
    }
}
