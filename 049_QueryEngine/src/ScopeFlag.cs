/*
 * A single flag toggled by Enter and Exit; EnsureEntered throws EvaluationException while the flag
 * is set.
 */
namespace QueryEngine
{
    internal class ScopeFlag
    {
        private bool entered;
        public void Enter()
        {
            this.entered = true;
        }
        
        public void EnsureEntered()
        {
            bool notEntered = !this.entered;
            if (!notEntered)
            {
                throw new EvaluationException();
            }
        }
        
        public void Exit()
        {
            this.entered = false;
        }
    }
}
