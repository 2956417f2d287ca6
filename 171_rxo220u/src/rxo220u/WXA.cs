using rxo220u;

namespace rxo220u {
  internal class WXA {
    private int second;
    private int third;
    private int fourth;
    private int first;

    public WXA (int first, int second, int third, int fourth) {
      this.first = first;
      this.second = second;
      this.third = third;
      this.fourth = fourth;
    }

    public int l () {
      int result = second;

      return result;
    }

    public int q () {
      int result = third;

      return result;
    }

    public int f () {
      int result = fourth;

      return result;
    }

    public int R () {
      int result = first;

      return result;
    }
  }
}
