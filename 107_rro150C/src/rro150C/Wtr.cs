/*
 * Declares two internal subclasses of Wtl whose constructors only forward their arguments to Wtl,
 * adding no fields or behavior.
 */
namespace rro150C 
{
   
    internal class Wtr : Wtl
    {
    
        public Wtr(int code, string message)
            : base(code, message)
        {
        }
    }

    internal class WtY : Wtl
    {
      
        /// <summary>
        /// Passes zero to the single-argument Wtl constructor.
        /// </summary>
        public WtY() : base(0)
        {
        }

        public WtY(int code, string message) : base(code, message)
        {            
            
        }

        public WtY(string message) : base(message)
        {
        }
    }
}
