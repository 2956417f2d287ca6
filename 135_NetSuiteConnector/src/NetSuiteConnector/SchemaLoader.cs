/*
 * Turns an XML Schema that describes an EDI transaction set into an EdiSourceReader tree. Each
 * Build method loads the schema into a new XmlDocumentReader kept in the reader field, and every
 * later lookup of named elements and types reuses it, so the private methods only work after a
 * Build call. FindRootElement picks the root declaration, either by the configured name or from
 * the schema's EDI appinfo block. AddChildElements walks the root's sequence: elements whose name
 * contains the loop marker become loops processed recursively, and the others become segments
 * whose child elements turn into fields. Fields are resolved through refs, named types or inline
 * definitions, and they carry occurrence counts, notes, length and enumeration facets, and rules
 * from the annotations.
 */
using System;
using System.Xml;
using System.Xml.Schema;



namespace NetSuiteConnector
{
	/// <summary>
    /// Converts the XML Schema definition to a X12 structure definition
	/// </summary>
	internal sealed class SchemaLoader : SchemaReaderBase
	{
        #region Private Fields

        private XmlDocumentReader reader;
    
        /// <summary>
        /// IsLoop matches this as a case-sensitive substring of element names, so with the default
        /// "Loop" a name such as "Loop1000A" or "N1Loop" becomes a loop.
        /// </summary>
        private string loopMarker = "Loop";
        
        /// <summary>
        /// Empty means FindRootElement detects the root from the schemaInfo annotation. A non-empty
        /// name skips that detection, and with it the standards version and document type that the
        /// detection fills in.
        /// </summary>
        private string rootElementName = "";
        
        #endregion

        #region Public Methods

        public void SetLoopMarker(string a)
        {
            loopMarker = a;
        }

        public void SetRootElementName(string a)
        {
            rootElementName = a;
        }

        // Converts the XSD to an X12 structure definition
        public EdiSourceReader BuildTransactionSet(string transaction)
        { 
            // construct X12BET
            EdiSourceReader etStruct = new EdiSourceReader();  
			// A fresh reader per call, so nothing from a previously loaded schema is reused.
			this.reader = new XmlDocumentReader(null, new Object());
            this.reader.dm(true);
			this.reader.ms(transaction);
			
			// Get the root element
            XmlNode rootElm = FindRootElement(etStruct);
            // The root lookup comes first because it may also record the standards version and
            // document type on etStruct. The root's name attribute is then stored through e.
            etStruct.e(this.GetAttribute(rootElm, "name"));

            // Iterate the elements inside the root element, validate them and add them recursively
            this.AddChildElements(etStruct,rootElm);

            return etStruct;
        }

        /// <summary>
        /// Follows the same steps as BuildTransactionSet, but loads the schema from a ByteSink
        /// through reader.IZ instead of reader.ms.
        /// </summary>
        public EdiSourceReader BuildTransactionSetFromSource(ByteSink transaction)
        { 
			this.reader = new XmlDocumentReader(null, new Object());
            this.reader.dm(true);
			this.reader.IZ(transaction);
            // construct X12BET
            EdiSourceReader etStruct = new EdiSourceReader();  

			// Get the root element
            XmlNode rootElm = FindRootElement(etStruct);
            etStruct.e(this.GetAttribute(rootElm, "name"));
            // Iterate the elements inside the root element, validate them and add them recursively
            this.AddChildElements(etStruct,rootElm);

            return etStruct;
        }

        #endregion

		#region Private Methods
		
        // Iterate the elements inside the root element, validate them and add them recursively
        private void AddChildElements(SchemaComponent p, XmlNode e) 
        {
            // An element node is replaced by its complexType/sequence, and any other node is
            // walked as given. A missing sequence, as when the content model uses xs:all or
            // xs:choice, leaves null and raises 1099.
            XmlNode elm = e;
            if (elm.GetLocalName().Equals("element"))
                e = elm.SelectPath("complexType/sequence");
               
            if (e == null) {
                throw new EdiException(1099,"Complex Types with xs:all or xs:choice are not supported at this time.");    
            }
			// Only element children are handled, in document order, and annotations or other nodes
			// between them are skipped. A child with a ref attribute goes to
			// ProcessElementReference, the rest go to ProcessElement.
			for (XmlNode childElm = e.GetFirstChild(); childElm != null; childElm = childElm.GetNextSibling())
			{
				if (childElm.GetLocalName().Equals("element")) {
                    if (GetAttribute(childElm, "ref") != null) {
                        this.ProcessElementReference(p,childElm);
                    } else {
                        this.ProcessElement(p, childElm);                    
                    }                    
				}
			}
        }

