/*
 * Builds one FieldPathNode per entry of the request's c.RW() list, in list order, and stores each
 * entry's position i in node.index.
 */
namespace ApiScript.Translation
{
    internal sealed class DocumentColumnMap
    {
        public readonly FieldPathNode[] Columns;

        private DocumentColumnMap(FieldPathNode[] c)
        {
            Columns = c;
        }

        public static DocumentColumnMap Create(FindRequest c, ConnectionSettings d)
        {
            var columns = new FieldPathNode[c.RW().j()];
            for (var i = 0; i < columns.Length; i++)
            {
                Document document = c.RW().c(i);
                FieldPathNode node = null;
                // A GroupExpression whose K() matches DOCUMENT becomes a single leaf named $ROOT
                // under the n() key. Every other entry is parsed from its K() and n() pair, with
                // "," and the first PeriodsSeparator character as separators.
                if ((document is GroupExpression) && StringHelper.SY("DOCUMENT", document.K()))
                {
                    node = new FieldPathNode();
                    node.name = "$ROOT";
                    node.index = i;
                    node.isLeaf = true;
                    node.outputKey = document.n();
                }
                else
                {
                    node = FieldPathNode.ParseNodes(new string[]
                    {
                        document.K()
                    }, new string[]
                    {
                        document.n()
                    }, ",", d.PeriodsSeparator[0]);
                    node.index = i;
                }
                columns[i] = node;
            }
            return new DocumentColumnMap(columns);
        }
    }
}
