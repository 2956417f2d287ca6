/*
 * Builds a tree of SchemaNode objects from the JSON Schema part of a JSON document as the base
 * stream reports start, value and end events. Outside a schema, StartRootSchema waits for a
 * "$jsonSchema" key, or a key directly under schemaRoot, and opens a root node. Inside a schema,
 * HandleSchemaStart and HandleSchemaEnd track the current section keyword and keep each enclosing
 * node in a SchemaNodeWrapper held by wrapperStack; AttachToParent files each finished property
 * node under its parent. ApplyKeyword copies scalar keywords onto the node, HandleValue buffers
 * array values, and every finished root node ends up in schemaNodes. LoadPaths must run before
 * parsing because it fills the keyword lists that every lookup uses.
 */
namespace AmazonS3Metadata
{
	/// <summary>
	/// All handler state lives in the instance fields below, so events must arrive in document
	/// order for section, currentNode and wrapperStack to stay consistent.
	/// </summary>
	internal class JsonSchemaStream : JsonStream
	{
		/// <summary>
		/// Property or root node being filled. It is null between properties; ApplyKeyword then
		/// writes to the node of wrapperStack.e() instead.
		/// </summary>
		private SchemaNode currentNode;
		/// <summary>
		/// Finished root nodes. One is added when a "$jsonSchema" element ends, or when a new root
		/// starts while currentNode is still set.
		/// </summary>
		private SchemaNodeList<SchemaNode> schemaNodes = new SchemaNodeList<SchemaNode>();
		/// <summary>
		/// Keys that never become a node's G name, even where a property name is expected; filled
		/// by InitKeywords.
		/// </summary>
		private SchemaNodeList<string> nonNameKeywords = new SchemaNodeList<string>();
		/// <summary>
		/// Path snapshot taken in each start and end handler. It is tested with EndsWith(section +
		/// "/" + name) to tell a direct key of the section from a keyword nested inside it.
		/// </summary>
		private string currentPath;
		/// <summary>
		/// Keys whose values ApplyKeyword stores in the node's g dictionary, unless the key has its
		/// own keyword id.
		/// </summary>
		private SchemaNodeList<string> attributeKeywords = new SchemaNodeList<string>();
		/// <summary>
		/// Each entry pairs the section name that was active with the node that owned the section,
		/// stored when a properties or subschema keyword is entered.
		/// </summary>
		private SchemaNodeWrapperStack<SchemaNodeWrapper> wrapperStack = new SchemaNodeWrapperStack<SchemaNodeWrapper>();
		/// <summary>
		/// Key-to-array map for the open dependentRequired section. It is handed to a wrapper node
		/// when that section ends and then replaced with a new map.
		/// </summary>
		private MessageDictionary<string, SchemaNodeList<string>> dependentRequired = new MessageDictionary<string, SchemaNodeList<string>>();
		/// <summary>
		/// Empty until LoadPaths sets the default "/json/$jsonSchema".
		/// </summary>
		private string schemaRoot = "";
		/// <summary>
		/// Values collected by HandleValue. It is null whenever no array is being buffered.
		/// </summary>
		private SchemaNodeList<string> arrayValues;
		/// <summary>
		/// Name of the key whose children are being read; "root" right after a root node opens.
		/// </summary>
		private string section = "";
		/// <summary>
		/// Last name ended inside the schema. A "}" here tells HandleSchemaEnd and ApplyKeyword
		/// that an object has just closed.
		/// </summary>
		private string lastEndElement = "";
		private bool inSchema = false;
		/// <summary>
		/// Id from GetKeywordId for the name in the current event; -1 for names without an id.
		/// </summary>
		private int keyword = -1;
		/// <summary>
		/// Id of section. It is 0, the jsonSchema id, while section is "root".
		/// </summary>
		private int sectionKeyword = -1;

		/// <summary>
		/// Passes a JsonSettingsFactory result as the context; the base constructor throws
		/// FlattenException if that result is null.
		/// </summary>
		public JsonSchemaStream() : base(new JsonSettingsFactory().T())
		{
		}

		/// <summary>
		/// Calls the base first, which builds the reader and the item path lists, then sets the
		/// default schema root and fills the keyword lists. Each call adds the keywords again, but
		/// the lists are only tested with Contains, so repeated entries change no lookup.
		/// </summary>
		public override void LoadPaths(StringCollection<string> d)
		{
			base.LoadPaths(d);
			bool t = schemaRoot == "";
			if (t)
			{
				schemaRoot = "/json/$jsonSchema";
			}
			InitKeywords();
		}

