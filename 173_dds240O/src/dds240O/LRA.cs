/*
 * Runs a configurable series of rewriting steps over one statement, changing it in place. Each
 * call to m rebuilds the step list. RegisterSteps reads the LAk flags and passes a kind code for
 * each enabled flag to AddStep, which creates the matching LRy subclass with the shared context
 * and error list. The steps then run in registration order, each through LRy.x, which calls jK
 * only when the step's own jr check accepts the statement, so each step sees what earlier steps
 * left. When LUn.j is true, the statement is printed to the console before the first step and
 * after every step, framed by entry and exit markers.
 */
using System;
namespace dds240O
{
    internal sealed class LRA
    {
        /// <summary>
        /// Replaced and filled by RegisterSteps on every call to m, so each call runs each step
        /// once.
        /// </summary>
        private LCd<LRy> steps = new LCd<LRy>();

        /// <summary>
        /// There is one counter per thread, so traced runs on different threads are numbered
        /// independently. It only advances when tracing is on at entry, so it counts traced runs,
        /// not all runs; zero is also the default value each new thread sees.
        /// </summary>
        [System.ThreadStatic]
        private static int normalizationCount = 0;

        /// <summary>
        /// Handed unchanged to every step AddStep creates; the LRy subclasses keep it as bxl and
        /// pass it on to their rewriters and visitors.
        /// </summary>
        private readonly yX context;

        /// <summary>
        /// Its flags are read again by RegisterSteps on every call to m, so the set of steps
        /// follows the flag values at call time.
        /// </summary>
        private readonly LAk options;

        /// <summary>
        /// Shared with every step, and steps that catch exceptions add them here instead of
        /// aborting the run. Nothing in this class reads or clears it, so the caller sees
        /// everything that accumulated.
        /// </summary>
        private readonly LCd<System.Exception> errors;

        /// <summary>
        /// Only stores the collaborators; no steps exist until m runs.
        /// </summary>
        public LRA(LAk options, yX context, LCd<System.Exception> errors) {
            this.options = options;
            this.errors = errors;
            this.context = context;
        }

