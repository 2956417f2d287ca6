/*
 * A peU subtype with no members of its own, built for plain data content.
 */
namespace rno150J {
    internal sealed class Data : peU {
    public Data() {
    }

    }
}
