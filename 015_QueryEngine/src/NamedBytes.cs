/*
 * Holds a name, a byte array and a flag. Clone is a memberwise copy, so a clone refers to the same
 * array as the original until SetData on either one replaces that field.
 */
namespace QueryEngine
{
    internal sealed class NamedBytes : CloneableBase
    {
        private string name = "";
        private byte[] data = new byte[0];
        private bool flagged = false;

        public NamedBytes(string name, byte[] data, bool flagged)
        {
            this.name = name;
            this.data = data;
            this.flagged = flagged;
        }

        public string GetName()
        {
            return name;
        }

        public byte[] GetData()
        {
            return data;
        }

        public bool IsFlagged()
        {
            return flagged;
        }

        public void SetData(byte[] value)
        {
            data = ByteConverter.CopyOf(value);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
