/*
 * A view whose ToString renders it through TextRenderer, passing its Index.
 */
namespace SharePointConnector 
{
  internal class NumberedView : ViewBase
  {
    /// <summary>
    /// Defaults to 1; read on every ToString call.
    /// </summary>
    internal int Index = 1;

    internal NumberedView()
    {
    }

    public override string ToString()
    {
      TextRenderer renderer = new TextRenderer(this, this.Index);
      string text = renderer.ToString();
      return text;
    }
  }
}