        /// <summary>
        /// Normalizes an internal command.
        /// </summary>
        /// <param name="statement"> The command to be normalized.</param>
        public void m(LAn statement) {
            // Must come before RegisterSteps, which only appends; reusing the old list would run
            // the previous call's steps again ahead of the new ones.
            this.steps = new LCd<LRy>();
            RegisterSteps(this.options);
            int number = 0;
            // Read once so that the entry, per-step and exit lines of one call all show the same
            // value.
            long threadId = jd.F();
            LRy step;
            // The tracing flag is read again after each step and at the end, so a change to LUn.j
            // while the steps run turns individual trace lines on or off independently.
            bool skip = !LUn.j;
            object[] parts;
            if (skip) {
            }
            else {
                // number stays 0 when tracing is off at entry, and it is only ever printed.
                // Example: on a thread whose counter is 2, this call prints "***** Entering
                // normalization 3 (Thread Id: ...) *****" followed by the statement's ToString. If
                // tracing is off at entry but on later, the later lines show normalization 0.
                number = LRA.normalizationCount;
                number = number + 1;
                LRA.normalizationCount = number;
                global::System.IO.TextWriter enteringWriter = global::System.Console.Out;
                parts = new object[0x4];
                parts[0] = "***** Entering normalization ";
                parts[1] = number;
                parts[2] = " (Thread Id: ";
                parts[3] = threadId;
                enteringWriter.WriteLine(string.Concat(parts) + ") *****");
                global::System.Console.Out.WriteLine(statement.ToString());
            }

            // Steps run in the order RegisterSteps added them, not in kind-number order.
            Okz<LRy> enumerator = this.steps.a();
            try {
                while (enumerator.MoveNext()) {
                    step = enumerator.Current;
                    // LRy.x asks the step's jr first and calls jK only on acceptance. The
                    // statement is modified in place, so later steps see its rewritten form. If a
                    // step does not catch an exception, it leaves m here, skipping the remaining
                    // steps and the exit line, though the finally block still disposes the
                    // enumerator.
                    step.x(statement);
                    skip = !LUn.j;
                    if (skip) {
                    }
                    else {
                        global::System.IO.TextWriter stepWriter = global::System.Console.Out;
                        parts = new object[0x7];
                        parts[0] = "***** After <";
                        // The trace names the step by the kind value that g returns.
                        parts[1] = step.g();
                        parts[2] = ">  (Normalization: ";
                        parts[3] = number;
                        parts[4] = "; Thread Id: ";
                        parts[5] = threadId;
                        stepWriter.WriteLine(string.Concat(parts) + ") *****");
                        global::System.Console.Out.WriteLine(statement.ToString());
                    }
                }
            }
            finally {
                // Guards the Dispose call, which runs even when a step throws.
                skip = enumerator == null;
                if (skip) {
                }
                else {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            skip = !LUn.j;
            if (skip) {
            }
            else {
                global::System.IO.TextWriter exitingWriter = global::System.Console.Out;
                parts = new object[0x4];
                parts[0] = "***** Exiting normalization ";
                parts[1] = number;
                parts[2] = " (Thread Id: ";
                parts[3] = threadId;
                // The extra line break leaves a blank line after each exit marker, separating
                // consecutive runs in the trace.
                exitingWriter.WriteLine(string.Concat(parts) + ") *****\r\n");
            }
        }

        /// <summary>
        /// Maps option flags to step kinds. The first group is a priority chain: only the first
        /// true one of h, R, P and m adds a step (kinds 0, 1, 2, 3 respectively), and flags after
        /// it in the chain are not queried. Every flag after that group is tested independently and
        /// each true one appends its kind, so the textual order below is the run order.
        /// </summary>
        private void RegisterSteps(LAk settings) {
            // Example: h false and R true gives kind 1 only, and P and m are never called. If all
            // four are false, none of kinds 0 to 3 is added.
            bool skip = !settings.h();
            if (skip) {
                skip = !settings.R();
                if (skip) {
                    skip = !settings.P();
                    if (skip) {
                        skip = !settings.m();
                        if (skip) {
                        }
                        else {
                            this.AddStep((LAC)3);
                        }
                    }
                    else {
                        this.AddStep((LAC)2);
                    }
                }
                else {
                    this.AddStep((LAC)1);
                }
            }
            else {
                this.AddStep((LAC)0);
            }

            // From here on every flag is independent, and several may add steps in the same call.
            skip = !settings.PD();
            if (skip) {
            }
            else {
                this.AddStep((LAC)32);
            }

            skip = !settings.PK();
            if (skip) {
            }
            else {
                this.AddStep((LAC)13);
            }

            skip = !settings.PX();
            if (skip) {
            }
            else {
                this.AddStep((LAC)34);
            }

            skip = !settings.Pc();
            if (skip) {
            }
            else {
                this.AddStep((LAC)33);
            }

            skip = !settings.Pj();
            if (skip) {
            }
            else {
                this.AddStep((LAC)14);
            }

            skip = !settings.Pm();
            if (skip) {
            }
            else {
                this.AddStep((LAC)15);
            }

            skip = !settings.PU();
            if (skip) {
            }
            else {
                this.AddStep((LAC)20);
            }

            skip = !settings.Pi();
            if (skip) {
            }
            else {
                this.AddStep((LAC)24);
            }

            // Pe is tested here and again after v, so when it is true kind 29 is registered twice
            // and its step runs at both positions.
            skip = !settings.Pe();
            if (skip) {
            }
            else {
                this.AddStep((LAC)29);
            }

            skip = !settings.PA();
            if (skip) {
            }
            else {
                this.AddStep((LAC)30);
            }

            skip = !settings.U();
            if (skip) {
            }
            else {
                this.AddStep((LAC)5);
            }

            skip = !settings.PG();
            if (skip) {
            }
            else {
                this.AddStep((LAC)26);
            }

            skip = !settings.Pq();
            if (skip) {
            }
            else {
                this.AddStep((LAC)25);
            }

            skip = !settings.PO();
            if (skip) {
            }
            else {
                this.AddStep((LAC)19);
            }

            skip = !settings.v();
            if (skip) {
            }
            else {
                this.AddStep((LAC)4);
            }

            // This is the second kind 29 entry; it runs again after the kind 4 step.
            skip = !settings.Pe();
            if (skip) {
            }
            else {
                this.AddStep((LAC)29);
            }

            skip = !settings.Pv();
            if (skip) {
            }
            else {
                this.AddStep((LAC)18);
            }

            skip = !settings.PF();
            if (skip) {
            }
            else {
                this.AddStep((LAC)21);
            }

            // PT, Pz and Kh add kinds 35, 36 and 37, which AddStep maps to the same LUW class with
            // different modes; KP, Km and KR likewise share LUk for kinds 38 to 40.
            skip = !settings.PT();
            if (skip) {
            }
            else {
                this.AddStep((LAC)35);
            }

            skip = !settings.Pz();
            if (skip) {
            }
            else {
                this.AddStep((LAC)36);
            }

            skip = !settings.Kh();
            if (skip) {
            }
            else {
                this.AddStep((LAC)37);
            }

            skip = !settings.KP();
            if (skip) {
            }
            else {
                this.AddStep((LAC)38);
            }

            skip = !settings.Km();
            if (skip) {
            }
            else {
                this.AddStep((LAC)39);
            }

            skip = !settings.KR();
            if (skip) {
            }
            else {
                this.AddStep((LAC)40);
            }

            skip = !settings.Kv();
            if (skip) {
            }
            else {
                this.AddStep((LAC)41);
            }

            skip = !settings.PY();
            if (skip) {
            }
            else {
                this.AddStep((LAC)22);
            }

            skip = !settings.PP();
            if (skip) {
            }
            else {
                this.AddStep((LAC)12);
            }

            skip = !settings.Pb();
            if (skip) {
            }
            else {
                this.AddStep((LAC)23);
            }

            skip = !settings.F();
            if (skip) {
            }
            else {
                this.AddStep((LAC)6);
            }

            skip = !settings.Y();
            if (skip) {
            }
            else {
                this.AddStep((LAC)7);
            }

            skip = !settings.Ph();
            if (skip) {
            }
            else {
                this.AddStep((LAC)8);
            }

            skip = !settings.PR();
            if (skip) {
            }
            else {
                this.AddStep((LAC)16);
            }

            skip = !settings.PW();
            if (skip) {
            }
            else {
                this.AddStep((LAC)17);
            }

            skip = !settings.PN();
            if (skip) {
            }
            else {
                this.AddStep((LAC)31);
            }

            skip = !settings.l();
            if (skip) {
            }
            else {
                this.AddStep((LAC)10);
            }

            skip = !settings.T();
            if (skip) {
            }
            else {
                this.AddStep((LAC)11);
            }

            // PS and Pl add kinds 27 and 28, both built as LmP with a different rule set.
            skip = !settings.PS();
            if (skip) {
            }
            else {
                this.AddStep((LAC)27);
            }

            skip = !settings.Pl();
            if (skip) {
            }
            else {
                this.AddStep((LAC)28);
            }

            // Kinds 42 to 46 follow in order, then kind 9 and finally 47 to 49, so kind 9 runs
            // near the end despite its low number.
            skip = !settings.KU();
            if (skip) {
            }
            else {
                this.AddStep((LAC)42);
            }

            skip = !settings.KF();
            if (skip) {
            }
            else {
                this.AddStep((LAC)43);
            }

            skip = !settings.KY();
            if (skip) {
            }
            else {
                this.AddStep((LAC)44);
            }

            skip = !settings.Ki();
            if (skip) {
            }
            else {
                this.AddStep((LAC)45);
            }

            skip = !settings.Kl();
            if (skip) {
            }
            else {
                this.AddStep((LAC)46);
            }

            skip = !settings.i();
            if (skip) {
            }
            else {
                this.AddStep((LAC)9);
            }

            skip = !settings.KT();
            if (skip)
            {
            }
            else
            {
                this.AddStep((LAC)47);
            }

            skip = !settings.jh();
            if (skip)
            {
            }
            else
            {
                this.AddStep((LAC)48);
            }

            skip = !settings.jP();
            if (skip)
            {
            }
            else
            {
                this.AddStep((LAC)49);
            }
        }

        /// <summary>
        /// Creates exactly one step per kind and appends it to steps. Every kind RegisterSteps
        /// passes has a case here; any other value matches no case and adds nothing, since there is
        /// no default. Most step classes fix their own kind in their constructor, while the grouped
        /// cases pass kind on so one class can serve several kinds.
        /// </summary>
        private void AddStep(LAC kind) {
            LAC selected = kind;
            switch (selected) {
                case (LAC)0:
                case (LAC)1:
                case (LAC)2:
                case (LAC)3:
                    // Kinds 0 to 3 all become LRP, which picks its rewriter mode from the kind it
                    // stores.
                    this.steps.Add(new LRP(kind, this.context, this.errors));
                break;

                case (LAC)4:
                    // LRz receives the kind explicitly, though only kind 4 reaches this case.
                    this.steps.Add(new LRz(kind, this.context, this.errors));
                break;

                case (LAC)5:
                    this.steps.Add(new Lmt(this.context, this.errors));
                break;

                case (LAC)6:
                    this.steps.Add(new LmL(this.context, this.errors));
                break;

                case (LAC)7:
                    this.steps.Add(new Lmg(this.context, this.errors));
                break;

                case (LAC)8:
                    this.steps.Add(new LmO(this.context, this.errors));
                break;

                case (LAC)9:
                    this.steps.Add(new Lmd(this.context, this.errors));
                break;

                case (LAC)10:
                    this.steps.Add(new LmW(this.context, this.errors));
                break;

                case (LAC)11:
                    this.steps.Add(new LmI(this.context, this.errors));
                break;

                case (LAC)12:
                    this.steps.Add(new Lmk(this.context, this.errors));
                break;

                case (LAC)13:
                    this.steps.Add(new LmF(this.context, this.errors));
                break;

                case (LAC)14:
                    this.steps.Add(new LmC(this.context, this.errors));
                break;

                case (LAC)15:
                    this.steps.Add(new Lmj(this.context, this.errors));
                break;

                case (LAC)16:
                    this.steps.Add(new LmX(this.context, this.errors));
                break;

                case (LAC)17:
                    this.steps.Add(new LmH(this.context, this.errors));
                break;

                case (LAC)18:
                    this.steps.Add(new LmV(this.context, this.errors));
                break;

                // Case order does not affect matching; kinds 45 and 46 sit among lower numbers
                // here but are registered late in RegisterSteps.
                case (LAC)45:
                    this.steps.Add(new LmB(this.context, this.errors));
                break;

                case (LAC)19:
                    this.steps.Add(new LmR(this.context, this.errors));
                break;

                case (LAC)20:
                    this.steps.Add(new Lmm(this.context, this.errors));
                break;

                case (LAC)21:
                    this.steps.Add(new LmU(this.context, this.errors));
                break;

                case (LAC)22:
                    this.steps.Add(new Lmq(this.context, this.errors));
                break;

                case (LAC)23:
                    this.steps.Add(new Lme(this.context, this.errors));
                break;

                case (LAC)24:
                    this.steps.Add(new Lmn(this.context, this.errors));
                break;

                case (LAC)46:
                    this.steps.Add(new LUB(this.context, this.errors));
                break;

                case (LAC)25:
                    this.steps.Add(new Lms(this.context, this.errors));
                break;

                case (LAC)26:
                    this.steps.Add(new Lmy(this.context, this.errors));
                break;

                case (LAC)27:
                    // Kinds 27 and 28 share LmP and differ only in the rule set handed to it:
                    // gLH.B here and gLH.x for kind 28.
                    this.steps.Add(new LmP((LAC)27, this.context, this.errors, gLH.B));
                break;

                case (LAC)28:
                    this.steps.Add(new LmP((LAC)28, this.context, this.errors, gLH.x));
                break;

                case (LAC)29:
                    this.steps.Add(new Lmz(this.context, this.errors));
                break;

                case (LAC)30:
                    this.steps.Add(new LUt(this.context, this.errors));
                break;

                case (LAC)31:
                    this.steps.Add(new LUL(this.context, this.errors));
                break;

                case (LAC)32:
                    this.steps.Add(new LUg(this.context, this.errors));
                break;

                case (LAC)33:
                    this.steps.Add(new LUO(this.context, this.errors));
                break;

                case (LAC)34:
                    this.steps.Add(new LUd(this.context, this.errors));
                break;

                case (LAC)35:
                case (LAC)36:
                case (LAC)37:
                    // LUW maps kinds 35, 36 and 37 to different LsA modes inside its jK.
                    this.steps.Add(new LUW(this.context, this.errors, kind));
                break;

                case (LAC)38:
                case (LAC)39:
                case (LAC)40:
                    // LUk gets the kind so it can tell 38, 39 and 40 apart.
                    this.steps.Add(new LUk(this.context, this.errors, kind));
                break;

                case (LAC)41:
                    this.steps.Add(new LUI(this.context, this.errors, kind));
                break;

                case (LAC)42:
                    // LUF is the only step built without the shared context.
                    this.steps.Add(new LUF(this.errors));
                break;

                case (LAC)43:
                    this.steps.Add(new LUC(this.context, this.errors));
                break;

                case (LAC)44:
                    this.steps.Add(new LUj(this.context, this.errors));
                break;

                case (LAC)47:
                    this.steps.Add(new LUV(this.context, this.errors));
                break;

                case (LAC)48:
                    this.steps.Add(new LUH(this.context, this.errors));
                break;

                case (LAC)49:
                    this.steps.Add(new LUX(this.context, this.errors));
                break;
            }
        }
    }
}
