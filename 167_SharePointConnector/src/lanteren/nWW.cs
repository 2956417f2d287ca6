/*
 * Wraps one child node and delegates to it: Sp stores the child, the queries and visitor pass
 * straight through, and AZ and AH hand the child's result to the Kp and Ky hooks each subclass
 * defines.
 */
namespace lanteren
{
    internal abstract class nWW : nyT
    {
        
        private nys input;
        
        private nyB<nys> inputs;
        
        protected nWW(string name, nyD context) 
                : 
                base(name, context)
        {
        }
        
        protected nyD M()
        {
            nyD result = input;
            return result;
        }
        
        public override void Sp(nys previous, nys source)
        {
            // Clearing the cached list makes the next KO call rebuild it around the new source.
            input = source;
            inputs = null;
        }
        
        public override nyB<nys> KO()
        {
            nyB<nys> result;
            // The list is built lazily; while input is null nothing is cached, so null is returned
            // and the next call tries again.
            bool isMissing = inputs == null;
            if (isMissing == false)
            {
                result = inputs;
            }
            else
            {
                isMissing = input == null;
                if (isMissing == false)
                {
                    inputs = new nyB<nys>();
                    inputs.Add(input);
                }
                result = inputs;
            }
            return result;
        }
        
        public override bool Kv()
        {
            // Assumes Sp has already set a non-null input.
            bool result = input.Kv();
            return result;
        }
        
        public override string eS()
        {
            string result = input.eS();
            return result;
        }
        
        public override void At(nyv visitor)
        {
            input.At(visitor);
        }
        
        protected override nyL AZ(nyc context)
        {
            // The child is evaluated through Ai, not AZ, before Kp sees its result.
            nyL result = Kp(input.Ai(context));
            return result;
        }
        
        public override nyL AH(nyc context)
        {
            nyL result = this.Ky(input.AH(context));
            return result;
        }

        protected abstract nyL Kp(nyL p0);
        
        protected abstract nyL Ky(nyL p0);
    }
}
