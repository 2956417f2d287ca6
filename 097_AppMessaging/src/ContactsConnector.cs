/*
 * Reads contact and contact-group XML responses through the shared Navigator, copying entry fields
 * into an OperationContext and building ContactBuilder or ContactGroupEntry objects; it also sends
 * a contact save. ReadFeed walks either a whole feed or one entry, records id, updated, title,
 * etag and paging values, and hands each entry's path to ReadContact or ReadGroup. Those two
 * dispatch on child element names to small Read* helpers, and each helper pairs its VC call into a
 * child path with a closing VC("..") before returning. Navigator must be assigned before any read
 * method runs. User-defined fields and extended properties are kept only if named in
 * comma-separated lists from the context, unless the connector is one of the wildcard types.
 */
using System;

namespace App.Messaging
{
	internal class ContactsConnector : ConnectorBase
	{
		/// <summary>
		/// Projection passed to i() by SaveContact when it builds the save URL.
		/// </summary>
		public static readonly string DefaultProjection = "cp";

		public static readonly string DefaultContactsFeedUrl = "https://www.google.com/m8/feeds/contacts/default/full";

		public static readonly string DefaultGroupsFeedUrl = "https://www.google.com/m8/feeds/groups/default/full";

		/// <summary>
		/// Target codes for ReadFeed: 0 builds each entry with ReadContact, 1 with ReadGroup; any
		/// other value builds nothing but still calls i() per entry.
		/// </summary>
		public static readonly int ContactsTarget = 0;

		public static readonly int GroupsTarget = 1;

		/// <summary>
		/// Starts as null, so it must be assigned before ReadFeed, ReadContact, ReadGroup or
		/// TryFindValue is called.
		/// </summary>
		protected internal ResponseCache Navigator = null;

