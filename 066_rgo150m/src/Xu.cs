namespace rgo150m {
  internal class Xu : XY {
    public Xu(object owner,
              object context)
        : base(owner, context) {
    }
  }

}