		/// <summary>
		/// Runs the base handler first, so CurrentValue is cleared and pathStack is updated before
		/// currentPath is read. The keyword id comes from the raw name d, not from the name the
		/// base may resolve. Until a schema root has been seen, only StartRootSchema runs.
		/// </summary>
		public override void HandleStartElement(string d)
		{
			base.HandleStartElement(d);
			currentPath = RootPath.ToString();
			keyword = GetKeywordId(d);
			bool t = inSchema;
			if (!t)
			{
				StartRootSchema(d);
			}
			else
			{
				HandleSchemaStart(d);
			}
		}

		/// <summary>
		/// Inside a schema, a value joins arrayValues only when Reader.V(Reader.H() - 1) is "[".
		/// The list is created on the first such value. It is consumed and set back to null by
		/// ApplyKeyword for type and required, or by the dependentRequired branch of
		/// HandleSchemaEnd.
		/// </summary>
		public override void HandleValue(string d)
		{
			base.HandleValue(d);
			bool t = inSchema;
			if (!t)
			{
			}
			else
			{
				t = !Reader.V(Reader.H() - 1).Equals("[");
				if (!t)
				{
					t = arrayValues == null;
					if (t)
					{
						arrayValues = new SchemaNodeList<string>();
					}
					arrayValues.Add((object)CurrentValue);
				}
			}
		}

		/// <summary>
		/// currentPath and keyword are read before base.HandleEndElement, which can call
		/// pathStack.y() and set CurrentValue to null. HandleSchemaEnd must therefore run before
		/// the base so it still sees this element's path and value. lastEndElement is stored
		/// afterwards so the next end event can tell whether this one was "}".
		/// </summary>
		public override void HandleEndElement(string d)
		{
			currentPath = RootPath.ToString();
			keyword = GetKeywordId(d);
			bool t = inSchema;
			if (!t)
			{
				base.HandleEndElement(d);
			}
			else
			{
				HandleSchemaEnd(d);
				base.HandleEndElement(d);
				lastEndElement = d;
			}
		}

		/// <summary>
		/// Replaces the base record emission with nothing, so the base's calls from
		/// HandleEndElement and TryStartItem send no records through the context; the parsed schema
		/// exists only in schemaNodes.
		/// </summary>
		protected internal override void CompleteDocument()
		{

		}
	
		/// <summary>
		/// A properties or subschema keyword opens a section. Any other key whose path ends in
		/// section/name starts a property node, and only the first such key does so, because
		/// currentNode stays set until HandleSchemaEnd attaches it. For example, once the root
		/// opens with section "root", a "properties" key hands a wrapper("root", rootNode) to
		/// wrapperStack.y, clears currentNode and makes "properties" the section.
		/// </summary>
		private void HandleSchemaStart(string d)
		{
			bool t = keyword != properties && !IsSubschemaKeyword(keyword);
			if (!t)
			{
				t = wrapperStack.y() != 0 && wrapperStack.e().GetName().Equals(section);
				if (!t)
				{
					// The owning node is stored under the name of the section it sat in. A new
					// empty node is used when no node is open. HandleSchemaEnd later restores that
					// name through GetName. No new wrapper is added when the wrapper from e()
					// already carries this name.
					wrapperStack.y(new SchemaNodeWrapper(section, currentNode != null ? currentNode : new SchemaNode()));
					currentNode = null;
				}
				section = d;
				sectionKeyword = GetKeywordId(section);
			}
			else
			{
				// The node gets the full path as P and the key as G, unless the key is in
				// nonNameKeywords.
				t = !currentPath.EndsWith(section + "/" + d);
				if (!t)
				{
					t = currentNode == null;
					if (t)
					{
						currentNode = new SchemaNode();
						currentNode.P = currentPath;

						t = nonNameKeywords.Contains((object)d);
						if (!t)
						{
							currentNode.G = d;
						}
					}
				}
				else
				{
					// A dependentRequired key that is not a direct key of the section becomes the
					// section without a wrapper, so the depReqd branch of HandleSchemaEnd gathers
					// its arrays.
					t = keyword == depReqd;
					if (t)
					{
						section = d;
						sectionKeyword = GetKeywordId(section);
					}
				}
			}
		}

