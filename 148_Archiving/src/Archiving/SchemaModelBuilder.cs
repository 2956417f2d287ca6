/*
 * Turns a schema file into an EdiTransactionSchema by parsing it into a SchemaDefinition and then
 * walking the root elements recursively. Elements with children become CompositeModelNode loops.
 * Leaf elements become ComplexElementDefinition segments whose fields are built from the
 * referenced definition, one field per repeat. Each field is built as simple or composite, with
 * its sizes, data type and any code list.
 */
using System;
using System.Collections;
using Exception = System.Exception;
using HashTable = System.Collections.Hashtable;
namespace Archiving{
	internal sealed class SchemaModelBuilder:ClaimBase{
/// <summary>
/// Shared by every tag name built through EdiUtility.lW, and kept across BuildSchemaModel calls
/// made on the same instance.
/// </summary>
private HashTable usedNames=new HashTable();

public EdiTransactionSchema BuildSchemaModel(string dir){
SchemaDefinition n=new SchemaDefinition();
SchemaFileParser n2=new SchemaFileParser(n);
n2.ParseSchemaFile(dir);
EdiTransactionSchema n3=new EdiTransactionSchema();
// Nesting level 1 records "EFACT" and level 0 records "X12"; any other level skips that call.
switch(n.GetNestingLevel()){
case 1:
n3.U("EFACT");
break;
case 0:
n3.U("X12");
break;
}
n3.D(n.GetSchemaVersion());
n3.w(n.GetSchemaName());
this.AddChildNodes(n3, n, n.GetRootElements());
return n3;
}

private void AddChildNodes(SchemaNode o, SchemaDefinition o2, ObjectList o3)
        {
            int i = 0;
            for (; i < o3.Count; i++)
            {
                SchemaElement2 n = (SchemaElement2)o3[i];
                if (n.HasChildren())
                {
                    CompositeModelNode n2 = new CompositeModelNode();
                    // A loop's tag uses its display name, which comes from the first leaf under
                    // the loop, followed by "Loop".
                    n2.SetTagName(EdiUtility.lW(this.usedNames, n.GetDisplayName()+"Loop", true));
                    n2.SetMinOccurs(n.GetMinOccurs());
                    n2.SetMaxOccurs(n.GetMaxOccurs());
                    this.AddChildNodes(n2, o2, n.GetChildElements());
                    o.AddChild(n2);
                }else{
                    ComplexElementDefinition n2 = new ComplexElementDefinition();
                    n2.SetMinOccurs(n.GetMinOccurs());
                    n2.SetMaxOccurs(n.GetMaxOccurs());
                    n2.dNE(n.GetDisplayName());
                    n2.SetTagName(EdiUtility.lW(this.usedNames, n.GetLabel(), false));
                    // A segment's contents come from the definition found by its referenced name;
                    // when none is found, the segment is added with no fields and no path label.
                    SchemaElement2 n3 = o2.GetElementByRef(n.GetReferencedName());
                    if (n3 != null)
                    {
                        n2.SetLabel(n3.GetPathName());
                        this.AddFields(n2, o2, n3.GetChildElements());
                    }
                    o.AddChild(n2);
                }
            }
        }

        private void AddFields(ComplexElementDefinition o, SchemaDefinition o2, ObjectList o3)
        {
            int num = 0;
            int i = 0;
            for (; i < o3.Count; i++)
            {
                SchemaElement2 n = ((SchemaElement2)o3[i]);
                SchemaElement2 n2 = n;
                // When EdiUtility.dBJ reports false for the referenced name, sizing, type and code
                // list come from the named definition, but the occurrence limits and repeat count
                // stay those of the child.
                if((EdiUtility.dBJ(n.GetReferencedName())==false)){
                    n2=o2.GetElementByName(n.GetReferencedName());
                }
                SchemaElement n3 = null;
                int j = 0;
                // num counts every field produced for this segment, so positions run on across
                // children: repeat counts of 1 and 3 give positions 1, 2, 3 and 4.
                for (; j < n.GetRepeatCount(); j++)
                {
                    if (n2.HasChildren())
                    {
                        n3 = this.BuildComplexField(n, n2, o2, o.GetNodeName(), (++num));
                    }else{
                        n3 = this.BuildSimpleField(n, n2, o2, o.GetNodeName(), (++num));
                    }
                    n3.dSQ(n2.GetPathName());
                    o.dNJ(n3);
                }
            }
        }


        private ComplexSchemaElement BuildComplexField(SchemaElement2 n3, SchemaElement2 n4, SchemaDefinition n5, string fn, int t2)
        {
            ComplexSchemaElement n = new ComplexSchemaElement();
            // A field that appears once keeps its label; repeated fields are named instead by
            // EdiUtility.uN from the parent's node name and position.
            if (n3.GetRepeatCount()<=1){
                n.dSB(n3.GetLabel());
            }else{
                n.dSB(EdiUtility.uN(fn, t2));
            }
            n.dSS(n3.GetMinOccurs());
            n.dSl(n3.GetMaxOccurs());
            int ln = 0;
            ObjectList n6 = n4.GetChildElements();
            int i = 0;
            for (; i < n6.Count; i++)
            {
                SchemaElement2 n7 = (SchemaElement2)n6[i];
                SchemaElement2 n8 = n7;
                if(EdiUtility.dBJ(n7.GetReferencedName()) == false )
                   n8 = n5.GetElementByName(n7.GetReferencedName());
                int j = 0;
                for (; j < n7.GetRepeatCount(); j++)
                {
                    // Component positions restart at 1 for each composite and run on across the
                    // repeats of its children.
                    ++ln;
                    SimpleSchemaElement n2 = BuildSimpleField(n7, n8, n5, n.K(), ln);
                    n.n(n2);
                }
            }
            return n;
        }

        private SimpleSchemaElement BuildSimpleField(SchemaElement2 n2, SchemaElement2 n5, SchemaDefinition n6, string fn, int t2)
        {
            SimpleSchemaElement n = new SimpleSchemaElement();
            if (n2.GetRepeatCount() <= 1){
                n.dSB(n2.GetLabel());
            }else{
                n.dSB(EdiUtility.uN(fn, t2));
            }
            n.dSS(n2.GetMinOccurs());
            n.dSl(n2.GetMaxOccurs());
            n.I(n5.GetLowerBound());
            n.K(n5.GetDigitCount());
            n.D(this.GetDataType(n5.GetTypeCode()));
            // Code lists are looked up by the definition's name, matching FieldRecordReader
            // storing them under the Field's Name attribute.
            ObjectList n7 = n6.GetFieldGroup(n5.GetName());
            if (n7 != null){
                n.j(n7);
            }
            return n;
        }

        private int GetDataType(string j)
        {
            int ka;
            j = EdiUtility.dBx(j);
            // "string" and any unmatched type name both give 3.
            if (j.Equals("string"))
            {
                ka = 3;
            }else if (j.Equals("decimal"))
            {
                ka = 4;
            }else if (j.Equals("time"))
            {
                ka = 6;
            }else if (j.Equals("date"))
            {
                ka = 5;
            }else{
                ka = 3;
            }
            return ka;
        }
    }
}
