namespace QbXmlRequests
{
	using System;

	/// <summary>
	/// Add/modify element whose tag prefix changes when a reference value is present.
	/// </summary>
	internal class AddModField : ValueField
	{
		protected internal ReferenceField ReferenceValue;
		protected internal StringField ValueField2;
		protected internal StringField ExtraField;
		protected internal RateField ChildList;

		internal string listPrefix;
		internal string itemName;
		internal string elementName;
		internal string parentPrefix;

		internal AddModField(object dataClient, string paramvarTag, string var_name, int param_min_spec_version, int param_max_spec_version, int elementLevel) : base (dataClient, paramvarTag, var_name, param_min_spec_version, param_max_spec_version, elementLevel)
		{
			OnInitialize();
		}

		internal AddModField()
		{
			Configure("", 1, 1, 2);
		}

		public string GetPrefix()
		{
			string addTag = listPrefix;
			return addTag;
		}

		public virtual string GetElementName()
		{
			string modTag = elementName;
			return modTag;
		}

		public string GetItemName()
		{
			string idTag = itemName;
			return idTag;
		}

		internal override string GetDisplayName()
		{
			string strVar = GetElementName();
			return strVar;
		}

		public void SetPrefix(string paramstring)
		{
			listPrefix = paramstring;
		}

		/// <summary>
		/// Despite its name this sets the element name used as the display name; it hides the base
		/// SetValueText, so no parsing happens.
		/// </summary>
		public void SetValueText(string paramstring)
		{
			elementName = paramstring;
		}

		/// <summary>
		/// Despite its name this sets the item name used as the tag prefix when a reference is
		/// present.
		/// </summary>
		public void SetExtraVersion(string paramstring)
		{
			itemName = paramstring;
		}

		public void SetParentPrefix(string paramstring)
		{
			this.parentPrefix = paramstring;
		}

		protected internal bool HasReferenceValue()
		{
			bool returnBool;
			if (ReferenceValue == null)
			{
				returnBool = false;
			}
			else if (ReferenceValue.HasAnyValue())
			{
				returnBool = true;
			}
			else
			{
				returnBool = false;
			}
			return returnBool;
		}

		/// <summary>
		/// Gets XML-escaped tag to start this element, including values of any attributes in the start tag; should be overridden by aggregate classes.  <b>Note:</b> This version of the method does not include a space or newline in the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the XML-escaped string containing the tag to begin this element
		/// </summary>
		public override string OpenTag()
		{
			// With a reference the item name is the prefix, e.g. item name "X" gives "<XAdd>";
			// otherwise the list prefix is used.
			string strVar = "<" + (HasReferenceValue() ? GetItemName() : GetPrefix()) + "Add>";
			return strVar;
		}

		/// <summary>
		/// Gets XML-escaped tag to end this element, including values of any attributes in the end tag; should be overridden by aggregate classes. <b>Note:</b> This version of the method does not include a space or newline in the end of the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the XML-escaped string containing the tag to end this element
		/// </summary>
		public override string CloseTag()
		{
			string strVar = "</" + (HasReferenceValue() ? GetItemName() : GetPrefix()) + "Add>";
			return strVar;
		}

		/// <summary>
		/// Gets <format>XML-escaped</format> tag to start this element, including values of any attributes in the start tag; should be overridden by aggregate classes.  <b>Note:</b> This version of the method does not include a space or newline in the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the <format>XML-escaped</format> string containing the tag to begin this element
		/// </summary>
		public override string OpenModTag()
		{
			string strVar = "<" + (HasReferenceValue() ? GetItemName() : GetPrefix()) + "Mod>";
			return strVar;
		}

		/// <summary>
		/// Gets <format>XML-escaped</format> tag to end this element, including values of any attributes in the end tag; should be overridden by aggregate classes. <b>Note:</b> This version of the method does not include a space or newline in the end of the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the <format>XML-escaped</format> string containing the tag to end this element
		/// </summary>
		public override string CloseModTag()
		{
			string strVar = "</" + (HasReferenceValue() ? GetItemName() : GetPrefix()) + "Mod>";
			return strVar;
		}

