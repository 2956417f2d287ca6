/*
 * Updates a Salesforce row. Iu first offers the salesforceUpdateRow hook, through o when the
 * connection sets usebulkapi and through V otherwise. If neither reports it handled, Iu builds
 * new: attributes on l from the caller's inputs and runs kgg through fW. Each result node reaches
 * jN and is kept in L, which goes to w when V handled the row and to ReportResult otherwise.
 */
using System;
namespace rfo150e {
internal
class kuW : kyT, aT, yf
{
    public
    void Iu(kfZ context)
    {
        d(context);

        kWS service=(kWS)E.OE("language.service");
        kVh connection=service.OC("_connection");
        kVh query=service.OC("_query");
        l.SetAttr("objectname",query.GetAttr("table"));
        bool bulkHandled=false, handled=false;
        bool useBulkApi=kIh.Z(connection.GetAttr("usebulkapi"),false);

        if( useBulkApi )
            bulkHandled = this.o("salesforceUpdateRow",this);
        else
            handled = this.V("salesforceUpdateRow",this);

        if( !bulkHandled && !handled ) {
            kVh input=context.OY();
            kIh.bw(connection,input,false);
            input.SetAttr("query:table",query.GetAttr("table"));
            input.SetAttr("connectionobject",connection.GetAttr("connectionobject"));
            string nullUpdates=query.GetAttr("NullUpdates");
            // Lowercased because column names are compared in lowercase below; a missing
            // NullUpdates becomes empty so Split still works.
            nullUpdates = nullUpdates != null ? nullUpdates.ToLower() : "";
            kVh[] columns = context.YE(new ap(),input);

            for( int index=0; index<columns.Length; index++ ) {
                kVh column = columns[index];
                // Pseudo columns and read-only columns are never written.
                if( kIh.Z(column.GetAttr("IsPseudoColumn"),false) ||
                    kIh.Z(column.GetAttr("IsReadOnly"),false)) {
                        continue;
                    }

                string columnName = column.GetAttr("columnName").ToLower();
                string dataType = column.GetAttr("int_dstype").ToLower();
                // A supplied value wins over NullUpdates, because only columns with no input are
                // checked against the list. For example, NullUpdates 'Phone, Fax' becomes 'phone,
                // fax', and the trimmed entry 'fax' sets new:fax to empty and null:fax to true.
                if( E.Oa(columnName) != null ) {
                    string value = FormatValue(dataType, E.Oa(columnName));
                    l.SetAttr("new:"+columnName, value);
                }
                else if( System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)) ) {
                    l.SetAttr("new:"+columnName, "");
                    l.SetAttr("null:"+columnName, "true");
                }
            }
            l.SetAttr("id", E.Oa("id"));
            l.SetAttr("connectionobject", kyp.V(context));
            context.fW(new kgg(), l, this);
        }
        if( handled ) {
            w(L);
        } else {
            ReportResult(L);
        }
    }

    /// <summary>
    /// Only values typed exactly xsd:date or xsd:datetime are reparsed through kTu.M and rewritten
    /// with q for datetime or M for date. Other types, and values that kIh.ap flags, return
    /// unchanged.
    /// </summary>
    private
    string FormatValue(string dataType, string value)
    {
        string formatted=value;

        if( !kIh.ap(value) && (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime")))
        {
            kTu date = kTu.M(value, false, true);
            if( dataType.EndsWith("xsd:datetime"))
            {
                formatted = date.d(q);
            } else if( dataType.EndsWith("xsd:date"))
            {
                formatted = date.d(M);
            }
        }
        string result=formatted;
        return result;
    }

    public
    string Lu()
    {
        kMk info = new kMk();
        info.sm("<rsb:info                     desc='Updates an entity or set of entities on a given table.'>");
        info.sm("<input name='*'               desc='Inputs may vary for various operations.' />");
        info.sm("<output name='id'             desc='Id of the updated entity.' />");
        info.sm("<output name='*'              desc='Entities may be returned with additional values.' />");
        info.sm("</rsb:info>");
        string result=info.ToString();
        return result;
    }
    
    public
    void jN(kVh item)
    {
        kno node=((kVJ)item).o();
        L.Add(node);
    }
        
    /// <summary>
    /// Publishes id and sf:success from the first result node only and then calls E.OL; with no
    /// results nothing is published.
    /// </summary>
    private
    void ReportResult(klC results) {
        if( results.M() > 0 ) {
            kno node=(kno)results.y(0);
            E.Ya("id",node.B("id"));
            E.Ya("successs",node.B("sf:success"));
            E.OL();
        }
    }
}
}
