/*
 * Provides the singleton message source R. i and c build IT errors through TY.A with R as the
 * source. d returns the messages entry for text when language equals TY.J and OK.ip does not hold
 * for that entry; otherwise it returns the text unchanged.
 */
using System;

namespace owo230N {
    internal class hZw : g {
        public static hZw R = new hZw();

        protected internal hZw() {
            messages = new rVp<string, string>();
        }

        rVp<string, string> messages = null;

        public static IT i(string code, string message) {
            IT error = c(code, message, new object[0]);
            return error;
        }

        public static IT c(string code, string message, object[] args) {
            IT error = TY.A(R, code, message, args);
            return error;
        }

        public string d(string language, string text) {
            string result = text;

            if (language.Equals(TY.J)) {
                string translated = messages.V(text);

                if (!OK.ip(translated)) {
                    result = translated;
                }
            }

            string message = result;
            return message;
        }
    }
}
