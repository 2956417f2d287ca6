/*
 * Builds the handler for one request and runs it. The factory p(request) picks an NGw by the
 * request's QP kind, and Qe runs the handler's Ql, then throws if Qh reports an error. Static
 * helpers log to a connection and wait on monitors and semaphores. The flags m, J and h are public
 * fields. echoToConsole and dmq copy m's value once at type initialization, so later changes to m
 * do not reach them.
 */
using System;

namespace fpp240k
{
    internal class Heu : NGi
    {
        private NGw handler;

        public static bool m = false;

        public static bool J = false;

        public static bool h = false;

        private static bool echoToConsole = m;

        public static bool dmq = m;

        internal static void T(int level, NBq connection, string format, params object[] args)
        {
            // format and args go through string.Format, so a placeholder without a matching
            // argument throws FormatException.
            O(level, connection, string.Format(format, args));
        }

        internal static void O(int level, NBq connection, string message)
        {
            // Console echo needs both m and echoToConsole and prefixes the managed thread id, as
            // in "[7]:message". The message always goes to connection.p with pf.P, so connection
            // must not be null.
            if (m && echoToConsole)
            {
                string threadId = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
                message = "[" + threadId + "]:" + message;
                System.Console.Out.WriteLine(message);
            }
            connection.p(level, pf.P, message);
        }

        public static NGi p(NGu request)
        {
            Heu result = new Heu(request);
            return result;
        }

        private Heu(NGu request)
        {
            handler = CreateHandler(request);
        }

        private NGw CreateHandler(NGu request)
        {
            NGw result;
            // Each kind expects its matching request class, and a mismatched object makes the cast
            // throw InvalidCastException. Lr and YR share HLA; Nm, Kn and Md all take a HeM, each
            // with a different handler; any unlisted kind gets an HLc<HeH>.va.
            switch (request.QP())
            {
                case Hey.Ho:
                    result = new HLT((HeO)request);
                    break;
                case Hey.Ow:
                    result = new HLy((HeD)request);
                    break;
                case Hey.Ef:
                    result = new HLB((Hef)request);
                    break;
                case Hey.Ju:
                    result = new HLq((Her)request);
                    break;
                case Hey.Lr:
                case Hey.YR:
                    result = new HLA((Hev)request);
                    break;
                case Hey.Nm:
                    result = new HLZ((HeM)request);
                    break;
                case Hey.Kn:
                    result = new HeK((HeM)request);
                    break;
                case Hey.Md:
                    result = new HeL((HeM)request);
                    break;
                case Hey.TM:
                    result = new Hee((Hei)request);
                    break;
                case Hey.AS:
                    result = new HeN((Hew)request);
                    break;
                default:
                    result = new HLc<HeH>.va();
                    break;
            }
            return result;
        }

        public static void p(object monitor, int seconds)
        {
            // The caller must hold the monitor's lock. A value of 5 waits up to 5000 ms; values
            // above 2147483 seconds overflow the multiplication.
            int milliseconds = seconds * 1000;
            System.Threading.Monitor.Wait(monitor, milliseconds);
        }

        public static void B(object monitor)
        {
            // The caller must hold the monitor's lock, as with Wait.
            System.Threading.Monitor.Pulse(monitor);
        }

        public static bool R(System.Threading.Semaphore semaphore)
        {
            // Waits at most 10 ms. False means the semaphore was not taken, and C must then not be
            // called for this attempt.
            bool acquired = semaphore.WaitOne(10);
            return acquired;
        }

        public static void C(System.Threading.Semaphore semaphore)
        {
            semaphore.Release();
        }

        public NGw Qs()
        {
            return handler;
        }

        public void Qe()
        {
            handler.Ql();
            // A non-null Qh text becomes the message of a plain Exception; null means the handler
            // finished without error.
            string error = handler.Qh();
            if (error != null)
            {
                throw new Exception(error);
            }
        }
    }
}
