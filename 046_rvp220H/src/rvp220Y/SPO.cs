/*
 * Abstract IaF base whose four virtual methods return null or false, so a subclass overrides only
 * the members it needs and the rest report no rewrite and no match.
 */
namespace rvp220Y
{
    internal abstract class SPO : IaF
    {
        public virtual IdL fw(Idj expression)
        {
            IdL result = null;
            return result;
        }

        public virtual bool fQ(Idj expression)
        {
            bool result = false;
            return result;
        }

        public virtual IdL p(Idj expression, SPw context)
        {
            IdL result = null;
            return result;
        }

        public virtual bool d(Idj expression, SPw context)
        {
            bool result = false;
            return result;
        }
    }
}
