/*
 * Splits a comma-separated value and finds the shortest leading run of its parts that BMq.W
 * accepts for the given BND context. It records that run in d, the text after it in J, and a match
 * in I.
 */
using System.Security;
using gcl;
using System.Data.CData.ODBCm;

namespace dno220A {
    internal sealed class BMG
    {
        public string d = "";
        public string J = "";
        public bool I = false;

        public void i(string value, BND context) {
            if (!ap.uW(value))
            {
                string[] parts = UvU.y(value, ",");
                this.d = value;
                this.J = "";
                string prefix = "";
                for (int index = 0; index < parts.Length; index++)
                {
                    bool hasPrefix = prefix.Length > 0;
                    if (hasPrefix)
                    {
                        prefix += ",";
                    }
                    prefix += parts[index];
                    bool matched = BMq.W(prefix, context);
                    if (matched)
                    {
                        this.I = true;
                        this.d = prefix;
                        bool hasRest = this.d.Length < value.Length;
                        if (hasRest)
                        {
                            this.J = UvU.K(value, this.d.Length);
                        }
                        return;
                    }
                }
            }
        }
    }
}
