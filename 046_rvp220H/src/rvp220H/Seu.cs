namespace rvp220H {
  internal sealed class Seu : Set {
    private long storedValue;

    /**
		 * Create with arguments.
		 */
    public Seu(Seo store, int offset) : base(store, offset) {

    }

    /**
		 * Create without arguments.
		 */
    public Seu() {

    }
    
    /**
		 * Get the value, stored locally or 8 bytes past the current position.
		 */
    public long F() {
      // With no backing block, the value lives only in this object.
      if (dak == null) {
        return storedValue;
      }
      return dak.n(dal + 8);
    }
    
    /**
		 * Set the value, stored locally or 8 bytes past the current position.
		 */
    public void S(long value) {
      if (dak == null) {
        storedValue = value;
      } else {
        dak.o(dal + 8, value);
      }
    }

    public static Seg J(Seu source) {
      // The stream starts at the entry's position, not at the value 8 bytes past it.
      Seg outputStream = new Seg(source.dak, source.dal);
      return outputStream;
    }

    /**
		 * Skip entries of 12 bytes and return the new position.
		 */
    public int H(int count) {
      // Position moves first, so the new one is returned; position 4 with count 3 gives 40, and a
      // negative count moves back.
      dal += count * 12;
      int startIndex = dal;
      return startIndex;
    }
  }
}
