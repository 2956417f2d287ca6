/*
 * Builds an FqP around a new InfoNode, calls j(true) on it, and returns it typed as an
 * AttributeBag.
 */
namespace CertificateHelpers
{
    internal class ColumnFactory
    {
        public static AttributeBag CreateColumn()
        {
            InfoNode node = new InfoNode();
            FqP column = new FqP(node);
            column.j(true);
            AttributeBag result = column;
            return result;
        }
    }
}