		/// <summary>
		/// Inside a properties or subschema section, an end either closes the section itself,
		/// closes a property node, or applies a keyword. In any other section, it handles
		/// dependentRequired, the end of "$jsonSchema", $ref and plain keywords.
		/// </summary>
		private void HandleSchemaEnd(string d)
		{
			bool w = sectionKeyword != properties && !IsSubschemaKeyword(sectionKeyword);
			if (!w)
			{
				// Ending the section keyword itself attaches any open node, then restores section
				// from the name stored in the wrapper from wrapperStack.e(), for example
				// "properties" back to "root".
				w = keyword == sectionKeyword;
				if (w)
				{
					AttachToParent();
					section = wrapperStack.e().GetName();
					sectionKeyword = GetKeywordId(section);
				}
				else
				{
					// A && (!A || B) reduces to A && B, so this is true when the path does not end
					// in section/d, when the keyword is a subschema keyword, or when d is an
					// attribute keyword and the previous end was not "}". A property named
					// "maximum" whose object has just closed therefore ends as a property, while
					// "maximum": 5 is applied as a keyword.
					w = !currentPath.EndsWith(section + "/" + d) || IsSubschemaKeyword(keyword) || IsAttributeKeyword(d) && (!IsAttributeKeyword(d) || !IsObjectEnd(lastEndElement));
					if (!w)
					{
						w = keyword == refs;
						if (w)
						{
							// "#" in the $ref text is replaced by a base path: currentNode.P when
							// y() is 0, otherwise the P of the node of wrapperStack.B(0). With P
							// "/json/$jsonSchema", "#/definitions/a" becomes
							// "/json/$jsonSchema/definitions/a".
							currentNode.Q = CurrentValue.Replace("#", wrapperStack.y() == 0 ? currentNode.P : wrapperStack.B(0).Node.P);
						}

						AttachToParent();
						currentNode = null;
					}
					else
					{
						ApplyKeyword(d);
					}
				}
			}
			else
			{
				w = sectionKeyword == depReqd;
				if (w)
				{
					w = keyword == sectionKeyword;
					if (w)
					{
						// Closing dependentRequired gives the collected map to the wrapper from
						// e() and starts a new map, so later sections do not share entries.
						wrapperStack.e().SetKeywordValues(dependentRequired);
						dependentRequired = new MessageDictionary<string, SchemaNodeList<string>>();
						section = wrapperStack.e().GetName();
						sectionKeyword = GetKeywordId(section);
					}
					else
					{
						w = !currentPath.EndsWith(section + "/" + d);
						if (!w)
						{
							// Each key keeps the array that HandleValue buffered for it; for
							// example "a": ["b","c"] stores a with [b, c]. The stored value is
							// null when nothing was buffered.
							dependentRequired.dC(d, arrayValues);
							arrayValues = null;
						}
					}
				}
				else
				{
					w = keyword == jsonSchema;
					if (w)
					{
						// inSchema goes back to false only here. The node of e() goes to
						// schemaNodes and f() is called; if either throws, currentNode is stored
						// instead and cleared.
						try
						{
							schemaNodes.Add((object)wrapperStack.e().GetNode());
							wrapperStack.f();
							inSchema = false;
						}
						catch (System.Exception)
						{
							schemaNodes.Add((object)currentNode);
							currentNode = null;
							inSchema = false;
						}
					}
					else
					{
						w = keyword == refs;
						if (w)
						{
							// With no property node open, the $ref goes to the node of the wrapper
							// from e(), based on the P of B(0). With neither a node nor a wrapper,
							// the $ref is dropped.
							if (currentNode != null)
							{
								currentNode.Q = CurrentValue.Replace("#", wrapperStack.y() == 0 ? currentNode.P : wrapperStack.B(0).Node.P);
							}
							else if (wrapperStack.y() != 0)
							{
								wrapperStack.e().Node.Q = CurrentValue.Replace("#", wrapperStack.B(0).Node.P);
							}
						}
						else
						{
							ApplyKeyword(d);
						}
					}
				}
			}
		}