        private void ProcessElementReference(SchemaComponent p, XmlNode childElm)
        {   // Element is a ref
            // The referenced global declaration is found by name under /schema. gwn is read right
            // after df because ProcessElement runs further lookups on the same reader.
            string name = GetAttribute(childElm,"ref");
            string xpath = "/schema/element[@name='" + name + "']";
            this.reader.df(xpath);
            XmlNode referencedElm = this.reader.gwn;
            // ProcessElement already adds the result to p, so the overrides below change the node
            // that is already in the tree.
            SchemaComponent x12Elm = this.ProcessElement(p, referencedElm); // Process the ref
            
            // Override the occurs with the one in ref
            x12Elm.N(ReadMinOccurs(childElm));
            x12Elm.u(ReadMaxOccurs(childElm));

            // Change description, ignoring empty description
            string notes = GetNotes(childElm);
            if (!EdiText.eU(notes)) {
                x12Elm.O(notes);
            }
        }

        private SchemaComponent ProcessElement(SchemaComponent p, XmlNode childElm)
        {
            // Elements whose name holds the loop marker are loops
            if (this.IsLoop(GetAttribute(childElm, "name"))) {            
                return CreateLoop(p, childElm);            
            }
            
            // Otherwise create a segment
            CompositeElement x12Elm = this.CreateSegment(p, childElm);                
            // Segment names keep only what StripSuffix returns, while loops keep their full name.
            x12Elm.C(StripSuffix(x12Elm.e()));
			return x12Elm;
        }
        
        /// <summary>
        /// The loop's children are built before the loop is added to p, so p receives it already
        /// filled.
        /// </summary>
        private SchemaComponent CreateLoop(SchemaComponent p, XmlNode childElm)
        {
            ElementDefinition x12Elm = new ElementDefinition();
            x12Elm.e(GetAttribute(childElm, "name"));
            x12Elm.N(ReadMinOccurs(childElm));
            x12Elm.u(ReadMaxOccurs(childElm));
            x12Elm.O(GetNotes(childElm));
            this.AddChildElements(x12Elm,childElm);
            p.p(x12Elm);
            return x12Elm;
        }

        /// <summary>
        /// Reads the segment's complexType/sequence directly, and each element child becomes one
        /// field through CreateField, in order. Rules from the annotation are added next, and the
        /// segment is added to p last.
        /// </summary>
        private CompositeElement CreateSegment(SchemaComponent p, XmlNode childElm)
        {
            // construct a segment
            CompositeElement loop = new CompositeElement();
            loop.e(GetAttribute(childElm, "name"));
            loop.N(ReadMinOccurs(childElm));
            loop.u(ReadMaxOccurs(childElm));
            loop.O(GetNotes(childElm));         

            XmlNode complexTypeElm = childElm.SelectPath("complexType/sequence");
            // iterate over the child nodes
      
            for (XmlNode x12ChildElm = complexTypeElm.GetFirstChild(); x12ChildElm != null; x12ChildElm = x12ChildElm.GetNextSibling())
			{
				if (x12ChildElm.GetLocalName().Equals("element")){
                   loop.s(CreateField(x12ChildElm));
				}
			}

            // Get the Segment annotation
            AddSegmentRules(loop, childElm);

            // Add the segment to the parent
            p.p(loop);
            return loop;
        }

        /// <summary>
        /// Without a recordInfo annotation the segment gets no rules. Otherwise only the Rule
        /// children are converted, and each is passed to T in document order.
        /// </summary>
        private void AddSegmentRules(CompositeElement e, XmlNode childElm)
        {
            XmlNode annotation = this.GetRecordInfo(childElm);
            if (annotation == null)
            {
                return;
            }
            for (XmlNode child = annotation.GetFirstChild(); child != null; child = child.GetNextSibling())
            {
                if (child.GetLocalName().Equals("Rule"))
                {
                    e.T(CreateRule(child));
                }
            }
        }

        private XmlNode GetRecordInfo(XmlNode e) 
        {
             // The path spells "appinfo" as GetNotes does, so rules and notes are looked up under
             // the same names.
             XPathSelector schemaPath = new XPathSelector("annotation/appinfo/recordInfo","/");
             XmlNode annotation = e.SelectSegment(schemaPath);
             return annotation;
        }

