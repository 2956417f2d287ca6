using System.Text;

namespace QueryEngine
{
  /// <summary>
  /// Growable text buffer: k() is its length, B(i) the character at i, NV appends and f sets the
  /// length (f(0) empties it).
  /// </summary>
  internal class TextBuilder
  {
    private readonly StringBuilder text = new StringBuilder();

    public int k()
    {
      return text.Length;
    }

    public char B(int index)
    {
      return text[index];
    }

    public TextBuilder NV(string value)
    {
      text.Append(value);
      return this;
    }

    public TextBuilder NV(char value)
    {
      text.Append(value);
      return this;
    }

    public void f(int length)
    {
      text.Length = length;
    }

    public override string ToString()
    {
      return text.ToString();
    }
  }
}
