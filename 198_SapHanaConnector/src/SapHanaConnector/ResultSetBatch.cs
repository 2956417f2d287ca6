/*
 * Kind-42 part holding one group of id/type/value arguments. ReadBody reads ArgumentCount of them
 * into a new group and skips the padding. WriteBody writes the arguments of group 0, which must
 * first be filled through AddArgument.
 */
namespace SapHanaConnector {
    internal sealed class ResultSetBatch : MessagePart {
        public ResultSetBatch(ValueReader input) : base(42, input) {
        }
        public ResultSetBatch(PacketBuffer stream) : base(42, stream) {
        }
        public override void WriteBody() {
            MessagePart.ArgumentGroup group = groups.qP(0);
            ArgumentCount = group.Arguments.PA();
            for (int i = 0; i < ArgumentCount; i++) {
                MessagePart.Argument argument = group.Arguments.qP(i);
                WriteArgument(argument);
            }
        }
        public override void ReadBody() {
            MessagePart.ArgumentGroup group = new MessagePart.ArgumentGroup();
            groups.Add(group);
            for (int i = 0; i < ArgumentCount; i++) {
                MessagePart.Argument argument = ReadArgument();
                group.Arguments.Add(argument);
            }
            this.SkipPadding();
        }
    }
}