        /// <summary>
        /// The subjects attribute selects the rule type. Then the qualifier and each Subject
        /// child's name are handed to C, in that order.
        /// </summary>
        private RuleDescriptor CreateRule(XmlNode r) {            
            RuleDescriptor rule = new RuleDescriptor();
            
            string subjectList = GetAttribute(r,"subjects");
            rule.u(GetRuleType(subjectList));
            rule.C(GetAttribute(r,"qualifier"));
            
            for (XmlNode subject = r.GetFirstChild(); subject != null; subject = subject.GetNextSibling())
			{
                if (subject.GetLocalName().Equals("Subject")){
                    rule.C(GetAttribute(subject,"name")); // Subject Name attribute
                }
            }
             
            return rule;  
        }

        /// <summary>
        /// Maps the subjects text to a rule type code. X12 designators need an exact match, while
        /// EDIFACT dependency notes need only a prefix, so "EFACT_DependencyNote_D3_xyz" gives 3;
        /// unknown text gives 0. Several codes are shared: Exclusion and D1 give 1, Paired and D2
        /// give 2, Required and D3 give 3, Conditional and D5 give 5, and ListConditional and D6
        /// give 6.
        /// </summary>
        private int GetRuleType(string subjectList) {
            if ("X12ConditionDesignatorX_Paired".Equals(subjectList)) {
                return 2;
            } else if ("X12ConditionDesignatorX_Required".Equals(subjectList)) {
                return 3;
            } else if ("X12ConditionDesignatorX_Exclusion".Equals(subjectList)) {
                return 1;
            } else if ("X12ConditionDesignatorX_Conditional".Equals(subjectList)) {
                return 5;
            } else if ("X12ConditionDesignatorX_ListConditional".Equals(subjectList)) {
                return 6;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D1", System.StringComparison.Ordinal)) {
                return 1;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D2", System.StringComparison.Ordinal)) {
                return 2;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D3", System.StringComparison.Ordinal)) {
                return 3;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D4", System.StringComparison.Ordinal)) {
                return 4;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D5", System.StringComparison.Ordinal)) {
                return 5;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D6", System.StringComparison.Ordinal)) {
                return 6;
            } else if (subjectList.StartsWith("EFACT_DependencyNote_D7", System.StringComparison.Ordinal)) {
                return 7;
            } else{
                return 0;
            }

        }

        /// <summary>
        /// The checks run in this order, so a ref wins over a type, and a type wins over inline
        /// content.
        /// </summary>
        private SchemaNode CreateField( XmlNode fieldInfo) {
            // Return processRef(fieldInfo) if fieldInfo is a ref
            if (GetAttribute(fieldInfo, "ref") != null) {
                return CreateReferencedField(fieldInfo);
            }
            
            // Return process(fieldInfo) if element has its own type
            if (GetAttribute(fieldInfo, "type") != null) {
                return CreateTypedField(fieldInfo);
            }
                
            // Return process(fieldInfo) if fieldInfo has any complexType definition, i.e. constraints or attributes are defined.
            return CreateAnonymousField(fieldInfo);
                   
        }
        
        /// <summary>
        /// The type name is first looked up as a named complexType, with dB testing whether it
        /// exists. Only when none exists is it fetched as a simpleType with df.
        /// </summary>
        private SchemaNode CreateTypedField(XmlNode fieldInfo)
        {
            string type = GetAttribute(fieldInfo, "type");
            SchemaNode simpleType = null; // Initialize it in a way that it is not confused with unassigned

            // First based on the "type", check complexType with the same name
            string xpath = "/schema/complexType[@name='" + type + "']";
            if ( this.reader.dB(xpath)) { // exists
                simpleType = CreateComposite(this.reader.gwn);
                // Add the rules defined on the field

                this.AddCompositeRules((SchemaGroup) simpleType,fieldInfo);
            }
            else
            { // process the simple type
                xpath = "/schema/simpleType[@name='" + type + "']";
                this.reader.df(xpath);
                EdiCompositeField e = this.CreateSimpleType(this.reader.gwn,null);
                simpleType = e;
                // The data type taken from the type name overrides the one that CreateSimpleType
                // derived from the restriction base. For example, a type named "X12_AN_1_35" gives
                // 3.
                e.r(this.GetDataType(type));
            }
            
            // Enrich the entity with 1st level field info.
            simpleType.SetName(GetAttribute(fieldInfo, "name"));
            // The name, the occurrences and any non-empty notes come from the field element and
            // replace what the type declaration supplied.
            simpleType.SetMinOccurs(ReadMinOccurs(fieldInfo));
            simpleType.SetMaxOccurs(ReadMaxOccurs(fieldInfo));
            string notes = GetNotes(fieldInfo);
            if (!EdiText.eU(notes)) {
                simpleType.SetValue(notes);
            }

            return simpleType;
        }
        
