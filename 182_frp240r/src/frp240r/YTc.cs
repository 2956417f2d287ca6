/*
 * Builds one handler per packet by switching on the packet type and casting the packet to the
 * matching subclass; unknown types get a default handler. Ay runs the handler and turns any error
 * text it reports into an exception. Static helpers write trace lines to the connection, echo them
 * to the console when the flags allow, and wrap Monitor and Semaphore calls.
 */
using System;
using System.Threading;

namespace frp240r
{
    class YTc : OSA
    {
        public static bool K = false;
        public static bool r = false;
        public static bool G = false;
        /// <summary>
        /// Static initialisers run in order, so consoleTrace and J copy K's value of false at type
        /// load; later changes to K do not reach them.
        /// </summary>
        private static bool consoleTrace = K;
        public static bool J = K;
        private OSX handler;

        internal static void t(int level, OGV connection, string format, params object[] args)
        {
            n(level, connection, String.Format(format, args));
        }

        internal static void n(int level, OGV connection, string s)
        {
            // Console echo needs both K and consoleTrace and prefixes the managed thread id, as in
            // "[7]:text"; the connection receives the line either way.
            if (K && consoleTrace)
            {
                var id = Thread.CurrentThread.ManagedThreadId.ToString();
                s = "[" + id + "]:" + s;
                Console.Out.WriteLine(s);
            }
            connection.x(level, (Kr)KE.l, s);
        }

        public static OSA n(OSi packet)
        {
            var ret = new YTc(packet);
            return ret;
        }

        private YTc(OSi packet)
        {
            handler = CreateHandler(packet);
        }

        private OSX CreateHandler(OSi p)
        {
            OSX ret;
            // The cast must match the type tag: a packet tagged QUERY that is not a YTV throws
            // InvalidCastException here.
            switch (p.Aw())
            {
                case YTX.LOGIN:
                    ret = new YJA((YJz)p);
                    break;
                case YTX.LOGOUT:
                    ret = new YJX((YTd)p);
                    break;
                case YTX.TRANSACTION:
                    ret = new YJi((YTT)p);
                    break;
                case YTX.QUERY:
                    ret = new YJq((YTV)p);
                    break;
                case YTX.META_QUERY:
                case YTX.META_OBJECTS:
                    ret = new YJN((YTY)p);
                    break;
                case YTX.PREPARED_QUERY:
                    ret = new YJW((YTu)p);
                    break;
                case YTX.PREPARED_UPDATE:
                    ret = new YJl((YTu)p);
                    break;
                case YTX.SPROC_CALL:
                    ret = new YJG((YTu)p);
                    break;
                case YTX.BULKCOPY_IN:
                    ret = new YJb((YTK)p);
                    break;
                case YTX.STREAM_IN:
                    ret = new YJF((YTM)p);
                    break;
                default:
                    ret = new YJr<YJS>.eX();
                    break;
            }
            return ret;
        }

        public static void t(object o, int sec)
        {
            // Seconds become milliseconds, so 5 gives 5000. Monitor.Wait, like Pulse, requires the
            // caller to hold the lock on o.
            var millisecond = sec * 1000;
            Monitor.Wait(o, millisecond);
        }

        public static void q(object o)
        {
            Monitor.Pulse(o);
        }

        public static bool B(Semaphore s)
        {
            // Waits at most 10 ms and returns false if the semaphore was not acquired.
            var ret = s.WaitOne(10);
            return ret;
        }

        public static void s(Semaphore s)
        {
            s.Release();
        }

        public OSX AX()
        {
            var ret = handler;
            return ret;
        }

        public void Ay()
        {
            handler.AT();
            // A non-null error string from the handler is raised as a plain Exception carrying
            // that text.
            var error = handler.Am();
            if (error != null)
                throw new Exception(error);
        }
    }
}
