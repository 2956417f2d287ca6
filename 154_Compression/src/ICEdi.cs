/*
 * Holds schema definitions in memory as plain containers. EdiSchemaNode is one node of a tree: it
 * has occurrence bounds, a level, element definitions, child nodes and a raw value list.
 * EdiDocument holds a name, a value, a list of segments and a hash table searched by
 * FindComponent. Getters and setters pass the stored collections by reference, so callers share
 * and can change the same instances.
 */
using System;
using System.Collections;

namespace Compression
{
    internal sealed class EdiSchemaNode : AmqpEndpoint
    {
        private bool boolValue;

        private int minCount;

        private int countValue;

        private int maxCount;

        private int level;

        private string elementName = "";

        private string dataValue = "";

        private string schemaTag = "";

        private string pathName = "";

        /// <summary>
        /// Element definitions in insertion order, read back by index through GetElement.
        /// </summary>
        private HeaderCollection elements = new HeaderCollection();

        /// <summary>
        /// Child nodes in insertion order; each addition clears pathName.
        /// </summary>
        private HeaderCollection childNodes = new HeaderCollection();

        /// <summary>
        /// SetRawValues replaces this reference with the caller's collection, which is then shared.
        /// </summary>
        private HeaderCollection rawValues = new HeaderCollection();

        /// <summary>
        /// Defaults are a minimum of 1, a maximum of -1, level 1 and a count of 0.
        /// </summary>
        public EdiSchemaNode()
        {
            this.countValue = 0;
            this.maxCount = -1;
            this.boolValue = false;
            this.minCount = 1;
            this.level = 1;
        }

        public string GetPathName()
        {
            string result = this.pathName;
            return result;
        }
        public void SetPathName(string a)
        {
            this.pathName = a;
        }
        public string GetElementName()
        {
            string result = this.elementName;
            return result;
        }
        public void SetElementName(string a)
        {
            this.elementName = a;
        }
        public string GetDataValue()
        {
            string result = this.dataValue;
            return result;
        }
        public void SetDataValue(string a)
        {
            this.dataValue = a;
        }
        public string GetSchemaTag()
        {
            string result = this.schemaTag;
            return result;
        }
        public void SetSchemaTag(string a)
        {
            this.schemaTag = a;
        }
        public bool IsBoolTrue()
        {
            bool result = this.boolValue;
            return result;
        }
        /// <summary>
        /// After trimming and normalising through EdiStringUtil.l, the strings 1, yes and true set
        /// the value to true, and 0, no and false set it to false. Anything else throws
        /// PgpException 202 and leaves the previous value in place. A null argument fails in Trim.
        /// </summary>
        public void ParseBoolean(string a)
        {
            string a2 = EdiStringUtil.l(a.Trim());
            bool flag = !a2.Equals("1") && !a2.Equals("yes") && !a2.Equals("true");
            if (flag)
            {
                flag = (a2.Equals("0") || a2.Equals("no") || a2.Equals("false"));
                if (flag)
                {
                    this.boolValue = false;
                    return;
                }
                throw new PgpException(202, "Error parsing boolean value.");
            }
            else
            {
                this.boolValue = true;
            }
        }
        public int GetMinCount()
        {
            int result = this.minCount;
            return result;
        }
        public void SetMinCount(int a)
        {
            this.minCount = a;
        }
        public int GetCountValue()
        {
            int result = this.countValue;
            return result;
        }
        public void SetCountValue(int a)
        {
            this.countValue = a;
        }
        public int GetMaxCount()
        {
            int result = this.maxCount;
            return result;
        }
        public void SetMaxCount(int a)
        {
            this.maxCount = a;
        }
        public int GetLevel()
        {
            int result = this.level;
            return result;
        }
        public void SetLevel(int a)
        {
            this.level = a;
        }
        public bool HasChildNodes()
        {
            bool result = this.childNodes.Count > 0;
            return result;
        }
        public int GetChildCount()
        {
            int count = this.childNodes.Count;
            return count;
        }
        /// <summary>
        /// Any index outside 0 to Count - 1 yields null instead of an exception; GetElement uses
        /// the same rule.
        /// </summary>
        public EdiSchemaNode GetChildNode(int a)
        {
            EdiSchemaNode result;
            bool flag = a < 0 || a >= this.childNodes.Count;
            if (flag)
            {
                result = null;
            }
            else
            {
                result = (EdiSchemaNode) this.childNodes[a];
            }
            return result;
        }
        /// <summary>
        /// Clears pathName on every addition, so a path set before children are added does not
        /// survive.
        /// </summary>
        public void AddChildNode(EdiSchemaNode a)
        {
            this.childNodes.Add(a);
            this.pathName = "";
        }
        public void AddElement(EdiElement a)
        {
            this.elements.Add(a);
        }
        public int GetElementCount()
        {
            int count = this.elements.Count;
            return count;
        }
        public EdiElement GetElement(int a)
        {
            EdiElement result;
            bool flag = a < 0 || a >= this.elements.Count;
            if (flag)
            {
                result = null;
            }
            else
            {
                result = (EdiElement) this.elements[a];
            }
            return result;
        }
        public void SetRawValues(HeaderCollection a)
        {
            this.rawValues = a;
        }
        public HeaderCollection GetRawValues()
        {
            HeaderCollection result = this.rawValues;
            return result;
        }
    }
    internal sealed class EdiDocument : AmqpEndpoint
    {
        private string name = "";

        private string value = "";

        private HeaderCollection segments = new HeaderCollection();

        /// <summary>
        /// Null until SetLookupTable is called.
        /// </summary>
        private Hashtable lookupTable;

        public string GetName()
        {
            string result = this.name;
            return result;
        }
        public void SetName(string d)
        {
            this.name = d;
        }
        public string GetValue()
        {
            string result = this.value;
            return result;
        }
        public void SetValue(string d)
        {
            this.value = d;
        }
        /// <summary>
        /// Unlike the node getters, this has no range check; the index goes straight to the
        /// collection.
        /// </summary>
        public EdiSegment GetSegment(int d)
        {
            EdiSegment result = (EdiSegment) this.segments[d];
            return result;
        }
        public int GetSegmentCount()
        {
            int count = this.segments.Count;
            return count;
        }
        public void SetSegments(HeaderCollection d)
        {
            this.segments = d;
        }
        public void SetLookupTable(Hashtable d)
        {
            this.lookupTable = d;
        }
        /// <summary>
        /// Looks d up through EdiHashLookup.a in the table given to SetLookupTable and casts the
        /// result to EdiSchemaElement.
        /// </summary>
        public EdiSchemaElement FindComponent(string d)
        {
            EdiSchemaElement result = (EdiSchemaElement) EdiHashLookup.a(this.lookupTable, d);
            return result;
        }
    }
}
