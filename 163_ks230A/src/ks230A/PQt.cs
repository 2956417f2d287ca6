/*
 * Column reference node: a Por with an alias and a name, an optional PdM qualifier, an optional
 * value expression and a flag telling whether the name was given separately. Every shorter
 * constructor chains into the six-argument one; those without a name argument reuse the alias as
 * the name and set asDeclared false, and those with one set it true. PQg's ParseValues builds
 * these to pair a column with its value, which Tc returns.
 */
namespace ks230A {
using System;
using System.Data.Common;

    internal class PQt : Por, PbQ
    {

        public PQt(string alias) : this(null, alias, alias, null, false)
        {
        }

        public PQt(string alias, string name) : this(null, alias, name, null, true)
        {
        }

        public PQt(string alias, Pot specification) : this(null, alias, alias, specification, false)
        {
        }

        public PQt(string alias, string name, Pot specification) : this(null, alias, name, specification, true)
        {
        }

        public PQt(PdM dbCommonName, string alias) : this(dbCommonName, alias, alias, null, false)
        {
        }

        public PQt(PdM dbCommonName, string alias, string name) : this(dbCommonName, alias, name, null, true)
        {
        }

        public PQt(PdM dbCommonName, string alias, string name, Pot specification) : this(dbCommonName, alias, name, specification, true)
        {
        }

        public PQt(PdM dbCommonName, string alias, Pot specification) : this(dbCommonName, alias, alias, specification, false)
        {
        }

        public PQt(PdM dbCommonName, string alias, string name, Pot specification, bool asDeclared) : this(dbCommonName, alias, name, specification, asDeclared, null)
        {
        }

        public PQt(PdM dbCommonName, string alias, string name, Pot specification, bool asDeclared, string typeName) : base(alias, name)
        {
            this.U = dbCommonName;
            this.specification = specification;
            this.asDeclared = asDeclared;
            this.typeName = typeName;
        }

        public override Pot Tc()
        {
            return this.specification;
        }

        public override bool Tu()
        {
            return PtX.y(this.specification);
        }

        /// <summary>
        /// Reports whether the value's AZ().l() is PwP.Ga; a null value gives false, and any
        /// exception from AZ is turned into false.
        /// </summary>
        public override bool TS()
        {
            try
            {
              Pot pot = Tc();
                return pot != null && pot.AZ().l() == PwP.Ga;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// The copy uses the five-argument constructor, so typeName is not carried over, and the
        /// value expression is shared, not copied.
        /// </summary>
        public override object AD()
        {
            PQt b = new PQt(this.U, this.X(), this.k(), this.specification, this.asDeclared);

            b.IM(this);
            object a = b;

            return a;
        }

        /// <summary>
        /// A name flagged by SH.PP never matches; otherwise llC.k compares it with X().
        /// </summary>
        public override bool Equals(string fullName)
        {
            return !SH.PP(fullName) && llC.k(fullName, this.X());
        }

        public override bool AB()
        {
            return false;
        }

        public override Pdz AZ()
        {
          return Pdz.n();
        }

        public override PdM TL()
        {
            return this.U;
        }

        public override bool Tr()
        {
            return this.asDeclared;
        }

        /// <summary>
        /// Qualifier returned by TL(); PQw's AliasPart reads it through TL() to prefix the alias.
        /// </summary>
        protected readonly PdM U;

        private readonly Pot specification;

        private readonly bool asDeclared;

        private readonly string typeName;
    }


}
