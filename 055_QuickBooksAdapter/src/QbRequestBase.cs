/*
 * Builds qbXML add, modify, delete and get requests for one entity from its field descriptors,
 * sends them through the QuickBooksSession base, and loads the returned object's elements back
 * into those fields. Subclasses supply the entity tags and the Fields array. BuildFieldXml turns
 * the fields into XML for an operation code (0 add, 1 modify, 5 delete, 7 and 8 export).
 * SendRequest records and sends the request, and ParseReturnedObject checks the status codes
 * before ParseXml fills the fields. Name-based configuration reads and writes go through
 * ReadSpecialField, which also drives export and import of a checksummed AcctSync-Export document.
 */
using System;
namespace QuickBooksAdapter
{
	/// <summary>
	/// Base for entity requests. Subclasses supply the tag names, the Fields array and FieldCount,
	/// and may override the virtual hooks such as OnFieldPrepare, ThrowSpecialUsage and
	/// RejectUpdate.
	/// </summary>
	internal abstract class QbRequestBase : QuickBooksSession
	{
		/// <summary>
		/// Element name stem that every Add and Mod tag is built from. It is also the element name
		/// that ImportAcctSync accepts and that BuildExportXml writes.
		/// </summary>
		internal abstract string EntityTag();

		internal abstract string GetOpenTag();

		internal abstract string GetCloseTag();

		internal abstract string DeleteOpenTag();

		internal abstract string DeleteCloseTag();

		/// <summary>
		/// Called first by ResetCollections, before the shared lists are replaced, so a subclass
		/// can clear its own per-response state.
		/// </summary>
		protected internal abstract void OnReset();

		/// <summary>
		/// With an EntityTag of Item this returns "&lt;ItemAddRq&gt;&lt;ItemAdd&gt;". SendAdd
		/// passes it as the open tag, and BuildAddRequestClose supplies the matching close tags.
		/// </summary>
		internal string CreateRequestXml()
		{
			var xml = "<" + this.EntityTag() + "AddRq><" + this.EntityTag() + "Add>";
			return xml;
		}

		internal string BuildAddRequestClose()
		{
			var xml = "</" + this.EntityTag() + "Add></" + this.EntityTag() + "AddRq>";
			return xml;
		}

		/// <summary>
		/// Mirrors the Add pair for SendMod; with Item it returns
		/// "&lt;ItemModRq&gt;&lt;ItemMod&gt;".
		/// </summary>
		internal string BuildModRequestOpen()
		{
			var xml = "<" + this.EntityTag() + "ModRq><" + this.EntityTag() + "Mod>";
			return xml;
		}

		internal string BuildModRequestClose()
		{
			var xml = "</" + this.EntityTag() + "Mod></" + this.EntityTag() + "ModRq>";
			return xml;
		}

		/// <summary>
		/// Tests only the prefix of qbxmlVersion. A version string starting with CA, OZ, AU or UK
		/// counts as extended.
		/// </summary>
		public bool IsExtendedLocale()
		{
			var result = this.qbxmlVersion.StartsWith("CA") || this.qbxmlVersion.StartsWith("OZ") || this.qbxmlVersion.StartsWith("AU") || this.qbxmlVersion.StartsWith("UK");
			return result;
		}

		/// <summary>
		/// Same prefix test as IsExtendedLocale, but without CA.
		/// </summary>
		public bool IsAustralianLocale()
		{
			var result = this.qbxmlVersion.StartsWith("OZ") || this.qbxmlVersion.StartsWith("AU") || this.qbxmlVersion.StartsWith("UK");
			return result;
		}

		/// <summary>
		/// True only while BuildExportXml is running BuildFieldXml, which lets field code tell
		/// export output apart from a live request.
		/// </summary>
		public bool IsExporting()
		{
			var result = this.exporting;
			return result;
		}

		/// <summary>
		/// Every list starts empty and the mode starts at 0, so a new request sends to QuickBooks
		/// rather than only building XML.
		/// </summary>
		internal QbRequestBase(object a) : base(a)
		{
			this.LastRequestXml = "";
			this.LastResponseXml = "";
			this.IncludeRetElements = "";
			this.importAttributeNames = new ItemList();
			this.importAttributeValues = new ItemList();
			this.FieldNames = new ItemList();
			this.FieldValues = new ItemList();
			this.appendAfterFields = new ItemList();
			this.appendAfterXml = new ItemList();
			this.Document.uA();
			this.RequestMode = 0;
		}

		/// <summary>
		/// Maps a configuration name to a field index and a kind (PlainField, IdField or
		/// NameField). An exact field name wins. Otherwise a trailing Name or Id is dropped and the
		/// rest is looked up, so a reference field answers both its Id and its Name form. The 4 and
		/// 2 subtracted from the length are the lengths of those suffixes.
		/// </summary>
		private Coordinate ResolveField(string name)
		{
			var x = this.FindFieldIndex(name);
			var d = QbRequestBase.PlainField;
			if (x >= 0)
			{
				return new Coordinate(x, QbRequestBase.PlainField);
			}
			if (name.EndsWith("Name"))
			{
				d = QbRequestBase.NameField;
				x = this.FindFieldIndex(StringUtil.g(name, 0, name.Length - 4));
			}
			else if (name.EndsWith("Id"))
			{
				d = QbRequestBase.IdField;
				x = this.FindFieldIndex(StringUtil.g(name, 0, name.Length - 2));
			}
			// X stays negative (-100) when nothing matches, and callers test X >= 0 before
			// indexing Fields.
			return new Coordinate(x, d);
		}

		/// <summary>
		/// Linear scan over the first FieldCount descriptors, comparing with StringUtil.xb. It
		/// returns -100 rather than -1 on a miss, so callers must test for a negative value, not
		/// for -1.
		/// </summary>
		protected internal int FindFieldIndex(string name)
		{
			var e = 0;
			while (e < this.FieldCount)
			{
				var text = this.Fields[e].mm();
				if (StringUtil.xb(text, name))
				{
					return e;
				}
				e++;
			}
			return -100;
		}

		/// <summary>
		/// Returns the first index among the first aD entries whose name equals ct, or -1. Setting
		/// i to aD ends the loop early at that first match.
		/// </summary>
		protected internal int FindValueIndex(string[] fD, string ct, int aD)
		{
			var num = -1;
			for (var i = 0; i < aD; i++)
			{
				var flag = fD[i].Equals(ct);
				if (flag)
				{
					num = i;
					i = aD;
				}
			}
			return num;
		}

		/// <summary>
		/// Looks up descriptor p among the parsed element names. On a hit it parses the matching
		/// value into p. When a is set and p is not yet modified, it also calls f(true) on p. The
		/// hit index is returned so ParseResponseFields can mark that element as consumed.
		/// </summary>
		protected internal int MatchField(FieldDescriptor p, string[] fD, string[] pP, int aD, bool a)
		{
			var num = this.FindValueIndex(fD, p.MX(), aD);
			var flag = num != -1;
			if (flag)
			{
				p.ParseValue(pP[num]);
				var flag2 = a && !p.IsModified();
				if (flag2)
				{
					p.f(true);
				}
			}
			return num;
		}

