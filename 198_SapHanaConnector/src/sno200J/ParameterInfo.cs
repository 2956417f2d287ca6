/*
 * Holds one parameter's description as public fields, filled by ParameterMetadataPart.ls and read
 * by ParametersPart.
 */
namespace sno200J
{
    internal sealed class ParameterInfo
    {
        public int mode;

        public int dataType;

        public int ioType;

        public string name;

        public int length;

        public int fraction;
    }
}
