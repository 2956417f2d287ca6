/*
 * Finds the column for a key by position: the key's index in keys picks the same index in columns,
 * and an absent key gives null; prepareStatement is not used.
 */
namespace jwo230I
{
  sealed internal class ETS : cb
  {
    
    // Fields

    private Ezf[] columns;
    private ERx<ERN> keys;

    // Constructors

    public ETS(ERx<ERN> keys, Ezf[] columns)
    {
      this.keys = keys;
      this.columns = columns;
    }

    // Methods

    public override Ezf qP(ENq prepareStatement, ERN key)
    {
      int index = keys.IndexOf(key);
      Ezf column;
      if (index > -1)
      {
        column = columns[index];
      }
      else
      {
        column = null;
      }
      return column;
    }
  }
}
