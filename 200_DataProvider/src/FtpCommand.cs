/*
 * Pairs a verb with a text string that can be built up word by word; IsEnabled returns the verb,
 * and VerbMatches compares a name with it through StringHelper.sj.
 */
using System;

namespace DataProvider
{
  internal sealed class FtpCommand : BaseComponent
  {

    public FtpCommand() : this("", "")
    {
    }

    public FtpCommand(String verb, String text)
    {
      this.verb = verb;
      this.text = text;
    }

    public String IsEnabled()
    {
      return this.verb;
    }

    public void SetText(String value)
    {
      this.text = value;
    }

    public String GetText()
    {
      return this.text;
    }

    /// <summary>
    /// A space is added only between words: appending "a.txt" to "" gives "a.txt", and appending it
    /// to "x" gives "x a.txt".
    /// </summary>
    public void AppendText(String word)
    {
      if ((this.text.Length > 0))
      {
        this.text += " ";
      }

      this.text += word;
    }

    /// <summary>
    /// Works like AppendText, except that the separating space is added only when addSpace is true.
    /// </summary>
    public void AppendWord(String word, bool addSpace)
    {
      if ((this.text.Length > 0 && addSpace))
      {
        this.text += " ";
      }

      this.text += word;
    }

    public bool VerbMatches(String name)
    {
      return StringHelper.sj(name, this.verb);
    }

    private String verb = "";
    private String text = "";
  }
}
