/*
 * Forwards pc and DV unchanged to a Pgq created in the constructor and returns its results as they
 * are.
 */
namespace dno150U
{
    internal class PassThroughProvider : gs
    {
        public PassThroughProvider()
        {
            this.inner = new Pgq();
        }
        public override PHn<string> pc()
        {
            PHn<string> result = this.inner.pc();
            return result;
        }
        public override string DV(string name, sj options)
        {
            string result = this.inner.DV(name, options);
            return result;
        }
        /// <summary>
        /// The constructor runs after this null initializer, so inner is set once construction
        /// ends.
        /// </summary>
        private Pgq inner = null;
    }
}
