/// <summary>
/// Forwards zero, a code with text, or text alone to the matching CodedItem base constructor.
/// </summary>
class DefaultItem : CodedItem
{
    public DefaultItem() : base(0)
    {
    }

    public DefaultItem(int code, string text) : base(code, text)
    {
    }

    public DefaultItem(string text) : base(text)
    {
    }
}
