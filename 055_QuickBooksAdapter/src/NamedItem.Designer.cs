using QuickBooksAdapter;
namespace QuickBooksAdapter
{
    internal sealed class NamedItem : AccountingException { public NamedItem(int code, string message) : base(code, message) {} }
}
