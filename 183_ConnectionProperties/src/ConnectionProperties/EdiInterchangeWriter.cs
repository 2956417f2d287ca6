/*
 * A sealed EdiWriter that hands its listener and owner to the base constructor, then calls YnS(1).
 */
namespace ConnectionProperties
{
    internal sealed class EdiInterchangeWriter : EdiWriter
    {
        public EdiInterchangeWriter(object listener, object owner) : base(listener, owner)
        {
            YnS(1);
        }
    }
}
