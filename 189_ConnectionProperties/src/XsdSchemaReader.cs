/*
 * Builds an EdiLoop tree from an XSD schema, read either from a path or from a ByteStream, through
 * one AtomXmlWriter that every helper queries. FindRootElement picks the transaction set element,
 * either by the configured root name or through the EDI schemaInfo annotation. ParseSequence then
 * walks its sequence: names containing loopKeyword become LoopDefinition nodes parsed recursively,
 * and others become SegmentDefinition nodes whose children Elem_data turns into SchemaSequence or
 * Element nodes. A reference is resolved by looking up the global /schema/element with that name,
 * then taking occurrence counts and notes from the referencing element. Rule entries under
 * annotation/appinfo/recordInfo become EdiQualifierValue constraints.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class XsdSchemaReader : CertificateItemBase
	{
		/// <summary>
		/// Replaced by each Build call and queried by every helper afterwards; helpers read P right
		/// after their own HU or Hz query, so query order matters.
		/// </summary>
		private AtomXmlWriter schemaReader;
		private string loopKeyword = "Loop"; // element names holding this text are loops
		private string rootElementName = ""; // specific transaction set to use to generate schema
        public void SetLoopName(string loopName)
        {
            loopKeyword = loopName;
        }
        public void SetRootName(string rootName)
        {
            rootElementName = rootName;
        }
		/// <summary>
		/// FindRootElement may set fields on the loop before the name from the root's name
		/// attribute is applied; the root's sequence then fills the loop.
		/// </summary>
		public EdiLoop BuildFromName(string schemaPath)
		{
			EdiLoop fc = new EdiLoop();

			schemaReader = new AtomXmlWriter(null, new object());
			schemaReader.Hf(true);
			schemaReader.HG(schemaPath);

			ElementNode T = FindRootElement(fc);
			fc.SetName(name(T, "name"));
			ParseSequence(fc, T);
			return fc;
		}

		/// <summary>
		/// Same steps as BuildFromName, except the schema is read through HM from a ByteStream
		/// instead of from a path.
		/// </summary>
		public EdiLoop BuildFromSource(ByteStream source)
		{
			schemaReader = new AtomXmlWriter(null, new object());
			schemaReader.Hf(true);
			schemaReader.HM(source);

			EdiLoop N = new EdiLoop();

			ElementNode T = FindRootElement(N);
			N.SetName(name(T, "name"));
			ParseSequence(N, T);
			return N;
		}

		/// <summary>
		/// Accepts either an element, whose complexType/sequence is used, or a node already at a
		/// sequence. A missing sequence, as with xs:all or xs:choice content, throws 1099. Only
		/// entries whose j() is "element" are handled: those with a ref attribute go through
		/// Subject_ref, and the rest go through Subject.
		/// </summary>
		private void ParseSequence(EdiNode n, ElementNode t)
		{
			// subject is a complexType.
			if (t.j().Equals("element"))
			{
				t = t.G("complexType/sequence");
			}

			if (t == null)
			{
				throw new EdiException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}

			ElementNode t2 = t.y();
			while (t2 != null)
			{
				if (t2.j().Equals("element"))
				{
					ElementNode ref1 = t2;
					if (name(ref1, "ref") != null)
					{
						Subject_ref(n, ref1);
					}
					else
					{
						Subject(n, t2);
					}
				}
				t2 = t2.u();
			}
		}

		/// <summary>
		/// The referenced global element is built and attached to fc exactly as if it were inline.
		/// Afterwards its occurrence counts are overwritten, and its usage is overwritten too when
		/// StringUtil.Gp(note) is false.
		/// </summary>
		private void Subject_ref(EdiNode fc, ElementNode ref_)
		{
			string ref_n = name(ref_, "ref");
			// go to find the element with this type name.
			string query = "/schema/element[@name='" + ref_n + "']";
			schemaReader.HU(query);

			ElementNode e = schemaReader.P;
			EdiNode fcc = Subject(fc, e);
			// ref overwrites only min and max.
			fcc.SetMinOccurs(minOccurs(ref_));
			fcc.SetMaxOccurs(maxOccurs(ref_));
			string note = notes(ref_);
			if(StringUtil.Gp(note)==false)
				fcc.SetUsage(note);
		}

		/// <summary>
		/// With the default keyword, "Loop_1000A" becomes a nested loop. Any other name becomes a
		/// segment, and that name passes through TrimSuffix into fl.j.
		/// </summary>
		private EdiNode Subject(EdiNode fc, ElementNode e)
		{
			string S = name(e, "name");
			EdiNode fcc;
			if (isSegmentCode(S))
			{
				fcc = SubjectSegment(fc, e);
			}
			else
			{
				SegmentDefinition fl = Composite(fc, e);
				fl.j(TrimSuffix(fl.GetName()));
				fcc = fl;
			}
			return fcc;
		}

		/// <summary>
		/// The new loop's own sequence is parsed before the loop is attached to fc, so its children
		/// are complete by then.
		/// </summary>
		private EdiNode SubjectSegment(EdiNode fc, ElementNode T)
		{
			LoopDefinition fl = new LoopDefinition();
			fl.SetName(name(T, "name"));
			fl.SetMinOccurs(minOccurs(T));
			fl.SetMaxOccurs(maxOccurs(T));
			fl.SetUsage(notes(T));

			ParseSequence(fl, T);
			fc.AddChild(fl);
			return fl;
		}

		/// <summary>
		/// Each element entry of complexType/sequence becomes a field via Elem_data and goes to
		/// fl.w in document order. Rule constraints are added next, and the segment is attached to
		/// fc last.
		/// </summary>
		private SegmentDefinition Composite(EdiNode fc, ElementNode T)
		{
			SegmentDefinition fl = new SegmentDefinition();
			fl.SetName(name(T, "name"));
			fl.SetMinOccurs(minOccurs(T));
			fl.SetMaxOccurs(maxOccurs(T));
			fl.SetUsage(notes(T));
			ElementNode t = T.G("complexType/sequence");
			ElementNode ft = t.y();
			while (ft != null)
			{
				if (ft.j().Equals("element"))
				{
					fl.w(Elem_data(ft));
				}
				ft = ft.u();

			}
			// constraints ?
			ListOfConstraint(fl, T);
			fc.AddChild(fl);
			return fl;
		}

		private void ListOfConstraint(SegmentDefinition fl, ElementNode T)
		{
			ElementNode EL = get_appinfo_recordInfo(T);
			if (EL == null)
			{
				return;
			}
			ElementNode FT = EL.y();
			while (FT != null)
			{
				if (FT.j().Equals("Rule"))
				{
					fl.N(Constraint(FT));
				}
				FT = FT.u();
			}
		}
		private ElementNode get_appinfo_recordInfo(ElementNode T)
		{
			StatusLineReader ath_xp = new StatusLineReader("annotation/appinfo/recordInfo", "/");
			ElementNode t = T.F(ath_xp);
			return t;
		}
		/// <summary>
		/// The subjects attribute picks the code through ConditionID. The qualifier attribute, then
		/// the name of each Subject entry, go to fc.p in document order.
		/// </summary>
		private EdiQualifierValue Constraint(ElementNode T)
		{
			EdiQualifierValue fc = new EdiQualifierValue();
			string fleg = name(T, "subjects");
			fc.m(ConditionID(fleg));
			fc.p(name(T, "qualifier"));

			ElementNode cd = T.y();
			while(cd!=null)
			{
				if ( cd.j().Equals("Subject"))
				{
					fc.p(name(cd, "name"));
				}
				cd = cd.u();
			}
			return fc;
		}
		/// <summary>
		/// X12 designators must match the whole string, while EDIFACT notes match by prefix, so
		/// "EFACT_DependencyNote_D3_A" gives 3. Some codes are shared between the two families:
		/// Exclusion and D1 both give 1. Anything unmatched gives 0.
		/// </summary>
		private int ConditionID(string s)
		{
			int ic;
			if ("X12ConditionDesignatorX_Paired".Equals(s))
			{
				ic = 2;
			}
			else if ("X12ConditionDesignatorX_Required".Equals(s))
			{
				ic = 3;
			}
			else if ("X12ConditionDesignatorX_Exclusion".Equals(s))
			{
				ic = 1;
			}
			else if ("X12ConditionDesignatorX_Conditional".Equals(s))
			{
				ic = 5;
			}
			else if ("X12ConditionDesignatorX_ListConditional".Equals(s))
			{
				ic = 6;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D1", StringComparison.Ordinal))
			{
				ic = 1;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D2", StringComparison.Ordinal))
			{
				ic = 2;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D3", StringComparison.Ordinal))
			{
				ic = 3;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D4", StringComparison.Ordinal))
			{
				ic = 4;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D5", StringComparison.Ordinal))
			{
				ic = 5;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D6", StringComparison.Ordinal))
			{
				ic = 6;
			}
			else if (s.StartsWith("EFACT_DependencyNote_D7", StringComparison.Ordinal))
			{
				ic = 7;
			}
			else
			{
				// unknown value.
				ic = 0;
			}
			return ic;
		}

		/// <summary>
		/// A ref attribute takes precedence over a type attribute, and only an element with neither
		/// is read from its inline complexType or simpleType.
		/// </summary>
		private SchemaNode Elem_data(ElementNode T)
		{
			SchemaNode fc;
			if (name(T, "ref") != null)
			{
				fc = Ref_data(T);
			}
			else if (name(T, "type") != null)
			{
				fc = Data(T);
			}
			else
			{
				fc = Data_1(T);
			}
			return fc;
		}

		/// <summary>
		/// A named complexType becomes a SchemaSequence with its Rule constraints. Otherwise the
		/// name is looked up as a simpleType, and the type code taken from its restriction is
		/// replaced by one derived from the type name itself. The element's own name and occurrence
		/// counts then override those from the type definition.
		/// </summary>
		private SchemaNode Data(ElementNode T)
		{
			string S = name(T, "type");
			SchemaNode fc = null;
			string query = "/schema/complexType[@name='" + S + "']";
			if (schemaReader.Hz(query))
			{
				fc = Composite(schemaReader.P);
				DataCondition((SchemaSequence)fc, T);
			}
			else
			{
				query = "/schema/simpleType[@name='" + S + "']";
				schemaReader.HU(query);
                
				Element fl = DataAtom(schemaReader.P, null);
				fl.X(Get_DataType(S));
				fc = fl;
			}

			fc.SetElementName(name(T, "name"));
			fc.SetMinOccurs(minOccurs(T));
			fc.SetMaxOccurs(maxOccurs(T));
			string note = notes(T);
			if(StringUtil.Gp(note)==false)
				fc.SetDataType(note);
			return fc;
		}

		/// <summary>
		/// Unlike Data, notes always go to SetDataType, even when empty. The inline annotation is
		/// passed to DataAtom so a type code can come from appinfo/STD_Info.
		/// </summary>
		private SchemaNode Data_1(ElementNode T)
		{
			SchemaNode fc = null;
			ElementNode t = T.G("complexType");
			if (t != null)
			{
				fc = Composite(t);
				DataCondition((SchemaSequence)fc, T);
			}
			else
			{
				Element fl = DataAtom(T.G("simpleType"), T.G("annotation"));
				fc = fl;
			}
			fc.SetElementName(name(T, "name"));
			fc.SetMinOccurs(minOccurs(T));
			fc.SetMaxOccurs(maxOccurs(T));
			fc.SetDataType(notes(T));
			return fc;
		}

		/// <summary>
		/// Elem_data on the referenced element may itself follow another ref, so chains resolve
		/// recursively, and the outermost reference sets min and max last.
		/// </summary>
		private SchemaNode Ref_data(ElementNode T)
		{
			// reference means copy of the data definition, except for name.  
			string ref_n = name(T, "ref");
			// go to find the element with this type name.
			string query = "/schema/element[@name='" + ref_n + "']";
			schemaReader.HU(query);
			
			ElementNode e = schemaReader.P;
			SchemaNode fcc = Elem_data(e);
			// reference element may have different min and max numbers.
			fcc.SetMinOccurs(minOccurs(T));
			fcc.SetMaxOccurs(maxOccurs(T));

			string NN = notes(T);
			if(StringUtil.Gp(NN)==false)
				fcc.SetDataType(NN);
			return fcc;
		}

		private SchemaSequence Composite(ElementNode T)
		{
			SchemaSequence fc = new SchemaSequence();
			fc.SetElementName(name(T, "name"));
			fc.SetMinOccurs(minOccurs(T));
			fc.SetMaxOccurs(maxOccurs(T));
			ElementNode t = T.G("sequence");
			if (t != null)
			{
				ElementNode ft = t.y();
				while (ft != null)
				{
					if (ft.j().Equals("element"))
					{
						fc.AddChild(Elem_data(ft));
					}
					ft = ft.u();
				}
			}
			return fc;
		}

		/// <summary>
		/// Runs the same Rule scan as ListOfConstraint, but the constraints go to AddField on the
		/// composite.
		/// </summary>
		private void DataCondition(SchemaSequence fc, ElementNode t)
		{
			ElementNode N = get_appinfo_recordInfo(t);
			if(N==null)
			{
				return;
			}
			ElementNode CS = N.y();
			while (CS != null)
			{
				if (CS.j().Equals("Rule"))
				{
					fc.AddField(Constraint(CS));
				}
				CS = CS.u();
			}
		}

		/// <summary>
		/// Facets under restriction fill the Element first. The type code comes from the
		/// restriction's base attribute. When that gives 0 and an annotation was passed, the
		/// DataType attribute of appinfo/STD_Info is tried instead. For example, a base of
		/// "xs:string" contains none of the uppercase codes Get_DataType tests for, so it gives 0
		/// and triggers this fallback.
		/// </summary>
		private Element DataAtom(ElementNode cve, ElementNode definition)
		{
			Element fc = new Element();
			ElementNode ivf = cve.G("restriction");
			BaseAtom(fc, ivf);

			string str = name(ivf, "base");

			int t = Get_DataType(str);
			if (definition != null && t == 0)
			{
				ElementNode ATOM = definition.G("appinfo/STD_Info");
				if (ATOM != null)
				{
					str = name(ATOM, "DataType");
					t = Get_DataType(str);
				}
			}
			fc.X(t);

			fc.SetMinOccurs(minOccurs(cve));
			fc.SetMaxOccurs(maxOccurs(cve));
			return fc;
		}

		/// <summary>
		/// Prefers recordInfo over fieldInfo. Returns "" when T is null or has neither annotation,
		/// but returns null when the chosen annotation has no notes attribute, because name returns
		/// null then.
		/// </summary>
		private string notes(ElementNode T)
		{
			string fleg;
			if (T != null)
			{
				// for elements with global simpleType definition.
			
				ElementNode annoT = T.G("annotation/appinfo/recordInfo");
				if(annoT != null)
				{
					fleg = name(annoT, "notes"); 
				}else{
					ElementNode annoF = T.G("annotation/appinfo/fieldInfo");
					if(annoF != null){
						fleg = name(annoF, "notes");
					}else{
						fleg = "";
					}
				}
			}else{ 
				fleg = "";
			}
			return fleg;
		}

		/// <summary>
		/// Enumeration values go to fc.l. minLength and maxLength go through int.Parse, so
		/// non-numeric text throws FormatException. Other facets are ignored.
		/// </summary>
		private void BaseAtom(Element fc, ElementNode cve)
		{
			ElementNode @in = cve.y();
			while (@in != null)
			{
				string S = @in.j();
				if (S.Equals("enumeration"))
				{
					fc.l(name(@in, "value"));
				}
				else if (S.Equals("minLength"))
				{
					fc.e(int.Parse(name(@in, "value")));
				}
				else if (S.Equals("maxLength"))
				{
					fc.y(int.Parse(name(@in, "value")));
				}
				@in = @in.u();
			}
		}

		/// <summary>
		/// Uses an ordinal, case-sensitive substring test. An empty loopKeyword matches every name,
		/// since IndexOf with an empty string returns 0.
		/// </summary>
		private bool isSegmentCode(string elementName)
		{
			bool flag;
			if (elementName.IndexOf(loopKeyword, StringComparison.Ordinal) >= 0)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Cuts at the first '_' through StringUtil.k. A name with no '_', or one starting with
		/// '_', is returned unchanged, because i must be above 0.
		/// </summary>
		private string TrimSuffix(string value)
		{
			int i = value.IndexOf('_');
			string s;
			if (i > 0)
			{
				s = StringUtil.k(value, 0, i);
			}
			else
			{
				s = value;
			}
			return s;
		}

		/// <summary>
		/// A missing or empty attribute gives 1; other text goes through int.Parse.
		/// </summary>
		private int minOccurs(ElementNode T)
		{
			string s = name(T, "minOccurs");
			int i;
			if (s == null || s.Length == 0)
			{
				i = 1;
			}
			else
			{
				i = int.Parse(s);
			}
			return i;
		}

		/// <summary>
		/// A missing or empty attribute gives 1, and the XSD value "unbounded" gives -1; other text
		/// is parsed.
		/// </summary>
		private int maxOccurs(ElementNode T)
		{
			string s = name(T, "maxOccurs");
			int i;
			if (s == null || s.Length == 0)
			{
				i = 1;
			}
			else if (s.Equals("unbounded"))
			{
				i = -1;
			}
			else
			{
				i = int.Parse(s);
			}
			return i;
		}

		/// <summary>
		/// A configured root name selects the /schema/element with that name, and a failing query
		/// becomes 207. Without one, the EDI schemaInfo annotation supplies standards_version,
		/// document_type and root_reference, and the root is the global element named by
		/// root_reference.
		/// </summary>
		private ElementNode FindRootElement(EdiLoop T)
		{
			string query = "";
			ElementNode t;
			if (StringUtil.Ai(rootElementName, "") == false)
			{
				try{
					query = "/schema/element[@name='" + rootElementName + "']";
					schemaReader.HU(query);
				}catch(Exception)
				{
					throw new EdiException(207, "Invalid XPath: "+query+". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				t = schemaReader.P;
			}
			else
			{
				query = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
                try
                {
                    schemaReader.HU(query);
                }
                catch (Exception)
                {
                    throw new EdiException(207, "Invalid XPath: " + query + ". Failed to find transaction set root element, try config 'XsdRootElement'");
                }
				T.S(schemaReader.HO("standards_version"));
				// this is IMP.
				T.e(schemaReader.HO("document_type"));
				// root reference
				string rootRef = schemaReader.HO("root_reference");
                // When T.o() is still empty, a value is derived from root_reference. StringUtil.AF
                // takes it from one character past the first occurrence of T.D(), and it is cut at
                // its first '_' after position 0. With root_reference "X12_00401_850_X" and T.D()
                // "00401", i is 4, so AF receives 4+5+1 = 10.
                if (T.o() == null || T.o().Length == 0)
                {
                    string dt = T.D();
                    int i = rootRef.IndexOf(dt, StringComparison.Ordinal);
                    string rest = StringUtil.AF(rootRef, i + dt.Length + 1);
                    int x = rest.IndexOf('_');
                    if (x > 0)
                    {
                        rest = StringUtil.k(rest, 0, x);
                    }

                    T.e(rest);
                }
				query = "/schema/element[@name='" + rootRef + "']";
				schemaReader.HU(query);
				t = schemaReader.P;
			}
			return t;
		}
		/// <summary>
		/// Walks T.gwc in order, casting each entry to AttributeNode. Returns V() of the first
		/// entry whose a() equals q exactly, or null when none does.
		/// </summary>
		private string name(ElementNode T, string q)
		{
			NodeList MO = T.gwc;
			for(int i=0; i < MO.Count; i++)
			{
				AttributeNode attr = (AttributeNode)MO[i];
				if(attr.a().Equals(q))
				{
					return attr.V();
				}
			}
			return null;
		}
		/// <summary>
		/// Ordinal, case-sensitive substring tests run in a fixed order, and the first match wins.
		/// "AN" must come before "A", and a name containing "ID" gives 1 even if it also contains
		/// "N". For example "X12_AN" gives 3, while "X12_DT" gives 5 only because it contains no
		/// "A". Lowercase names such as "xs:decimal" give 0.
		/// </summary>
		private int Get_DataType(string typeName)
		{
            int v;
            if (typeName.IndexOf("ID", StringComparison.Ordinal) >= 0)
            {
                v = 1;
            }
            else if (typeName.IndexOf("AN", StringComparison.Ordinal) >= 0)
            {
                v = 3;
            }
            else if (typeName.IndexOf("A", StringComparison.Ordinal) >= 0)
            {
                v = 2;
            }
            else if (typeName.IndexOf("DT", StringComparison.Ordinal) >= 0)
            {
                v = 5;
            }
            else if (typeName.IndexOf("TM", StringComparison.Ordinal) >= 0)
            {
                v = 6;
            }
            else if (typeName.IndexOf("N", StringComparison.Ordinal) >= 0)
            {
                v = 4;
            }
            else if (typeName.IndexOf("R", StringComparison.Ordinal) >= 0)
            {
                v = 7;
            }
            else
            {
                // that is "any".
                v = 0;
            }
            return v;
		}
	}

}
