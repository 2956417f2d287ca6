/*
 * Parses a schema document into a SchemaDefinition by reacting to start and end element events.
 * Meta fields are collected as text and applied when Meta closes. Include elements hand .segment
 * files to a SegmentFileReader and .codelist files to a FieldRecordReader, and both readers share
 * the same SchemaDefinition. Inside a Group named "message" or starting with "message_", Group and
 * Segment elements become a SchemaElement2 tree built on a stack of open groups; a group is
 * attached to its parent, or to the roots, only when it closes, after its children.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ArrayList = System.Collections.ArrayList;
using Exception = System.Exception;
namespace Archiving{
	internal sealed class SchemaFileParser:FeedParser{
private SchemaDefinition schema;

private string release;

private string agency;

private string version;

private string text;

private string schemaPath;

/// <summary>
/// -1 outside any message group; 0 inside one, and one more for each open nested group or synthetic
/// LS loop.
/// </summary>
private int groupDepth=-1;

private ObjectList elementStack=new ObjectList();

private SchemaElement2 currentElement=null;

private SegmentFileReader segmentReader;

private FieldRecordReader fieldRecordReader;
public SchemaFileParser(SchemaDefinition cp):base(null,new Object()){
this.schema=cp;
this.segmentReader=new SegmentFileReader(cp);
this.fieldRecordReader=new FieldRecordReader(cp);
}

public void ParseSchemaFile(string p){
// Resets all per-document state; a stack left non-empty here would make leftover groups receive
// the new file's segments.
groupDepth=-1;
currentElement=null;
release=null;
agency=null;
dii();
this.Ys(false);
elementStack.Clear();
schemaPath=p;
TM(p);
}

private void IncludeFile(string p)
        {
            // Builds a FileHelper from H() of the schema path and the href. Files whose
            // EdiUtility.dBx name ends in neither ".segment" nor ".codelist" are ignored.
            FileHelper n = new FileHelper((new FileHelper(this.schemaPath)).H(), p);
            string n2 = EdiUtility.dBx(p);
            if(n2.EndsWith(".segment", System.StringComparison.Ordinal)){
                segmentReader.V(n.NM());
            }else if(n2.EndsWith(".codelist", System.StringComparison.Ordinal)){
                fieldRecordReader.ParseFieldRecord(n.NM());
            }
        }

        private void ApplyMetaInfo()
        {
            // Both agency and release must have appeared before Meta closes; otherwise parsing
            // stops with the exception from EdiUtility.dNg.
            if (agency == null || release == null)
                throw EdiUtility.dNg("Schema file is missing required information in the <Meta> element.");
            if (ByteConverter.av(agency, "X12"))
            {
                schema.SetNestingLevel(0);
                int versionNumber=EdiUtility.dBY(release);
                // Example: if release ends in "0" and parses to 4010, the number becomes 401
                // before EdiUtility.li formats it with '0' and 5 into the schema name.
                if (release.EndsWith("0", System.StringComparison.Ordinal))
                    versionNumber = versionNumber /10;
                release=EdiUtility.li(versionNumber, '0', 5);
                schema.SetSchemaName(release);
            }
            else
            {
                schema.SetNestingLevel(1);
                
                // Non-X12 schemas use the version followed by the release, so version "V" and
                // release "2" name the schema "V2".
                release = version + release;
                schema.SetSchemaName(release);
            }
        }

        private void ReadElementAttributes()
        {
            SchemaElement2 n;
            n = this.currentElement;
            int i = 0;
            for(; i<guh.Count; i++){
                ElementAttribute o = (ElementAttribute)guh[i];
                if(o.dRC("name")){
                    n.SetName(o.M());
                }else if(o.dRC("ref")){
                    n.SetReferencedName(o.M());
                }else if(o.dRC("minOccurs")){
                    n.SetMinOccurs(EdiUtility.dBY(o.M()));
                }else if(o.dRC("maxOccurs")){
                    string p=o.M();
                    if(ByteConverter.av(p, "unbounded")){
                        n.SetMaxOccurs(-1);
                    }else{
                        n.SetMaxOccurs(EdiUtility.dBY(p));
                    }
                }
            }
        }

        private void PushElement(SchemaElement2 cp)
        {
            this.elementStack.Add(cp);
        }

        private SchemaElement2 PeekElement(){
            SchemaElement2 n2=null;
            if(elementStack.Count>0){
                n2=(SchemaElement2)elementStack[elementStack.Count-1];
            }
            return n2;
        }

        private SchemaElement2 PopElement()
        {
            SchemaElement2 n = this.PeekElement();
            if (n != null)
                this.elementStack.SetSize(this.elementStack.Count - 1);
            return n;
        }

        public override void HandleStartElement(string ns, string ename, string qname, bool isEP)
        {
            // Text is collected fresh for each element by AppendText, so HandleEndElement sees
            // only the text gathered since the latest start tag.
            this.text = "";
            if (ByteConverter.av(ename, "Include"))
            {
                this.IncludeFile(TK("href"));
            }
            else if (this.groupDepth >= 0)
            {
                if (ByteConverter.av(ename, "Segment"))
                {
                    this.currentElement = new SchemaElement2();
                    this.ReadElementAttributes();
                    // An LS segment opens a synthetic group named "LSLoop1" and is itself placed
                    // inside that group, because the loop is pushed before the parent is looked
                    // up.
                    if (this.currentElement.GetName() != null && this.currentElement.GetName().Equals("LS"))
                    {
                        this.currentElement.SetReferencedName("LS");
                        SchemaElement2 n2 = new SchemaElement2();
                        n2.SetName("LSLoop1");
                        ++this.groupDepth;
                        this.PushElement(n2);
                    }
                    SchemaElement2 n = this.PeekElement();
                    if (n != null)
                    {
                        n.AddChildElement(this.currentElement);
                    }else{
                        this.schema.AddRootElement(this.currentElement);
                    }
                    // An LE segment is first added to the LS loop and then closes it like a Group
                    // end: the loop is popped and attached to the enclosing group or to the roots.
                    if (this.currentElement.GetName() != null && this.currentElement.GetName().Equals("LE"))
                    {
                        this.currentElement.SetReferencedName("LE");
                        if (((--this.groupDepth) < 0))
                            return;
                        this.currentElement = this.PopElement();
                        n = this.PeekElement();
                        if (n != null)
                        {
                            n.AddChildElement(this.currentElement);
                        }else{
                            this.schema.AddRootElement(this.currentElement);
                        }
                        this.currentElement = null;
                    }
                }else if (ByteConverter.av(ename, "Group")){
                    this.groupDepth++;
                    this.currentElement = new SchemaElement2();
                    this.PushElement(this.currentElement);
                    this.ReadElementAttributes();
                }
            }else if (ByteConverter.av(ename, "Group")){
                // Outside a message group, only a Group whose EdiUtility.dBx name is "message" or
                // starts with "message_" matters; it starts tree building with an empty stack.
                string string_value = EdiUtility.dBx(TK("name"));
                if (string_value.Equals("message") || string_value.StartsWith("message_", System.StringComparison.Ordinal))
                {
                    this.groupDepth = 0;
                    this.elementStack.Clear();
                }
            }
        }

        public override void HandleEndElement(string ns, string ename, string qname, bool isEP){
            qname = EdiUtility.dBx(qname);
            if(qname.Equals("release")){
                release=text.Trim();
            }else if(qname.Equals("agency")){
                agency=text.Trim();
            }else if(qname.Equals("version")){
                version=text.Trim();
            }else if(qname.Equals("messagetype")){
                schema.SetSchemaVersion(text.Trim());
            }else if(qname.Equals("meta")){
                ApplyMetaInfo();
            }else if(groupDepth >= 0){
                SchemaElement2 n2 = null;
                if(qname.Equals("group")){
                    // Closing the message group itself drops groupDepth to -1 and returns without
                    // popping, while closing a nested group pops it. Example: Group A inside the
                    // message makes depth 1 and stack [A]; its end makes depth 0 and pops A, and
                    // because the stack is then empty, A becomes a root.
                    if(((--groupDepth) < 0))
                        return;
                    this.currentElement=this.PopElement();
                    n2=this.PeekElement();
                    if(n2 != null){
                        n2.AddChildElement(this.currentElement);
                    }else{
                        schema.AddRootElement(currentElement);
                    }
                    this.currentElement=null;
                }
            }
        }

        public override void AppendText(string ss)
        {
            this.text+=ss;
        }
    }
}
