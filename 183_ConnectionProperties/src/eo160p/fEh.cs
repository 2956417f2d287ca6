/*
 * Abstract base whose virtual members return fixed values: null from Si, int.MaxValue from Sz and
 * Ov, an array holding only itself from Of, and false from Or, while ca ignores its argument.
 */
namespace eo160p
{
    abstract class fEh : fEr, fEM, fEB, fEf, fui
    {
        protected fEh(string name, fEB owner) : base(name, owner)
        {
        }

        public override string Si()
        {
            string result = null;
            return result;
        }

        public override int Sz()
        {
            int result = int.MaxValue;
            return result;
        }

        public override int Ov()
        {
            int result = int.MaxValue;
            return result;
        }

        public override fEB[] Of()
        {
            fEB[] result;
            // Each call builds a new one-element array holding this instance.
            fEB[] items =
            {
                this
            };
            result = items;
            return result;
        }

        public virtual bool Or()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// The value is discarded here, so Or keeps returning false unless a derived type overrides
        /// both.
        /// </summary>
        public virtual void ca(bool value)
        {
        }
    }
}
