using System.Collections;

namespace DataProvider {

  /// <summary>
  /// Represents a key comparer for hash tables.
  /// </summary>
  internal sealed class PriorityComparer : DescriptorList<string> {

    /// <summary>
    /// The hash table of elements.
    /// </summary>
    private Hashtable hashTable = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="PriorityComparer"/> class.
    /// </summary>
    /// <param name="map">The map.</param>
    public PriorityComparer(Hashtable map) : base(new string[0]) {
      IEnumerator itr = map.Keys.GetEnumerator();
      while (itr.MoveNext()) {
        object val = itr.Current;
        this.p.Add((string) val);
      }

      this.hashTable = map;
    }

    /// <summary>
    /// Compares two keys by their values in the hash table.
    /// </summary>
    /// <param name="left">The left key of the compare action.</param>
    /// <param name="right">The right key of the compare action.</param>
    /// <returns>
    /// less than 0 (-1) if the left is less than the right
    /// greater than 0 (1) if the left is greater than the right
    /// 0 if the left is equal to the right
    /// </returns>
    public override int DO(string left, string right) {
      // Both keys must be in the table with int values, or the cast throws; priorities sort
      // ascending.
      int val1 = (int) this.hashTable[left];
      int val2 = (int) this.hashTable[right];

      if (val1 > val2) {
        return 1;
      } else if (val1 < val2) {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Gets the key of an element; no key is used.
    /// </summary>
    /// <param name="value">The value of the element.</param>
    /// <returns>Always null.</returns>
    protected internal override string wS(string value) {
      // Returns null for every element, so no element carries a key.
      string result = null;
      return result;
    }
  }
}