		internal override string BuildXml()
		{
			string returnString;

			if (this.valueText.Length > 0 && !this.IsEmpty())
			{
				returnString = this.valueText;
			}
			else
			{
				// Stored text is discarded once it is no longer used, so later calls rebuild the
				// XML.
				this.valueText = "";
				if (HasReferenceValue() == true)
				{
					returnString = BuildBody();
				}
				else
				{
					returnString = base.BuildXml();
				}
			}
			return returnString;
		}

		/// <summary>
		/// Gets XML-escaped string representation of the values contained in this data field (including all descendants) using ADD_MOD style attrib
		/// 
		/// @Returns - a string containing the XML-escaped string representation of the values contained in this data field (including all descendants)
		/// </summary>
		protected internal string BuildBody()
		{
			string str_local = "";
			// Context 0 writes Add tags; every other context writes Mod tags.
			str_local = str_local + (currentContext == 0 ? OpenTag() : OpenModTag());

			// Children are written in a fixed order: value, reference, child list, extra field.
			if ((ValueField2.HasAnyValue()) && (ValueField2.IsSerializable(currentContext)))
			{
				str_local = str_local + ValueField2.BuildXml();
			}

			if ((ReferenceValue.HasAnyValue()))
			{
				str_local = str_local + ReferenceValue.BuildXml();
			}

			if ((this.ChildList.HasAnyValue()))
			{
				str_local = str_local + this.ChildList.BuildXml();
			}

			if ((ExtraField.HasAnyValue()) && (ExtraField.IsSerializable(currentContext)))
			{
				str_local = str_local + ExtraField.BuildXml();
			}

			str_local = str_local + (currentContext == 0 ? CloseTag() : CloseModTag());
			string returnString = str_local;
			return returnString;
		}

		/// <summary>
		/// Sets the value specified to each data field that is contained in this aggregate field
		/// @dataDocument the QBXML document to parse
		/// </summary>
		internal override void SetValue(string paramOString)
		{
			int iCount = 0;
			if (paramOString.Length == 0)
			{
				iCount = 0;
				while (iCount < base.FieldCount)
				{
					base.Fields[iCount].SetValue("");
					iCount++;
				}
			}
			else
			{
				XmlMessageParser rqXmlUtil = new XmlMessageParser();
				rqXmlUtil.Reset();
				try
				{
					rqXmlUtil.SetNormalized(true);
					// Unlike the base class there is no wrapper root, so the input must already be
					// a single root element.
					rqXmlUtil.LoadXml(paramOString);
				}
				catch (QbSdkException)
				{
					throw new QbRequestException(901, "Unable to parse input string.");
				}

				if (rqXmlUtil.MoveTo("/[1]"))
				{
					ObjectList xmlVector = rqXmlUtil.GetChildNodes();

					iCount = 0;
					while (iCount < xmlVector.GetCount())
					{
						XmlNode pXmlTag = (XmlNode) xmlVector.GetItem(iCount);

						int jCount = 0;
						while (jCount < base.FieldCount)
						{
							if (pXmlTag.GetName().Equals(base.Fields[jCount].GetDisplayName()))
							{
								if (pXmlTag.GetChildCount() == 0)
								{
									base.Fields[jCount].SetValue(pXmlTag.GetText());
								}
								else
								{
									base.Fields[jCount].SetValue(rqXmlUtil.GetShipAddress(pXmlTag));
								}

								// Parsed values clear the default flag, so IsEmpty stops forcing a
								// rebuild.
								base.Fields[jCount].SetDefaultSet(false);

								break;
							}

							jCount++;
						}

						iCount++;
					}
				}
			}
		}

		public string GetAlternateCode()
		{
			string paramString = ValueField2.GetText();
			return paramString;
		}

		public void SetFirstValue(string paramstring)
		{
			ValueField2.SetText(paramstring);
		}
	}
}
