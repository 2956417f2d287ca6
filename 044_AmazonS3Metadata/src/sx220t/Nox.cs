/*
 * Forwards Noh messages to process.gfz.M together with their type, passing process.h.w, or an
 * empty string when that is null. The Exception overload sends only e.Message, under type error.
 */
namespace sx220t
{
    using System;

    internal sealed class Nox : Noh
    {
        private utw process;

        public Nox(utw proc)
        {
            this.process = proc;
        }

        public void Fr(Exception e)
        {
            this.Us("error", e.Message);
        }

        public void Fr(string msg)
        {
            this.Us("error", msg);
        }

        public void Us(string msgType, string msg)
        {
            this.process.gfz.M(this.process.h.w == null ? "" : this.process.h.w, msgType, msg);
        }
    }
}