		/// <summary>
		/// Output names ending in '#' are the repeatable fields such as emails, phones and
		/// addresses; the rest occur once per contact.
		/// </summary>
		protected internal static string OutputFieldsXml = "<output name=etag                        desc='Note, the quotation marks are part of the etag.' /><output name=id                          desc='The id of the contact.' /><output name=updated                     desc='The last update time.' /><output name=fullname                    desc='The full name of the contact.' /><output name=nameprefix                  desc='The name prefix of the contact.' /><output name=givenname                   desc='The first name of the contact.' /><output name=additionalname              desc='The middle name of the contact.' /><output name=familyname                  desc='The last name of the contact.' /><output name=namesuffix                  desc='The name suffix of the contact.' /><output name=nickname                    desc='The nickname of the contact.' /><output name=billinginfo                 desc='The billing information of the contact.' /><output name=birthday                    desc='The birthday of the contact.' /><output name=gender                      desc='The gender of the person represented by the contact.' /><output name=notes                       desc='The notes added for the contact.' /><output name=orgname                     desc='The name of the organization the contact belongs to.' /><output name=orgtitle                    desc='The title of the contact in the organization.' /><output name=photo                       desc='The photo link of the contact.' /><output name=event_customtype#           desc='The custom event type of the contact.' /><output name=event_custom#               desc='The custom event value of the contact.' /><output name=event_anniversary#          desc='The anniversaries of the contact.' /><output name=group#                      desc='The group the contact belongs to.' /><output name=email_home#                 desc='The home email of the contact.' /><output name=email_work#                 desc='The work email of the contact.' /><output name=email_customtype#           desc='The custom email type of the contact.' /><output name=email_custom#               desc='The custom email value of the contact.' /><output name=phonenumber_home#           desc='The home phone number of the contact.' /><output name=phonenumber_work#           desc='The work phone number of the contact.' /><output name=phonenumber_mobile#         desc='The mobile phone number of the contact.' /><output name=phonenumber_googlevoice#    desc='The google voice phone number of the contact.' /><output name=phonenumber_customtype#     desc='The custom phone number type of the contact.' /><output name=phonenumber_custom#         desc='The custom phone number value of the contact.' /><output name=homefax#                    desc='The home fax of the contact.' /><output name=workfax#                    desc='The work fax of the contact.' /><output name=pager#                      desc='The pager of the contact.' /><output name=address_home#               desc='The home address of the contact.' /><output name=address_home_city#          desc='The home city of the contact.' /><output name=address_home_country#       desc='The home country of the contact.' /><output name=address_home_postcode#      desc='The home postcode of the contact.' /><output name=address_home_region#        desc='The home region of the contact.' /><output name=address_home_street#        desc='The home street of the contact.' /><output name=address_work#               desc='The work address of the contact.' /><output name=address_work_city#          desc='The work city of the contact.' /><output name=address_work_country#       desc='The work country of the contact.' /><output name=address_work_postcode#      desc='The work postcode of the contact.' /><output name=address_work_region#        desc='The work region of the contact.' /><output name=address_work_street#        desc='The work street of the contact.' /><output name=address_customtype#         desc='The custom address type of the contact.' /><output name=address_custom#              desc='The custom address of the contact.' /><output name=address_custom_city#         desc='The custom city of the contact.' /><output name=address_custom_country#      desc='The custom country of the contact.' /><output name=address_custom_postcode#     desc='The custom postcode of the contact.' /><output name=address_custom_region#       desc='The custom region of the contact.' /><output name=address_custom_street#       desc='The custom street of the contact.' /><output name=relation_assistant#         desc='The assistant of the contact.' /><output name=relation_brother#           desc='The brother of the contact.' /><output name=relation_child#             desc='The child of the contact.' /><output name=relation_domesticpartner#   desc='The domestic partner of the contact.' /><output name=relation_father#            desc='The father of the contact.' /><output name=relation_friend#            desc='The friend of the contact.' /><output name=relation_manager#           desc='The manager of the contact.' /><output name=relation_mother#            desc='The mother of the contact.' /><output name=relation_parent#            desc='The parent of the contact.' /><output name=relation_partner#           desc='The partner of the contact.' /><output name=relation_referredby#        desc='The referred by of the contact.' /><output name=relation_relative#          desc='The relative of the contact.' /><output name=relation_sister#            desc='The sister of the contact.' /><output name=relation_spouse#            desc='The spouse of the contact.' /><output name=relation_customtype#        desc='The custom relation type of the contact.' /><output name=relation_custom#            desc='The custom relation value of the contact.' /><output name=website_homepage#           desc='The homepage website of the contact.' /><output name=website_blog#               desc='The work website of the contact.' /><output name=website_profile#            desc='The profile website of the contact.' /><output name=website_home#               desc='The home website of the contact.' /><output name=website_work#               desc='The work website of the contact.' /><output name=website_ftp#                desc='The ftp website of the contact.' /><output name=website_customtype#         desc='The custom website type of the contact.' /><output name=website_custom#             desc='The custom website value of the contact.' /><output name=im_googletalk#              desc='The Google Talk IM of the contact.' /><output name=im_aim#                     desc='The AIM IM of the contact.' /><output name=im_yahoo#                   desc='The Yahoo IM of the contact.' /><output name=im_skype#                   desc='The Skype IM of the contact.' /><output name=im_qq#                      desc='The QQ IM of the contact.' /><output name=im_msn#                     desc='The MSN IM of the contact.' /><output name=im_icq#                     desc='The ICQ IM of the contact.' /><output name=im_jabber#                  desc='The Jabber IM of the contact.' /><output name=im_customtype#              desc='The custom IM type of the contact.' /><output name=im_custom#                  desc='The custom IM value of the contact.' /><output name=selflink                    desc='The self link of the contact.' /><output name=editlink                    desc='The edit link of the contact.' />";

		/// <summary>
		/// The user value is concatenated as given, so BuildFeedUrl("default") yields the same
		/// string as DefaultContactsFeedUrl.
		/// </summary>
		public static string BuildFeedUrl(string user)
		{
			string url = "https://www.google.com/m8/feeds/contacts/" + user + "/full";
			return url;
		}

