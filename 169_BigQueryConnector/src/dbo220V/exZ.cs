/*
 * Keeps a started flag, a ready flag, a position counter and eight eMk objects; D resets them all,
 * and the constructor runs it so new instances begin reset.
 */
using System;
using System.Linq.Expressions;


namespace dbo220V
{
    internal sealed class exZ : ICloneable
    {
        private bool started;
        private bool ready;
        private long position;
        private eMk state1 = new eMk();
        private eMk state2 = new eMk();
        private eMk state3 = new eMk();
        private eMk state4 = new eMk();
        private eMk state5 = new eMk();
        private eMk state6 = new eMk();
        private eMk state7 = new eMk();
        private eMk state8 = new eMk();

        public exZ()
        {
            D();
        }

        public void D()
        {
            started = false;
            ready = true;
            position = 0L;
            state1.f();
            state2.f();
            state3.f();
            state4.f();
            state5.f();
            state6.f();
            state7.f();
            state8.f();
        }

        public object Clone()
        {
            // The copy is shallow, sharing the eight eMk objects with the original, so calling D
            // on either one also runs f on eMk objects the other uses.
            object b = MemberwiseClone();
            return b;
        }
    }
}