		/// <summary>
		/// Builds the field XML for one operation code, in Fields order. Null slots and fields
		/// excluded for the current session-ticket state are skipped, and modify (1) also skips z()
		/// fields under session tickets. kI(a) gives a usage code. Code 3 is resolved through
		/// ThrowSpecialUsage. Code 0 on an unmodified field throws 201. Code 2 suppresses output
		/// and, on modify with Mo() set, posts status 801. Any appendafter XML registered for a
		/// field follows that field directly.
		/// </summary>
		protected internal virtual string BuildFieldXml(int a)
		{
			var text = "";
			var flag = false;
			this.OnFieldPrepare(a);
			for (var i = 0; i < this.FieldCount; i++)
			{
				var flag2 = this.Fields[i] != null;
				if (flag2)
				{
					flag2 = ((base.HasSessionTickets() && this.Fields[i].A()) || (!base.HasSessionTickets() && this.Fields[i].d()));
					if (flag2)
					{
						continue;
					}
					flag2 = (a == 1 && base.HasSessionTickets() && this.Fields[i].z());
					if (flag2)
					{
						continue;
					}
					// flag records that this usage came from ThrowSpecialUsage, which later
					// selects the "required in this context" wording over the plain one.
					var num = this.Fields[i].kI(a);
					flag = (num == 3);
					if (flag)
					{
						num = this.ThrowSpecialUsage(i, a);
					}
					flag2 = (num == 2 && this.Fields[i].Mo() && a == 1);
					if (flag2)
					{
						var aM = 801;
						var subject = string.Concat(new string[]
						{
							"User-set value of ",
							this.Fields[i].mm(),
							": ",
							this.Fields[i].GetRawValue(),
							" cannot be set for this operation. Ignoring."
						});
						this.NotifyStatus(aM, subject);
					}
					// Both required-field checks throw the same code 201. They differ only in
					// message, depending on whether the requirement came from a special usage.
					flag2 = (num == 0 && !this.Fields[i].IsModified() && flag);
					if (flag2)
					{
						throw new RequestException(201, "Field " + this.Fields[i].mm() + " is required in this context.");
					}
					flag2 = (num == 0 && !this.Fields[i].IsModified());
					if (flag2)
					{
						throw new RequestException(201, "Required field " + this.Fields[i].mm() + " not specified.");
					}
					flag2 = (num != 2 && this.Fields[i].kN(a));
					if (flag2)
					{
						text += this.Fields[i].h(a);
					}
					// appendafter entries are keyed by the field's MX() value. Only the first
					// registered entry for a field is used, because IndexOf stops at the first
					// match.
					var num2 = this.appendAfterFields.IndexOf(this.Fields[i].MX());
					flag2 = (num2 != -1);
					if (flag2)
					{
						text += this.appendAfterXml.q(num2);
					}
				}
			}
			// For export (7 or 8), elements left unmatched by the last parse are written back
			// verbatim as <name>value</name>, so an export round-trips elements that have no field
			// descriptor.
			flag = (a == 7 || a == 8);
			if (flag)
			{
				for (var i = 0; i < this.FieldNames.v(); i++)
				{
					text = text + "<" + this.FieldNames.q(i) + ">";
					text += this.FieldValues.q(i);
					text = text + "</" + this.FieldNames.q(i) + ">";
				}
			}
			return text;
		}

		/// <summary>
		/// base.CreateRequestXml calls the QuickBooksSession method, not the Add-tag method of the
		/// same name in this class. The caller's openTag and closeTag wrap the field XML, and
		/// GetMessageFooter closes the message.
		/// </summary>
		protected internal virtual string BuildRequestXml(int operation, string openTag, string closeTag)
		{
			var xml = base.CreateRequestXml() + openTag + this.BuildFieldXml(operation) + closeTag + this.GetMessageFooter();
			return xml;
		}