		/// <summary>
		/// Returns the number of entry elements processed in feed mode and always 0 in single-entry
		/// mode, where the one entry's fields are written after the child loop instead.
		/// </summary>
		protected internal int ReadFeed(OperationContext context, int target, bool isFeed)
		{
			bool flag = isFeed;
			if (flag)
			{
				this.Navigator.VC("/feed");
			}
			else
			{
				this.Navigator.VC("/entry");
			}
			// entryCount numbers the entries found so far, so the n-th entry is reached with the
			// path "./entry[n]" built from entryCount + 1.
			int entryCount = 0;
			// The paging values stay empty until their openSearch elements are met, so they only
			// reach WritePaging for entries that come after those elements.
			string totalResults = "";
			string startIndex = "";
			string itemsPerPage = "";
			int i = 0;
			while (i < this.Navigator.k())
			{
				string name = this.Navigator.D(i);
				string value = this.Navigator.l(i);
				// flag is reused as a scratch boolean; here it restores the feed/entry choice for
				// the current child.
				flag = isFeed;
				if (flag)
				{
					flag = !name.Equals("openSearch:totalResults");
					if (flag)
					{
						flag = !name.Equals("openSearch:startIndex");
						if (flag)
						{
							flag = !name.Equals("openSearch:itemsPerPage");
							if (flag)
							{
								flag = name.Equals("entry");
								if (flag)
								{
									// In the entry branch, i and the outer count are left
									// untouched while the entry's own children are scanned with j.
									this.Navigator.VC("./entry[" + (entryCount + 1) + "]");
									// etag is read as an attribute of the entry element itself,
									// not from a child.
									context.vL("etag", this.Navigator.VV("etag"));
									int j = 0;
									while (j < this.Navigator.k())
									{
										string childName = this.Navigator.D(j);
										string childValue = this.Navigator.l(j);
										flag = !childName.Equals("id");
										if (flag)
										{
											flag = !childName.Equals("updated");
											if (flag)
											{
												flag = childName.Equals("title");
												if (flag)
												{
													context.vL("rss:title", childValue);
												}
											}
											else
											{
												// updated values pass through x() before being
												// stored, while id and title are stored as read.
												context.vL("updated", this.x(childValue));
											}
										}
										else
											context.vL("id", childValue);
										j++;
									}
									flag = target == ContactsConnector.ContactsTarget;
									if (flag)
									{
										// p() is passed as the entry path; ReadContact skips its
										// own VC call when the path already equals p().
										ContactBuilder contact = this.ReadContact(context, this.Navigator.p());
										contact.ks(context);
									}
									else
									{
										flag = target == ContactsConnector.GroupsTarget;
										if (flag)
										{
											ContactGroupEntry group = this.ReadGroup(context, this.Navigator.p());
											group.Y(context);
										}
									}
									// Paging outputs are written once per entry, so every entry's
									// output row carries the same paging values as read so far.
									this.WritePaging(context, totalResults, startIndex, itemsPerPage);
									this.i();
									entryCount++;
									// Returns from the entry so the next child of the feed is read
									// at the right level.
									this.Navigator.VC("..");
								}
							}
							else
								itemsPerPage = value;
						}
						else
							startIndex = value;
					}
					else
						totalResults = value;
				}
				else
				{
					flag = !name.Equals("id");
					if (flag)
					{
						flag = !name.Equals("updated");
						if (flag)
						{
							flag = name.Equals("title");
							if (flag)
							{
								context.vL("rss:title", value);
							}
						}
						else
							context.vL("updated", this.x(value));
					}
					else
						context.vL("id", value);
				}
				i++;
			}
			// For a single entry, the id, updated and title children were already stored in the
			// loop above; only the etag and the built object remain.
			flag = !isFeed;
			if (flag)
			{
				context.vL("etag", this.Navigator.VV("etag"));
				flag = target == ContactsConnector.ContactsTarget;
				if (flag)
				{
					ContactBuilder contact = this.ReadContact(context, this.Navigator.p());
					contact.ks(context);
				}
				else
				{
					flag = target == ContactsConnector.GroupsTarget;
					if (flag)
					{
						ContactGroupEntry group = this.ReadGroup(context, this.Navigator.p());
						group.Y(context);
					}
				}
				this.i();
			}
			return entryCount;
		}

		/// <summary>
		/// Example: totals 25, start 1 and 10 per page give 1 + 10 = 11, not above 25, so nextindex
		/// is "11"; start 21 gives 31 &gt; 25, so nextindex is not written. The three raw strings
		/// are always written, even when empty.
		/// </summary>
		private void WritePaging(OperationContext context, string totalResults, string startIndex, string itemsPerPage)
		{
			context.vL("totalresults", totalResults);
			context.vL("startindex", startIndex);
			context.vL("itemsperpage", itemsPerPage);
			// The second argument 0 is what the counts fall back to in H, so empty strings are
			// passed through as 0.
			int total = FormatHelpers.H(totalResults, 0);
			int start = FormatHelpers.H(startIndex, 0);
			int perPage = FormatHelpers.H(itemsPerPage, 0);
			bool flag = start + perPage > total;
			if (!flag)
				context.vL("nextindex", string.Concat(start + perPage));
		}

