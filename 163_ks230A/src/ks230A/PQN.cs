/*
 * Parses and holds a stored procedure call: the procedure name becomes byp and byq, and the
 * optional argument list becomes PQt entries in parameters, each with an optional name and a value
 * expression. The Pdo constructor runs W and then H, in that order because H reads the tokens
 * after the name; the PdM constructor takes a name and parameters already built. AN prefers
 * parameters, JB passes the executer to byq, and AD copies through the oF-only constructor and Ir.
 */
namespace ks230A {
using System.Data.Common;

    public class PQN : PoS
    {
        /// <summary>
        /// Null until H finds arguments or the PdM constructor sets it; AN falls back to base.AN
        /// while it is null.
        /// </summary>
        private PoN<Por> parameters;

        public PQN(Pdo q, oF dbcommand) : base(dbcommand)
        {
            // The first q.n() result is not used; the name is read after it.
            q.n();
            W(q);
            H(q);
        }

        public PQN(PdM pdm, PoN<Por> colParams, oF dbcommand) : base(dbcommand)
        {
            parameters = colParams;
            byq = pdm;
            // byp is taken from pdm so the two agree; colParams is kept by reference, not copied.
            byp = pdm.y();
        }

        public PQN(oF dbcommand) : base(dbcommand)
        {
        }

        public override void JB(Pbd executer)
        {
            // byq is used without a null check, so JB needs a name set by W, the PdM constructor
            // or a copy.
            byq.JB(executer);
        }

        public override PoN<Por> AN()
        {
            PoN<Por> a;

            if (parameters != null)
            {
                a = parameters;
            }
            else
            {
                a = base.AN();
            }
            return a;
        }

        public override object AD()
        {
            PQN b = new PQN(null);

            b.Ir(this);
            object a = b;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PQN storedProcedure = (PQN) orig;
            // The list is duplicated through AD; a null list stays null so AN still falls back to
            // the base.
            parameters = storedProcedure.parameters == null ? null : (PoN<Por>) storedProcedure.parameters.AD();
        }

        /// <summary>
        /// A name flagged by SH.PP raises the premature-end error through q.E; otherwise byq is
        /// rebuilt from the parsed PdM's X() and k() with byp in both name slots.
        /// </summary>
        protected void W(Pdo q)
        {
            PdM pdm = PtX.F(q, byn);

            if (SH.PP(pdm.y()))
                throw q.E(PgP.P("Expected stored procedure name but statement ended prematurely.", new object[0]));
            byp = pdm.y();
            byq = new PdM(pdm.X(), pdm.k(), byp, byp);
        }

        /// <summary>
        /// Reads the argument list after the name. It returns at once when q.j() holds, or calls
        /// q.n() and returns when the next token passes U(), leaving parameters null in both cases.
        /// Otherwise each comma-separated item is name = value or a bare value: named values become
        /// PQt(name, value) and are not added to byr, while bare values get a null name and are
        /// added to byr unless they are a ? placeholder.
        /// </summary>
        protected void H(Pdo q)
        {
            Pot typeSpecification1;
            Pot typeSpecification2;
            PQt pqt;

            if (q.j())
            {
                return;
            }

            if (q.X().U())
            {
                q.n();
                return;
            }

            parameters = new PoN<Por>();
            //parameters (name_1 = value_1, name_2 = value_2)
            while (true)
            {
                if (q.j())
                {
                    break;
                }

                typeSpecification1 = null;
                typeSpecification2 = null;

                Pdb num;

                num = q.X();

                // A leading ? is parsed as a whole expression by PtX.E, and an Ia or Id token is
                // taken as a possible name and consumed with q.n(); any other kind leaves
                // typeSpecification1 null, so the item is read as a bare value below.
                if (num.S == Pwy.Ia && num.H("?"))
                {
                    typeSpecification1 = PtX.E(q, this);
                }
                else if ((num.S == Pwy.Ia || num.S == Pwy.Id))
                {
                    typeSpecification1 = new PwF(num.T);
                    q.n();
                }

                num = q.X();

                // Named form: the token after = picks the value, with tokens passing b() parsed as
                // full expressions, Ja giving PwP.OC, Na giving PwP.OJ, Oa giving a PwF of
                // Pdz.n(), and any other kind falling back to PwP.OB.
                if (num.H("="))
                {
                    q.n();
                    num = q.X();

                    if (num.b())
                    {
                        typeSpecification2 = PtX.E(q, this);
                    }
                    else if (num.S == Pwy.Ja)
                    {
                        typeSpecification2 = new PwF(PwP.OC, num.T);
                        q.n();
                    }
                    else if (num.S == Pwy.Oa)
                    {
                      typeSpecification2 = new PwF(Pdz.n());
                      q.n();
                    }
                    else if (num.S == Pwy.Na)
                    {
                        typeSpecification2 = new PwF(PwP.OJ, num.T);
                        q.n();
                    }
                    else
                    {
                        typeSpecification2 = new PwF(PwP.OB, num.T);
                        q.n();
                    }
                }
                else if (typeSpecification1 == null)
                {
                    // Bare value whose first token was not taken as a name: same kind mapping as
                    // the named form but without the expression branch, and the PwF is added to
                    // byr before q.n() is called.
                    if (num.S == Pwy.Ja)
                    {
                        typeSpecification2 = new PwF(PwP.OC, num.T);
                    }
                    else if (num.S == Pwy.Na)
                    {
                        typeSpecification2 = new PwF(PwP.OJ, num.T);
                    }
                    else if (num.S == Pwy.Oa)
                    {
                      typeSpecification2 = new PwF(Pdz.n());
                    }
                    else
                    {
                        typeSpecification2 = new PwF(PwP.OB, num.T);
                    }

                    byr.Add((PwF) typeSpecification2);
                    q.n();
                }
                else
                {
                    // Bare value that was read into typeSpecification1: it moves to the value slot
                    // and the name is cleared, so the PQt gets a null name; the token q.U()
                    // returns is checked so a ? placeholder is not added to byr.
                    if (!q.U().H("?"))
                    {
                        byr.Add((PwF) typeSpecification1);
                    }

                    typeSpecification2 = typeSpecification1;
                    typeSpecification1 = null;
                }

                // Only the named form reaches here with typeSpecification1 set, and the name is
                // taken from that PwF's i().
                pqt = new PQt((typeSpecification1 != null ? ((PwF)typeSpecification1).i() : null), typeSpecification2);
                parameters.Add(pqt);

                // A comma continues with the next item; any other token ends the list with no
                // q.n() call.
                num = q.X();

                if (num.H(","))
                {
                    q.n();
                    continue;
                }

                break;
            }
        }
    }

}
