/*
 * Holds one postal address as a request field. Text setters store each part and check it with
 * XmlMessageParser.ValidateXmlText. Load and LoadXml clear every part and refill it from an XML
 * fragment, and BuildXml2 turns the parts back into element text. Which elements are written
 * depends on the owner's supported versions and on the IsDefault, allowAllLines and linesOnly
 * flags, so set those flags before building XML. BuildXml wraps the body in the field's display
 * name element, while MarkDirty, GetSafeXml and GetXml return an empty string whenever building
 * throws.
 */
using System;
using QbXmlRequests;

namespace QbXmlRequests
{
	
	
	internal sealed class Address : RequestField
	{
		/// <summary>
		/// Free-form address lines one to five. addr3 to addr5 are left out of the output for
		/// IsDefault addresses unless allowAllLines is set.
		/// </summary>
		private string addr1;
		private string addr2;
		private string addr3;
		private string addr4;
		private string addr5;
		private string city;
		/// <summary>
		/// Filled from State, Province or County elements alike on load. BuildXml2 chooses which of
		/// those three names to write it back under.
		/// </summary>
		private string state;
		private string postalCode;
		private string country;
		private string note;
		/// <summary>
		/// Set only by the defaultValue constructor. ClearFields does not restore it, so a later
		/// Load leaves missing parts empty rather than at this value.
		/// </summary>
		private string initialValue;
		private string addressName;
		/// <summary>
		/// nameSet and defaultShipToSet record that a value was given explicitly. An empty name or
		/// a false DefaultShipTo therefore still counts in HasAnyValue and is still written.
		/// </summary>
		private bool nameSet;
		private bool defaultShipTo;
		private bool defaultShipToSet;
		
		internal bool IsDefault = false;
		internal bool allowAllLines = false;
		/// <summary>
		/// When the owner supports 6.0, output is reduced to the five address lines.
		/// </summary>
		internal bool linesOnly = false;
		internal object parentObject = null;
		
		public Address(object owner, object parent)
		{
			this.parentObject = parent;
			this.initialValue = "";
			this.ClearFields();
			this.IsDefault = false;
			this.linesOnly = false;
			this.allowAllLines = false;
		}
		
		private void ClearFields()
		{
			this.addr1 = "";
			this.addr2 = "";
			this.addr3 = "";
			this.addr4 = "";
			this.addr5 = "";
			this.city = "";
			this.state = "";
			this.postalCode = "";
			this.country = "";
			this.note = "";
			this.addressName = "";
			this.nameSet = false;
			this.defaultShipTo = false;
			this.defaultShipToSet = false;
		}
		
		/// <summary>
		/// Every text part, note included, starts as defaultValue, while the name and DefaultShipTo
		/// start unset and parentObject is null.
		/// </summary>
		internal Address(object owner, string defaultValue, string elementName, string xmlName, int requirement, int occurrence, int kind) : base(owner, elementName, xmlName, requirement, occurrence, kind)
		{
			this.addr1 = defaultValue;
			this.addr2 = defaultValue;
			this.addr3 = defaultValue;
			this.addr4 = defaultValue;
			this.addr5 = defaultValue;
			this.note = defaultValue;
			this.city = defaultValue;
			this.state = defaultValue;
			this.postalCode = defaultValue;
			this.country = defaultValue;
			this.initialValue = defaultValue;
			this.parentObject = null;
			this.addressName = "";
			this.nameSet = false;
			this.defaultShipTo = false;
			this.defaultShipToSet = false;
		}
		
