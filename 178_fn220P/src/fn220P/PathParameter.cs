/*
 * Serializable parameter in the path, marked required at construction through ww(true).
 */
namespace fn220P
{
    internal class PathParameter : AbstractSerializableParameter<PathParameter>
    {
        public PathParameter()
        {
            this.wf("path");
            this.ww(true);
        }
    }
}
