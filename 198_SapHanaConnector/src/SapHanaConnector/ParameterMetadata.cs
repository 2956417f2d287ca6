/*
 * Reads a kind-15 part in which each of the ArgumentCount entries becomes its own group of counted
 * arguments, then skips the alignment padding. Writing adds no body.
 */
namespace SapHanaConnector {
    internal sealed class ParameterMetadata : MessagePart {
        public ParameterMetadata(ValueReader input) : base(15, input) {
        }
        public override void WriteBody() {
        }
        public override void ReadBody() {
            for (int i = 0; i < ArgumentCount; i++) {
                MessagePart.ArgumentGroup group = new MessagePart.ArgumentGroup();
                groups.Add(group);
                int count = ReadHelpers.ReadSmallInt(Input);
                for (int j = 0; j < count; j++) {
                    MessagePart.Argument argument = ReadArgument();
                    group.Arguments.Add(argument);
                }
            }
            this.SkipPadding();
        }
    }
}
