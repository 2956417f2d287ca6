/*
 * In xy it runs h, keeps the Verb read from dnn, and passes a new Hed, dnn and itself to the
 * context's nP. xi acts only when the stored verb matches GETAUTOCOMMIT; it then copies the
 * response's autocommit value into dno and calls Qd. dt always returns an empty string.
 */
using System;

namespace rys220G
{
    class Hiy : Hex, sv, KT
    {
        public string dt()
        {
            string text = "";
            return text;
        }

        public void xy(Pyl context)
        {
            this.h(context);
            this.verb = this.dnn.RA("Verb");
            ((PyJ)context).nP(new Hed(), this.dnn, this);
        }

        public void xi(PuP response)
        {
            bool other = !As.UM(this.verb, "GETAUTOCOMMIT");
            if(!other) {
                this.dno.dH("autocommit", response.RA("autocommit"));
                this.dno.Qd();
            }
        }

        String verb = null;
    }
}
