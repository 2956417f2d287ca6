/*
 * Base class for the Google Tasks operations: it holds the service base address, the value T that
 * subclasses pass to l, the JSON content type E and the yh parser K that subclasses fill from each
 * reply. B reads the value at a path in K, R turns an exception into SKO with the service's error
 * fields when it can, and O turns an SJC map into JSON text for request bodies.
 */
using System;

namespace dlo150T {
    internal class GSM : SNM {
        public GSM() {
            this.v(true);
        }

        public static String T = "cl";

        public static String a = "https://www.googleapis.com/tasks/v1/";

        public static String E = "application/json";

        /// <summary>
        /// Null until a subclass or R assigns it; B called before then fails inside its try and
        /// returns an empty string.
        /// </summary>
        protected internal yh K = null;

        /// <summary>
        /// Any exception from the lookup or the read yields an empty string, so a caller cannot
        /// tell a missing path from an empty value.
        /// </summary>
        protected internal String B(String path) {
            try {
                this.K.B(path);
                return this.K.c();
            } catch (System.Exception) {
                return "";
            }
        }

        /// <summary>
        /// R never returns normally, and it replaces K, so the previous reply is no longer
        /// available after it runs.
        /// </summary>
        protected internal void R(System.Exception error) {
            // Trimming first keeps whitespace around a JSON body from failing the brace checks
            // below.
            String message = error.Message.Trim();

            if (message.StartsWith("{") && message.EndsWith("}")) {
                try {
                    this.K = new yh();
                    this.K.a(true);
                    this.K.y("CacheContent=true");
                    this.K.l(message);
                    this.K.B("/json/error");
                    SID details = new SID();
                    for (int i = 0; i < this.K.i(); i++) {
                        String fieldName = this.K.H(i);
                        String fieldValue = this.K.U(i);
                        if (!SKh.KO(fieldValue)) {
                            // Each non-empty field under /json/error adds ' name:value', so a
                            // reply with code 404 and message Not Found yields 'error:  code:404
                            // message:Not Found'.
                            details.Xp(" ").Xp(fieldName).Xp(":").Xp(fieldValue);
                        }
                    }

                    throw new SKO("error: " + details.ToString());
                } catch (pp) {
                }
            }

            // Reached when the message is not a JSON object or when a pp was caught while parsing
            // it; the original exception is wrapped.
            throw new SKO(error);
        }

        /// <summary>
        /// O calls itself for nested SJC values, both directly and inside SJx arrays, so nested
        /// maps become nested objects.
        /// </summary>
        protected internal String O(SJC values) {
            SID json = new SID();
            json.Xp("{");

            // A null or empty map yields '{}'. Example: title 'A' and count 2 give '{' + Kl(title)
            // + ':' + Kl(A) + ',' + Kl(count) + ':2}'.
            if (values != null && values.y() > 0) {
                SJE keys = values.D();
                while (keys.ph()) {
                    String key = (String) keys.pW();
                    json.Xp(SKh.Kl(key)).Xp(":");
                    Object value = values.i(key);
                    if (value is string) {
                        String text = (String) value;
                        json.Xp(SKh.Kl(text));
                    } else {
                        // bool, int and double values are appended as they are, without going
                        // through SKh.Kl.
                        if ((value is System.Boolean) || (value is System.Int32) || (value is System.Double)) {
                            json.Xp(value);
                        } else {
                            if (value is SJC) {
                                SJC child = (SJC) value;
                                json.Xp(this.O(child));
                            } else {
                                if (value is SJx) {
                                    SJx list = (SJx) value;
                                    json.Xp("[");
                                    for (int j = 0; j < list.P(); j++) {
                                        Object item = list.K(j);
                                        if (item is string) {
                                            json.Xp(SKh.Kl((String) item));
                                        } else {
                                            if ((item is System.Boolean) || (item is System.Int32) || (item is System.Double)) {
                                                json.Xp(item);
                                            } else {
                                                if (item is SJC) {
                                                    json.Xp(this.O((SJC) item));
                                                }
                                            }
                                        }

                                        // The comma goes between items only, so an empty SJx
                                        // yields '[]' and the last item has no trailing comma.
                                        if (j != (list.P() - 1)) {
                                            json.Xp(",");
                                        }
                                    }

                                    json.Xp("]");
                                }
                            }
                        }
                    }

                    // A comma follows a value only when keys.ph() is true again, which keeps a
                    // trailing comma off the last pair.
                    if (keys.ph()) {
                        json.Xp(",");
                    }
                }
            }

            json.Xp("}");
            return json.ToString();
        }
    }
}
