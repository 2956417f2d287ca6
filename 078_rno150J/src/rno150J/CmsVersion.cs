/*
 * A peF subtype with no members of its own, used for version fields.
 */
namespace rno150J {
    internal sealed class CmsVersion : peF {
    public CmsVersion() {
    }

    }
}
