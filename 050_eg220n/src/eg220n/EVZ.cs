/*
 * Builds a copy of one expression with a new alias or table through chained setters. t, c, Q and O
 * each store a value and return the same instance. f reads all four fields and never resets them,
 * so values persist across later f calls.
 */
namespace eg220n
{
    internal sealed class EVZ
    {
        /// <summary>
        /// Sets explicitAlias to true, unlike c, which takes it as an argument.
        /// </summary>
        public EVZ t(string alias)
        {
            this.alias = alias;
            this.explicitAlias = true;
            EVZ self = this;
            return self;
        }
        public EVZ c(string alias, bool explicitAlias)
        {
            this.alias = alias;
            this.explicitAlias = explicitAlias;
            EVZ self = this;
            return self;
        }
        public EVZ Q(EID expression)
        {
            this.expression = expression;
            EVZ self = this;
            return self;
        }
        public EVZ O(ERZ table)
        {
            this.table = table;
            EVZ self = this;
            return self;
        }
        /// <summary>
        /// Chooses its branch by the expression's type, testing EoX, EqI, Eow and EIG in that
        /// order, and returns any other type unchanged. The table set by O replaces PC() only in
        /// the EqI and Eow branches. The EoX and EIG branches ignore it, and the EIG branch passes
        /// alias to the EIG even when alias is null.
        /// </summary>
        public EID f()
        {
            EID result;
            bool skip = !(expression is EoX);
            if (!skip)
            {
                skip = alias == null;
                if (!skip)
                {
                    result = new EoX(((EIJ)(EoX)expression).K(), alias, ((EoX)expression).Y(), explicitAlias, ((EoX)expression).K());
                }
                else
                {
                    // With no alias, an EoX whose PT() is false comes back as the same instance.
                    // Otherwise it is rebuilt without V().
                    skip = ((EoX)expression).PT();
                    if (!skip)
                    {
                        result = expression;
                    }
                    else
                    {
                        result = new EoX(((EIJ)(EoX)expression).K(), ((EoX)expression).Y(), ((EoX)expression).K());
                    }
                }
            }
            else
            {
                skip = !(expression is EqI);
                if (!skip)
                {
                    result = new EqI(table != null ? table : ((EqI)expression).PC());
                }
                else
                {
                    skip = !(expression is Eow);
                    if (!skip)
                    {
                        skip = alias == null;
                        if (!skip)
                        {
                            // An Eow built with an alias also gets explicitAlias and a null fourth
                            // argument. Without an alias only the table and K() carry over.
                            result = new Eow(table != null ? table : ((Eow)expression).PC(), ((Eow)expression).K(), alias, null, explicitAlias);
                        }
                        else
                        {
                            result = new Eow(table != null ? table : ((Eow)expression).PC(), ((Eow)expression).K());
                        }
                    }
                    else
                    {
                        skip = !(expression is EIG);
                        if (!skip)
                        {
                            // Throws InvalidCastException when Pm() is not an EqJ.
                            result = new EIG(alias, (EqJ)((EIG)expression).Pm());
                        }
                        else
                        {
                            result = expression;
                        }
                    }
                }
            }
            return result;
        }
        private string alias = null;
        private bool explicitAlias = false;
        private EID expression = null;
        private ERZ table = null;
    }
}
