/*
 * Holds a count, a text value and the sixteen uppercase hexadecimal digits in value order, so
 * HexDigits[n] is the digit for n from 0 to 15; the constructor zeroes count and clears text.
 */
namespace App.Keyed {
  internal class HexHelper
  {
    private int count;
    private string text;
    private static char[] HexDigits = new char[]
        {
            '0',
            '1',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9',
            'A',
            'B',
            'C',
            'D',
            'E',
            'F'
        };
    private static object SyncRoot = new object();

    public HexHelper()
    {
      this.count = 0;
      this.text = null;
    }
  }
}
