namespace QbXmlRequests
{
	using System;

	/// <summary>
	/// Base for list objects whose queries, deletes and add/modify messages are keyed by ListID or
	/// FullName; subclasses supply the element name.
	/// </summary>
	internal abstract class ListQueryRequest : FieldTableBase
	{
		internal override string BuildListIdOpen()
		{
			string paramStr = "<" + XmlElementName() + "QueryRq><ListID>";
			return paramStr;
		}

		/// <summary>
		/// Closes the ListID query; filters and the owner element must sit inside the QueryRq
		/// element, so they are appended before its end tag.
		/// </summary>
		internal override string BuildListIdClose()
		{
			string paramStr = "</ListID>";
			paramStr += BuildQueryFilters();

			// OwnerID is sent only from version 2.0 on, and only when the subclass does not
			// suppress it.
			if (IsVersionAtLeast("2.0") && (!this.SuppressesOwnerId()))
			{
				paramStr += "<OwnerID>0</OwnerID>";
			}

			paramStr = paramStr + "</" + XmlElementName() + "QueryRq>";
			string str;
			return str = paramStr;
		}

		internal virtual string BuildFullNameOpen()
		{
			string paramStr = "<" + XmlElementName() + "QueryRq><FullName>";
			return paramStr;
		}

		/// <summary>
		/// Mirrors the ListID close so both query forms carry the same filters and owner element.
		/// </summary>
		internal virtual string BuildFullNameClose()
		{
			string paramStr = "</FullName>";
			paramStr += BuildQueryFilters();

			if (IsVersionAtLeast("2.0") && (!this.SuppressesOwnerId()))
			{
				paramStr += "<OwnerID>0</OwnerID>";
			}

			paramStr = paramStr + "</" + XmlElementName() + "QueryRq>";
			return paramStr;
		}

		/// <summary>
		/// Provides a QBXML list delete request for individual delete.
		/// </summary>
		/// <returns>A string of QBXML requesting a list delete.</returns>
		internal override string BuildDeleteOpen()
		{
			string str = "<ListDelRq><ListDelType>" + XmlElementName() + "</ListDelType>";
			return str;
		}

		/// <summary>
		/// Provides the ending portion of a QBXML list delete request for individual delete.
		/// </summary>
		/// <returns>A string containing the end portion of QBXML requesting a list delete.</returns>
		internal override string BuildDeleteClose()
		{
			string str = "</ListDelRq>";
			return str;
		}

		/// <summary>
		/// Hook for subclasses that reshape a full name before it is placed in the query; here the
		/// name passes through unchanged.
		/// </summary>
		internal virtual string FormatName(string paramStr)
		{
			string str = paramStr;
			return str;
		}

		public ListQueryRequest(object dataClient) : base (dataClient)
		{
		}

		protected internal override void ValidateRequest()
		{
		}

		/// <summary>
		/// Builds a QBXML query of this object by full name and queues it as a request.
		/// </summary>
		/// <param name="paramStr">A string containing the full name of the QuickBooks object.</param>
		public virtual void QueryByName(string paramStr)
		{
			// The name is escaped before the empty check, so a name of only whitespace is rejected
			// with error 110.
			paramStr = XmlMessageParser.EscapeXml(paramStr.Trim());

			if (paramStr.Equals(""))
			{
				throw new QbRequestException(110, "A full name must be specified to GetByName.");
			}

			string str4 = this.FormatName(paramStr);
			// Context 3 is used both to open the envelope and to queue the request, so the two
			// must stay in step.
			string rqXML = BuildRequestOpen(3) + BuildFullNameOpen() + str4 + BuildFullNameClose() + this.BuildRequestClose();

			this.QueueRequest(rqXML, 3);
		}

		/// <summary>
		/// This method provides a caller with the QBXML query for a QuickBooks object by full name. 
		/// </summary>
		/// <param name="paramStr">A string containing the full name of the QuickBooks object.</param>
		public string BuildNameQuery(string paramStr)
		{
			paramStr = XmlMessageParser.EscapeXml(paramStr.Trim());

			if (paramStr.Equals(""))
			{
				throw new QbRequestException(110, "A full name must be specified to GetByName.");
			}

			string str4 = this.FormatName(paramStr);

			string rqXML;
			if (this.IncludeEnvelope)
			{
				rqXML = BuildRequestOpen(3) + BuildFullNameOpen() + str4 + BuildFullNameClose() + this.BuildRequestClose();
			}
			else
			{
				rqXML = BuildFullNameOpen() + str4 + BuildFullNameClose();
			}

			return rqXML;
		}

		protected internal override string BuildQueryFromFilter(ConfigReader paramBd)
		{
			string rqXML;
			if (paramBd.HasKey("GetByName"))
			{
				// A GetByName key with no value yields an empty request rather than the error
				// BuildNameQuery would throw.
				if (paramBd.IsEmpty())
				{
					rqXML = "";
				}
				else
				{
					rqXML = this.BuildNameQuery(paramBd.GetValue());
				}
			}
			else
			{
				rqXML = base.BuildQueryFromFilter(paramBd);
			}

			return rqXML;
		}
	}
}
