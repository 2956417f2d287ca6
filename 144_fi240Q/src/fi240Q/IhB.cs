/*
 * Stores one link entry: its text, the text before and after the link, the link, an image, a
 * heading, a prefix and a URI, plus a long start index. Clone copies it member-wise.
 */
namespace fi240Q{
/// <summary>
/// Summary description for IhB.
/// </summary>
internal sealed class IhB : Cje
{
  string beforeLink;
  string abstractPrefix;
  string link;
  string text;
  string img;
  string afterLink;
  long startIndex;
  string heading;
  string restURI;

  /// <summary>
  /// The arguments come in a different order from the fields (text first, then startIndex), so
  /// positional callers must follow this signature.
  /// </summary>
  public IhB(string text, long startIndex, string abstractPrefix, string link, string beforeLink, string afterLink, string img, string heading, string restURI)
    : base()
  {
    // Local variable initialization
    this.beforeLink = beforeLink;
    this.abstractPrefix = abstractPrefix;
    this.link = link;
    this.text = text;
    this.img = img;
    this.afterLink = afterLink;
    this.startIndex = startIndex;
    this.heading = heading;
    this.restURI = restURI;
  }

  public IhB()
    : base()
  {
    // Local variable initialization
    this.beforeLink = "";
    this.abstractPrefix = "";
    this.link = "";
    this.text = "";
    this.img = "";
    this.afterLink = "";
    this.startIndex = 0;
    this.heading = "";
    this.restURI = "";
  }

  public override object Clone() { return this.MemberwiseClone(); }
}
}