        /// <summary>
        /// An inline complexType takes precedence. Otherwise the inline simpleType is read together
        /// with the field's annotation, which lets CreateSimpleType fall back to STD_Info for the
        /// data type. Unlike the typed case, notes are set whatever GetNotes returns, including an
        /// empty string.
        /// </summary>
        private SchemaNode CreateAnonymousField(XmlNode fieldInfo)
        {
            SchemaNode simpleType = null;
            
            // Return process(field) if field has anonymous element within.
            XmlNode childComplexType = fieldInfo.SelectPath("complexType");
            if (childComplexType != null) {
                simpleType = CreateComposite(childComplexType);
                this.AddCompositeRules((SchemaGroup) simpleType,fieldInfo);
            }else {
            // Return process(field) if field has anonymous simpleType within.
                EdiCompositeField simpleX = CreateSimpleType(fieldInfo.SelectPath("simpleType"), fieldInfo.SelectPath("annotation") );            
                simpleType = simpleX;    
            }

            // Enrich the instance with 1st level field info
            simpleType.SetName(GetAttribute(fieldInfo, "name"));
            simpleType.SetMinOccurs(ReadMinOccurs(fieldInfo));
            simpleType.SetMaxOccurs(ReadMaxOccurs(fieldInfo));
            simpleType.SetValue(GetNotes(fieldInfo));

            return simpleType;
        }

        /// <summary>
        /// CreateField on the referenced declaration follows further refs in turn. The name stays
        /// the referenced element's, while the occurrences and any non-empty notes come from the
        /// referring element.
        /// </summary>
        private SchemaNode CreateReferencedField(XmlNode fieldInfo) {
            string refName = GetAttribute(fieldInfo,"ref");
            string xpath = "/schema/element[@name='" + refName + "']";
            this.reader.df(xpath);
            XmlNode referencedElm = this.reader.gwn;
            SchemaNode x12SimpleType = CreateField(referencedElm); // Process the referenced element
            // Override the 1st level

            x12SimpleType.SetMinOccurs(ReadMinOccurs(fieldInfo));
            x12SimpleType.SetMaxOccurs(ReadMaxOccurs(fieldInfo));
            string notes = GetNotes(fieldInfo);
            if (!EdiText.eU(notes)) {
                x12SimpleType.SetValue(notes);
            }
            return x12SimpleType;
        }
        
        /// <summary>
        /// Builds a group with one child per element of the complexType's sequence, each made
        /// through CreateField; a complexType without a sequence yields an empty group. The callers
        /// replace the name and occurrences read here with the field's own.
        /// </summary>
        private SchemaGroup CreateComposite(XmlNode complexType) {
            SchemaGroup composite = new SchemaGroup();
            composite.SetName(GetAttribute(complexType, "name"));
            composite.SetMinOccurs(ReadMinOccurs(complexType));
            composite.SetMaxOccurs(ReadMaxOccurs(complexType));
            
            XmlNode sequence = complexType.SelectPath("sequence");
            if (sequence != null) {
                for (XmlNode column = sequence.GetFirstChild(); column != null; column = column.GetNextSibling())
                {
                    if (column.GetLocalName().Equals("element")){
                        composite.AddChild(CreateField(column));
                    }
                }
            }

            return composite;        
        }

        /// <summary>
        /// Rules come from the field element's recordInfo, not from the complexType, and are
        /// attached with AddAttribute.
        /// </summary>
        private void AddCompositeRules(SchemaGroup CompSimpleType , XmlNode field)
        {
            XmlNode annotation = this.GetRecordInfo(field);
            if (annotation == null)
            {
                return;
            }
            for (XmlNode child = annotation.GetFirstChild(); child != null; child = child.GetNextSibling())
            {
                if (child.GetLocalName().Equals("Rule"))
                {
                     CompSimpleType.AddAttribute(CreateRule(child));
                }
            }
        }

