using rxo220u;

namespace rxo220u {
  internal class RowColumnChange {
    private int second;
    private int third;
    private int fourth;
    private int first;

    public RowColumnChange (int first, int second, int third, int fourth) {
      this.first = first;
      this.second = second;
      this.third = third;
      this.fourth = fourth;
    }

    public int l () {
      return second;
    }

    public int q () {
      return third;
    }

    public int f () {
      return fourth;
    }

    public int R () {
      return first;
    }
  }
}