		/// <summary>
		/// True when a non-null field named Id has been modified. BuildExportXml uses this to
		/// choose operation 7 (Id set) or 8 (no Id).
		/// </summary>
		private bool IsIdSet()
		{
			for (var i = 0; i < this.FieldCount; i++)
			{
				var flag = this.Fields[i] != null;
				if (flag)
				{
					flag = this.Fields[i].mm().Equals("Id") && this.Fields[i].IsModified();
					if (flag)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The checksum covers exactly the SenderName, SenderAddress and entity elements placed
		/// inside the root element. ImportAcctSync recomputes it over that same inner span and
		/// compares it with the MIC attribute. Sender elements are written only when non-empty.
		/// </summary>
		public virtual string BuildExportXml()
		{
			// The exporting flag is cleared right after building. If BuildFieldXml throws for a
			// missing required field, the flag is not reset on that path.
			this.exporting = true;
			var value = this.BuildFieldXml(this.IsIdSet() ? 7 : 8);
			this.exporting = false;
			var text = "<" + this.EntityTag() + ">";
			var text2 = "</" + this.EntityTag() + ">";
			var text3 = "";
			var flag = !this.senderName.Equals("");
			if (flag)
			{
				text3 = text3 + "<SenderName>" + this.senderName + "</SenderName>";
			}
			flag = !this.senderAddress.Equals("");
			if (flag)
			{
				text3 = text3 + "<SenderAddress>" + this.senderAddress + "</SenderAddress>";
			}
			text3 = text3 + text + value + text2;
			var num = Checksum.ComputeChecksum(text3);
			var text4 = "<?xml version=\"1.0\" ?>";
			text4 += "<AcctSync-Export Version=\"1.0.2";
			text4 = text4 + "\" MIC=\"" + num + "\">";
			text4 += text3;
			return text4 + "</AcctSync-Export>";
		}

		/// <summary>
		/// Builds the export before throwing 862, so errors from BuildFieldXml, such as 201 for a
		/// missing required field, are raised before 862.
		/// </summary>
		public void RejectWebExport()
		{
			var text = this.BuildExportXml();
			throw new RequestException(862, "There is no HTTP context.");
		}

		protected internal virtual bool IsEntityTag(string name)
		{
			var result = name.Equals(this.EntityTag());
			return result;
		}

		/// <summary>
		/// Public entry for handing in response text obtained outside SendRequest; it delegates to
		/// ProcessXmlResponse.
		/// </summary>
		public virtual void HandleResponse(string response)
		{
			this.ProcessXmlResponse(response);
		}

		/// <summary>
		/// Loads one object from an AcctSync-Export document. The root attributes are kept so
		/// import- configuration names can read them back. The MIC checksum must match the text
		/// between the root tags. After that, children may be SenderName, SenderAddress or exactly
		/// one entity element, and anything else throws 500. The entity is parsed with markModified
		/// true, so imported values are sent by a later add or modify.
		/// </summary>
		public virtual void ImportAcctSync(string data)
		{
			try
			{
				this.importAttributeNames = new ItemList();
				this.importAttributeValues = new ItemList();
				var parser = new QbXmlParser();
				parser.uA();
				parser.Sy(true);
				parser.SI(data);
				parser.Sn("/AcctSync-Export");
				parser.ConvertEncoding = this.AutoDecodeEnabled;
				var text = "";
				var text2 = "";
				for (var i = 0; i < parser.z(); i++)
				{
					this.importAttributeNames.Add(parser.P(i));
					this.importAttributeValues.Add(parser.q(i));
					var flag = parser.P(i).Equals("Version");
					if (flag)
					{
						text = parser.q(i);
					}
					flag = parser.P(i).Equals("MIC");
					if (flag)
					{
						text2 = parser.q(i);
					}
				}
				// num2 is the first '<' after the root's own opening tag, which is where
				// BuildExportXml's checksummed text starts. The span from num2 to the closing root
				// tag is checksummed, and a missing element or a close tag that comes before it
				// fails as invalid data.
				var num = data.IndexOf("<AcctSync-Export");
				var num2 = data.IndexOf("<", num + 1);
				var num3 = data.IndexOf("</AcctSync-Export>");
				var flag0 = num2 == -1 || num3 < num2 || !string.Concat(Checksum.ComputeChecksum(StringUtil.g(data, num2, num3))).Equals(text2);
				if (flag0)
				{
					throw new RequestException(500, "Invalid data for import.");
				}
				var nodes = parser.ui();
				var num4 = 0;
				for (var i = 0; i < nodes.v(); i++)
				{
					var node = (XmlNode)nodes.v(i);
					var name = node.u();
					var flag = name.Equals("SenderName");
					if (flag)
					{
						this.senderName = parser.GetEncodedText(node);
					}
					else
					{
						flag = name.Equals("SenderAddress");
						if (flag)
						{
							this.senderAddress = parser.GetAlternateName(node);
						}
						else
						{
							flag = this.IsEntityTag(name);
							if (flag)
							{
								// Counts entity elements so that a second one throws 500 instead
								// of overwriting the first.
								num4++;
								flag = (num4 > 1);
								if (flag)
								{
									throw new RequestException(500, "Can't import multiple objects at once.");
								}
								var text3 = parser.GetDisplayName(node);
								// The importing flag is set only around ParseXml, so field parsing
								// can tell an import apart from a response.
								this.importing = true;
								this.ParseXml(text3, true);
								this.importing = false;
							}
							else
							{
								throw new RequestException(500, "Import: Unrecognized element " + name + ".");
							}
						}
					}
				}
			}
			catch (AccountingException ex)
			{
				this.importing = false;
				var flag = ex is RequestException;
				if (flag)
				{
					throw ex;
				}
				throw new RequestException(500, "Invalid data for import.");
			}
		}

		/// <summary>
		/// Identifies child elements that must not fall into the FieldNames/FieldValues extras:
		/// names containing LineRet or LineGroupRet, and exactly DataExtRet. LineGroupRet needs its
		/// own test because it does not contain the text LineRet.
		/// </summary>
		private bool IsLineOrDataExtElement(string a)
		{
			bool result;
			var flag = a.IndexOf("LineRet") != -1;
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = (a.IndexOf("LineGroupRet") != -1);
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = a.Equals("DataExtRet");
					if (flag)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Pulls the first DataExtName and DataExtValue pair out of a DataExtRet element's inner
		/// text. The offsets 13 and 14 are the lengths of "&lt;DataExtName&gt;" and
		/// "&lt;DataExtValue&gt;", so only the text between each pair of tags is unescaped and
		/// stored. A missing closing tag throws 901.
		/// </summary>
		public void ParseDataExt(string a)
		{
			var num = a.IndexOf("<DataExtName>");
			var num2 = -1;
			var flag = num != -1;
			if (flag)
			{
				num2 = a.IndexOf("</DataExtName>", num);
			}
			var num3 = a.IndexOf("<DataExtValue>");
			var num4 = -1;
			flag = (num3 != -1);
			if (flag)
			{
				num4 = a.IndexOf("</DataExtValue>", num3);
			}
			flag = (num2 != -1 && num4 != -1);
			if (flag)
			{
				var value = QbXmlParser.UnescapeXml(StringUtil.g(a, num + 13, num2));
				var value2 = QbXmlParser.UnescapeXml(StringUtil.g(a, num3 + 14, num4));
				this.DataExtNames.Add(value);
				this.DataExtValues.Add(value2);
			}
			else
			{
				throw new RequestException(901, "Error in XML Parser: No elements available.");
			}
		}

		/// <summary>
		/// Reads every child of the first element. A child becomes the value of a field descriptor
		/// when one matches it by name. Otherwise it is kept as an extra name and value unless it
		/// is a line or DataExtRet element. DataExtRet children are also parsed into the
		/// custom-field lists. All four lists are replaced first, so nothing from an earlier object
		/// survives.
		/// </summary>
		protected internal void ParseResponseFields(QbXmlParser r, bool a)
		{
			r.Sn("/[1]");
			var nodes = r.ui();
			var v = nodes.v();
			var array = new string[v];
			var array2 = new string[v];
			for (var i = 0; i < v; i++)
			{
				var node = (XmlNode)nodes.v(i);
				array[i] = node.u();
				// Which text accessor is used depends on node.A(). Elements with A() == 0 are read
				// through GetEncodedText, and others through GetAlternateName.
				bool flag = node.A() == 0;
				if (flag)
				{
					array2[i] = r.GetEncodedText(node);
				}
				else
				{
					array2[i] = r.GetAlternateName(node);
				}
			}
			var array3 = new bool[v];
			this.FieldNames = new ItemList();
			this.FieldValues = new ItemList();
			this.DataExtNames = new ItemList();
			this.DataExtValues = new ItemList();
			bool flag2;
			for (var i = 0; i < v; i++)
			{
				array3[i] = false;
			}
			for (var i = 0; i < this.FieldCount; i++)
			{
				flag2 = (this.Fields[i] != null);
				if (flag2)
				{
					var num = this.MatchField(this.Fields[i], array, array2, v, a);
					flag2 = (num != -1);
					if (flag2)
					{
						array3[num] = true;
					}
				}
			}
			for (var i = 0; i < v; i++)
			{
				// Equivalent to "not consumed by a field and not a line or DataExtRet element".
				// Only such elements land in the extras lists.
				flag2 = !((!array3[i]) ? this.IsLineOrDataExtElement(array[i]) : true);
				if (flag2)
				{
					this.FieldNames.Add(array[i]);
					this.FieldValues.Add(array2[i]);
				}
				flag2 = array[i].Equals("DataExtRet");
				if (flag2)
				{
					this.ParseDataExt(array2[i]);
				}
			}
		}

		/// <summary>
		/// Hook run after the fields are filled, with the same parser, so a subclass can read
		/// elements such as line items that the generic pass skipped.
		/// </summary>
		protected internal virtual void OnAfterParse(QbXmlParser a)
		{
		}

		/// <summary>
		/// markModified is true only for imports. Responses pass false, so values loaded from
		/// QuickBooks are not flagged the same way and are not resent.
		/// </summary>
		protected internal virtual void ParseXml(string r, bool markModified)
		{
			var parser = new QbXmlParser();
			parser.Sy(true);
			parser.SI(r);
			parser.ConvertEncoding = this.AutoDecodeEnabled;
			this.ParseResponseFields(parser, markModified);
			this.OnAfterParse(parser);
		}

		/// <summary>
		/// Loads the response into the shared Document and checks it in order. First comes the
		/// sign-on ticket status, when a final session ticket exists. Next, a messageSetStatusCode
		/// attribute on MsgsRs means a reused request id (511). Last comes the first response's
		/// statusCode. Status 0 returns the content from Document.uJ(). A warning accepted by
		/// IsWarningIgnored is posted through NotifyStatus and returns "". Any other nonzero code
		/// is thrown as the exception CreateException built.
		/// </summary>
		protected internal string ParseReturnedObject(string response, int num)
		{
			RequestException hA = null;
			string result;
			try
			{
				this.Document.uA();
				this.Document.Sy(true);
				this.Document.SI(response);
				var flag = !this.qboeFinalSessionTicket.Equals("");
				if (flag)
				{
					hA = this.ParseReturnedObject(this.Document, num, "/" + this.GetRootElementName() + "/SignonMsgsRs/SignonTicketRs");
				}
				flag = (hA == null);
				if (flag)
				{
					var parser = this.Document;
					var array = new string[5];
					array[0] = "/";
					array[1] = this.GetRootElementName();
					array[2] = "/";
					array[3] = this.GetRootElementName();
					array[4] = "MsgsRs";
					// With a root element named Root this navigates to /Root/RootMsgsRs, whose
					// attributes are scanned for messageSetStatusCode.
					parser.Sn(string.Concat(array));
					var num2 = this.Document.z();
					for (var i = 0; i < num2; i++)
					{
						flag = this.Document.P(i).Equals("messageSetStatusCode");
						if (flag)
						{
							hA = new RequestException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
						}
					}
				}
				flag = (hA == null);
				if (flag)
				{
					var parser = this.Document;
					var array = new string[5];
					array[0] = "/";
					array[1] = this.GetRootElementName();
					array[2] = "/";
					array[3] = this.GetRootElementName();
					array[4] = "MsgsRs/[1]";
					parser.Sn(string.Concat(array));
					// A non-numeric statusCode makes int.Parse throw FormatException, which is
					// reported as 901 with the raw response attached.
					var num2 = int.Parse(this.Document.z("statusCode"));
					hA = this.CreateException(num2, QbXmlParser.UnescapeXml(this.Document.z("statusMessage")), num);
					flag = (hA.GetErrorCode() == 0);
					if (flag)
					{
						result = this.Document.uJ();
						return result;
					}
					flag = this.IsWarningIgnored(num2);
					if (flag)
					{
						this.NotifyStatus(num2, hA.GetErrorMessage());
						result = "";
						return result;
					}
				}
			}
			catch (FormatException)
			{
				throw new RequestException(901, "Failure to parse error code", response);
			}
			catch (AccountingException)
			{
				throw new RequestException(901, "Internal error in XML Parser (ParseForReturnedObject)", response);
			}
			// Reached when the sign-on check produced an exception, or when a status was neither
			// success nor an ignored warning.
			var flag2 = hA.GetErrorCode() != 0;
			if (flag2)
			{
				throw hA;
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Records the request, honours the build-only mode, sends, checks the status and reloads
		/// the fields. LastRequestXml holds the envelope-free form when IncludeProlog is false, but
		/// the full request is still what gets sent. In mode 1 the method stops after recording, so
		/// nothing is sent and no response is parsed.
		/// </summary>
		protected internal void SendRequest(string request, int op)
		{
			var flag = QbRequestBase.DebugEnabled;
			if (flag)
			{
				this.ClearPendingRequest("\n\n*** DEBUGGING INFO --- Outgoing To QB: \n" + request);
			}
			this.LastRequestXml = request;
			flag = !this.IncludeProlog;
			if (flag)
			{
				this.LastRequestXml = this.StripEnvelope(this.LastRequestXml);
			}
			flag = (this.RequestMode == 1);
			if (flag)
			{
				return;
			}
			var text = this.SendRequest(request);
			flag = QbRequestBase.DebugEnabled;
			if (flag)
			{
				this.ClearPendingRequest("\n\n*** DEBUGGING INFO --- Incoming From QB: \n" + text);
			}
			var text2 = this.ParseReturnedObject(text, op);
			// ResetCollections runs before the response is parsed, which also drops any
			// appendafter entries. Those entries therefore apply to one request only.
			this.ResetCollections();
			this.LastResponseXml = text2;
			// Only add (0), modify (1) and get (3) reload the fields from the returned object. A
			// delete (5) or an empty result leaves the fields as they were.
			flag = ((op == 3 || op == 1 || op == 0) && this.LastResponseXml.Length > 0);
			if (flag)
			{
				this.ParseXml(text2, false);
			}
		}

		/// <summary>
		/// Gives "" unless the qbXML version is at least 4.0 and QbRecordCounter.q returns non-zero
		/// for the list. Otherwise it emits one IncludeRetElement element per item of the array
		/// that StringUtil.z returns for the list and a comma.
		/// </summary>
		protected internal string BuildIncludeRetElements()
		{
			string result;
			if (!this.CheckVersion("4.0") || ((QbRecordCounter)this).q(this.IncludeRetElements) == 0)
			{
				result = "";
				return result;
			}
			string text = "";
			string[] array = StringUtil.z(this.IncludeRetElements, ",");
			bool flag = array != null;
			if (flag)
			{
				for (int i = 0; i < array.Length; i++)
				{
					text = text + "<IncludeRetElement>" + array[i] + "</IncludeRetElement>";
				}
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Cuts at two points when they are found. The first is just past the '&gt;' that closes
		/// the &lt;RootMsgsRq opening tag, passed to StringUtil.xv. The second is where
		/// GetMessageFooter's text begins, passed to StringUtil.g. If either marker is missing,
		/// that end of the text is left unchanged.
		/// </summary>
		protected internal string StripEnvelope(string text)
		{
			var num = text.IndexOf("<" + this.GetRootElementName() + "MsgsRq");
			var flag = num != -1;
			if (flag)
			{
				num = text.IndexOf(">", num);
				flag = (num != -1);
				if (flag)
				{
					text = StringUtil.xv(text, num + 1);
				}
			}
			num = text.IndexOf(this.GetMessageFooter());
			flag = (num != -1);
			if (flag)
			{
				text = StringUtil.g(text, 0, num);
			}
			return text;
		}

		protected internal virtual string RejectFieldName(int a)
		{
			throw new RequestException(303, "Invalid field index " + a);
		}

		protected internal virtual void OnFieldPrepare(int a)
		{
		}

		/// <summary>
		/// In this base, any field whose kI usage is 3 throws 903. A subclass that uses special
		/// usages overrides this method to return the real usage code (0, 2 or another) for that
		/// field and operation.
		/// </summary>
		protected internal virtual int ThrowSpecialUsage(int a, int b)
		{
			var code = 903;
			var array = new object[5];
			array[0] = "Internal Error: Special usage for field ";
			array[1] = a;
			array[2] = " under operation ";
			array[3] = b;
			array[4] = " should not exist";
			throw new RequestException(code, string.Concat(array));
		}

		protected internal virtual void ThrowInvalidFieldAt(int a, int r)
		{
			throw new RequestException(303, "Invalid field index " + a);
		}

		/// <summary>
		/// Throws 421 in this base. SendMod calls it before building the request, so modify works
		/// only in subclasses that override it.
		/// </summary>
		protected internal virtual void RejectUpdate()
		{
			throw new RequestException(421, "Update is not supported for this component.");
		}

		/// <summary>
		/// Returns RequestMode (0 or 1). The ticket checks in BuildFieldXml and
		/// EnsureConnectionReady call the QuickBooksSession method through base instead.
		/// </summary>
		public int HasSessionTickets()
		{
			var mode = this.RequestMode;
			return mode;
		}

		/// <summary>
		/// Only 0 (send) and 1 (build the request XML only) are accepted. Any other value throws
		/// 832 and leaves the mode unchanged.
		/// </summary>
		public void SetRequestMode(int mode)
		{
			var valid = mode == 1 || mode == 0;
			if (!valid)
			{
				throw new RequestException(832, "Invalid request mode.");
			}
			this.RequestMode = mode;
		}

		public string GetLastRequestXml()
		{
			var xml = this.LastRequestXml;
			return xml;
		}

		public string GetLastResponseXml()
		{
			var xml = this.LastResponseXml;
			return xml;
		}

		/// <summary>
		/// Accepts either a full response, recognised by the presence of "&lt;Root&gt;" for the
		/// root element name, which is unwrapped and status-checked as operation 0, or a bare
		/// object element used as is. The collections are reset first, and an empty result leaves
		/// the fields unparsed.
		/// </summary>
		public virtual void ProcessXmlResponse(string response)
		{
			this.ResetCollections();
			var flag = response.IndexOf("<" + this.GetRootElementName() + ">") != -1;
			if (flag)
			{
				response = this.ParseReturnedObject(response, 0);
			}
			this.LastResponseXml = response;
			flag = !response.Equals("");
			if (flag)
			{
				this.ParseXml(response, false);
			}
		}

		/// <summary>
		/// In build-only mode (1) no connection is needed. Otherwise, under session tickets, a
		/// missing final ticket throws 821 before any request is built.
		/// </summary>
		private void EnsureConnectionReady()
		{
			var flag = this.RequestMode == 1;
			if (flag)
			{
				return;
			}
			flag = (base.HasSessionTickets() && this.qboeFinalSessionTicket.Length == 0);
			if (flag)
			{
				throw new RequestException(821, "You must first explicitly open the connection to use QuickBooks Online.");
			}
		}

		public virtual void SendAdd()
		{
			this.EnsureConnectionReady();
			var request = this.BuildRequestXml(0, this.CreateRequestXml(), this.BuildAddRequestClose());
			this.SendRequest(request, 0);
		}

		/// <summary>
		/// The order is readiness check, connection-string reload, then RejectUpdate. In the base
		/// class the 421 thrown by RejectUpdate stops the request from being built.
		/// </summary>
		public virtual void SendMod()
		{
			this.EnsureConnectionReady();
			this.ReloadConnectionString(false);
			this.RejectUpdate();
			var request = this.BuildRequestXml(1, this.BuildModRequestOpen(), this.BuildModRequestClose());
			this.SendRequest(request, 1);
		}

		public void SendDelete()
		{
			this.EnsureConnectionReady();
			var request = this.BuildRequestXml(5, this.DeleteOpenTag(), this.DeleteCloseTag());
			this.SendRequest(request, 5);
		}

		/// <summary>
		/// The id is trimmed first, so an id of only spaces counts as empty and throws 110.
		/// </summary>
		public virtual void SendGetById(string id)
		{
			this.EnsureConnectionReady();
			id = id.Trim();
			var flag = id.Equals("");
			if (flag)
			{
				throw new RequestException(110, "An Id must be specified to Get.");
			}
			var text = string.Concat(new string[]
			{
				this.CreateRequestMessage(3),
				this.GetOpenTag(),
				id,
				this.GetCloseTag(),
				this.GetMessageFooter()
			});
			this.SendRequest(text, 3);
		}

		/// <summary>
		/// Base handler for dotted names such as Line.Item[2]. It always throws 401, with a message
		/// like "The field does not exist: Line.Item[2]". Subclasses with child collections
		/// override it to return the element's XML.
		/// </summary>
		internal virtual string ThrowUnknownFieldValue(string item, string item2, int index)
		{
			throw new RequestException(401, string.Concat(new object[]
			{
				"The field does not exist: ",
				item,
				".",
				item2,
				"[",
				index,
				"]"
			}));
		}

		/// <summary>
		/// Write counterpart of ThrowUnknownFieldValue. The value argument (item3) is unused here
		/// and is left to overrides.
		/// </summary>
		internal virtual void ThrowUnknownFieldRef(string item, string item2, string item3, int r)
		{
			throw new RequestException(401, string.Concat(new object[]
			{
				"The field does not exist: ",
				item,
				".",
				item2,
				"[",
				r,
				"]"
			}));
		}

		/// <summary>
		/// Handles a write to a dotted name. A trailing Name on the part after the dot is dropped
		/// and the value is wrapped in FullName. A trailing Id, except on TransactionId and LineId,
		/// is dropped and the value is wrapped in ListID. The result goes to ThrowUnknownFieldRef.
		/// </summary>
		private void WriteFieldReference(ConnectionOptions option)
		{
			int index = -1;
			string item = option.i();
			string value = option.d();
			string text;
			string text2;
			try
			{
				int num = item.IndexOf(".");
				index = option.c();
				bool flag = num == -1;
				if (flag)
				{
					throw new RequestException(112, "Incorrect special field syntax.");
				}
				text = StringUtil.g(item, 0, num);
				text2 = StringUtil.xv(item, num + 1);
				flag = text2.EndsWith("Name");
				if (flag)
				{
					text2 = StringUtil.g(text2, 0, text2.Length - 4);
					value = "<FullName>" + value + "</FullName>";
				}
				else
				{
					flag = (text2.EndsWith("Id") && !text2.Equals("TransactionId") && !text2.Equals("LineId"));
					if (flag)
					{
						text2 = StringUtil.g(text2, 0, text2.Length - 2);
						value = "<ListID>" + value + "</ListID>";
					}
				}
			}
			catch
			{
				throw new RequestException(112, "Incorrect special field syntax.");
			}
			this.ThrowUnknownFieldRef(text, text2, value, index);
		}

		/// <summary>
		/// Read counterpart of WriteFieldReference. A bare reference returns the element XML as is.
		/// A Name or Id suffix instead parses that XML into a temporary ReferenceField and returns
		/// only its full name or list id.
		/// </summary>
		private string ReadFieldReference(ConnectionOptions option)
		{
			int index = -1;
			string item = option.i();
			string result;
			try
			{
				int num = item.IndexOf(".");
				index = option.c();
				if (num == -1)
				{
					throw new RequestException(112, "Incorrect special field syntax.");
				}
				string text = StringUtil.g(item, 0, num);
				string text2 = StringUtil.xv(item, num + 1);
				string text3 = "";
				bool flag = text2.EndsWith("Name");
				if (flag)
				{
					text2 = StringUtil.g(text2, 0, text2.Length - 4);
					text3 = "Name";
				}
				else
				{
					flag = (text2.EndsWith("Id") && !text2.Equals("TransactionId") && !text2.Equals("LineId"));
					if (flag)
					{
						text2 = StringUtil.g(text2, 0, text2.Length - 2);
						text3 = "Id";
					}
				}
				string text4 = this.ThrowUnknownFieldValue(text, text2, index);
				flag = text3.Equals("");
				if (flag)
				{
					result = text4;
					return result;
				}
				ReferenceField reference = new ReferenceField(null, "", "", "", 0, 0, 2);
				reference.ParseValue(text4);
				flag = text3.Equals("Name");
				if (flag)
				{
					result = reference.GetFullName();
					return result;
				}
				result = reference.GetListId();
				return result;
			}
			catch (Exception ex)
			{
				bool flag = ex is AccountingException;
				if (flag)
				{
					throw ex as AccountingException;
				}
				throw new RequestException(112, "Incorrect special field syntax.");
			}
		}

		/// <summary>
		/// Writes one custom field through a separate DataExtRequest tied to this object's Id, then
		/// updates the local custom-field lists. It needs qbXML 3.0 or later and an object already
		/// loaded, so that Id reads as non-empty. A field with no current value gets an Add, and an
		/// existing one gets a Mod. Setting an empty value on a field with no current value does
		/// nothing.
		/// </summary>
		public void SetCustomField(string sN, string tN)
		{
			bool flag = !this.CheckVersion("3.0");
			if (flag)
			{
				throw new RequestException(752, "Setting custom fields requires that QBXMLVersion be at least 3.0.");
			}
			string text = this.GetCustomField(sN);
			DataExtRequest request = new DataExtRequest(this.alg);
			request.SetDebugTrace(this.IsDebugTrace());
			request.Callback = this.Callback;
			request.SetFieldName(sN);
			request.SetValue(tN);
			// Object kind 1 is used for RecordBase instances and 2 for TransactionRecord. Any
			// other type leaves the kind at the request's default.
			flag = (this is RecordBase);
			if (flag)
			{
				request.SetObjectKind(1);
			}
			else
			{
				flag = (this is TransactionRecord);
				if (flag)
				{
					request.SetObjectKind(2);
				}
			}
			request.StripEnvelope(this.EntityTag());
			request.certificateBytes = this.certificateBytes;
			ConnectionOptions idOption = new ConnectionOptions("Id");
			string text2 = this.ReadSpecialField(idOption);
			flag = (text2 != null && !text2.Equals(""));
			if (!flag)
			{
				throw new RequestException(-1, "You must retreive this object from QuickBooks before setting custom fields.");
			}
			request.SetObjectId(text2);
			request.SetConnectionString(this.GetConnectionString());
			request.SetQbxmlVersion(this.GetQbxmlVersion());
			flag = text.Equals("");
			if (flag)
			{
				flag = tN.Equals("");
				if (flag)
				{
					return;
				}
				request.SendAdd();
			}
			else
			{
				request.SendMod();
			}
			// Local cache update after a successful send. A new name is appended. An existing one
			// is updated when the value is non-empty, or removed from both lists when it is empty,
			// keeping the two lists aligned by index.
			int num = this.DataExtNames.IndexOf(sN);
			flag = (num == -1);
			if (flag)
			{
				this.DataExtNames.Add(sN);
				this.DataExtValues.Add(tN);
				return;
			}
			flag = !tN.Equals("");
			if (flag)
			{
				this.DataExtValues.K(tN, num);
			}
			else
			{
				this.DataExtNames.Remove(num);
				this.DataExtValues.Remove(num);
			}
		}

		/// <summary>
		/// Case-insensitive lookup of a custom field's value among the names read from DataExtRet.
		/// It returns "" when the lists are null or nothing matches, so callers cannot tell an
		/// empty value from a missing field.
		/// </summary>
		public string GetCustomField(string a)
		{
			bool flag = this.DataExtNames == null;
			string result2;
			if (flag)
			{
				result2 = "";
			}
			else
			{
				for (int i = 0; i < this.DataExtNames.v(); i++)
				{
					string text = (string)this.DataExtNames.v(i);
					flag = !text.ToLower().Equals(a.ToLower());
					if (!flag)
					{
						result2 = (string)this.DataExtValues.v(i);
						return result2;
					}
				}
				result2 = "";
			}
			return result2;
		}

		public override void SetSpecialField(string name, string actionType)
		{
		}

		public override string GetSpecialField(string fieldSpecification)
		{
			return "";
		}

		/// <summary>
		/// Clears the per-request state. Extras and appendafter entries are replaced with new
		/// lists. messageSetCounter is static, so zeroing it affects every session instance, not
		/// just this one.
		/// </summary>
		public virtual void ResetCollections()
		{
			this.OnReset();
			this.FieldNames = new ItemList();
			this.FieldValues = new ItemList();
			this.appendAfterFields = new ItemList();
			this.appendAfterXml = new ItemList();
			QuickBooksSession.messageSetCounter = 0;
			this.ResetMessageSetId();
		}

		/// <summary>
		/// Dispatches configuration names. Dotted names go to the field-reference handlers. Fixed
		/// keywords cover prolog, XPath, sender, raw send, import, export, appendafter and
		/// IncludeRetElements. Any other name is resolved to a field. m() selects reading (return
		/// the value) or writing (store option.d()). Reads of unknown names fall back to custom
		/// fields, then the response extras, then the base class.
		/// </summary>
		protected internal override string ReadSpecialField(ConnectionOptions option)
		{
			// Stays true unless the name has the ro- prefix, which turns off the read-only check
			// for a write.
			bool flag = true;
			bool flag2 = option.i().IndexOf('.') != -1;
			string result;
			if (flag2)
			{
				flag2 = option.m();
				if (flag2)
				{
					result = this.ReadFieldReference(option);
				}
				else
				{
					this.WriteFieldReference(option);
					result = "";
				}
			}
			else
			{
				bool flag3 = option.i("FullRequest") || option.i("IncludeXMLProlog");
				if (flag3)
				{
					flag3 = option.m();
					if (flag3)
					{
						result = string.Concat(this.IncludeProlog);
					}
					else
					{
						this.IncludeProlog = option.n();
						result = "";
					}
				}
				else
				{
					flag3 = option.i("xpath");
					if (flag3)
					{
						flag3 = option.m();
						if (flag3)
						{
							result = this.GetXPathText();
						}
						else
						{
							this.NavigateTo(option.d());
							result = "";
						}
					}
					else
					{
						flag3 = option.i("HasXPath");
						if (flag3)
						{
							result = (this.HasXPathMatch(option.d()) ? "True" : "False");
						}
						else
						{
							flag3 = option.i("XChildren");
							if (flag3)
							{
								flag3 = option.m();
								if (flag3)
								{
									result = string.Concat(this.CountXChildren());
								}
								else
								{
									result = "";
								}
							}
							else
							{
								flag3 = option.i("XElement");
								if (flag3)
								{
									flag3 = option.m();
									if (flag3)
									{
										result = this.GetXElementText();
									}
									else
									{
										result = "";
									}
								}
								else
								{
									flag3 = option.i("XText");
									if (flag3)
									{
										flag3 = option.m();
										if (flag3)
										{
											result = this.GetXText();
										}
										else
										{
											result = "";
										}
									}
									else
									{
										flag3 = option.i("Get");
										if (flag3)
										{
											flag3 = option.m();
											if (flag3)
											{
												result = "";
											}
											else
											{
												// The Get keyword with m() false returns the
												// Get-by-Id request text for option.d() without
												// sending it.
												result = this.IsVersionSupported(option.d());
											}
										}
										else
										{
											flag3 = option.i("sendername");
											if (flag3)
											{
												flag3 = option.m();
												if (flag3)
												{
													result = this.senderName;
												}
												else
												{
													this.senderName = option.d();
													result = "";
												}
											}
											else
											{
												flag3 = option.i("senderaddress");
												if (flag3)
												{
													flag3 = option.m();
													if (flag3)
													{
														result = this.senderAddress;
													}
													else
													{
														this.senderAddress = option.d();
														result = "";
													}
												}
												else
												{
													flag3 = option.i("sendrawxml");
													if (flag3)
													{
														flag3 = option.m();
														if (flag3)
														{
															throw new AccountingException(401, "SendRawXML is a write-only configuration setting.");
														}
														// Sends the trimmed value as a raw request. The
														// keyword rejects reads with 401.
														result = this.SendToQuickBooks(option.d().Trim(), 0);
													}
													else
													{
														flag3 = option.i("sendauthorize");
														if (flag3 && option.m())
														{
															result = this.SendToQuickBooks(".", 105);
														}
														else
														{
															flag3 = option.i("QBFileStatus");
															if (flag3 && option.m())
															{
																result = this.SendToQuickBooks(".", 106);
															}
															else
															{
																flag3 = option.i("AutoDecode");
																if (flag3)
																{
																	flag3 = option.m();
																	if (flag3)
																	{
																		result = string.Concat(this.AutoDecodeEnabled);
																	}
																	else
																	{
																		this.AutoDecodeEnabled = option.n();
																		result = "";
																	}
																}
																else
																{
																	// Name prefixes are handled next. "import-" is 7
																	// characters, so "import-Version" looks up the
																	// Version attribute kept by the last ImportAcctSync.
																	// Names not among those attributes throw 401.
																	flag3 = (option.i().StartsWith("import-") && option.m());
																	if (flag3)
																	{
																		string a = StringUtil.xv(option.i(), 7);
																		int num = 0;
																		while (num < this.importAttributeNames.v())
																		{
																			flag3 = a.Equals(this.importAttributeNames.q(num));
																			if (flag3)
																			{
																				break;
																			}
																			num++;
																		}
																		flag3 = (num >= this.importAttributeNames.v());
																		if (flag3)
																		{
																			throw new RequestException(401, option.i() + " may not be accessed by a Config query");
																		}
																		result = (string)this.importAttributeValues.q(num);
																	}
																	else
																	{
																		flag3 = (option.i("acctsync-import") && !option.m());
																		if (flag3)
																		{
																			this.ImportAcctSync(option.d());
																			result = "";
																		}
																		else
																		{
																			flag3 = (option.i("AXMImport") && !option.m());
																			if (flag3)
																			{
																				this.ImportAcctSync(option.d());
																				result = "";
																			}
																			else
																			{
																				flag3 = option.i("AXMExport");
																				if (flag3)
																				{
																					result = this.BuildExportXml();
																				}
																				else
																				{
																					flag3 = option.i("WebExport");
																					if (flag3)
																					{
																						this.RejectWebExport();
																						result = "";
																					}
																					else
																					{
																						flag3 = option.i("forcelineitemupdate");
																						if (flag3)
																						{
																							flag3 = option.m();
																							if (flag3)
																							{
																								result = (this.forceLineItemUpdate ? "True" : "False");
																							}
																							else
																							{
																								this.forceLineItemUpdate = option.n();
																								result = "";
																							}
																						}
																						else
																						{
																							// "appendafter:" is 12 characters, so
																							// "appendafter:Memo" registers the XML value to
																							// follow the field whose MX() is Memo in the next
																							// BuildFieldXml. Reads return "", and the entries
																							// are cleared by ResetCollections.
																							flag3 = option.i().ToLower().StartsWith("appendafter:");
																							if (flag3)
																							{
																								flag3 = option.m();
																								if (!flag3)
																								{
																									string value = StringUtil.xv(option.i(), 12).Trim();
																									this.appendAfterFields.Add(value);
																									this.appendAfterXml.Add(option.d());
																								}
																								result = "";
																							}
																							else
																							{
																								flag3 = option.i("IncludeRetElements");
																								if (flag3)
																								{
																									flag3 = option.m();
																									if (flag3)
																									{
																										result = this.IncludeRetElements;
																									}
																									else
																									{
																										this.IncludeRetElements = option.d();
																										result = "";
																									}
																								}
																								else
																								{
																									// Strips the 3-character ro- prefix and turns off
																									// the read-only check. Field resolution then uses
																									// the trimmed remainder.
																									flag3 = option.i().StartsWith("ro-");
																									string item;
																									if (flag3)
																									{
																										item = StringUtil.xv(option.i(), 3);
																										flag = false;
																									}
																									else
																									{
																										item = option.i();
																									}
																									item = item.Trim();
																									Coordinate gK = this.ResolveField(item);
																									flag3 = option.m();
																									if (flag3)
																									{
																										flag3 = (gK.X >= 0);
																										if (flag3)
																										{
																											// A field whose i() is 1 cannot be read, and one
																											// whose i() is 0 cannot be written unless the ro-
																											// prefix was used.
																											flag3 = (this.Fields[gK.X].i() == 1);
																											if (flag3)
																											{
																												throw new RequestException(403, "Read access attempted of write only field " + item);
																											}
																											flag3 = (gK.Y == QbRequestBase.PlainField);
																											if (flag3)
																											{
																												result = this.Fields[gK.X].GetRawValue();
																											}
																											else
																											{
																												ReferenceField reference;
																												try
																												{
																													reference = (ReferenceField)this.Fields[gK.X];
																												}
																												catch (Exception)
																												{
																													throw new RequestException(999, "Error parsing config name.");
																												}
																												flag3 = (gK.Y == QbRequestBase.IdField);
																												if (flag3)
																												{
																													result = reference.GetListId();
																												}
																												else
																												{
																													result = reference.GetFullName();
																												}
																											}
																										}
																										else
																										{
																											// This fallback searches with the untrimmed option
																											// name, including any ro- prefix, unlike the field
																											// lookup above.
																											string text = this.GetCustomField(option.i());
																											flag3 = !text.Equals("");
																											if (flag3)
																											{
																												result = text;
																											}
																											else
																											{
																												int num3 = this.FieldNames.IndexOf(option.i());
																												flag3 = (num3 != -1);
																												if (flag3)
																												{
																													result = (string)this.FieldValues.q(num3);
																												}
																												else
																												{
																													result = base.ReadSpecialField(option);
																												}
																											}
																										}
																									}
																									else
																									{
																										flag3 = (gK.X >= 0);
																										if (flag3)
																										{
																											flag3 = (this.Fields[gK.X].i() == 0 && flag);
																											if (flag3)
																											{
																												string message = "Write access attempted of read only field " + item;
																												throw new RequestException(402, message);
																											}
																											// The field is flagged with f(true) before its value
																											// is parsed or its reference part is set, so a value
																											// that fails to parse still leaves the flag set.
																											this.Fields[gK.X].f(true);
																											flag3 = (gK.Y == QbRequestBase.PlainField);
																											if (flag3)
																											{
																												this.Fields[gK.X].ParseValue(option.d());
																											}
																											else
																											{
																												ReferenceField reference2;
																												try
																												{
																													reference2 = (ReferenceField)this.Fields[gK.X];
																												}
																												catch (Exception)
																												{
																													throw new RequestException(999, "Error parsing special field name.");
																												}
																												flag3 = (gK.Y == QbRequestBase.IdField);
																												if (flag3)
																												{
																													reference2.SetListId(option.d());
																												}
																												else
																												{
																													flag3 = (gK.Y == QbRequestBase.NameField);
																													if (flag3)
																													{
																														reference2.SetFullName(option.d());
																													}
																												}
																											}
																											result = "";
																										}
																										else
																										{
																											result = base.ReadSpecialField(option);
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Despite the name, this builds the Get-by-Id request text. With IncludeProlog it is the
		/// full message using operation 3. Otherwise it is only the open tag, the id and the close
		/// tag. An id that trims to empty throws 110.
		/// </summary>
		public string IsVersionSupported(string id)
		{
			id = id.Trim();
			var flag = id.Equals("");
			if (flag)
			{
				throw new RequestException(110, "An Id must be specified to Get.");
			}
			var fullRequest = this.IncludeProlog;
			string result2;
			if (fullRequest)
			{
				string text = string.Concat(new string[]
				{
					this.CreateRequestMessage(3),
					this.GetOpenTag(),
					id,
					this.GetCloseTag(),
					this.GetMessageFooter()
				});
				result2 = text;
			}
			else
			{
				result2 = this.GetOpenTag() + id + this.GetCloseTag();
			}
			return result2;
		}

		/// <summary>
		/// All XPath helpers below work on the shared Document, which holds the last response
		/// loaded by ParseReturnedObject. Navigation therefore applies to the most recent reply.
		/// </summary>
		public void NavigateTo(string t)
		{
			this.Document.Sn(t);
		}

		public string GetXPathText()
		{
			var text = this.Document.uN();
			return text;
		}

		public int CountXChildren()
		{
			var count = this.Document.ul();
			return count;
		}

		public string GetXElementText()
		{
			var text = this.Document.up();
			return text;
		}

		public string GetXText()
		{
			var text = this.Document.uW();
			return text;
		}

		public bool HasXPathMatch(string path)
		{
			var found = this.Document.SM(path);
			return found;
		}

		/// <summary>
		/// The request text as sent, or without the envelope when IncludeProlog is false. It is set
		/// even in build-only mode.
		/// </summary>
		public string LastRequestXml;

		/// <summary>
		/// The returned object's XML after the status checks, or "" when a warning was ignored.
		/// </summary>
		public string LastResponseXml;

		/// <summary>
		/// Shared parser for responses and XPath queries. ParseReturnedObject reloads it on every
		/// response.
		/// </summary>
		public QbXmlParser Document = new QbXmlParser();

		/// <summary>
		/// When false, LastRequestXml and the Get keyword give the request without its message
		/// envelope.
		/// </summary>
		protected internal bool IncludeProlog = true;

		protected internal bool AutoDecodeEnabled = false;

		private ItemList importAttributeNames;

		private ItemList importAttributeValues;

		/// <summary>
		/// Response elements that no field descriptor matched and that are not line or DataExtRet
		/// elements. Reads fall back to them, and exports re-emit them.
		/// </summary>
		protected internal ItemList FieldNames;

		protected internal ItemList FieldValues;

		/// <summary>
		/// Custom-field names and values, kept aligned by index. They are filled from DataExtRet
		/// and updated by SetCustomField.
		/// </summary>
		public ItemList DataExtNames;

		public ItemList DataExtValues;

		/// <summary>
		/// Parallel lists of field keys and the raw XML to emit after each key's field. They are
		/// reset after every response.
		/// </summary>
		private ItemList appendAfterFields;

		private ItemList appendAfterXml;

		/// <summary>
		/// Field descriptors indexed up to FieldCount. Slots may be null, and most loops check for
		/// that.
		/// </summary>
		protected internal FieldDescriptor[] Fields;

		protected internal int FieldCount;

		/// <summary>
		/// 0 sends requests, and 1 only builds and records them. SetRequestMode accepts no other
		/// values.
		/// </summary>
		protected internal int RequestMode;

		protected internal string IncludeRetElements;

		private bool exporting = false;

		private bool importing = false;

		private string senderName = "";

		private string senderAddress = "";

		private bool forceLineItemUpdate = true;

		/// <summary>
		/// Values for Coordinate.Y from ResolveField, marking a plain value, the Id part or the
		/// Name part of a reference field.
		/// </summary>
		private static readonly int PlainField = 0;

		private static readonly int IdField = 1;

		private static readonly int NameField = 2;

		/// <summary>
		/// Static, so turning it on traces the requests and responses of every instance through
		/// ClearPendingRequest.
		/// </summary>
		public static bool DebugEnabled = false;
	}
}