        /// <summary>
        /// The restriction child is read without a null check, and its facets are applied before
        /// the base type is mapped.
        /// </summary>
        private EdiCompositeField CreateSimpleType(XmlNode s, XmlNode annotation) {
            EdiCompositeField x12SimpleType = new EdiCompositeField();
            
            XmlNode restriction = s.SelectPath("restriction");
            this.ApplyFacets(x12SimpleType, restriction);
            
            string _base = GetAttribute(restriction,"base");
            int type = GetDataType(_base);

            // If the base type is not recognized, take the data type from the annotation

            if (annotation != null && type == 0)
            {
                // This fallback runs only when an annotation was given and the base mapped to 0;
                // it then maps the DataType attribute of appinfo/STD_Info instead.
                // CreateTypedField passes no annotation and sets the type itself afterwards.
                XmlNode schemaInfo = annotation.SelectPath("appinfo/STD_Info");

                if (schemaInfo != null)
                {
                    _base = GetAttribute(schemaInfo, "DataType");
                    type = GetDataType(_base);
                }                
            }
            x12SimpleType.r(type); // Define default type
                
            // Enrich the instance with any other 1st level atrribute info.
            ((SchemaNode) x12SimpleType).SetMinOccurs(ReadMinOccurs(s));
            // Occurrences read from the simpleType node normally default to 1, and the callers
            // overwrite them with the field's own.
            x12SimpleType.SetMaxOccurs(ReadMaxOccurs(s));

            return x12SimpleType;        
        }

        /// <summary>
        /// recordInfo notes take priority over fieldInfo notes. A null node or a missing annotation
        /// gives an empty string, but a recordInfo or fieldInfo without a notes attribute gives
        /// null from GetAttribute.
        /// </summary>
        private string GetNotes(XmlNode n) 
        {
            if (n != null)
            {
                XmlNode recordInfo = n.SelectPath("annotation/appinfo/recordInfo");
                if (recordInfo != null)
                {
                    return GetAttribute(recordInfo, "notes");
                }
                XmlNode fieldInfo = n.SelectPath("annotation/appinfo/fieldInfo");
                if (fieldInfo != null)
                {
                    return GetAttribute(fieldInfo, "notes");
                }
            }
            return "";
        }

        /// <summary>
        /// Each enumeration value is added through M. minLength and maxLength are parsed as
        /// integers, which throws on non-numeric values, and other facets such as pattern are
        /// ignored.
        /// </summary>
        private void ApplyFacets(EdiCompositeField x12pathType, XmlNode restriction) 
        {
        
            for (XmlNode facet = restriction.GetFirstChild(); facet != null; facet = facet.GetNextSibling())
			{
			    string facet_name = facet.GetLocalName();
			    if(facet_name.Equals("enumeration")){
				    x12pathType.M(GetAttribute(facet, "value"));
		        }else if (facet_name.Equals("minLength")){
				    x12pathType.y(Int32.Parse(GetAttribute(facet,"value")));
		        }else if (facet_name.Equals("maxLength")){
				    x12pathType.x(Int32.Parse(GetAttribute(facet,"value")));
				}
			}
        }
        
