/*
 * Turns a name!RTF token into a JnB column node whose single argument is a Jnd of the name;
 * WXI.Du.x later looks for that node.
 */
using System;
using evdefen.excel.db;

namespace rxo220u
{
    internal class WXf : hl
    {
        public override JhV IN(Jtc tokens)
        {
            var token = tokens.d();
            if (token.V == 0 && token.a.Contains("!"))
            {
                // The token is consumed once it has V 0 and contains '!', even when the part after
                // the first '!' is not RTF and null is returned.
                tokens.l();
                string text = token.a;
                int separator = text.IndexOf('!');
                string name = cuZ.m(text, 0, separator);
                string suffix = cuZ.l(text, separator + 1);
                if (pO.QN(suffix, "RTF"))
                {
                    var args = new Jhp<JhV>();
                    args.Add(new Jnd(name));
                    return new JnB(suffix, name, args);
                }
            }
            return null;
        }
    }
}
