/*
 * Interns character ranges of a SqlBuilder, so equal ranges return the same string instance.
 * InternRange hashes the range with one of three functions chosen by hashKind. It then walks that
 * bucket's chain, comparing stored hash and characters, and builds and stores a new string only
 * when nothing matches. The table is an array of singly linked StringNode chains whose length is
 * always a power of two, and Add doubles it when the count reaches the mask.
 */
namespace DataProvider
{
  internal class StringPool
  {
    private StringNode[] buckets;
    private int count;
    /// <summary>
    /// Always one less than a power of two (31, 63, 127, ...), so hash &amp; mask is a valid bucket
    /// index even for a negative hash.
    /// </summary>
    private int mask;
    private int seed;
    private int hashKind;
    /// <summary>
    /// Zero compares ranges from the first character; any other value compares from the last.
    /// </summary>
    private int compareFromEnd;

    public StringPool() : this(0, 0)
    {
    }

    public StringPool(int kind, int compareOrder)
    {
      hashKind = kind;
      compareFromEnd = compareOrder;
      mask = 31;
      buckets = new StringNode[mask + 1];
      // Each instance gets its own seed from Clock.r(), so the same range can hash differently in
      // two pools.
      seed = (int)Clock.r();
    }

    public string Intern(SqlBuilder builder)
    {
      string result = InternRange(builder, 0, builder.I());
      return result;
    }

    public string InternFrom(SqlBuilder builder, int start)
    {
      string result = InternRange(builder, start, builder.I() - start);
      return result;
    }

    public string InternRange(SqlBuilder builder, int start, int length)
    {
      int hash;
      StringNode node;
      string text, result;
      // An empty range returns "" without touching the table.
      bool flag = !(length == 0);
      if (!flag)
      {
        result = "";
      }
      else 
      {
        hash = 0;
        switch (hashKind)
        {
          case 0:
            hash = HashForward(builder, start, length);
            break;
          case 1:
            hash = HashFromEnd(builder, start, length);
            break;
          case 2:
            hash = HashSampled(builder, start, length);
            break;
          default:
            // Only kinds 0, 1 and 2 are handled. Any other kind throws on the first nonempty
            // intern, not in the constructor.
            throw new System.ArgumentException("hashKind");
        }

        node = buckets[hash & mask];
        while (node != null)
        {
          // The cheap hash comparison runs first, and Matches checks characters only when the
          // hashes are equal.
          flag = node.hash != hash || !Matches(node.text, builder, start, length);
          if (!flag)
          {
            return node.text;
          }

          node = node.next;
        }

        text = StringSlicer.j(builder, start, start + length);
        result = Add(text, builder, hash);
      }

      return result;
    }

    private int HashForward(SqlBuilder builder, int start, int length)
    {
      // Mixes every value from builder.A over the range into a shift-add hash seeded with seed
      // plus length. Three subtracting shifts then fold the high bits down.
      int hash = seed + length;
      hash += builder.A(start) ^ hash << 7;
      int index = start + 1;
      while (index < start + length)
      {
        hash += builder.A(index) ^ (hash << 7);
        index++;
      }

      hash -= (hash >> 17);
      hash -= (hash >> 11);
      hash -= (hash >> 5);
      int result = hash;
      return result;
    }

    private int HashFromEnd(SqlBuilder builder, int start, int length)
    {
      int hash = seed + length;
      // Only the second half is hashed, from the end backwards: indexes 4, 3 and 2 for length 5,
      // and just index 0 for length 1.
      int index = length - 1;
      while (index >= length / 2)
      {
        hash += builder.A(start + index) ^ (hash << 7);
        index--;
      }

      hash -= (hash >> 17);
      hash -= (hash >> 11);
      hash -= (hash >> 5);
      int result = hash;
      return result;
    }

    private int HashSampled(SqlBuilder builder, int start, int length)
    {
      // Samples only the first, middle and last positions plus the length, so ranges that share
      // those collide and are told apart by Matches. For length 1, all three samples are the same
      // position.
      int hash = seed;
      hash = (31 * hash * builder.A(start).GetHashCode());
      hash = (31 * hash * builder.A(start + length / 2).GetHashCode());
      hash = (31 * hash * builder.A(start + length - 1).GetHashCode());
      hash = (31 * hash * length);

      int result = hash;
      return result;
    }

    private string Add(string text, SqlBuilder builder, int hash)
    {
      int bucket = hash & mask;
      StringNode node = new StringNode(text, hash, buckets[bucket]);
      buckets[bucket] = node;
      string result;
      int previousCount;
      // Growth happens when the count before this add equals mask, so the 32nd string in 32
      // buckets doubles the table to 64.
      count = (previousCount = count) + 1;
      bool flag = !(previousCount == mask);
      if (!flag)
      {
        Grow();
      }

      result = text;
      return result;
    }

    private void Grow()
    {
      // Nodes keep their stored hash, so they are relinked into the newMask buckets without
      // rehashing. Their order within a bucket may reverse.
      int newMask = (mask << 1) + 1;
      StringNode[] newBuckets = new StringNode[newMask + 1];
      StringNode[] oldBuckets = buckets;
      StringNode node, following;
      int bucketIndex = 0, bucketCount = oldBuckets.Length;
      while (bucketIndex < bucketCount)
      {
        node = oldBuckets[bucketIndex];
        while (node != null)
        {
          int target = node.hash & newMask;
          following = node.next;
          node.next = newBuckets[target];
          newBuckets[target] = node;
          node = following;
        }

        bucketIndex++;
      }

      buckets = newBuckets;
      mask = newMask;
    }

    private bool Matches(string candidate, SqlBuilder builder, int start, int length)
    {
      int index;
      // A length mismatch rejects the candidate before any character is compared.
      bool flag = (candidate.Length == length);
      if (!flag)
      {
        return false;
      }

      flag = !(compareFromEnd == 0);
      if (!flag)
      {
        index = 0;
        while (index < candidate.Length)
        {
          flag = builder.A(start + index) == candidate[index];
          if (!flag)
          {
            return false;
          }

          index++;
        }
      }
      else 
      {
        index = length - 1;
        while (index >= 0)
        {
          flag = builder.A(start + index) == candidate[index];
          if (!flag)
          {
            return false;
          }

          index--;
        }
      }

      return true;
    }

    internal sealed class StringNode
    {
      public string text;
      public int hash;
      public StringNode next;

      public StringNode(string nodeText, int nodeHash, StringNode nextNode){
        text = nodeText;
        hash = nodeHash;
        next = nextNode;
      }
    }
  }
}
