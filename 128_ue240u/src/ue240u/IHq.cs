/*
 * Renders a base URL plus name/value pairs as a query string. ToString picks '?' or '&' depending
 * on whether baseUrl already has a '?'. It then writes each name either once, with jj.nX over ','
 * and its values, or once per value. encodeValues decides whether jj.YC is applied to each value.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;
    using System.Linq;

    internal class IHq {
        private readonly string baseUrl;
        private bool encodeValues;
        private bool joinValues;
        private Nqp<string, Cvb<string>> parameters;
        private void AppendParameter(Ieu builder, string name, string value, bool first) {
            if (!first) {
                builder.Gc("&");
            }
            builder.Gc(name);
            builder.Gc("=");
            builder.Gc(encodeValues ? jj.YC(value) : value);
        }
        public override string ToString() {
            // With no parameters, baseUrl is returned unchanged and no separator is added.
            if (parameters.y() == 0) {
                return baseUrl;
            }
            Ieu builder = new Ieu(baseUrl);
            IeI keys = parameters.g();
            // Example: baseUrl 'h/x' with k=[1,2] and joinValues false gives 'h/x?k=1&k=2'. A base
            // of 'h/x?a=1' gives 'h/x?a=1&k=1&k=2'.
            bool first = !baseUrl.Contains("?");
            builder.Gc(first ? "?" : "&");
            // The separator is already written, so the first pair must not add another '&'.
            first = true;
            while (keys.kx()) {
                string name = (string)keys.kQ();
                if (joinValues) {
                    string value = jj.nX(",", parameters.n(name));
                    AppendParameter(builder, name, value, first);
                    first = false;
                    continue;
                }
                foreach (string value in parameters.n(name)) {
                    AppendParameter(builder, name, value, first);
                    first = false;
                }
            }
            return builder.ToString();
        }
    }
}
