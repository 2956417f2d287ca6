namespace dgp220H
{
    /// <summary>
    /// Defines the meta reader for the shell find command.
    /// </summary>
    internal sealed class lhO : lrZ
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="lhO"/> class.
        /// </summary>
        protected internal lhO(lmK connection, string dbName, lhi filter)
            : base(connection, dbName)
        {
        }

        /// <summary>
        /// Returns no column information.
        /// </summary>
        protected internal override XFN[] Ar(string database, string table)
        {
            // There are no fixed columns; they come from the row passed to At.
            XFN[] columns = new XFN[0];
            return columns;
        }

        /// <summary>
        /// Returns the column information of the collection named in the command.
        /// </summary>
        protected internal override XFN[] At(string database, object row)
        {
            lhu doc = null;
            // A row that is not a parsed find command yields no columns.
            if (!(row is lhu))
            {
                XFN[] emptyMeta = new Xca[0];
                return emptyMeta;
            }
            else
            {
                doc = (lhu)row;
            }

            lrZ metaMaker = null;
            // A collection name made of several parts uses a different metadata reader.
            if (doc.m().bc() > 1)
            {
                metaMaker = new lgl(dhz, dib);
            }
            else
            {
                metaMaker = new lve(dhz, dib);
            }
            if (dic != null)
            {
                metaMaker.o(dic);
            }

            // The name parts are joined with the separator before the collection is looked up.
            string collection = yh.gi(dia.x, doc.m().n(typeof(string)));

            XFN[] meta = XFK.n(metaMaker.Ar(database, collection));
            return meta;
        }
    }
}
