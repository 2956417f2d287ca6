using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ParameterMetadataPart : VVB
    {
        public ParameterMetadataPart(VVc packet) : base(47, packet)
        {
        }

        public override void lY()
        {
        }

        public override void ls()
        {
            this.parameters = new ParameterInfo[this.w];
            int i = 0;
            while (i < this.w)
            {
                ParameterInfo parameter = new ParameterInfo();
                parameter.mode = ByteReader.ReadByte(I);
                parameter.dataType = ByteReader.ReadByte(I);
                parameter.ioType = ByteReader.ReadByte(I);
                // This byte is read only to move past it; dropping the call would shift every
                // later field.
                ByteReader.ReadByte(I);
                int nameOffset = ByteReader.ReadInt(I);
                // The offset's value is only tested. When it is positive, a length byte and that
                // many name bytes follow inline; when it is 0 or negative, no bytes are consumed
                // and name stays null.
                if (nameOffset > 0)
                {
                    int length = ByteReader.ReadByte(I);
                    byte[] array = I.IV(length);
                    parameter.name = VFl.h(array, 0, length);
                }
                parameter.length = ByteReader.ReadShort(I);
                parameter.fraction = ByteReader.ReadShort(I);
                // This int is discarded but must be read so the next descriptor starts at the
                // right place.
                ByteReader.ReadInt32(I);
                this.parameters[i] = parameter;
                i++;
            }
            R();
        }

        public ParameterInfo[] GetParameters()
        {
            return this.parameters;
        }

        private ParameterInfo[] parameters;
    }
}
