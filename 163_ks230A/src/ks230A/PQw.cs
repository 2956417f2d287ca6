/*
 * Function-call node: a Por whose name is the function name and whose alias is either given
 * (asDeclared true) or derived from the name and arguments by BuildAlias (asDeclared false). It
 * also keeps the argument list and an optional PNg, returned by X() and k(). BuildAlias and
 * AliasPart recurse through nested calls, column references and PNw, PQi and PQC expressions to
 * build the derived alias.
 */
namespace ks230A {
using System;
using System.Data.Common;

    public sealed class PQw : Por, PbQ
    {
        private readonly PoN<Pot> arguments;
        private readonly bool asDeclared;
        private readonly PNg descriptor;

        public PQw(string name, PoN<Pot> f) : this(name, BuildAlias(name, f), f, false, null)
        {
        }

        public PQw(string name, PoN<Pot> f, PNg q) : this(name, BuildAlias(name, f), f, false, q)
        {
        }

        public PQw(string name, string Alias, PoN<Pot> f) : this(name, Alias, f, true, null)
        {
        }

        public PQw(string name, string Alias, PoN<Pot> f, PNg q) : this(name, Alias, f, true, q)
        {
        }

        public PQw(string name, string Alias, PoN<Pot> f, bool declared, PNg q)
          : base(name, Alias)
        {
            this.arguments = f;
            this.asDeclared = declared;
            this.descriptor = q;
        }

        public override bool Equals(string fullName)
        {
            return !SH.PP(fullName) && llC.k(fullName, base.X());
        }

        /// <summary>
        /// Hides Por.X: here X() is the argument list, while base.X() is the function name, and
        /// code that casts a PQw to Por gets the name.
        /// </summary>
        public PoN<Pot> X()
        {
            PoN<Pot> a = this.arguments;

            return a;
        }

        public PNg k()
        {
            PNg a = this.descriptor;

            return a;
        }

        public override bool AB()
        {
            return false;
        }

        /// <summary>
        /// Returns null, where the other Pot nodes in these files return Pdz.n().
        /// </summary>
        public override Pdz AZ()
        {
          Pdz a = null;
            return a;
        }

        public override object AD()
        {
            // The argument list and descriptor are shared with the copy, and the alias and
            // asDeclared are passed in, so BuildAlias is not run again.
            PQw b = new PQw(base.X(), base.k(), this.X(), this.Tr(), this.descriptor);

            b.IM(this);
            object a = b;

            return a;
        }

        public override bool Tr()
        {
            bool a = this.asDeclared;

            return a;
        }

        /// <summary>
        /// Returns llC.P over the name up to the last '.', or null when the name is flagged by
        /// SH.PP or has no dot. Example: for a.b.f the last dot is at index 3, so the call is
        /// llC.P(name, 0, 3).
        /// </summary>
        public string y()
        {
            string a = base.X();
            string b = null;

            if (!SH.PP(a))
            {
                int lastIndex = a.LastIndexOf(".");

                if (lastIndex > -1)
                {
                    b = llC.P(a, 0, lastIndex);
                }
            }

            return b;
        }

        /// <summary>
        /// No null check, so a null name throws here, unlike y().
        /// </summary>
        public bool g()
        {
            string a = base.X();
            bool result = a.StartsWith("fn ");

            return result;
        }

        /// <summary>
        /// Starts from SH.DP(name, '.', '_') and, for each argument, feeds '_' and its AliasPart to
        /// the builder when that part is non-empty. PwF arguments count only when the function name
        /// passes SH.EH against EXPR or FORMAT, so other arguments always count. A null name feeds
        /// nothing; a non-null name needs a non-null f.
        /// </summary>
        private static string BuildAlias(string name, PoN<Pot> f)
        {
            lly vb = new lly();

            if (name != null)
            {
                vb.ff(SH.DP(name, ".", "_"));

                Pow<Pot> q = f.F();
                try
                {
                    while (q.MoveNext())
                    {
                        Pot a2 = q.Current;
                        bool flag = false;
                        if (a2 is PwF)
                        {
                            foreach (string text in LiteralFunctions)
                            {
                                if (SH.EH(text, name))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            string b;
                            if ((b = AliasPart(a2)) != null && b.Length > 0)
                            {
                                vb.ff("_").ff(b);
                            }
                        }
                    }
                }
                finally
                {
                    if (q != null)
                    {
                        ((IDisposable) q).Dispose();
                    }
                }
            }
            string result = vb.ToString();

            return result;
        }

        /// <summary>
        /// Picks the fragment by the runtime type of f, tested in this order; PQw comes before Por
        /// because a PQw is also a Por, so a nested call contributes its alias. A Por uses its
        /// qualifier's BuildAlias result as a prefix when non-empty; PNw, PQi and PQC join their
        /// operands' fragments with '_', with R() and C() in the middle for PQi and PQC; a PwF
        /// passing AB uses its AZ value; anything else gives an empty string, which BuildAlias
        /// skips.
        /// </summary>
        private static string AliasPart(Pot f)
        {
            string name;
            if (f is PQw)
            {
                PQw functionCallSpecification = (PQw) f;
                name = ((Por) functionCallSpecification).k();
            }
            else if (f is Por)
            {
                string text = null;
                if (((Por) f).TL() != null)
                {
                    // The qualifier goes through BuildAlias with an empty list, so only its W()
                    // name is used.
                    text = BuildAlias(((Por) f).TL().W(), new PoN<Pot>());
                }
                if (text != null && text.Length > 0)
                {
                    name = text + "_" + NormalizeName(((Por) f).X());
                }
                else
                {
                    name = NormalizeName(((Por) f).X());
                }
            }
            else if (f is PNw)
            {
                PNw binaryExpression = (PNw) f;
                Pot a = binaryExpression.y();
                Pot a2 = binaryExpression.g();
                lly builder = new lly();
                builder.ff(AliasPart(a)).ff("_").ff(AliasPart(a2));
                name = builder.ToString();
            }
            else if (f is PQi)
            {
                PQi inExpression = (PQi) f;
                Pot a = inExpression.X();
                Pot a2 = inExpression.k();
                lly builder = new lly();
                builder.ff(AliasPart(a)).ff("_").ff(inExpression.R()).ff("_").ff(AliasPart(a2));
                name = builder.ToString();
            }
            else if (f is PQC)
            {
                PQC caseExpression = (PQC) f;
                Pot a = caseExpression.v();
                Pot a2 = caseExpression.q();
                lly builder = new lly();
                builder.ff(AliasPart(a)).ff("_").ff(caseExpression.C()).ff("_").ff(AliasPart(a2));
                name = builder.ToString();
            }
            else if (f is PwF && f.AB())
            {
                name = f.AZ().a((string) Pdz.n().P());
            }
            else
            {
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Copies source one char at a time: a char goes through SH.BD only when SH.Be rejects it
        /// and SH.UH rejects the text built so far, otherwise it is kept as is; a null source
        /// throws.
        /// </summary>
        private static string NormalizeName(string source)
        {
            string text = "";
            int i = 0;
            while (i < source.Length)
            {
                if (!SH.Be(source[i]) && !SH.UH(text))
                {
                    text += SH.BD(source[i]);
                }
                else
                {
                    text = string.Concat(text, source[i]);
                }
                i++;
            }
            string result = text;

            return result;
        }

        /// <summary>
        /// Function names whose PwF arguments take part in the derived alias.
        /// </summary>
        private static string[] LiteralFunctions = new[]
                                         {
                                             "EXPR", "FORMAT"
                                         };
    }

}
