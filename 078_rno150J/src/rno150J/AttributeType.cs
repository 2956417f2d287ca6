/*
 * A peT subtype with no members of its own, used for attribute types.
 */
namespace rno150J {
    internal sealed class AttributeType : peT {
    public AttributeType() {
    }

    }
}
