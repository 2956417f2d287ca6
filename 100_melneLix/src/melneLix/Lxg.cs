namespace melneLix
{
    class Lxg : Lxy
    {
        // This method changes the distinguished name, if it was not specified
        // by the client, to the object that exists in the BaseDN connection
        // parameter.
        protected internal override void Vg(Lug input)
        {
            string dn;

            // When no dn is given, the BaseDN is used instead, so a blank BaseDN yields an empty
            // dn rather than a missing one.
            if (Lfg.YB(input.GetAttr("dn")))
            {
                dn = Lfg.u(input.GetAttr("BaseDN"), "");
                // Both branches pass the dn through the same server-based conversion, so a
                // supplied dn is shaped exactly like the BaseDN fallback.
                dn = Lxq.B(dn, input.GetAttr("Server"));
                input.SetAttr("dn", dn);
            }
            else
            {
                dn = Lfg.u(input.GetAttr("dn"), "");
                dn = Lxq.B(dn, input.GetAttr("Server"));
                input.SetAttr("dn", dn);
            }

            // A blank filter is replaced with a match-everything filter; together with the
            // base-object scope this reads only the single entry at dn.
            if (Lfg.YB(input.GetAttr("filter")))
            {
                input.SetAttr("filter", "objectClass=*");
            }

            // The scope is always forced to base object, whatever the caller supplied.
            input.SetAttr("Scope", "BASEOBJECT");
        }

        // Writes one name/value row for each value of each ldap: attribute.
        protected internal override void VF(Lug input)
        {
            string attrPrefix = "ldap:";
            // Only attributes carrying the ldap: prefix become rows; all other input attributes
            // are dropped by the clear below.
            string[] origAttrs = input.ListAttrs(attrPrefix + "*");
            LCo<LCo<string>> origVals = new LCo<LCo<string>>();
            int i = 0;

            // Store the existing attributes and values in memory.
            // Note well that we are making a COPY of the values
            // here because we will be clearing the values below.

            for ( ; i < origAttrs.Length; i++)
            {
                // Values are copied per attribute before clearing, since the clear would otherwise
                // wipe them before they are read.
                LCo<string> vals = new LCo<string>();
                int j = 0;

                for ( ; j < input.GetAttrCount(origAttrs[i]); j++)
                {
                    vals.Add(input.GetAttr(origAttrs[i], j));
                }

                origVals.Add(vals);
            }

            // Clear the output attributes, then write a row for each
            // attribute value.

            this.m.Oe().ClearAttrs("*");

            // An attribute with three values yields three rows with the same AttributeName, one
            // per value; an attribute with no values yields none.
            for (i = 0; i < origAttrs.Length; i++)
            {
                for (int j = 0; j < origVals.M(i).B(); j++)
                {
                    // The prefix is stripped from the name, so ldap:cn is reported as cn.
                    this.m.mS("AttributeName#",
                        origAttrs[i].Substring(attrPrefix.Length));
                    this.m.mS("AttributeValue#",
                        origVals.M(i).M(j));
                    this.m.On();
                }
            }
        }
    }
}
