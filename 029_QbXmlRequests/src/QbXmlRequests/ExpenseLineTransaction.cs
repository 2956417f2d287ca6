/*
 * Base for transactions that carry expense lines. It keeps the expense line list and routes
 * indexed line access by group name. GetLineFieldValue and SetLineField accept the group names
 * LineItem, LineItems, Items and Item, plus the request name of the field at LineGroupIndex, all
 * compared without regard to case. They then act on the element at the given index of
 * GetLineItems, which subclasses override. Any other group raises error 401. ResolveQueryValue
 * handles the ExpenseLineAggregate key by index and passes every other key to TransactionBase2.
 */
namespace QbXmlRequests{
internal abstract class ExpenseLineTransaction : TransactionBase2 {
    /// <summary>
    /// Created by ItemLineTransaction.InitializeFields. GetExpenseLines and ResolveQueryValue use
    /// it directly.
    /// </summary>
    protected internal PriceLevelRetList ExpenseLines;
    public ReferenceField AccountRef;

    public ExpenseLineTransaction ( object owner ) : base ( owner ) {
        
    }

    /// <summary>
    /// Only defers to the base implementation; expense lines get no separate reading here.
    /// </summary>
    protected internal override void PropagateRequest ( XmlMessageParser parser ) {
        base.PropagateRequest ( parser );
    }

    public ObjectList GetExpenseLines (  ) {
        ObjectList lines = this.ExpenseLines.GetItems ();
        return lines;
    }

    /// <summary>
    /// Returns null at this level, so line access through the two methods below throws error 303
    /// unless a subclass overrides this.
    /// </summary>
    public virtual ObjectList GetLineItems (  ) {
        ObjectList lines = null;
        return lines;
    }

    internal override string GetLineFieldValue ( string group, string field, int index ) {
        // When there is no line group, LineGroupIndex returns -1 and the comparison name becomes
        // an empty string.
        string groupName = LineGroupIndex () == -1 ? "": Fields[ LineGroupIndex () ].GetRequestName ();
        string result;
        bool isLineGroup = StringUtil.EqualsIgnoreCase ( group, "LineItem" ) || StringUtil.EqualsIgnoreCase ( group, "LineItems" ) ||
                  StringUtil.EqualsIgnoreCase ( group, "Items" ) || StringUtil.EqualsIgnoreCase ( group, "Item" ) ||
                  StringUtil.EqualsIgnoreCase ( group, groupName );
        if ( isLineGroup ) {
            isLineGroup = this.GetLineItems () == null;
            if ( isLineGroup ) {
                throw new QbRequestException ( 303, "No LineItems collection present." );
            }
            // The element is cast to FieldGroup, and the result comes from its SetExtraVersion
            // call with the field name.
            result = ( (FieldGroup)this.GetLineItems ().ItemAt ( index ) ).SetExtraVersion ( field );
        } else {
            // Builds the message from seven parts. For example, group "Foo", field "Bar" and index
            // 2 give "The field does not exist: Foo.Bar[2]".
            int code = 401;
            object[] parts = new object[7];
            parts[0] = "The field does not exist: ";
            parts[1] = group;
            parts[2] = ".";
            parts[3] = field;
            parts[4] = "[";
            parts[5] = index;
            parts[6] = "]";
            throw new QbRequestException ( code, string.Concat ( parts ) );
        }
        return result;
    }

    internal override void SetLineField ( string group, string field, string value, int index ) {
        string groupName = LineGroupIndex () == -1 ? "": Fields[ LineGroupIndex () ].GetRequestName ();
        bool isLineGroup = StringUtil.EqualsIgnoreCase ( group, "LineItem" ) || StringUtil.EqualsIgnoreCase ( group, "LineItems" ) ||
                  StringUtil.EqualsIgnoreCase ( group, "Items" ) || StringUtil.EqualsIgnoreCase ( group, "Item" ) ||
                  StringUtil.EqualsIgnoreCase ( group, groupName );
        if ( isLineGroup ) {
            isLineGroup = this.GetLineItems () == null;
            if ( isLineGroup ) {
                throw new QbRequestException ( 303, "No LineItems collection present." );
            }
            ( ( FieldGroup ) this.GetLineItems ().ItemAt ( index ) ).SetValueByName ( field, value );
        } else {
            int code = 401;
            object[] parts = new object[7];
            parts[0] = "The field does not exist: ";
            parts[1] = group;
            parts[2] = ".";
            parts[3] = field;
            parts[4] = "[";
            parts[5] = index;
            parts[6] = "]";
            throw new QbRequestException ( code, string.Concat ( parts ) );
        }
    }

    protected internal override string ResolveQueryValue ( ConfigReader request ) {
        int index;
        ExpenseLine line;
        string result;
        bool matched = request.Matches ( "ExpenseLineAggregate" );
        if ( matched ) {
            index = request.GetIndex ();
            line = this.ExpenseLines.GetLine ( index );
            // When no line exists at the index, a get returns an empty string and a set is dropped
            // without an error.
            matched = line == null;
            if ( matched ) {
                result = "";
            } else {
                matched = request.IsGet ();
                if ( matched ) {
                    // A get reads through GetValueWithSession and passes this transaction. A set
                    // goes through SetValueText.
                    result = ( (ValueField)line ).GetValueWithSession ( this );
                } else {
                    ( (ValueField)line ).SetValueText ( request.GetValue () );
                    result = "";
                }
            }
        } else {
            result = base.ResolveQueryValue ( request );
        }
        return result;
    }  

}

}