		/// <summary>
		/// With no parameters, or a count of zero, the url is returned unchanged. Otherwise, with
		/// keys a and b it becomes "url?a=…&amp;b=…", each value passed through jC and keys written
		/// as they are.
		/// </summary>
		protected internal string BuildQueryUrl(string url, QueryParameters parameters)
		{
			bool flag = parameters == null || !(parameters.n() > 0);
			if (!flag)
			{
				url += "?";
				KeyEnumerator keys = parameters.A();
				while (keys.wC())
				{
					string key = (string)keys.wq();
					string value = (string)parameters.l(key);
					// "&" is skipped only right after the "?" added above, so the first key joins
					// directly.
					flag = url.EndsWith("?");
					if (!flag)
					{
						url += "&";
					}
					url = url + key + "=" + FormatHelpers.jC(value);
				}
			}
			string result = url;
			return result;
		}

		/// <summary>
		/// The element position comes from contact.iX() plus one, not from a local counter, so each
		/// call reads the next gd:email after the ones already added.
		/// </summary>
		private void ReadEmail(ContactBuilder contact)
		{
			int index = contact.iX();
			this.Navigator.VC("./gd:email[" + (index + 1) + "]");
			string address = this.Navigator.VV("address");
			AddressLabel label = AddressLabel.T;
			// The rel attribute wins; the label attribute is tried only if rel fails the jY check,
			// and AddressLabel.T is kept if both fail.
			string labelText = this.Navigator.VV("rel");
			bool flag = FormatHelpers.jY(labelText);
			if (flag)
			{
				labelText = this.Navigator.VV("label");
			}
			flag = FormatHelpers.jY(labelText);
			if (!flag)
			{
				label = AddressLabel.l(labelText);
			}
			// primary defaults to false when the attribute is missing or cannot be read by O.
			bool primary = FormatHelpers.O(this.Navigator.VV("primary"), false);
			contact.D(address, label, primary);
			this.Navigator.VC("..");
		}

		private void ReadPhoneNumber(ContactBuilder contact)
		{
			int index = contact.iO();
			this.Navigator.VC("./gd:phoneNumber[" + (index + 1) + "]");
			// The number is taken from the element's content via Q(), unlike email, which reads
			// the address attribute.
			string number = this.Navigator.Q();
			PhoneLabel label = PhoneLabel.j;
			string labelText = this.Navigator.VV("rel");
			bool flag = FormatHelpers.jY(labelText);
			if (flag)
			{
				labelText = this.Navigator.VV("label");
			}
			flag = FormatHelpers.jY(labelText);
			if (!flag)
			{
				label = PhoneLabel.k(labelText);
			}
			bool primary = FormatHelpers.O(this.Navigator.VV("primary"), false);
			contact.l(number, label, primary);
			this.Navigator.VC("..");
		}

		/// <summary>
		/// The label and primary flag come from attributes of the address element; the address
		/// parts come from its child elements.
		/// </summary>
		private void ReadPostalAddress(ContactBuilder contact)
		{
			int index = contact.iu();
			this.Navigator.VC("./gd:structuredPostalAddress[" + (index + 1) + "]");
			AddressLabel label = AddressLabel.T;
			string labelText = this.Navigator.VV("rel");
			bool flag = FormatHelpers.jY(labelText);
			if (flag)
			{
				labelText = this.Navigator.VV("label");
			}
			flag = FormatHelpers.jY(labelText);
			if (!flag)
			{
				label = AddressLabel.l(labelText);
			}
			bool primary = FormatHelpers.O(this.Navigator.VV("primary"), false);
			string formattedAddress = "";
			string street = "";
			string postcode = "";
			string city = "";
			string region = "";
			string country = "";
			// Each known child overwrites its variable, so if a part is repeated the last one
			// wins; unknown children are ignored and missing parts stay empty.
			int i = 0;
			while (i < this.Navigator.k())
			{
				string name = this.Navigator.D(i);
				string value = this.Navigator.l(i);
				flag = !name.Equals("gd:formattedAddress");
				if (flag)
				{
					flag = !name.Equals("gd:street");
					if (flag)
					{
						flag = !name.Equals("gd:postcode");
						if (flag)
						{
							flag = !name.Equals("gd:city");
							if (flag)
							{
								flag = !name.Equals("gd:region");
								if (flag)
								{
									flag = !name.Equals("gd:country");
									if (!flag)
										country = value;
								}
								else
									region = value;
							}
							else
								city = value;
						}
						else
							postcode = value;
					}
					else
						street = value;
				}
				else
					formattedAddress = value;
				i++;
			}
			contact.C(formattedAddress, street, postcode, city, region, country, label, primary);
			this.Navigator.VC("..");
		}

