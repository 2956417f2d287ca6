/*
 * rE subclass that rewrites columns and table references. A column that is neither lru nor lEr,
 * and whose metadata has an "other:bsonpath" property, is replaced by an lrh built on that path
 * with its "$" parts removed. The lrh keeps the input's YJ() when present, otherwise its a(), and
 * is tagged with an lTQ over the metadata column. A table reference is pointed at sourceDB unless
 * awe.e() reports MQL.
 */
using System;
using dgp200P;

namespace dgp200P
{
    internal sealed class uIl : rE
    {
        private readonly string sourceDB;
        private readonly Xd metadata;

        protected internal uIl(Xd info, string sourceDB)
        {
            this.sourceDB = sourceDB;
            this.metadata = info;
        }

        protected override lTE FV(lTE input)
        {
            bool matched = false;
            lTE output = null;
            matched = input is lru;
            if (matched)
            {
                output = base.FV(input);
            }
            else
            {
                matched = input is lEr;
                if (matched)
                {
                    output = base.FV(input);
                }
                else
                {
                    laK col = this.metadata.t(input.s());
                    // Metadata is found by the column's s(); a column without the property goes
                    // through base.FV unchanged.
                    matched = null != col.Ub("other:bsonpath");
                    if (matched)
                    {
                        string bsonpath = col.Ub("other:bsonpath");
                        string t = uIl.NormalizePath(bsonpath);
                        lrh nal;
                        matched = input.YJ() != null;
                        if (matched)
                        {
                            nal = new lrh(t, input.YJ());
                        }
                        else
                        {
                            nal = new lrh(t, input.a());
                        }
                        lTQ nav = new lTQ(col);
                        nal.u(nav);
                        output = nal;
                    }
                    else
                    {
                        output = base.FV(input);
                    }
                }
            }
            return output;
        }

        protected override lId FV(lId input)
        {
            lIB gar = awe.e();
            bool useSource = false;
            lId output = null;
            // When awe.e() returns null, or a W other than MQL, a new lId is made with sourceDB in
            // place of the original while L(), t() and v() are kept.
            useSource = (gar == null || gar.W != lhc.MQL);
            if (useSource)
            {
                output = new lId(input.L(), input.t(), this.sourceDB, input.v());
            }
            else
            {
                output = input;
            }
            return output;
        }

        private static string NormalizePath(string bsonpath)
        {
            // If NJ.VY throws, paths stays empty and an empty string is returned.
            object[] paths = new object[0];
            try
            {
                paths = NJ.VY(bsonpath, '.');
            }
            catch (Exception)
            {
            }
            YaP path = new YaP();
            for (int i = 0; i < paths.Length; i++)
            {
                object part = paths[i];
                // Every part equal to "$" is dropped and the rest are joined with dots, so the
                // parts "$", "a" and "b" give "a.b".
                if (part.Equals("$"))
                {
                    continue;
                }
                if (path.B() > 0)
                {
                    path.wz(".");
                }
                path.wz(part);
            }
            return path.ToString();
        }
    }
}
