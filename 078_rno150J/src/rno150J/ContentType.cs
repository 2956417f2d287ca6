/*
 * A peT subtype with no members of its own, holding content type identifiers.
 */
namespace rno150J {
    internal sealed class ContentType : peT {
    public ContentType() {
    }

    }
}
