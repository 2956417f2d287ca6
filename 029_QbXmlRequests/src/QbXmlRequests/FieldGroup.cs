namespace QbXmlRequests
{
	using System;


	/// <summary>
	/// This class is the super-class of all XML aggregate classes which hold any other values or aggregates.
	/// </summary>
	internal class FieldGroup : RequestField
	{
		public RequestField[] Fields;
		public int FieldCount = 0;

		internal FieldGroup()
		{
		}

		internal FieldGroup(object dataClient, string varTag, string var_name, int param_min_spec_version, int param_max_spec_version, int elementLevel) : base (dataClient, varTag, var_name, param_min_spec_version, param_max_spec_version, elementLevel)
		{
		}

		/// <summary>
		/// Gets a status indicating whether any element in this aggregate holds a value
		/// @Returns status True if an element in this object holds a value
		/// </summary>
		internal override bool HasAnyValue()
		{
			int iCount = 0;
			while (iCount < FieldCount)
			{
				if (Fields[iCount].HasAnyValue())
				{
					return true;
				}

				iCount++;
			}

			return false;
		}

		/// <summary>
		/// Gets the XML of this aggregate, or an empty string if it cannot be built
		/// </summary>
		internal override string GetSafeXml()
		{
			try
			{
				return BuildXml();
			}
			catch (QbSdkException)
			{
				return "";
			}
		}

		/// <summary>
		/// Searches this aggregate for the first element with matching ID and returns the string representation of the value it holds.
		/// </summary>
		public string SetExtraVersion(string paramstring)
		{
			int iCount = 0;
			while (iCount < FieldCount)
			{
				if (paramstring.Equals(Fields[iCount].GetRequestName()))
				{
					return Fields[iCount].GetSafeXml();
				}

				iCount++;
			}

			return "";
		}

		/// <summary>
		/// Searches this aggregate for the first element with matching ID and sets it; if it is an aggregate sets the response value of it to its XML string representation.
		/// </summary>
		public void SetValueByName(string pVal1, string pVal2)
		{
			int iCount = 0;
			while (iCount < FieldCount)
			{
				if (pVal1.Equals(Fields[iCount].GetRequestName()))
				{
					Fields[iCount].SetValue(pVal2);
					return;
				}

				iCount++;
			}

			// An unknown name is an error here, whereas the lookup above returns an empty string.
			throw new QbRequestException(211, "Unsupported field: ", pVal1);
		}

		/// <summary>
		/// Gets XML-escaped string representation of the values contained in this data field (including all descendants), note that this method also handles the necessity and exclusion factors
		/// @Returns - a string containing the XML-escaped string representation of the values contained in this data field (including all descendants) or a zero length allocated string.
		/// </summary>
		protected internal virtual string BuildFieldContent()
		{
			string str_local = "";

			int iCount = 0;
			while (iCount < FieldCount)
			{
				if (Fields[iCount] != null)
				{
					int includeExclude = Fields[iCount].ResolveRequirement(currentContext);

					// Code 0 means required, so an empty required child raises error 201 rather
					// than being left out.
					if ((includeExclude == 0) && (!Fields[iCount].HasAnyValue()))
					{
						throw new QbRequestException(201, "Required field " + Fields[iCount].GetRequestName() + " not specified.");
					}

					// Code 2 children are never written; codes 0 and 1 still need IsSerializable
					// to pass.
					if (((includeExclude == 1) || (includeExclude == 0)) && Fields[iCount].IsSerializable(currentContext))
					{
						str_local = str_local + Fields[iCount].BuildValueFor(currentContext);
					}
				}

				iCount++;
			}

			return str_local;
		}

		internal override string BuildXml()
		{
			TextBuffer sb_local = new TextBuffer();

			// Contexts outside 0, 1, 7 and 8 emit the children with no wrapping tag.
			switch (currentContext)
			{
				case 1:
					sb_local.Append(OpenModTag());
					break;
				case 0:
					sb_local.Append(OpenTag());
					break;
				case 7:
				case 8:
					sb_local.Append("<" + GetDisplayName() + ">");
					break;
			}

			sb_local.Append(BuildFieldContent());

			switch (currentContext)
			{
				case 1:
					sb_local.Append(CloseModTag());
					break;
				case 0:
					sb_local.Append(CloseTag());
					break;
				case 7:
				case 8:
					sb_local.Append("</" + GetDisplayName() + ">");
					break;
			}

			string returnString = sb_local.GetText();
			return returnString;
		}

		/// <summary>
		/// Gets XML-escaped tag to start this element, including values of any attributes in the start tag; should be overridden by aggregate classes.  <b>Note:</b> This version of the method does not include a space or newline in the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the XML-escaped string containing the tag to begin this element
		/// </summary>
		public virtual string OpenTag()
		{
			string strVar = "<" + GetDisplayName() + ">";
			return strVar;
		}

		/// <summary>
		/// Gets XML-escaped tag to end this element, including values of any attributes in the end tag; should be overridden by aggregate classes. <b>Note:</b> This version of the method does not include a space or newline in the end of the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the XML-escaped string containing the tag to end this element
		/// </summary>
		public virtual string CloseTag()
		{
			string strVar = "</" + GetDisplayName() + ">";
			return strVar;
		}

		/// <summary>
		/// Gets <format>XML-escaped</format> tag to start this element, including values of any attributes in the start tag; should be overridden by aggregate classes.  <b>Note:</b> This version of the method does not include a space or newline in the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the <format>XML-escaped</format> string containing the tag to begin this element
		/// </summary>
		public virtual string OpenModTag()
		{
			string strVar = OpenTag();
			return strVar;
		}

		/// <summary>
		/// Gets <format>XML-escaped</format> tag to end this element, including values of any attributes in the end tag; should be overridden by aggregate classes. <b>Note:</b> This version of the method does not include a space or newline in the end of the returned string. It is expected these characters will be appended by the caller.
		/// @Returns - the <format>XML-escaped</format> string containing the tag to end this element
		/// </summary>
		public virtual string CloseModTag()
		{
			string strVar = CloseTag();
			return strVar;
		}

		/// <summary>
		/// Sets the value specified to each data field that is contained in this aggregate field
		/// @dataDocument the QBXML document to parse
		/// </summary>
		internal override void SetValue(string paramOString)
		{
			int iCount = 0;
			// An empty string clears every child instead of being parsed.
			if (paramOString.Length == 0)
			{
				iCount = 0;
				while (iCount < FieldCount)
				{
					Fields[iCount].SetValue("");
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
					// The input is wrapped in one root so a list of sibling elements parses as a
					// document.
					rqXmlUtil.LoadXml("<DummyTag>" + paramOString + "</DummyTag>");
				}
				catch (QbSdkException)
				{
					throw new QbRequestException(901, "Unable to parse input string.");
				}

				if (rqXmlUtil.MoveTo("/DummyTag"))
				{
					ObjectList xmlVector = rqXmlUtil.GetChildNodes();

					iCount = 0;
					while (iCount < xmlVector.GetCount())
					{
						XmlNode pXmlTag = (XmlNode) xmlVector.GetItem(iCount);

						int jCount = 0;
						while (jCount < FieldCount)
						{
							// Children are matched by display name, which can vary with version,
							// so parsing follows the same naming as building. Only the first match
							// is set.
							if (pXmlTag.GetName().Equals(Fields[jCount].GetDisplayName()))
							{
								if (pXmlTag.GetChildCount() == 0)
								{
									Fields[jCount].SetValue(pXmlTag.GetText());
								}
								else
								{
									// A child with nested elements receives the inner XML text
									// instead of the element text.
									Fields[jCount].SetValue(rqXmlUtil.GetShipAddress(pXmlTag));
								}

								break;
							}

							jCount++;
						}

						iCount++;
					}
				}
			}
		}
	}
}
