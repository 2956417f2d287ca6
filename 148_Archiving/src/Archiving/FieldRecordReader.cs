/*
 * Reads a code-list document into the shared SchemaDefinition. Each Field element starts a new
 * list of the Code values taken from its Value children. When the Field closes, the list is stored
 * under the field's Name and the working state is cleared.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace Archiving{
	internal sealed class FieldRecordReader:FeedParser{
private SchemaDefinition schema;


private ObjectList codes=null;

private string fieldName=null;

public FieldRecordReader(SchemaDefinition a):base(null,new Object()){
this.schema=a;
}

/// <summary>
/// Clears any list left over from an earlier call, so each parse starts with no pending field.
/// </summary>
public void ParseFieldRecord(string y){
fieldName=null;
this.codes=null;
dii();
Ys(false);
TM(y);
}

public override void HandleStartElement(string ns, string ename, string qname, bool isEP)
        {
            if (ByteConverter.av(ename, "Field"))
            {
                codes = new ObjectList();
                fieldName = TK("Name");
            }
            else if (ByteConverter.av(ename, "Value"))
            {
                this.codes.Add(TK("Code"));
            }
        }

        public override void HandleEndElement(string ns, string ename, string qname, bool isEP)
        {
            if (ByteConverter.av(qname, "Field"))
            {
                this.schema.AddFieldGroup(fieldName,this.codes);
                fieldName = null;
                this.codes = null;
            }
        }
    }
}
