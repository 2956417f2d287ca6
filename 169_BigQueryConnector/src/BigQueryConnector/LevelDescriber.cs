namespace BigQueryConnector
{
    internal class LevelDescriber : Describable
    {
        /// <summary>
        /// Defaults to 1 and is read on every ToString call, so later changes take effect.
        /// </summary>
        internal int Level = 1;

        internal LevelDescriber()
        {
        }

        public override string ToString()
        {
            // A fresh Describer is built from this object and the current Level on each call.
            Describer fa = new Describer(this, Level);
            string te = fa.ToString();
            return te;
        }
    }
}
