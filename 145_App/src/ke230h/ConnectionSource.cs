/*
 * Forwards settings to the fgs base and builds a fresh VQj whenever Zn is called.
 */
namespace ke230h
{
    sealed class ConnectionSource : fgs
    {
        public ConnectionSource(object settings) : base(null, (object)settings) { }
        protected internal override fEg Zn()
        {
            // Nothing is cached, so each call returns a separate object.
            fEg connection = new VQj(false, (fgs)this);
            return connection;
        }
    }
}
