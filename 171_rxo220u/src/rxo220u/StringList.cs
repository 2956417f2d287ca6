/*
 * List of strings kept in a cup and read back with forgiving lookups. Out-of-range indexes and
 * null entries read as an empty string, and entries that do not parse read as 0 in GetInt.
 */
namespace rxo220u {
     class StringList {
    public string GetString(int index) {
      string result;
      bool test = index >= 0 && index < items.O();
      if (!test) {
        result = "";
      } else {
        test = !(items.R(index) == null);
        if (!test) {
          result = "";
        } else {
          result = items.R(index).ToString();
        }
      }
      return result;
    }
    public int Add(string value) {
      items.K(value);
      // Add, SetSize and Insert always return 0, whatever items did.
      int result = 0;
      return result;
    }
    public int SetSize(int size) {
      items.V(size);
      int result = 0;
      return result;
    }
    public int Insert(int index, string value) {
      items.f(value, index);
      int result = 0;
      return result;
    }
    public int Count() {
      int result = items.O();
      return result;
    }
    public void Clear() {
      items.V(0);
    }
    public int GetInt(int index) {
      int value = 0;
      try {
        // An out-of-range index yields "" here, which int.Parse rejects, so it also gives 0.
        value = int.Parse(GetString(index));
      } catch (System.Exception) {
        return 0;
      }
      return value;
    }
    cup items = new cup();
}
}
