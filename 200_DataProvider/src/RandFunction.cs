/*
 * Produces a double from System.Random.NextDouble, seeded by the argument or by the value from
 * Clock.r(). Each call builds a fresh Random from its seed.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The RAND function returns a random number between 0 and 1. An optional argument gives the seed.
    /// </summary>
    internal class RandFunction : ScalarFunction {
        
        public RandFunction() : 
                base("RAND", 8, 0, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            int seed;
            object result;
            bool check = (args.Length == 0);
            if ((check == true)) {
                result = NextRandom();
            }
            else {
                seed = ScalarFunction.Functions.Vi(args[0], 0);
                // A new Random is built for each call, so the same seed gives the same number on
                // the same runtime.
                result = RandomFromSeed(seed);
            }
            return result;
        }
        
        /// <summary>
        /// Returning false reports that results may differ between calls with the same arguments.
        /// </summary>
        public override bool IsDeterministic() {
            bool result = false;
            return result;
        }
        
        private double NextRandom() {
            double result = RandomFromSeed(Clock.r());
            return result;
        }
        
        private double RandomFromSeed(long seed) {
            // Casting the long seed to int keeps only its low 32 bits in an unchecked context.
            System.Random random = new System.Random(((int)(seed)));
            double result = random.NextDouble();
            return result;
        }
    }
}