        /// <summary>
        /// The match is ordinal and case-sensitive, and it may fall anywhere in the name.
        /// </summary>
        private bool IsLoop(string s) {

            if (s.IndexOf(this.loopMarker, System.StringComparison.Ordinal) >= 0) {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Only when the first underscore is past position 0 is EdiText.i(rawName, 0, index)
        /// returned; for example, "N1_PartyName" gives index 2. A name with no underscore, or one
        /// starting with '_', is returned unchanged.
        /// </summary>
        private string StripSuffix(string rawName) {
            int underscoreIndex = rawName.IndexOf('_');
            if (underscoreIndex > 0) {
                string dex = EdiText.i(rawName,0,underscoreIndex);
                return dex;
            }
            else {  
                return rawName;
            }
        }

        /// <summary>
        /// A missing or empty minOccurs means 1, as in XML Schema. Any other value is parsed and
        /// throws if it is not numeric.
        /// </summary>
        private int ReadMinOccurs(XmlNode elm) {
            string rawMinOccurs = GetAttribute(elm, "minOccurs");
            if (rawMinOccurs == null || rawMinOccurs.Length == 0) {
                return 1;
            }
            return Int32.Parse(rawMinOccurs);
        }

        /// <summary>
        /// A missing or empty value gives 1 and "unbounded" gives -1. Any other value is parsed as
        /// an integer.
        /// </summary>
        private int ReadMaxOccurs(XmlNode elm) {
            string rawMaxOccurs = GetAttribute(elm, "maxOccurs");
            if (rawMaxOccurs == null || rawMaxOccurs.Length == 0) {
                return 1;
            } else if (rawMaxOccurs.Equals("unbounded")) {
                 return -1;
            } else {
                return Int32.Parse(rawMaxOccurs);
            }
        }

        /// <summary>
        /// With a configured root name, the declaration is found by that name, and transaction gets
        /// no version or document type here. Otherwise the EDI schemaInfo annotation supplies the
        /// standards version, the document type and root_reference, and the root is the global
        /// element named by root_reference. A failure of the first lookup in either branch is
        /// reported as 207.
        /// </summary>
        private XmlNode FindRootElement(EdiSourceReader transaction) 
        {          
            string xpath = "";
            if (!EdiText.ue(this.rootElementName, "")){
                try { // Find the root element declaration by its configured name
				    xpath = "/schema/element[@name='" + this.rootElementName + "']";                
                    this.reader.df(xpath);
                } catch(Exception e) {
                    throw new EdiException(207,"Invalid XPath: " + xpath + ". Failed to find transaction set root element, try config 'XsdRootElement'");
                }
				return this.reader.gwn;
            }
            xpath = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";             
            try { // Find the root info declaration
                this.reader.df(xpath);
            } catch(Exception e) {
                throw new EdiException(207,"Invalid XPath: " + xpath + ". Failed to find transaction set root element, try config 'XsdRootElement'");
            }

            transaction.u(this.reader.Il("standards_version")); // Retrieve the standards version (or prefix) e.g 005010X222A1
            transaction.O(this.reader.Il("document_type")); // Retrieve the document type

            string root_reference = this.reader.Il("root_reference");

            // Without a document type, one is derived from root_reference. The tail starts one
            // character past the end of the version found inside it, so a version of length 12
            // found at index 4 gives index 17. A tail such as "837_x" has its first underscore at
            // 3, so EdiText.i(tail, 0, 3) becomes the document type.
            if (transaction.A() == null || transaction.A().Length == 0 ) { // If doctype not defined, find it from root element's referral name
                string standards_version = transaction.u(); 
                int start = root_reference.IndexOf(standards_version, System.StringComparison.Ordinal);
                string tail = EdiText.up(root_reference, start+standards_version.Length+1);
                int offset = tail.IndexOf('_');

                if (offset > 0){
                    tail = EdiText.i(tail, 0, offset);
                }
                transaction.O(tail);
            }

            xpath = "/schema/element[@name='" + root_reference + "']";
            this.reader.df(xpath);
            return this.reader.gwn;
        }
        
		/// <summary>
		/// Compares each attribute's J() with p0 in order and returns T() of the first match. It
		/// returns null when none matches, which callers use to test whether an attribute is
		/// present.
		/// </summary>
		private string GetAttribute(XmlNode e, string p0) {  // Evaluate the attribute/value pair from the element
            ObjectList x = e.attributes;
            for (int i = 0; i < x.Count; i++) 
            {
                XmlAttributeNode attr = (XmlAttributeNode) x[i];
			    if (attr.J().Equals(p0)) {
				    return attr.T();
			    } 
            }
			return null;			
		}

        /// <summary>
        /// The checks are case-sensitive substring tests run in this order. "AN" is tested before
        /// "A" because any text containing AN also contains A, and any text containing "A" never
        /// reaches the DT, TM, N or R tests. For example, "AN" gives 3, "N0" gives 4, "R" gives 7,
        /// and a lowercase XSD type such as "xs:string" gives 0.
        /// </summary>
        private int GetDataType(string b) {
            if (b.IndexOf("ID", System.StringComparison.Ordinal)>=0) {
                return 1;
            } else if (b.IndexOf("AN", System.StringComparison.Ordinal)>=0) {
                return 3;
            } else if (b.IndexOf("A", System.StringComparison.Ordinal)>=0) {
                return 2;
            } else if (b.IndexOf("DT", System.StringComparison.Ordinal)>=0) {
                return 5;
            } else if (b.IndexOf("TM", System.StringComparison.Ordinal)>=0) {
                return 6;
            } else if (b.IndexOf("N", System.StringComparison.Ordinal)>=0) {
                return 4;
            } else if (b.IndexOf("R", System.StringComparison.Ordinal)>=0) {
                return 7;
            }
            return 0;
        }
        
        #endregion
        
	} // End of SchemaLoader
	
	
}//End of namespace NetSuiteConnector
