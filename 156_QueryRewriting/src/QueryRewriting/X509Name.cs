/*
 * Distinguished name held as an ordered list of RelativeDistinguishedName entries. It decodes from
 * and encodes to a SEQUENCE, or a tag chosen by the caller, and compares names without regard to
 * RDN order. It formats names as comma-separated text using short labels from Asn1Object.OidNames
 * and parses such text back. StringToDer chains Parse with EncodeSequence, and DerToString chains
 * Decode with FormatRdns, to convert between text and encoded bytes.
 */
using System;

namespace QueryRewriting
{
    internal class X509Name
    {
        /// <summary>
        /// Decode and Parse append here without clearing, so reusing one instance accumulates RDNs.
        /// </summary>
        public System.Collections.Generic.List<RelativeDistinguishedName> Rdns = new System.Collections.Generic.List<RelativeDistinguishedName>();

        public void Decode(Asn1Parser d)
        {
            DecodeSequence(d, 48);
        }

        /// <summary>
        /// The tag parameter lets a name be read under a context tag instead of 48.
        /// </summary>
        public void DecodeSequence(Asn1Parser d, int e)
        {
            d.ExpectTag(e);
            while (d.HasMoreChildren())
            {
                RelativeDistinguishedName f = new RelativeDistinguishedName();
                f.D(d);
                Rdns.Add(f);
            }
            d.EndElement();
        }

        public void Encode(Asn1Builder d)
        {
            EncodeSequence(d, 48);
        }

        /// <summary>
        /// Writes the RDNs in list order inside an element with tag e, the mirror of
        /// DecodeSequence.
        /// </summary>
        public void EncodeSequence(Asn1Builder d, int e)
        {
            d.BeginElement(e);
            int f = 0;
            while (f < Rdns.Count)
            {
                RelativeDistinguishedName g = Rdns[f];
                g.I(d);
                f++;
            }
            d.EndElement();
        }

        /// <summary>
        /// The counts must match, and each RDN here must equal some RDN in the other name, in any
        /// position.
        /// </summary>
        public override bool Equals(object d)
        {
            bool m;
            if (!(d is X509Name))
            {
                m = false;
            }
            else
            {
                X509Name e = (X509Name)d;
                int f = Rdns.Count;
                if (e.Rdns.Count != f)
                {
                    return false;
                }
                int h = 0;
                while (h < f)
                {
                    RelativeDistinguishedName i = Rdns[h];
                    bool g = false;
                    int j = 0;
                    while (j < f)
                    {
                        RelativeDistinguishedName l = e.Rdns[j];
                        if (i.Equals(l))
                        {
                            g = true;
                            break;
                        }
                        j++;
                    }
                    if (!g)
                    {
                        return false;
                    }
                    h++;
                }
                m = true;
            }
            return m;
        }

        public override string ToString()
        {
            string d = FormatRdns(false, false);
            return d;
        }

        /// <summary>
        /// Flag d selects hex output for attribute types that have no short label, and flag e
        /// reverses the RDN order. Attributes within one RDN are joined by a space and RDNs by ",
        /// ". With e true each RDN is prepended, so RDNs X then Y give "Y, X".
        /// </summary>
        public string FormatRdns(bool d, bool e)
        {
            string f = "";
            int g = 0;
            while (g < Rdns.Count)
            {
                RelativeDistinguishedName h = Rdns[g];
                string i = "";
                int j = 0;
                while (j < h.gjm.Count)
                {
                    AttributeTypeValue l = h.gjm[j];
                    string m = l.gjo;
                    string o = "";
                    bool p = false;
                    // Types listed in OidNames print under their label and always use the M value;
                    // unknown OIDs print as the dotted OID itself.
                    if (Asn1Object.LookupOidName(m) != null)
                    {
                        m = Asn1Object.LookupOidName(m);
                        p = true;
                    }
                    if (p || !d)
                    {
                        o = l.M;
                    }
                    else
                    {
                        // Used only for unlabelled types when d is true: "#" followed by
                        // StringHelper2.Ux of gjp.
                        o = "#" + StringHelper2.Ux(l.gjp);
                    }
                    string u = i;
                    string[] x = new string[5];
                    x[0] = u;
                    x[1] = i.Length > 0 ? " " : "";
                    x[2] = m;
                    x[3] = "=";
                    x[4] = o;
                    i = String.Concat(x);
                    j++;
                }
                if (e)
                {
                    f = i + (f.Length > 0 ? ", " : "") + f;
                }
                else
                {
                    f = f + (f.Length > 0 ? ", " : "") + i;
                }
                g++;
            }
            string r = f;
            return r;
        }

        /// <summary>
        /// Scans the text once. Characters before '=' form the type with spaces dropped, and the
        /// rest form the value until an unquoted comma. Quotes switch a quoted state on and off and
        /// stay in the value, so commas inside quotes do not split. For example, "CN=a, O=b" gives
        /// type CN with value a, then type O with value b. Each pair becomes its own
        /// single-attribute RDN.
        /// </summary>
        public void Parse(string d)
        {
            HeaderWriter e = new HeaderWriter();
            HeaderWriter f = new HeaderWriter();
            bool g = true;
            bool h = false;
            bool i = false;
            int j = 0;
            while (j < d.Length)
            {
                char l = d[j];
                if (g)
                {
                    if (l == '=')
                    {
                        g = false;
                    }
                    else if (l != ' ')
                    {
                        e.dCL(l);
                    }
                }
                else
                {
                    if (h)
                    {
                        if (l == '"')
                        {
                            h = false;
                            f.dCL(l);
                        }
                        else
                        {
                            f.dCL(l);
                        }
                    }
                    else
                    {
                        if (l == '"')
                        {
                            h = true;
                            f.dCL(l);
                        }
                        else if (l == ',')
                        {
                            g = true;
                            i = true;
                        }
                        else
                        {
                            f.dCL(l);
                        }
                    }

                    // The last character flushes the final pair. This check runs only in the value
                    // state, so trailing text with no '=' is never added.
                    if (j == d.Length - 1)
                    {
                        i = true;
                    }
                    if (i)
                    {
                        RelativeDistinguishedName m = new RelativeDistinguishedName();
                        AttributeTypeValue o = new AttributeTypeValue();
                        o.gjo = e.W();
                        o.M = f.W();
                        m.gjm.Add(o);
                        Rdns.Add(m);
                        i = false;
                        e = new HeaderWriter();
                        f = new HeaderWriter();
                    }
                }
                j++;
            }
        }

        /// <summary>
        /// Parses the text into a new X509Name and encodes it through Asn1Builder under the
        /// SEQUENCE tag 48.
        /// </summary>
        public static byte[] StringToDer(string d)
        {
            X509Name e = new X509Name();
            e.Parse(d);
            Asn1Builder f = new Asn1Builder();
            e.EncodeSequence(f, 48);
            byte[] g = f.ToByteArray();
            return g;
        }

        /// <summary>
        /// Both flags go straight to FormatRdns: e chooses hex output for unlabelled types and f
        /// reverses the order.
        /// </summary>
        public static string DerToString(byte[] d, bool e, bool f)
        {
            X509Name g = new X509Name();
            g.Decode(new Asn1Parser(d));
            string h = g.FormatRdns(e, f);
            return h;
        }
    }
}
