/*
 * Base class for transactions whose lines are kept in lineHolder. It routes line-scoped field
 * reads and writes by collection name to the list that GetLineItems returns, which is null unless
 * a subclass overrides it. It also serves the ExpenseLineAggregate option from lineHolder entries
 * and passes all other options to its base.
 */
namespace QuickBooksAdapter
{
    /// <summary>
    /// This is the base class for transactions that hold line items.
    /// </summary>
    internal abstract class LineItemContainer : TransactionRecord
    {
        protected internal ListField lineHolder;

        public ReferenceField Reference;
        
        /// <summary>
        /// Gets the lines inside this transaction
        /// </summary>
        public ItemList GetLines()
        {
            ItemList lines = lineHolder.GetLines();
            return lines;
        }

        /// <summary>
        /// Unless a subclass overrides this, the two field routers below throw 303 for every line
        /// collection name.
        /// </summary>
        public virtual ItemList GetLineItems()
        {
            ItemList lines = null;
            return lines;
        }

        public LineItemContainer(object owner)
            : base(owner)
        {
        }
        
        protected internal override void OnAfterParse(QbXmlParser parser)
        {
            base.OnAfterParse(parser);
        }
        
        internal override string ThrowUnknownFieldValue(string collection, string field, int index)
        {
            // The line field's name joins the accepted collection names only when
            // GetSecondLineIndex is not -1; otherwise the empty string is compared.
            string lineFieldName = GetSecondLineIndex() == -1 ? "" : Fields[GetSecondLineIndex()].mm();
            // LineItem, LineItems, Items, Item or the line field's name select
            // GetLineItems().q(index), cast to LineItemBase. Any other name throws 401 with
            // collection.field[index] in the message, for example "Lines.Amount[2]".
            if (StringUtil.xb(collection, "LineItem") || StringUtil.xb(collection, "LineItems") || StringUtil.xb(collection, "Items") || StringUtil.xb(collection, "Item") || StringUtil.xb(collection, lineFieldName))
            {
                if (this.GetLineItems() == null)
                {
                    throw new RequestException(303, "No LineItems collection present.");
                }
                return ((LineItemBase)this.GetLineItems().q(index)).t(field);
            }
            throw new RequestException(401, "The field does not exist: " + collection + "." + field + "[" + index + "]");
        }
        
        internal override void ThrowUnknownFieldRef(string collection, string field, string value, int index)
        {
            string lineFieldName = GetSecondLineIndex() == -1 ? "" : Fields[GetSecondLineIndex()].mm();
            // The setter counterpart matches names and throws errors exactly as the reader above
            // does, but passes the value to g on the selected line.
            if (StringUtil.xb(collection, "LineItem") || StringUtil.xb(collection, "LineItems") || StringUtil.xb(collection, "Items") || StringUtil.xb(collection, "Item") || StringUtil.xb(collection, lineFieldName))
            {
                if (this.GetLineItems() == null)
                {
                    throw new RequestException(303, "No LineItems collection present.");
                }
                ((LineItemBase)this.GetLineItems().q(index)).g(field, value);
                return;
            }
            throw new RequestException(401, "The field does not exist: " + collection + "." + field + "[" + index + "]");
        }
        
        protected internal override string ReadSpecialField(ConnectionOptions options)
        {
            if (!options.i("ExpenseLineAggregate"))
            {
                return base.ReadSpecialField(options);
            }
            int index = options.c();
            ExpenseLine line = lineHolder.GetEntry(index);
            if (line == null)
            {
                // A missing entry yields an empty string on both paths, so nothing is written.
                return "";
            }
            if (options.m())
            {
                // When options.m() is true, the aggregate's l(this) is returned; otherwise A
                // receives options.d() and an empty string is returned.
                return ((LineAggregate)line).l(this);
            }
            ((LineAggregate)line).A(options.d());
            return "";
        }
    }
}