		private void ReadRelation(ContactBuilder contact)
		{
			// Relations carry no primary flag, so only the text and label are passed to PI.
			int index = contact.iM();
			this.Navigator.VC("./gContact:relation[" + (index + 1) + "]");
			string relation = this.Navigator.Q();
			RelationLabel label = RelationLabel.e;
			string labelText = this.Navigator.VV("rel");
			bool flag = FormatHelpers.jY(labelText);
			if (flag)
			{
				labelText = this.Navigator.VV("label");
			}
			flag = FormatHelpers.jY(labelText);
			if (!flag)
			{
				label = RelationLabel.fq(labelText);
			}
			contact.PI(relation, label);
			this.Navigator.VC("..");
		}

		private void ReadWebsite(ContactBuilder contact)
		{
			int index = contact.iJ();
			this.Navigator.VC("./gContact:website[" + (index + 1) + "]");
			// The link is read from href, and primary is read before the label, unlike the other
			// helpers; the order does not affect the result.
			string href = this.Navigator.VV("href");
			bool primary = FormatHelpers.O(this.Navigator.VV("primary"), false);
			WebsiteLabel label = WebsiteLabel.cgw;
			string labelText = this.Navigator.VV("rel");
			bool flag = FormatHelpers.jY(labelText);
			if (flag)
			{
				labelText = this.Navigator.VV("label");
			}
			flag = FormatHelpers.jY(labelText);
			if (!flag)
			{
				label = WebsiteLabel.u(labelText);
			}
			contact.n(href, label, primary);
			this.Navigator.VC("..");
		}

		private void ReadGroupMembership(ContactBuilder contact)
		{
			// Only the href of each membership is kept; no label or primary flag is read.
			int index = contact.@if();
			this.Navigator.VC("./gContact:groupMembershipInfo[" + (index + 1) + "]");
			string href = this.Navigator.VV("href");
			contact.kV(href);
			this.Navigator.VC("..");
		}

		private void ReadIm(ContactBuilder contact)
		{
			int index = contact.iE();
			this.Navigator.VC("./gd:im[" + (index + 1) + "]");
			// IM entries use the protocol attribute instead of rel and label; ImProtocol.D is kept
			// when the attribute fails the jY check.
			ImProtocol protocol = ImProtocol.D;
			string protocolText = this.Navigator.VV("protocol");
			bool flag = !FormatHelpers.jY(protocolText);
			if (flag)
			{
				protocol = ImProtocol.V(protocolText);
			}
			bool primary = FormatHelpers.O(this.Navigator.VV("primary"), false);
			string address = this.Navigator.VV("address");
			contact.W(address, protocol, primary);
			this.Navigator.VC("..");
		}

		private void ReadEvent(ContactBuilder contact)
		{
			int index = contact.@in();
			this.Navigator.VC("./gContact:event[" + (index + 1) + "]");
			string startTime = "";
			int i = 0;
			// Only the first gd:when child is read, and the loop stops there; with none, startTime
			// stays empty and Ph still receives it.
			while (i < this.Navigator.k())
			{
				string name = this.Navigator.D(i);
				bool flag = !name.Equals("gd:when");
				if (flag)
				{
					i++;
				}
				else
				{
					this.Navigator.VC("./gd:when");
					startTime = this.Navigator.VV("startTime");
					this.Navigator.VC("..");
					break;
				}
			}
			EventLabel label = EventLabel.B;
			// rel and label are read on the event element, after the inner VC("..") has left
			// gd:when.
			string labelText = this.Navigator.VV("rel");
			bool flag2 = FormatHelpers.jY(labelText);
			if (flag2)
			{
				labelText = this.Navigator.VV("label");
			}
			flag2 = FormatHelpers.jY(labelText);
			if (!flag2)
			{
				label = EventLabel.l(labelText);
			}
			contact.Ph(startTime, label);
			this.Navigator.VC("..");
		}

