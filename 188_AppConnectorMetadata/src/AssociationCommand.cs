/*
 * Runs an association lookup. It takes the key type from the source table's first column for which
 * xA() is true, formats the context's "fromid" into a source entity URL and stores the OData
 * version, source id and navigation property in cvb. It then hands cvb to a ResultCommand through
 * context.CR, with this object as callback. Execute runs r(context) before ExecuteAssociation,
 * which reads cva, cvb, cvc and cve; OnResultReceived forwards to cva.Ga.
 */
using System;


namespace App.Connector.Metadata {
internal class AssociationCommand : FeedBase, IOperation, IFeedCallback {
    
    /// <summary>
    /// Passed to FeedBase.g when the source URL is built; it starts false and nothing here sets it.
    /// </summary>
    protected internal bool IsFirstPage = false;
    
    public string GetDefaultString() {                                                         
        string result = "";
        return result;
    }

    public void Execute(ConnectionContext context) {                                                

        r(context);
        ExecuteAssociation(context);
    }

    public void ExecuteAssociation(ConnectionContext context) {                                                

        string fromTable = cva.RM("fromtable");

        ResultColumn[] columns = ConnectionValidator.i((ConnectionProperties)cve, fromTable);
        String keyType = "";

        // Only the first column for which xA() is true supplies the key type; if none matches,
        // keyType stays empty and is still passed to QueryBuilder.g.
        for (int index = 0; index < columns.Length; index++) {
            if (columns[index].xA()) {
                keyType = columns[index].Va("other:internaldatatype");
                break;
            }
        }

        if (StringHelper.Ov(cvc)) {
            cvc = cvb.oK("url");
        }

        string sourceUrl = FeedBase.g(cvc, fromTable, context, IsFirstPage);

        // The convertdatetimetogmt value is used when it is true; otherwise the ConvertToGMT value
        // decides, and both default to false.
        bool convertToGmt = cve.xM("convertdatetimetogmt", false) ? cve.xM("convertdatetimetogmt", false) : cve.xM("ConvertToGMT", false);

        double version = E();

        // The comma is replaced with a dot so that a culture which prints 4.0 as 4,0 still stores
        // 4.0.
        cvb.aI("odataversion", E().ToString().Replace(',', '.'));
        // The formatted key goes in parentheses followed by a slash, giving sourceUrl(key)/.
        cvb.aI("sourceid", sourceUrl + "(" + QueryBuilder.g(keyType, context.RM("fromid"), version, "", convertToGmt, r(), g(), p(), "", true) + ")/");

        cvb.aI("destinationentityset", context.RM("navigationproperty"));
            
        context.CR(new ResultCommand(), cvb, this);
    }
    
    public void OnResultReceived(AuthParameters parameters) {                                   
        cva.Ga();
    }
}
}