		/// <summary>
		/// Each text setter assigns the value first and then runs ValidateXmlText on it, so the
		/// field already holds the value while that check runs.
		/// </summary>
		public void SetAddr1(string value)
		{
			this.addr1 = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public string GetAddr1()
		{
			string result = this.addr1;
			return result;
		}
		
		/// <summary>
		/// Writes addr2, which is emitted as Addr2 and returned by GetAlternateCode.
		/// </summary>
		public void SetExtraVersion(string value)
		{
			this.addr2 = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public string GetAlternateCode()
		{
			string result = this.addr2;
			return result;
		}
		
		public void SetAddr3(string value)
		{
			this.addr3 = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public string GetAddr3()
		{
			string result = this.addr3;
			return result;
		}
		
		public void SetAddr4(string value)
		{
			this.addr4 = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public string GetAddr4()
		{
			string result = this.addr4;
			return result;
		}
		
		public void SetAddr5(string value)
		{
			this.addr5 = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public void SetCity(string value)
		{
			this.city = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		/// <summary>
		/// Writes the state part, emitted under the State, Province or County name chosen in
		/// BuildXml2.
		/// </summary>
		public void SetElementName(string value)
		{
			this.state = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		/// <summary>
		/// Writes the postal code that IsValidZip checks and that is emitted as PostalCode.
		/// </summary>
		public void SetOverrideName(string value)
		{
			this.postalCode = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		/// <summary>
		/// Writes the country, which is not emitted for IsDefault addresses.
		/// </summary>
		public void SetMinVersion(string value)
		{
			this.country = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		/// <summary>
		/// Writes the note, emitted as Note only from 6.0 on, and only when non-empty and not
		/// IsDefault.
		/// </summary>
		public void SetFilterMode(string value)
		{
			this.note = value;
			XmlMessageParser.ValidateXmlText(value);
		}
		
		public void SetIsDefault(bool value)
		{
			this.IsDefault = value;
		}
		
		public void SetAllowAllLines(bool value)
		{
			this.allowAllLines = value;
		}
		
		public void SetLinesOnly(bool value)
		{
			this.linesOnly = value;
		}
		
		public bool GetAllowAllLines()
		{
			bool result = this.allowAllLines;
			return result;
		}
		
		public bool GetLinesOnly()
		{
			bool result = this.linesOnly;
			return result;
		}
		
		/// <summary>
		/// Also marks the name as set, so a Name element is written even for an empty value.
		/// </summary>
		public void SetName(string value)
		{
			this.addressName = value;
			XmlMessageParser.ValidateXmlText(value);
			this.nameSet = true;
		}
		
		public string GetName()
		{
			string result = this.addressName;
			return result;
		}
		
		/// <summary>
		/// Marking the flag as set makes a DefaultShipTo element appear in output even when the
		/// value is false.
		/// </summary>
		public void SetDefaultShipTo(bool value)
		{
			this.defaultShipTo = value;
			this.defaultShipToSet = true;
		}
		
		/// <summary>
		/// Returns the stored DefaultShipTo value, which is false until one is set or loaded.
		/// </summary>
		public bool MarkValidated()
		{
			bool result = this.defaultShipTo;
			return result;
		}
		
		public void LoadXml(string xml)
		{
			this.Load(xml, true);
		}
		
		/// <summary>
		/// ClearFields runs first, so any part missing from xml ends up empty and both explicit-set
		/// flags are cleared. LoadXml always passes wrap as true.
		/// </summary>
		public void Load(string xml, bool wrap)
		{
			this.ClearFields();
			this.ParseAddressXml(xml, wrap);
		}
		
		/// <summary>
		/// Any exception from BuildXml2, including the 211 errors for a disallowed state or addr3,
		/// becomes an empty string here. Use BuildXml where the error must reach the caller.
		/// </summary>
		public string MarkDirty()
		{
			string result;
			try
			{
				result = this.BuildXml2();
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}
		
		/// <summary>
		/// Setting the field's value replaces the whole address by parsing the value as a fragment
		/// of address elements.
		/// </summary>
		internal override void SetValue(string value)
		{
			this.LoadXml(value);
		}
		
		internal override string GetSafeXml()
		{
			string result = this.MarkDirty();
			return result;
		}
		
		internal void ReadValue(string value)
		{
			this.LoadXml(value);
		}
		
		internal string GetXml()
		{
			string result = this.MarkDirty();
			return result;
		}
		
		internal void ReadXmlValue(string value)
		{
			this.LoadXml(value);
		}
		
		private void ParseAddressXml(string xml, bool wrap)
		{
			// When wrap is true, the fragment is enclosed in a Dummy root and the path /Dummy is
			// used. Otherwise the xml is passed unchanged with the path /[1].
			XmlMessageParser parser = new XmlMessageParser();
			try
			{
				parser.G();
				parser.UU(true);
				bool flag = wrap;
				if (flag)
				{
					parser.UI("<Dummy>" + xml + "</Dummy>");
					parser.UD("/Dummy");
				}
				else
				{
					parser.UI(xml);
					parser.UD("/[1]");
				}
				// Each node is matched by its U() text against the known element names. Unknown
				// names are ignored, and a later duplicate overwrites an earlier one.
				ObjectList nodes = parser.N();
				int count = nodes.m();
				int index = 0;
				while (index < count)
				{
					XmlNode node = (XmlNode)nodes.k(index);
					string text = node.U();
					flag = text.Equals("Addr1");
					if (flag)
					{
						this.addr1 = node.p();
					}
					else
					{
						flag = text.Equals("Addr2");
						if (flag)
						{
							this.addr2 = node.p();
						}
						else
						{
							flag = text.Equals("Addr3");
							if (flag)
							{
								this.addr3 = node.p();
							}
							else
							{
								flag = text.Equals("Addr4");
								if (flag)
								{
									this.addr4 = node.p();
								}
								else
								{
									flag = text.Equals("Addr5");
									if (flag)
									{
										this.addr5 = node.p();
									}
									else
									{
										flag = text.Equals("Note");
										if (flag)
										{
											this.note = node.p();
										}
										else
										{
											flag = text.Equals("City");
											if (flag)
											{
												this.city = node.p();
											}
											else
											{
												flag = text.Equals("State");
												if (flag)
												{
													this.state = node.p();
												}
												else
												{
													flag = text.Equals("Province");
													if (flag)
													{
														this.state = node.p();
													}
													else
													{
														flag = text.Equals("County");
														if (flag)
														{
															this.state = node.p();
														}
														else
														{
															flag = text.Equals("PostalCode");
															if (flag)
															{
																this.postalCode = node.p();
															}
															else
															{
																flag = text.Equals("Country");
																if (flag)
																{
																	this.country = node.p();
																}
																else
																{
																	flag = text.Equals("Name");
																	if (flag)
																	{
																		// Going through SetName validates the text and sets
																		// nameSet.
																		this.SetName(node.p());
																	}
																	else
																	{
																		flag = text.Equals("DefaultShipTo");
																		if (flag)
																		{
																			// Lowercased before comparing, so TRUE or True give
																			// true and any other text gives false. Either way,
																			// DefaultShipTo now counts as set.
																			this.SetDefaultShipTo(node.p().ToLower().Equals("true"));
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
					index++;
				}
			}
			catch (QbSdkException ex)
			{
				// A QbSdkException from the parser is reported as request error 901, carrying its
				// message and the original xml. Other exceptions pass through unchanged.
				throw new QbRequestException(901, "Error parsing XML in Address: " + ex.GetMessage(), xml);
			}
		}
		
		/// <summary>
		/// True as soon as any text part is non-empty or the name or DefaultShipTo was set
		/// explicitly. initialValue and the three flags are not considered.
		/// </summary>
		internal override bool HasAnyValue()
		{
			bool result;
			bool flag = !this.addr1.Equals("");
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = !this.addr2.Equals("");
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = !this.addr3.Equals("");
					if (flag)
					{
						result = true;
					}
					else
					{
						flag = !this.addr4.Equals("");
						if (flag)
						{
							result = true;
						}
						else
						{
							flag = !this.addr5.Equals("");
							if (flag)
							{
								result = true;
							}
							else
							{
								flag = !this.note.Equals("");
								if (flag)
								{
									result = true;
								}
								else
								{
									flag = !this.city.Equals("");
									if (flag)
									{
										result = true;
									}
									else
									{
										flag = !this.state.Equals("");
										if (flag)
										{
											result = true;
										}
										else
										{
											flag = !this.postalCode.Equals("");
											if (flag)
											{
												result = true;
											}
											else
											{
												flag = !this.country.Equals("");
												if (flag)
												{
													result = true;
												}
												else
												{
													flag = this.nameSet;
													if (flag)
													{
														result = true;
													}
													else
													{
														flag = this.defaultShipToSet;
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
		/// Accepts a trimmed postal code of 5 or 9 digits, or of 10 characters with digits around a
		/// hyphen at index 5. For example, " 12345-6789" trims to ten characters with '-' at index
		/// 5 and passes. "1234" fails on length, and "12345 6789" fails because index 5 is a space.
		/// </summary>
		internal bool IsValidZip()
		{
			int i = 0;
			string text = this.postalCode.Trim();
			int length = text.Length;
			checked
			{
				bool result;
				bool flag = length == 5 || length == 9;
				if (flag)
				{
					i = 0;
					while (i < length)
					{
						flag = (text[i] < '0' || text[i] > '9');
						if (flag)
						{
							result = false;
							return result;
						}
						i++;
					}
				}
				else
				{
					// Any other length, an empty code included, fails here.
					flag = (length == 10);
					if (!flag)
					{
						result = false;
						return result;
					}
					i = 0;
					while (i < length)
					{
						bool flag2 = i == 5;
						if (flag2)
						{
							flag2 = (text[i] != '-');
							if (flag2)
							{
								result = false;
								return result;
							}
						}
						else
						{
							flag2 = (text[i] < '0' || text[i] > '9');
							if (flag2)
							{
								result = false;
								return result;
							}
						}
						i++;
					}
				}
				result = true;
				return result;
			}
		}
		
		internal bool HasState()
		{
			bool result = this.state.Length > 0;
			return result;
		}
		
		internal bool IsValid()
		{
			bool result;
			bool flag = this.IsOwnerPresent();
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = this.GetAllowAllLines();
				if (flag)
				{
					result = true;
				}
				else
				{
					result = ((!this.addr1.Equals("") || !this.addr2.Equals("") || !this.addr3.Equals("")) && !this.city.Equals("") && this.HasState() && this.IsValidZip());
				}
			}
			return result;
		}
		
		public string GetEmptyText()
		{
			string result = null;
			return result;
		}
		
		internal string Element(string name, string value)
		{
			string result = this.WrapElement(name, value, true);
			return result;
		}
		
		/// <summary>
		/// The value is escaped with EscapeXml. An empty value yields an empty tag pair when
		/// includeEmpty is true and nothing otherwise, so Element("City", "") gives
		/// &lt;City&gt;&lt;/City&gt;.
		/// </summary>
		internal string WrapElement(string name, string value, bool includeEmpty)
		{
			bool flag = value.Length == 0 && !includeEmpty;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = string.Concat(new string[]
				{
					"<",
					name,
					">",
					XmlMessageParser.EscapeXml(value),
					"</",
					name,
					">"
				});
			}
			return result;
		}
		
		/// <summary>
		/// With no owner, every version counts as supported, so an ownerless address writes the
		/// full element set. Otherwise the result comes from the owner's w.
		/// </summary>
		internal bool SupportsVersion(string version)
		{
			bool result;
			bool flag = this.GetOwner() == null;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = this.GetOwner().w(version);
			}
			return result;
		}
		
		/// <summary>
		/// Builds the inner elements without an enclosing tag. The state tag is chosen first and
		/// defaults to State. Under an owner lacking 7.0, it becomes Province when adq starts with
		/// CA and County when IsDefault is off; with IsDefault on and a state present, error 211 is
		/// thrown.
		/// </summary>
		internal string BuildXml2()
		{
			string text = "";
			string text2 = "State";
			bool flag = !this.SupportsVersion("7.0");
			if (flag)
			{
				flag = this.IsOwnerPresent();
				if (flag)
				{
					flag = this.GetOwner().adq.StartsWith("CA");
					if (flag)
					{
						text2 = "Province";
					}
					else
					{
						flag = this.IsDefault;
						if (flag)
						{
							flag = (this.state.Length > 0);
							if (flag)
							{
								throw new QbRequestException(211, "Address state/county is not allowed in UK, AU, or OZ Employee addresses.");
							}
						}
						else
						{
							text2 = "County";
						}
					}
				}
			}
			checked
			{
				string result;
				// With 6.0 support and linesOnly set, only Addr1 to Addr5 are written, each even
				// when empty. The name, city, state, addr3 check and every later element are
				// skipped.
				flag = (this.SupportsVersion("6.0") && this.GetLinesOnly());
				if (flag)
				{
					text += this.Element("Addr1", this.addr1);
					text += this.Element("Addr2", this.addr2);
					text += this.Element("Addr3", this.addr3);
					text += this.Element("Addr4", this.addr4);
					text += this.Element("Addr5", this.addr5);
					result = text;
				}
				else
				{
					// addr3 is rejected before any output is built when IsDefault is on and
					// allowAllLines is off, because such addresses write only two lines.
					flag = (this.addr3.Length > 0 && this.IsDefault && !this.allowAllLines);
					if (flag)
					{
						throw new QbRequestException(211, "Address line 3 is not allowed for this operation.");
					}
					flag = this.nameSet;
					if (flag)
					{
						text += this.Element("Name", this.addressName);
					}
					text += this.Element("Addr1", this.addr1);
					text += this.Element("Addr2", this.addr2);
					flag = !(this.IsDefault && !this.allowAllLines);
					if (flag)
					{
						text += this.Element("Addr3", this.addr3);
						flag = this.SupportsVersion("2.0");
						if (flag)
						{
							text += this.Element("Addr4", this.addr4);
						}
						flag = this.SupportsVersion("6.0");
						if (flag)
						{
							text = text + this.WrapElement("Addr5", this.addr5, false);
						}
					}
					text += this.Element("City", this.city);
					text += this.Element(text2, this.state);
					text += this.Element("PostalCode", this.postalCode);
					// Country is omitted for IsDefault addresses. Note additionally needs 6.0 and
					// is omitted when empty.
					flag = !this.IsDefault;
					if (flag)
					{
						text += this.Element("Country", this.country);
					}
					flag = (this.SupportsVersion("6.0") && !this.IsDefault);
					if (flag)
					{
						text = text + this.WrapElement("Note", this.note, false);
					}
					flag = this.defaultShipToSet;
					if (flag)
					{
						// Written as lowercase true or false, which the loader reads back as the
						// same value.
						text += this.Element("DefaultShipTo", this.defaultShipTo ? "true" : "false");
					}
					result = text;
				}
				return result;
			}
		}
		
		/// <summary>
		/// Wraps the body in the display name element. Unlike MarkDirty, this lets exceptions from
		/// BuildXml2 escape.
		/// </summary>
		internal override string BuildXml()
		{
			string result = string.Concat(new string[]
			{
				"<",
				this.GetDisplayName(),
				">",
				this.BuildXml2(),
				"</",
				this.GetDisplayName(),
				">"
			});
			return result;
		}
		
		/// <summary>
		/// Reads or writes the Name or DefaultShipTo property named in setting. When reader.y() is
		/// true, the current value is returned; otherwise the reader's value is stored and an empty
		/// string is returned. Any other property name raises error 202.
		/// </summary>
		public string Config(string setting)
		{
			ConfigReader reader = new ConfigReader(setting);
			string result;
			bool flag = reader.L("Name");
			if (flag)
			{
				flag = reader.y();
				if (flag)
				{
					result = this.GetName();
				}
				else
				{
					this.SetName(reader.o());
					result = "";
				}
			}
			else
			{
				flag = reader.L("DefaultShipTo");
				if (!flag)
				{
					throw new QbSdkException(202, "Unknown config property name.");
				}
				flag = reader.y();
				if (flag)
				{
					// bool.ToString returns True or False, capitalised.
					result = this.MarkValidated().ToString();
				}
				else
				{
					this.SetDefaultShipTo(reader.j());
					result = "";
				}
			}
			return result;
		}
		
		public void Reset()
		{
			this.ValidateAddress(true);
		}
		
		public void ValidateAddress(bool value)
		{
		}
	}
}
