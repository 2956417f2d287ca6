/*
 * Walks a parsed query and replaces nodes that pass TJr.Y with literals built from matching
 * entries of a TOV parameter set. The node's name from B() is compared through cJ.DE with each
 * parameter's mm(), and the first match decides the replacement.
 */
using frp240r;
#nullable disable

#region

using System;

#endregion

namespace frp240r
{
    internal sealed class ObH : Ed
    {
        public ObH(OGV owner, TOV values)
        {
            connection = owner;
            parameters = values;
        }

        protected override Jbl JC(Jbl node)
        {
            if (!TJr.Y(node))
            {
                return base.JC(node);
            }
            string name = ((Tdc)node).B();
            // A leading "@" is dropped before matching, so "@id" is looked up as "id"; this is
            // skipped when cJ.vm holds for the name.
            if (!cJ.vm(name) && name.StartsWith("@"))
            {
                name = OKV.u(name, 1);
            }
            JFV<TOu> items = parameters.P();
            try
            {
                while (items.MoveNext())
                {
                    TOu parameter = items.Current;
                    if (!cJ.DE(parameter.mm(), name))
                    {
                        continue;
                    }
                    object value = parameter.mw();
                    // Values that OGV.k accepts are rendered as text by the connection and
                    // embedded as a string literal with single quotes doubled, so O'Brien becomes
                    // O''Brien; other values become a TdM literal built from mU() and the value.
                    if (OGV.k(value))
                    {
                        string text = connection.R(value, null);
                        text = text.Replace("'", "''");
                        return new Tdc(Tdr.String, text);
                    }
                    return new Tdc(new TdM(parameter.mU(), value, null));
                }
            }
            finally
            {
                // The enumerator is disposed even when a match returns early from inside the loop.
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            // When no parameter matches, the node is returned as it came in.
            return node;
        }

        private OGV connection;

        private TOV parameters;
    }
}
