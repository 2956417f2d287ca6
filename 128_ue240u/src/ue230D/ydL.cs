/*
 * Holds two public string fields, p and U, each initialized to an empty string.
 */
using System;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class ydL {

        public String p = "";
        public String U = "";
    }
}
