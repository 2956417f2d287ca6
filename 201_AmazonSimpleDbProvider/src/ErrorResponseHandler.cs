/*
 * Tracks whether parsing is inside an Error element and, within it, inside a Code or Message
 * element, so that text passed to AddText goes into the code or message buffer. StartElement
 * raises the flags and EndElement lowers the Code and Message flags. inError is never cleared in
 * this class.
 */
namespace AmazonSimpleDbProvider
{
internal sealed class ErrorResponseHandler : XmlResponseReader
{
  private bool inError = false;
  private bool inCode = false;
  private bool inMessage = false;
  private StringBuffer code = new StringBuffer();
  private StringBuffer message = new StringBuffer();

  public ErrorResponseHandler(object owner) : base(null, owner)
  {pp();
  }

    public override void AddText(string text)
  {
    // Text outside an Error element is dropped. Inside it, Code text is kept first, Message text
    // next, and any other text is ignored.
    if (this.inError)
    {
      if (this.inCode)
        code.b(text);
      else if (this.inMessage)
        message.b(text);
    }
  }

  public override void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
  {
    if (this.inError)
    {
      if (this.V(localName, "Code") == 0)
        inCode = false;
      else if (this.V(localName, "Message") == 0)
        inMessage = false;
    }
  }

  public override void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
  {
    if (this.V(localName, "Error") == 0)
      inError = true;
    else if (this.inError)
    {
      if (this.V(localName, "Code") == 0)
        inCode = true;
      else if (this.V(localName, "Message") == 0)
        inMessage = true;
    }
  }
}

}
