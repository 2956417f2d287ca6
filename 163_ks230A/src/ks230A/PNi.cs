/*
 * Statement whose i() name is LOADFOLDER, holding an optional INTO target and a list of named
 * options read as name = expression pairs. Parsing fills options; a Projection option's text is
 * also split into PQt column pairs, which t stores in projection and turns back into one rebuilt
 * Projection option. AD makes a copy through the oF-only constructor and Ir, duplicating the
 * options, projection and extras lists.
 */
namespace ks230A {
using System;
using System.Collections.Generic;
using System.Data.Common;

    internal class PNi : PoS
    {
        /// <summary>
        /// Named options in parse order; t can move the Projection entry to the end of the list.
        /// </summary>
        private PoN<Poa> options = new PoN<Poa>();

        private PoN<Por> projection = new PoN<Por>();

        private PoN<Pog> extras = new PoN<Pog>();

        /// <summary>
        /// Used by AD with a null oF: nothing is parsed, and Ir supplies the state.
        /// </summary>
        public PNi(oF dbCommand) : base(dbCommand)
        {

        }

        /// <summary>
        /// Reads the keyword, then an optional INTO target, then an optional WITH option list. The
        /// token after the keyword, or after the INTO target, is checked for WITH.
        /// </summary>
        public PNi(Pdo q, oF dbCommand) : base(dbCommand)
        {
            q.n();
            Pdb keyword = null;
            keyword = q.n();
            if (keyword.H("INTO"))
            {
                // byp is taken from the PdM just parsed, so the two describe the same target.
                byq = PtX.W(q, dbCommand);
                byp = byq.y();
                keyword = q.n();
            }
            if (keyword.H("WITH"))
            {
                // The q.n() result after WITH is not used; ParseOptions starts with the following
                // q.n() call.
                q.n();
                ParseOptions(options, q);
            }
        }

        /// <summary>
        /// Loops over name = expression items. Each item is added to s before the unsupported-name
        /// check, so an OnSuccess entry is already in s when that exception is thrown. OnModified
        /// is checked before it is stored, so a bad value never reaches s.
        /// </summary>
        private void ParseOptions(PoN<Poa> s, Pdo q)
        {
            string text = null;
            while (true)
            {
                Pdb option = q.n();
                q.m("=");
                Pot specification = PtX.E(q, this);
                // OnModified accepts only APPEND or UPSERT, compared with string.Equals; the value
                // must come out of AZ().P() as a string or the cast throws.
                if (option.T.Equals("OnModified"))
                {
                    text = (string) ((Pot) specification).AZ().P();
                    if (!text.Equals("APPEND") && !text.Equals("UPSERT"))
                    {
                        throw q.E("Wrong value for OnModified: '" + text +
                                         "'. Allowed values are UPSERT and APPEND");
                    }
                }
                Poa pq = new Poa(option.T, specification);
                s.Add(pq);
                if (option.T.Equals("Projection"))
                {
                    PoN<Por> list;
                    // The option's string value is parsed as its own projection list, and t then
                    // replaces the raw Projection option just added with a rebuilt one.
                    list = this.ParseProjection((string) ((Pot) specification).AZ().P());
                    t(list);
                }
                if (option.T.Equals("OnSuccess")
                    || option.T.Equals("OnError")
                    || option.T.Equals("OnSuccessFolder")
                    || option.T.Equals("OnErrorFolder"))
                {
                    // These four names parse like any option but are then rejected with the
                    // exception PgP.b builds.
                    throw PgP.b("", "Option " + option.T + " not supported yet.", new object[]
                                                                                       {
                                                                                           ""
                                                                                       });
                }
                // The q.X() result decides the loop: on a comma q.n() is called and another item
                // is read, otherwise the loop ends with no further q.n() call.
                Pdb next = q.X();
                if (next.H(","))
                {
                    q.n();
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Sets projection and keeps at most one Projection option built from it: the first option
        /// whose name passes SH.EH against Projection is removed, and a new option is appended only
        /// when list is non-null and non-empty. A null or empty list therefore just drops the
        /// option. Since ParseOptions adds the raw option to this.options before calling t, that
        /// raw entry is the one replaced.
        /// </summary>
        public void t(PoN<Por> list)
        {
            this.projection = list;
            for (int i = 0; i < this.options.y(); i++)
            {
                Poa incrementalOptions = this.options.v(i);
                if (SH.EH(incrementalOptions.C(), "Projection"))
                {
                    this.options.Remove(incrementalOptions);
                    break;
                }
            }
            if (list != null && list.y() > 0)
            {
                PwF specification;
                // The new option's value is a PwF of kind PwP.OB over what PoM.y().ut returns for
                // the list.
                specification = new PwF(PwP.OB, PoM.y().ut(list));
                Poa pq;
                pq = new Poa("Projection", specification);
                this.options.Add(pq);
            }
        }

        /// <summary>
        /// Builds a new Pdo over the option text and reads items of three q.n() tokens each: for
        /// tokens t1 t2 t3 the item becomes PQt(t1.T, t3.T), and t2 is not used. Items are
        /// separated by a comma check, so at least one PQt is always returned.
        /// </summary>
        private PoN<Por> ParseProjection(string text)
        {
            Pdo q = new Pdo(text);
            PoN<Por> semicolonSeparatedList = new PoN<Por>();
            Pdb keyword = null;
            Pdb keyword2 = null;
            while (true)
            {
                keyword = q.n();
                q.n();
                keyword2 = q.n();
                semicolonSeparatedList.Add(new PQt(keyword.T, keyword2.T));
                Pdb keyword4 = q.X();
                if (keyword4.H(","))
                {
                    q.n();
                    continue;
                }
                break;
            }
            return semicolonSeparatedList;
        }

        public PoN<Poa> C()
        {
            PoN<Poa> a = this.options;

            return a;
        }

        /// <summary>
        /// Fixed name; it does not depend on parsed input.
        /// </summary>
        public string i()
        {
            string result = "LOADFOLDER";
            return result;
        }

        public override void JB(Pbd executer)
        {
        }

        public override object AD()
        {
            PNi b = new PNi(null);
            b.Ir(this);

            object a = b;
            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PNi select = (PNi) orig;
            // Each list is duplicated through its AD, and a null list stays null.
            this.extras = select.extras == null ? null : (PoN<Pog>) select.extras.AD();
            this.projection = select.projection == null ? null : (PoN<Por>) select.projection.AD();
            this.options = select.options == null ? null : (PoN<Poa>) select.options.AD();
        }
    }

}
