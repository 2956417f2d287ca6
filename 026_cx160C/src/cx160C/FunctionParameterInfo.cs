/*
 * Holds one function import parameter; MaxLength, Precision, Scale and Srid stay -1 unless the
 * matching attribute is present.
 */
namespace cx160C {
    internal sealed class FunctionParameterInfo {
        public string Name = "";

        public string Mode = "";

        public bool Nullable = false;

        public int MaxLength = -1;

        public int Precision = -1;

        public int Scale = -1;

        public int Srid = -1;
    }
}
