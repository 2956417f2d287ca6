/*
 * Builds a URL string from baseUrl and a map of parameter names to value lists. ToString writes
 * each name with its values either joined by commas into one pair or as one pair per value, and
 * passes values through LA.Gx when encodeValues is set.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JXV
    {
        private readonly string baseUrl;
        private bool encodeValues;
        private bool joinValues;
        private DPL<string, gEA<string>> parameters;

        private void AppendParameter(JqO buf, string param, string valueList, bool isFirst)
        {
            if (!isFirst)
            {
                buf.Pu("&");
            }
            buf.Pu(param);
            buf.Pu("=");
            buf.Pu(this.encodeValues ? dwo240f.LA.Gx(valueList) : valueList);
        }

        public override string ToString()
        {
            // With no parameters, baseUrl comes back unchanged and no separator is added.
            if ((parameters.o() == (0)))
            {
                return baseUrl;
            }
            dwo240f.JqO buf;
            dwo240f.JAN iter = parameters.w();
            bool isFirst = !baseUrl.Contains("?");
            buf = new dwo240f.JqO(baseUrl);
            buf.Pu(isFirst ? "?" : "&");
            while (iter.Tq())
            {
                string param = ((string)(iter.TA()));
                // Joined mode: values [x, y] become the single pair name=x,y, and the joined
                // string is encoded as a whole when encoding is on.
                if (joinValues)
                {
                    string valueAggList = dwo240f.LA.Ej(",", parameters.S(param));
                    this.AppendParameter(buf, param, valueAggList, isFirst);
                    isFirst = false;
                }
                else
                {
                    // Separate mode: each value yields its own name=value pair in list order, and
                    // the enumerator is disposed even if appending throws.
                    dwo240f.JAf<string> valueList = parameters.S(param).H();
                    try
                    {
                        while (valueList.MoveNext())
                        {
                            string value = valueList.get_Current();
                            this.AppendParameter(buf, param, value, isFirst);
                            isFirst = false;
                        }
                    }
                    finally
                    {
                        if ((valueList != null))
                        {
                            ((IDisposable)valueList).Dispose();
                        }
                    }
                }
            }
            return buf.ToString();
        }
    }
}