		/// <summary>
		/// The index comes from ReadContact's own counter rather than from the builder, since a
		/// field may be skipped without being added.
		/// </summary>
		private void ReadUserDefinedField(ContactBuilder contact, OperationContext context, int index)
		{
			// WildcardFieldConnector instances ignore the context setting and accept every key.
			string fieldList = this is WildcardFieldConnector ? "ALL" : context.we("userdefinedfields");
			CellCollection fields = SplitFieldList(fieldList);
			// matchAll needs exactly one entry equal to "ALL" in that case, while key matches
			// below ignore case; "all" alone is treated as a key named "all".
			bool matchAll = fields.j() == 1 && fields.x(0).Equals("ALL");
			// An empty list returns before any navigation, so nothing is added and no VC pair is
			// made.
			bool flag = fields.j() <= 0;
			if (!flag)
			{
				this.Navigator.VC("./gContact:userDefinedField[" + (index + 1) + "]");
				string key = this.Navigator.VV("key");
				flag = FormatHelpers.jY(key);
				if (!flag)
				{
					bool found = false;
					for (int i = 0; i < fields.j(); i++)
					{
						flag = (matchAll || fields.x(i).ToString().ToLower().Equals(key.ToLower()));
						if (flag)
						{
							found = true;
							break;
						}
					}
					flag = found;
					if (flag)
					{
						string value = this.Navigator.VV("value");
						contact.Py(key, value);
					}
				}
				// Runs whether or not the key matched, balancing the VC into the field element.
				this.Navigator.VC("..");
			}
		}

		private void ReadExtendedProperty(PropertyBuilder builder, OperationContext context, int index)
		{
			// Both WildcardFieldConnector and ContactGroupUpdateOperation take every property
			// regardless of the context setting.
			string fieldList = this is WildcardFieldConnector || this is ContactGroupUpdateOperation ? "ALL" : context.we("extendedproperties");
			CellCollection fields = SplitFieldList(fieldList);
			bool flag = !(fields.j() > 0);
			if (flag)
				return;

			bool matchAll = fields.j() == 1 && fields.x(0).Equals("ALL");
			this.Navigator.VC("./gd:extendedProperty[" + (index + 1) + "]");
			string name = this.Navigator.VV("name");
			flag = FormatHelpers.jY(name);
			if (!flag)
			{
				bool found = false;
				for (int i = 0; i < fields.j(); i++)
				{
					flag = (matchAll || fields.x(i).ToString().ToLower().Equals(name.ToLower()));
					if (flag)
					{
						found = true;
						break;
					}
				}
				flag = found;
				if (flag)
				{
					// A value attribute gives kind B; without one the kind becomes u and the value
					// is the markup of the first child from F(), or the element's own content from
					// Q() when it has no children.
					string value = null;
					ExtendedPropertyKind kind = ExtendedPropertyKind.B;
					int j = 0;
					// S(), m(j) and G(j) are used in the same pattern as in TryFindValue, where m
					// gives the name that is matched and G the value that is kept.
					while (j < this.Navigator.S())
					{
						string attributeName = this.Navigator.m(j);
						flag = !attributeName.Equals("value");
						if (flag)
						{
							j++;
						}
						else
						{
							kind = ExtendedPropertyKind.B;
							value = this.Navigator.G(j);
							break;
						}
					}
					flag = value != null;
					if (!flag)
					{
						kind = ExtendedPropertyKind.u;
						flag = this.Navigator.k() > 0;
						if (flag)
						{
							this.Navigator.VC("./" + this.Navigator.D(0));
							value = this.Navigator.F();
							this.Navigator.VC("..");
						}
						else
						{
							value = this.Navigator.Q();
						}
					}
					// Both ContactBuilder and ContactGroupEntry are passed in as PropertyBuilder,
					// so this one reader serves contacts and groups.
					builder.KP(name, value, kind);
				}
			}
			this.Navigator.VC("..");
		}

		/// <summary>
		/// Example: " home, work ,," gives two items, "home" and "work", since each part must pass
		/// jY and is trimmed; null or "" gives an empty collection.
		/// </summary>
		private CellCollection SplitFieldList(string fieldList)
		{
			CellCollection fields = new CellCollection();
			bool flag = fieldList == null || fieldList.Equals("");
			CellCollection result;
			if (flag)
			{
				result = fields;
			}
			else
			{
				flag = !FormatHelpers.jY(fieldList);
				if (flag)
				{
					string[] parts = StringHelper.V(fieldList, ",");
					for (int i = 0; i < parts.Length; i++)
					{
						flag = !FormatHelpers.jY(parts[i]);
						if (flag)
						{
							fields.Add(parts[i].Trim());
						}
					}
				}
				result = fields;
			}
			return result;
		}

