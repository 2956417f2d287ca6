/*
 * Handles one request on a connection. It parses the request text into a statement and fills in a
 * default for an empty statement.j. It then picks a pGF handler by testing the statement against a
 * series of pGF values, and writes any result plus a closing status into an output buffer. The
 * first group of handlers needs no target. The later group first resolves a target from the
 * connection using statement.j. Parse and resolve failures surface as pWR with code 16, and an
 * unmatched statement surfaces as pWR with code 11.
 */
using System;

namespace rno150J
{
    internal sealed class pGC : ppK
    {
        /// <summary>
        /// Supplies the default j, plus the values I, cox, j and cot that are passed to handlers
        /// and to the output writers.
        /// </summary>
        private ppG settings;
        public pGC(ppG settings)
        {
            this.settings = settings;
        }

        public override void tq(ppq connection, pXA request, Object[] parameters)
        {
            pXl statement = null;
            // Any exception from reading or parsing the request text is rethrown as pWR code 16,
            // so statement is non-null once this block completes.
            try
            {
                String text = request.l();
                statement = pXA.p(text);
            }
            catch (Exception ex)
            {
                throw new pWR(16, XTv.c(ex));
            }

            ppN result;
            // A null or zero-length j is replaced by settings.d, so the later null check on j
            // fails only if settings.d is itself null.
            if (statement.j == null || !(statement.j.Length > 0))
            {
                statement.j = this.settings.d;
            }

            result = null;
            // Tests run in order and the first match wins; none of these branches touches the
            // connection.
            if (statement.c(null, null, pGF.rP))
            {
                result = pGF.N(this.settings.I);
            }
            else if (statement.c(null, null, pGF.rN))
            {
                result = pGF.v();
            }
            else if (statement.c(null, null, pGF.rQ))
            {
                result = pGF.T();
            }
            else if (statement.c(null, null, pGF.rX))
            {
                result = pGF.u();
            }
            else if (statement.c(null, null, pGF.ro))
            {
                result = pGF.w((pXv[])parameters);
            }
            else if (statement.c(null, null, pGF.rs))
            {
                result = pGF.l();
            }
            else if (statement.c(null, null, pGF.rE) || statement.c(null, null, pGF.rv) ||
                statement.c(null, null, pGF.rk))
            {
                result = null;
            }
            else
            {
                // Every remaining statement needs a target resolved from the connection by j, and
                // a failure there is rethrown as pWR code 16.
                DX target = null;
                if (null != statement.j)
                {
                    try
                    {
                        target = connection.Rs(statement.j);
                    }
                    catch (Exception ex)
                    {
                        throw new pWR(16, XTv.c(ex));
                    }
                }
                else
                {
                    throw new pWR(16, pWK.R);
                }

                if (statement.c(null, null, pGF.P))
                {
                    result = pGF.f(target, (pXv[])parameters, this.settings.cox, statement);
                }
                else if (statement.c(null, null, pGF.cpy))
                {
                    result = pGF.u(target, (pXv[])parameters, this.settings.cox, statement);
                }
                else if (statement.c(null, null, pGF.t))
                {
                    result = pGF.c(target, (pXv[])parameters, statement);
                }
                else if (statement.c(null, null, pGF.o))
                {
                    result = pGF.m(target, (pXv[])parameters, statement);
                }
                else if (statement.c(null, null, pGF.cqf))
                {
                    result = pGF.A(target, (pXv[])parameters, statement);
                }
                else if (statement.c(null, null, pGF.rr))
                {
                    result = pGF.E(target, (pXv[])parameters, statement);
                }
                else if (statement.c(null, null, pGF.rt))
                {
                    result = pGF.A(target, this.settings.j, (pXv[])parameters, statement);
                }
                else if (statement.c(null, null, pGF.rM))
                {
                    result = pGF.i(target, this.settings.j, (pXv[])parameters, statement);
                }
                else
                {
                    // Reached when no test matched; the error is built from statement.v.
                    throw new pWR(11, pWK.X(statement.v));
                }
            }

            pXK output = new pXK();
            int count = 0;

            // When result is null, count stays 0, which makes U skip its count section.
            if (result != null)
            {
                count = this.O(connection, result, output, true);
            }

            // The closing write is skipped entirely when connection.RF() returns true.
            if (!connection.RF())
            {
                this.U(connection, output, ppK.Ha, count);
            }
        }

        protected internal override void U(ppq connection, pXK output, short status, int count)
        {
            // For example, count 5 writes a count section carrying 5 before the end section, while
            // count 0 writes only the end section.
            if (count != 0)
            {
                ppK.b(connection, pWi.cmq, output, false);
                pWi.j(output, settings.cot, (short)(pWi.cmv | pWi.x),
                    ppK.aw, count);
            }

            pWi.r(output, 0);

            pWi.N(output, settings.cot, 0, ppK.Ha, 0L);
            // Unlike the earlier b call, this one passes true.
            ppK.b(connection, pWi.cmq, output, true);
        }
    }
}
