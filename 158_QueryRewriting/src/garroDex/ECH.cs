/*
 * Adds one directory entry. It binds using the setup shared in ECO, then collects attributes from
 * input keys attrType#1, attrType#2 and so on, stopping at the first missing type. It sends the
 * add for the entry named by input "dn" and unbinds at the end. Each value is trimmed and either
 * added as text under its type or, for BASE64 encoding, added by type and then given its data by
 * position. For DELIMITED values, only the first part carries the type name. On success a result
 * row is pushed and a confirmation message is reported.
 */
using garroDex;
using cdo23C;
using cdo23K;
using System;

namespace garroDex {
    internal class ECH : ECO, fj {
        public string sG() {
            string str = "";
            return str;
        }

        /// <summary>
        /// M has to exist before a(J), because a() writes its settings into M, and T() then binds
        /// with those settings.
        /// </summary>
        public void EF(DuC input) {
            ((nR)this).o = input;
            this.M = new vgO((ECS)this);
            this.J = "add";
            this.a(this.J);
            this.T();
            // The delimiter comes from input "delimiter", with ";" passed as the fallback, and
            // only its first character is used below.
            string delimiter = lA.Sh(input.ki("delimiter"), ";");
            int attrIndex = 0;
            // index counts input slots from 1 upward. attrIndex counts attributes actually added
            // to M, so the two drift apart when a slot is skipped or yields several parts.
            for (int index = 0; ; ++index) {
                string attrType = input.ki("attrType#" + (object)(index + 1));
                string attrEncoding = input.ki("attrEncoding#" + (object)(index + 1));
                string pushDataFormat = input.ki("pushDataFormat#" + (object)(index + 1));
                string attrValue = input.ki("attrValue#" + (object)(index + 1));
                if (!(attrType == null))
                {
                    // A missing pushDataFormat counts as non-delimited. A non-delimited attribute
                    // with no value is skipped.
                    if (!"DELIMITED".Equals(pushDataFormat))
                    {
                        if (attrValue != null)
                        {
                            if (attrEncoding != null && attrEncoding.Equals("BASE64"))
                            {
                                // The base64 path adds the attribute first and then sets its bytes
                                // by attrIndex, the component's index of the attribute just added.
                                this.M.w(attrType);
                                // The position given to M.e and M.L must be the attribute just
                                // added by M.w, which is why attrIndex advances only after each
                                // add.
                                this.M.e(attrIndex, lA.eB(attrValue.Trim()));
                                this.M.L(attrIndex, 0);
                            }
                            else
                                this.M.Q(attrType, attrValue.Trim());
                            ++attrIndex;
                        }
                    }
                    else
                    {
                        // parts is what lA.y returns for the value and the delimiter's first
                        // character. With two parts, the first goes under attrType and the second
                        // under an empty type, and attrIndex rises by 2.
                        string[] parts = lA.y(attrValue, false, delimiter[0], true, false);
                        for (int partIndex = 0; partIndex < parts.Length; ++partIndex, ++attrIndex)
                        {
                            if (partIndex == 0)
                            {
                                if (attrEncoding != null && attrEncoding.Equals("BASE64"))
                                {
                                    this.M.w(attrType);
                                    this.M.e(attrIndex, lA.eB(parts[partIndex].Trim()));
                                    this.M.L(attrIndex, 0);
                                }
                                else
                                    this.M.Q(attrType, parts[partIndex].Trim());
                            }
                            else if (attrEncoding != null && attrEncoding.Equals("BASE64"))
                            {
                                // Later parts get an empty type name, so only the first part names
                                // the attribute.
                                this.M.w("");
                                this.M.e(attrIndex, lA.eB(parts[partIndex].Trim()));
                                this.M.L(attrIndex, 0);
                            }
                            else
                                this.M.Q("", parts[partIndex].Trim());
                        }
                    }
                }
                else
                    break;
            }
            // The entry name is set only after all attributes. d() then throws on a stored error
            // or failing result code, so the row below is reached only without such an error.
            this.M.I(input.ki("dn"));
            this.M.a();
            this.d();
            // w comes from ECO's g(). When w is false and nothing was thrown, no row is pushed and
            // no message is reported, but B() still unbinds.
            if (this.w)
            {
                input.Dx("@affectedrows", (object)"1");
                input.Yi();
                input.Dx("dn", (object)input.ki("dn"));
                input.Dx("resultcode", (object)("" + (object)this.M.j()));
                input.Dx("result", (object)this.M.f());
                input.Dx("success", (object)("" + (object)this.w));
            }
            this.B();
            if (!this.w)
                return;
            input.DA("Entry added successfully.", (gYD<DCz<string, object>>)null);
        }
    }
}
