/*
 * Parameter located in the request body; its content is described by a schema model rather than by
 * the simple type fields.
 */
namespace fn220P
{
    internal class BodyParameter : AbstractParameter, IoI
    {
        internal Iut schema;

        public BodyParameter()
        {
            this.wf("body");
        }

        public Iut GetSchema()
        {
            Iut result = schema;
            return result;
        }

        public void SetSchema(Iut value)
        {
            schema = value;
        }
    }
}