		/// <summary>
		/// When the wrapper from e() is named like the current section, its node is taken, f() is
		/// called, and that node is added to the wrapper e() then returns. Otherwise currentNode,
		/// if set, is added to the wrapper from e(). sectionKeyword chooses the method: properties
		/// AddNestedNode, items AddItemNode, defs AddNamedNode keyed by currentPath, depSchemas
		/// AddDefinitionNode, allOf AddContainsNode, anyOf AddAdditionalNode, oneOf
		/// AddRequiredNode, children AddPrefixNode, contains AddFieldNode. Any other id adds
		/// nothing.
		/// </summary>
		private void AttachToParent()
		{
			SchemaNode d;
			bool t = !wrapperStack.e().GetName().Equals(section);
			if (!t)
			{
				d = wrapperStack.e().GetNode();
				wrapperStack.f();
				t = sectionKeyword == properties;
				if (t)
				{
					wrapperStack.e().AddNestedNode(d);
				}
				else
				{
					t = sectionKeyword == items;
					if (t)
					{
						wrapperStack.e().AddItemNode(d);
					}
					else
					{
						t = sectionKeyword == defs;
						if (t)
						{
							wrapperStack.e().AddNamedNode(currentPath, d);
						}
						else
						{
							t = sectionKeyword == depSchemas;
							if (t)
							{
								wrapperStack.e().AddDefinitionNode(d);
							}
							else
							{
								t = sectionKeyword == allOf;
								if (t)
								{
									wrapperStack.e().AddContainsNode(d);
								}
								else
								{
									t = sectionKeyword == anyOf;
									if (t)
									{
										wrapperStack.e().AddAdditionalNode(d);
									}
									else
									{
										t = sectionKeyword == oneOf;
										if (t)
										{
											wrapperStack.e().AddRequiredNode(d);
										}
										else
										{
											t = sectionKeyword == children;
											if (t)
											{
												wrapperStack.e().AddPrefixNode(d);
											}
											else
											{
												t = sectionKeyword == contains;
												if (t)
												{
													wrapperStack.e().AddFieldNode(d);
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
			else
			{
				t = currentNode != null;
				if (t)
				{
					t = sectionKeyword == properties;
					if (t)
					{
						wrapperStack.e().AddNestedNode(currentNode);
					}
					else
					{
						t = sectionKeyword == items;
						if (t)
						{
							wrapperStack.e().AddItemNode(currentNode);
						}
						else
						{
							t = sectionKeyword == defs;
							if (t)
							{
								wrapperStack.e().AddNamedNode(currentPath, currentNode);
							}
							else
							{
								t = sectionKeyword == depSchemas;
								if (t)
								{
									wrapperStack.e().AddDefinitionNode(currentNode);
								}
								else
								{
									t = sectionKeyword == allOf;
									if (t)
									{
										wrapperStack.e().AddContainsNode(currentNode);
									}
									else
									{
										t = sectionKeyword == anyOf;
										if (t)
										{
											wrapperStack.e().AddAdditionalNode(currentNode);
										}
										else
										{
											t = sectionKeyword == oneOf;
											if (t)
											{
												wrapperStack.e().AddRequiredNode(currentNode);
											}
											else
											{
												t = sectionKeyword == children;
												if (t)
												{
													wrapperStack.e().AddPrefixNode(currentNode);
												}
												else
												{
													t = sectionKeyword == contains;
													if (t)
													{
														wrapperStack.e().AddFieldNode(currentNode);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Cleared even when no method matched, so the node is dropped rather than
					// reused for the next key.
					currentNode = null;
				}
			}
		}

		/// <summary>
		/// The target is currentNode, or the node of wrapperStack.e() when no property node is open
		/// and y() is non-zero; with neither, the value is dropped. Both branches set the same
		/// fields: type S, title N, description m, id h, $schema B, required dug, attribute
		/// keywords into g, other keys into duj. A keyword with its own id wins over
		/// attributeKeywords, so "$id" lands in h and never in g.
		/// </summary>
		private void ApplyKeyword(string d)
		{
			bool t = currentNode == null;
			if (!t)
			{
				t = keyword == type;
				if (t)
				{
					// When ResponseDecoder.JJ(CurrentValue) holds, S is replaced by the list
					// HandleValue buffered, or by null when that list is null or its S() is not
					// positive, and the buffer is reset. Otherwise the single value is added to S.
					t = ResponseDecoder.JJ(CurrentValue);
					if (t)
					{
						currentNode.S = arrayValues != null && arrayValues.S() > 0 ? arrayValues : null;
						arrayValues = null;
					}
					else
					{
						currentNode.S.Add((object)CurrentValue);
					}
				}
				else
				{
					t = keyword == title;
					if (t)
					{
						currentNode.N = CurrentValue;
					}
					else
					{
						t = keyword == description;
						if (t)
						{
							currentNode.m = CurrentValue;
						}
						else
						{
							t = keyword == id;
							if (t)
							{
								currentNode.h = CurrentValue;
							}
							else
							{
								t = keyword == schema;
								if (t)
								{
									currentNode.B = CurrentValue;
								}
								else
								{
									t = keyword == required;
									if (t)
									{
										currentNode.dug = arrayValues != null && arrayValues.S() > 0 ? arrayValues : null;
										arrayValues = null;
									}
									else
									{
										t = IsAttributeKeyword(d);
										if (t)
										{
											currentNode.g.dC(d, CurrentValue);
										}
										else
										{
											// Closers "}" and "]", empty names, and keys right
											// after a closed object are skipped, so only other
											// scalar keys reach duj.
											t = IsObjectEnd(d) || d.Equals("]") || d.Equals("") || IsObjectEnd(lastEndElement);
											if (!t)
											{
												currentNode.duj.dC(d, CurrentValue);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				t = wrapperStack.y() == 0;
				if (!t)
				{
					t = keyword == type;
					if (t)
					{
						t = ResponseDecoder.JJ(CurrentValue);
						if (t)
						{
							wrapperStack.e().Node.S = arrayValues != null && arrayValues.S() > 0 ? arrayValues : null;
							arrayValues = null;
						}
						else
						{
							wrapperStack.e().Node.S.Add((object)CurrentValue);
						}
					}
					else
					{
						t = keyword == title;
						if (t)
						{
							wrapperStack.e().Node.N = CurrentValue;
						}
						else
						{
							t = keyword == description;
							if (t)
							{
								wrapperStack.e().Node.m = CurrentValue;
							}
							else
							{
								t = keyword == id;
								if (t)
								{
									wrapperStack.e().Node.h = CurrentValue;
								}
								else
								{
									t = keyword == schema;
									if (t)
									{
										wrapperStack.e().Node.B = CurrentValue;
									}
									else
									{
										t = keyword == required;
										if (t)
										{
											wrapperStack.e().Node.dug = arrayValues != null && arrayValues.S() > 0 ? arrayValues : null;
											arrayValues = null;
										}
										else
										{
											t = IsAttributeKeyword(d);
											if (t)
											{
												wrapperStack.e().AddAttribute(d, CurrentValue);
											}
											else
											{
												t = IsObjectEnd(d) || d.Equals("]") || d.Equals("") || IsObjectEnd(lastEndElement);
												if (!t)
												{
													wrapperStack.e().AddExtraValue(d, CurrentValue);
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

		/// <summary>
		/// A "$jsonSchema" key, or any key other than $ref whose full path equals schemaRoot/key,
		/// opens a root node with P set to the path. A node still held in currentNode is moved to
		/// schemaNodes first. Section id 0 equals jsonSchema and is neither properties nor a
		/// subschema id, so HandleSchemaEnd uses its non-section branches.
		/// </summary>
		private void StartRootSchema(string d)
		{
			bool t = keyword == jsonSchema;
			if (t)
			{
				t = currentNode != null;
				if (t)
				{
					schemaNodes.Add((object)currentNode);
				}
				currentNode = new SchemaNode();
				currentNode.P = currentPath;
				inSchema = true;
				section = "root";
				sectionKeyword = 0;
			}
			else
			{
				t = (schemaRoot + "/" + d).Equals(currentPath) && keyword != refs;
				if (t)
				{
					t = currentNode != null;
					if (t)
					{
						schemaNodes.Add((object)currentNode);
					}
					currentNode = new SchemaNode();
					currentNode.P = currentPath;
					inSchema = true;
					t = nonNameKeywords.Contains((object)d);
					if (!t)
					{
						currentNode.G = d;
					}
					section = "root";
					sectionKeyword = 0;
				}
			}
		}

		/// <summary>
		/// Matches are exact and case-sensitive. Several spellings share one id: id/$id,
		/// type/bsonType, $defs/definitions, items/prefixItems, $ref/$recursiveRef. Any other name,
		/// such as "Type", gives -1.
		/// </summary>
		private int GetKeywordId(string d)
		{
			int t;
			bool w = !d.Equals("$jsonSchema");
			if (!w)
			{
				t = jsonSchema;
			}
			else
			{
				w = !d.Equals("properties");
				if (!w)
				{
					t = properties;
				}
				else
				{
					w = !(d.Equals("id") || d.Equals("$id"));
					if (!w)
					{
						t = id;
					}
					else
					{
						w = !(d.Equals("type") || d.Equals("bsonType"));
						if (!w) 
						{
							t = type;
						}
						else
						{
							w = !d.Equals("children");
							if (!w)
							{
								t = children;
							}
							else
							{
								w = !(d.Equals("$defs") || d.Equals("definitions"));
								if (!w)
								{
									t = defs;
								}
								else
								{
									w = !d.Equals("contains");
									if (!w)
									{
										t = contains;
									}
									else
									{
										w = !(d.Equals("items") || d.Equals("prefixItems"));
										if (!w) 
										{
											t = items;
										}
										else
										{
											w = !d.Equals("dependentSchemas");
											if (!w)
											{
												t = depSchemas;
											}
											else
											{
												w = !d.Equals("dependentRequired");
												if (!w)
												{
													t = depReqd;
												}
												else
												{
													w = !(d.Equals("$ref") || d.Equals("$recursiveRef"));
													if (!w)
													{
														t = refs;
													}
													else
													{
														w = !d.Equals("allOf");
														if (!w)
														{
															t = allOf;
														}
														else
														{
															w = !d.Equals("anyOf");
															if (!w)
															{
																t = anyOf;
															}
															else
															{
																w = !d.Equals("oneOf");
																if (!w)
																{
																	t = oneOf;
																}
																else
																{
																	w = !d.Equals("title");
																	if (!w)
																	{
																		t = title;
																	}
																	else
																	{
																		w = !d.Equals("description");
																		if (!w)
																		{
																			t = description;
																		}
																		else
																		{
																			w = !d.Equals("required");
																			if (!w)
																			{
																				t = required;
																			}
																			else
																			{
																				w = !d.Equals("$schema");
																				if (!w)
																				{
																					t = schema;
																				}
																				else
																				{
																					t = -1;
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
			return t;
		}

		/// <summary>
		/// properties is tested separately by the callers, so it is not in this set.
		/// </summary>
		private bool IsSubschemaKeyword(int d)
		{
			bool t = d == depSchemas || d == defs || d == items || d == allOf || d == anyOf || d == oneOf || d == children || d == contains;
			return t;
		}
		/// <summary>
		/// Compares with the "}" token name; used to tell whether an end event closed an object.
		/// </summary>
		private bool IsObjectEnd(string d)
		{
			bool t = d.Equals("}");
			return t;
		}

		private bool IsAttributeKeyword(string d)
		{
			bool t = attributeKeywords.Contains((object)d);
			return t;
		}

		/// <summary>
		/// nonNameKeywords keeps these keys from becoming a node's G; attributeKeywords decides
		/// which keys ApplyKeyword stores in g. Some names, such as "title", "type" and "required",
		/// are in both lists.
		/// </summary>
		private void InitKeywords()
		{
			nonNameKeywords.Add((object)"unevaluatedItems");
			nonNameKeywords.Add((object)"$schema");
			nonNameKeywords.Add((object)"$id");
			nonNameKeywords.Add((object)"id");
			nonNameKeywords.Add((object)"$recursiveAnchor");
			nonNameKeywords.Add((object)"$jsonSchema");
			nonNameKeywords.Add((object)"title");
			nonNameKeywords.Add((object)"required");
			nonNameKeywords.Add((object)"description");
			nonNameKeywords.Add((object)"properties");
			nonNameKeywords.Add((object)"dependentRequired");
			nonNameKeywords.Add((object)"type");
			nonNameKeywords.Add((object)"bsonType");
			nonNameKeywords.Add((object)"unevaluatedProperties");
			nonNameKeywords.Add((object)"exclusiveMinimum");
			nonNameKeywords.Add((object)"exclusiveMaximum");
			nonNameKeywords.Add((object)"minimum");
			nonNameKeywords.Add((object)"maximum");
			nonNameKeywords.Add((object)"minLength");
			nonNameKeywords.Add((object)"maxLength");
			nonNameKeywords.Add((object)"$defs");
			nonNameKeywords.Add((object)"definitions");
			nonNameKeywords.Add((object)"additionalProperties");
			nonNameKeywords.Add((object)"$comment");
			nonNameKeywords.Add((object)"readOnly");
			nonNameKeywords.Add((object)"writeOnly");
			nonNameKeywords.Add((object)"$anchor");
			nonNameKeywords.Add((object)"maxContains");
			nonNameKeywords.Add((object)"minContains");
			nonNameKeywords.Add((object)"maxProperties");
			nonNameKeywords.Add((object)"minProperties");
			nonNameKeywords.Add((object)"contentEncoding");
			nonNameKeywords.Add((object)"contentMediaType");
			nonNameKeywords.Add((object)"deprecated");
			nonNameKeywords.Add((object)"items");

			attributeKeywords.Add((object)"maximum");
			attributeKeywords.Add((object)"minimum");
			attributeKeywords.Add((object)"exclusiveMaximum");
			attributeKeywords.Add((object)"exclusiveMinimum");
			attributeKeywords.Add((object)"multipleOf");
			attributeKeywords.Add((object)"maxLength");
			attributeKeywords.Add((object)"minLength");
			attributeKeywords.Add((object)"pattern");
			attributeKeywords.Add((object)"format");
			attributeKeywords.Add((object)"maxItems");
			attributeKeywords.Add((object)"minItems");
			attributeKeywords.Add((object)"uniqueItems");
			attributeKeywords.Add((object)"maxProperties");
			attributeKeywords.Add((object)"minProperties");
			attributeKeywords.Add((object)"title");
			attributeKeywords.Add((object)"description");
			attributeKeywords.Add((object)"$comment");
			attributeKeywords.Add((object)"readOnly");
			attributeKeywords.Add((object)"writeOnly");
			attributeKeywords.Add((object)"type");
			attributeKeywords.Add((object)"id");
			attributeKeywords.Add((object)"$id");
			attributeKeywords.Add((object)"required");
			attributeKeywords.Add((object)"unevaluatedItems");
		}

		/// <summary>
		/// Distinct ids returned by GetKeywordId. Only equality is tested, and 0 also serves as the
		/// id of the "root" section.
		/// </summary>
		private static int jsonSchema = 0;
		private static int properties = 1;
		private static int id = 2;
		private static int type = 3;
		private static int children = 4;
		private static int defs = 5;
		private static int contains = 6;
		private static int items = 7;
		private static int depSchemas = 8;
		private static int depReqd = 9;
		private static int refs = 10;
		private static int allOf = 11;
		private static int anyOf = 12;
		private static int oneOf = 13;
		private static int title = 14;
		private static int description = 15;
		private static int required = 16;
		private static int schema = 17;
	}

	/// <summary>
	/// Keeps a node together with the section name in force when it was stored. Each Add method
	/// appends to one list or map of Node, and GetName lets HandleSchemaEnd restore the section.
	/// </summary>
	internal sealed class SchemaNodeWrapper
	{
		internal string NodeName = "";
		internal SchemaNode Node;

		internal SchemaNodeWrapper(string a, SchemaNode b)
		{
			NodeName = a;
			Node = b;
		}

		public void AddNestedNode(SchemaNode a)
		{
			Node.duh.Add((object)a);
		}

		public void AddItemNode(SchemaNode a)
		{
			Node.e.Add((object)a);
		}

		public void AddNamedNode(string a, SchemaNode b)
		{
			Node.n.dC(a, b);
		}

		public void AddDefinitionNode(SchemaNode a)
		{
			Node.k.Add((object)a);
		}

		public void AddContainsNode(SchemaNode a)
		{
			Node.q.Add((object)a);
		}

		public void AddAdditionalNode(SchemaNode a)
		{
			Node.dui.Add((object)a);
		}

		public void AddPrefixNode(SchemaNode a)
		{
			Node.u.Add((object)a);
		}

		public void AddRequiredNode(SchemaNode a)
		{
			Node.c.Add((object)a);
		}

		public void AddFieldNode(SchemaNode a)
		{
			Node.F.Add((object)a);
		}

		public void SetKeywordValues(MessageDictionary<string, SchemaNodeList<string>> a)
		{
			Node.K = a;
		}

		public void AddAttribute(string a, string b)
		{
			Node.g.dC(a, b);
		}

		public void AddExtraValue(string a, string b)
		{
			Node.duj.dC(a, b);
		}

		public string GetName()
		{
			string a = NodeName;
			return a;
		}

		public SchemaNode GetNode()
		{
			SchemaNode a = Node;
			return a;
		}
	}
}