		/// <summary>
		/// value acts as a one-slot output array: it is reset to "" first and holds the trimmed
		/// attribute value when true is returned. Every matching attribute overwrites it, so the
		/// last one wins. Any exception is swallowed and leaves the result as set so far, normally
		/// false.
		/// </summary>
		internal bool TryFindValue(string path, string attributeName, string[] value)
		{
			bool result = false;
			value[0] = "";
			bool flag;
			try
			{
				this.Navigator.VC(path);
				for (int i = 0; i < this.Navigator.S(); i++)
				{
					string attributeValue = this.Navigator.G(i);
					string name = this.Navigator.m(i);
					flag = !name.Equals(attributeName);
					if (!flag)
					{
						value[0] = attributeValue.Trim();
						result = true;
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		internal ContactBuilder ReadContact(OperationContext context, string path)
		{
			ContactBuilder contact = new ContactBuilder();
			// When the navigator is already at path, VC is skipped; ReadFeed relies on this by
			// passing p().
			bool flag = this.Navigator.p().Equals(path);
			if (!flag)
			{
				this.Navigator.VC(path);
			}
			// link elements are counted with a local 1-based counter; the name fields below use
			// the builder's setters directly, while repeated elements rely on each helper's
			// builder count.
			int linkIndex = 1;
			int userFieldIndex = 0;
			int propertyIndex = 0;
			int i = 0;
			while (i < this.Navigator.k())
			{
				string name = this.Navigator.D(i);
				string value = this.Navigator.l(i);
				if (name.Equals("gd:name"))
				{
					this.Navigator.VC("./gd:name");
					for (int j = 0; j < this.Navigator.k(); j++)
					{
						string partName = this.Navigator.D(j);
						string partValue = this.Navigator.l(j);
						// Unknown name parts are ignored; a repeated part calls its setter again
						// with the later value.
						if (partName.Equals("gd:fullName"))
						{
							contact.k(partValue);
						}
						else if (partName.Equals("gd:namePrefix"))
						{
							contact.Q(partValue);
						}
						else if (partName.Equals("gd:givenName"))
						{
							contact.r(partValue);
						}
						else if (partName.Equals("gd:additionalName"))
						{
							contact.V(partValue);
						}
						else if (partName.Equals("gd:familyName"))
						{
							contact.T(partValue);
						}
						else if (partName.Equals("gd:nameSuffix"))
						{
							contact.D(partValue);
						}
					}
					this.Navigator.VC("..");
				}
				else if (name.Equals("gContact:billingInformation"))
				{
					contact.kk(value);
				}
				else if (name.Equals("gContact:birthday"))
				{
					this.Navigator.VC("./gContact:birthday");
					// Birthday and gender are stored from attributes (when, value), not from
					// element text.
					contact.kg(this.Navigator.VV("when"));
					this.Navigator.VC("..");
				}
				else if (name.Equals("gContact:gender"))
				{
					this.Navigator.VC("./gContact:gender");
					contact.kf(this.Navigator.VV("value"));
					this.Navigator.VC("..");
				}
				else if (name.Equals("gd:organization"))
				{
					this.Navigator.VC("./gd:organization");
					for (int j = 0; j < this.Navigator.k(); j++)
					{
						string partName = this.Navigator.D(j);
						string partValue = this.Navigator.l(j);
						if (partName.Equals("gd:orgName"))
						{
							contact.kw(partValue);
						}
						else if (partName.Equals("gd:orgTitle"))
						{
							contact.kX(partValue);
						}
					}
					this.Navigator.VC("..");
				}
				else if (name.Equals("gContact:nickname"))
				{
					contact.O(value);
				}
				else if (name.Equals("content"))
				{
					contact.i(value);
				}
				else if (name.Equals("link"))
				{
					// linkIndex advances for every link, including ones whose rel is missing or
					// unrecognised, so the position stays aligned with the document.
					this.Navigator.VC("./link[" + linkIndex + "]");
					string rel = this.Navigator.VV("rel");
					flag = FormatHelpers.jY(rel);
					if (!flag)
					{
						// Only self, edit and the photo rel are kept; other rel values are
						// skipped.
						if (rel.Equals("self"))
						{
							contact.kB(this.Navigator.VV("href"));
						}
						else if (rel.Equals("edit"))
						{
							contact.kM(this.Navigator.VV("href"));
						}
						else if (rel.Equals("http://schemas.google.com/contacts/2008/rel#photo"))
						{
							contact.kL(this.Navigator.VV("href"));
						}
					}
					linkIndex++;
					this.Navigator.VC("..");
				}
				else if (name.Equals("gd:email"))
				{
					this.ReadEmail(contact);
				}
				else if (name.Equals("gd:phoneNumber"))
				{
					this.ReadPhoneNumber(contact);
				}
				else if (name.Equals("gd:structuredPostalAddress"))
				{
					this.ReadPostalAddress(contact);
				}
				else if (name.Equals("gContact:relation"))
				{
					this.ReadRelation(contact);
				}
				else if (name.Equals("gContact:website"))
				{
					this.ReadWebsite(contact);
				}
				else if (name.Equals("gContact:event"))
				{
					this.ReadEvent(contact);
				}
				else if (name.Equals("gContact:groupMembershipInfo"))
				{
					this.ReadGroupMembership(contact);
				}
				else if (name.Equals("gd:im"))
				{
					this.ReadIm(contact);
				}
				else if (name.Equals("gContact:userDefinedField"))
				{
					// The counter is advanced even when the field is filtered out, so the next
					// call still targets the next element.
					this.ReadUserDefinedField(contact, context, userFieldIndex);
					userFieldIndex++;
				}
				else if (name.Equals("gd:extendedProperty"))
				{
					this.ReadExtendedProperty(contact, context, propertyIndex);
					propertyIndex++;
				}
				i++;
			}
			return contact;
		}

		/// <summary>
		/// Reads a group entry the same way ReadContact reads a contact, but only title, links, the
		/// system-group marker and extended properties.
		/// </summary>
		internal ContactGroupEntry ReadGroup(OperationContext context, string path)
		{
			ContactGroupEntry group = new ContactGroupEntry();
			bool flag = this.Navigator.p().Equals(path);
			if (!flag)
			{
				this.Navigator.VC(path);
			}
			int linkIndex = 1;
			int propertyIndex = 0;
			for (int i = 0; i < this.Navigator.k(); i++)
			{
				string name = this.Navigator.D(i);
				string value = this.Navigator.l(i);
				if (name.Equals("title"))
				{
					// If the parts come back as "System Group" and "Friends", the name passed to j
					// is "Friends"; any other title is stored whole.
					string[] parts = StringHelper.V(value, ": ");
					flag = (parts.Length > 1 && parts[0].Equals("System Group"));
					if (flag)
					{
						group.j(parts[1]);
					}
					else
						group.j(value);
				}
				else if (name.Equals("link"))
				{
					this.Navigator.VC("./link[" + linkIndex + "]");
					string rel = this.Navigator.VV("rel");
					flag = FormatHelpers.jY(rel);
					if (!flag)
					{
						if (rel.Equals("self"))
						{
							group.W(this.Navigator.VV("href"));
						}
						else if (rel.Equals("edit"))
						{
							group.x(this.Navigator.VV("href"));
						}
					}
					linkIndex++;
					this.Navigator.VC("..");
				}
				else if (name.Equals("gContact:systemGroup"))
				{
					// The presence of the element alone marks the group; its content and
					// attributes are not read.
					group.c(true);
				}
				else if (name.Equals("gd:extendedProperty"))
				{
					this.ReadExtendedProperty(group, context, propertyIndex);
					propertyIndex++;
				}
			}
			return group;
		}

		/// <summary>
		/// Stores the context in cfh before the call to i(), then sends the request with the
		/// If-Match header and the edit link, and finally marks success and calls Cs().
		/// </summary>
		internal void SaveContact(OperationContext context)
		{
			this.cfh = context;
			string url = this.i(context, ContactsConnector.DefaultProjection);
			string editLink = context.we("editlink");
			string etag = context.we("etag");
			QueryParameters headers = new QueryParameters();
			// An etag that fails the jY check is replaced by "*" in If-Match; otherwise the etag
			// is sent unchanged, quotation marks included.
			bool flag = FormatHelpers.jY(etag);
			if (flag)
			{
				headers.D("If-Match", "*");
			}
			else
				headers.D("If-Match", etag);
			this.k(ConnectorBase.A, null, url, editLink, headers, "3.0");
			// The edit link read above is written back unchanged along with success "true".
			context.vL("editlink", editLink);
			context.vL("success", "true");
			context.Cs();
		}
	}
}
