/*
 * Turns a stream of JSON Schema tokens into a tree of JsonQueryState objects. WriteValue and
 * WriteText are the entry points. Each one recomputes pathText, classifies the token with
 * GetKeywordKind and updates the brace depth before it dispatches. Outside a schema, StartSchema
 * looks for where one begins. Inside, HandleValue opens frames and child states, while HandleText
 * closes them through CloseFrame and fills fields through ApplyKeyword. The handlers share
 * current, the frames stack, pendingValues (gathered by BeginElement) and the repeat-depth
 * bookkeeping. SetPaths must run first, and finished root states collect in results.
 */
using System;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class JsonSchemaReader : JsonItemStream
	{
		/// <summary>
		/// State being built for the object at the current path; null between objects, and handed
		/// to a new SchemaFrame when a nesting keyword opens.
		/// </summary>
		private JsonQueryState current;
		/// <summary>
		/// Values gathered by BeginElement; type, required, option keywords and dependentRequired
		/// entries take the list and reset this to null.
		/// </summary>
		private ColumnList<string> pendingValues;

		/// <summary>
		/// Kind of the node just closed, derived from previousToken after each WriteText;
		/// HandleValue lets a composition member start a new state when this is the object kind.
		/// </summary>
		private int lastNodeKind;
		private ColumnList<JsonQueryState> results = new ColumnList<JsonQueryState>();
		private ColumnList<string> reservedKeywords = new ColumnList<string>();
		private ColumnList<string> propertyKeywords = new ColumnList<string>();
		/// <summary>
		/// Stack of open keyword scopes; each frame keeps the parent state while its children are
		/// read.
		/// </summary>
		private ItemStack<SchemaFrame> frames = new ItemStack<SchemaFrame>();
		/// <summary>
		/// dependentRequired entries for the block being read, keyed by property name; given to a
		/// frame and replaced when the block closes.
		/// </summary>
		private PropertyDictionary<string, ColumnList<string>> dependentRequired = new PropertyDictionary<string, ColumnList<string>>();
		private string rootPath = "";
		private string pathText;
		/// <summary>
		/// Keyword whose scope is being read, "root" at schema start; frameKind is its
		/// GetKeywordKind value and decides where finished states are attached.
		/// </summary>
		private string frameKeyword = "";
		/// <summary>
		/// Token seen last by WriteValue or WriteText, used to detect a state right after "{" or
		/// "}".
		/// </summary>
		private string previousToken = "";
		private bool inSchema = false;
		private int tokenKind = -1;
		private int frameKind = -1;
		/// <summary>
		/// Set by UpdateRepeatState when the current depth lies inside a properties scope recorded
		/// in repeatDepths; in that case key names are taken as property names, not keywords.
		/// </summary>
		private bool isRepeated = false;
		/// <summary>
		/// Brace nesting; starts at -1 so the first "{" makes it 0.
		/// </summary>
		private int depth = -1;
		/// <summary>
		/// Depths opened by properties or dependentSchemas; entries are added as depth + 1 above
		/// all kept entries, so the list rises and TrimRepeatDepths can cut it from the end.
		/// </summary>
		private ColumnList<int> repeatDepths = new ColumnList<int>();
		/// <summary>
		/// First depth recorded per path, read by IsRepeatDepth.
		/// </summary>
		private PropertyDictionary<string, int> pathDepths = new PropertyDictionary<string, int>();
		public JsonSchemaReader() : base(new DatabaseSession().U())
		{
		}
		/// <summary>
		/// With no paths the schema is sought under "/json/$jsonSchema"; more than one path is
		/// rejected with NotSupported. The keyword lists are filled here, so this must run before
		/// tokens arrive or no keyword counts as reserved.
		/// </summary>
		public override void SetPaths(ResultList<string> paths)
		{
			base.SetPaths(paths);
			if (paths.ra() == 0)
			{
				this.rootPath = "/json/$jsonSchema";
			}
			else
			{
				if (paths.ra() > 1)
				{
					throw ExceptionConverter.WrapRecord(new ErrorRecord(ErrorCode.NotSupported, "Only 1 repeat xPath supported!"));
				}
				this.rootPath = paths.LB(0);
			}
			this.InitKeywords();
		}
		/// <summary>
		/// Path, kind and depth are updated before dispatch so StartSchema and HandleValue see this
		/// token's state; previousToken is set last because the handlers compare against the token
		/// before it.
		/// </summary>
		public override void WriteValue(string value)
		{
			base.WriteValue(value);
			this.pathText = this.currentPath.ToString();
			this.tokenKind = this.GetKeywordKind(value);
			this.TrackDepth(this.tokenKind);
			if (!this.inSchema)
			{
				this.StartSchema(value);
			}
			else
			{
				this.HandleValue(value);
			}
			this.previousToken = value;
		}
		/// <summary>
		/// Inside a schema, collects currentValue into pendingValues for a later "type",
		/// "required", option or dependentRequired entry to take; nothing is collected when the
		/// tokenizer entry at bE(Z() - 1) is "[".
		/// </summary>
		public override void BeginElement(string name)
		{
			base.BeginElement(name);
			if (!this.inSchema)
			{
				return;
			}
			if (this.tokenizer.bE(this.tokenizer.Z() - 1).Equals("["))
			{
				return;
			}
			if (this.pendingValues == null)
			{
				this.pendingValues = new ColumnList<string>();
			}
			this.pendingValues.Add(this.currentValue);
		}
		/// <summary>
		/// Outside a schema only the base class handles the token. Inside, HandleText runs before
		/// base.WriteText, and lastNodeKind is derived from the previous token before previousToken
		/// is overwritten.
		/// </summary>
		public override void WriteText(string text)
		{
			this.pathText = this.currentPath.ToString();
			this.tokenKind = this.GetKeywordKind(text);
			this.TrackDepth(this.tokenKind);
			if (!this.inSchema)
			{
				base.WriteText(text);
				return;
			}
			this.HandleText(text);
			base.WriteText(text);
			this.lastNodeKind = this.GetLastNodeKind();
			this.previousToken = text;
		}
		/// <summary>
		/// "}" gives the object kind, a token matched by StringUtil2.uQ against "]" the array kind,
		/// anything else the unset kind.
		/// </summary>
		private int GetLastNodeKind()
		{
			int result;
			if (this.IsCloseBrace(this.previousToken))
			{
				result = JsonNodeBase<SortedJsonNode>.NodeObjectKind;
			}
			else
			{
				if (StringUtil2.uQ(this.previousToken, "]"))
				{
					result = JsonNodeBase<SortedJsonNode>.NodeArrayKind;
				}
				else
				{
					result = JsonNodeBase<SortedJsonNode>.NodeUnsetKind;
				}
			}
			return result;
		}
		/// <summary>
		/// Emits nothing; parsed states stay in results.
		/// </summary>
		protected internal override void EmitResults()
		{
		}
		/// <summary>
		/// Three cases: a properties or nesting keyword opens a frame, a key directly under the
		/// frame keyword starts a child state, and a dependentRequired keyword switches the frame
		/// keyword. Opening pushes the parent state, or a new empty one, so that CloseFrame can
		/// later attach children to it.
		/// </summary>
		private void HandleValue(string token)
		{
			this.UpdateRepeatState();
			if ((this.tokenKind == JsonSchemaReader.KindProperties || this.IsNestingKind(this.tokenKind)) && !this.isRepeated)
			{
				// Only properties and dependentSchemas mark the next depth as repeated; the
				// Contains check keeps one entry per level.
				if (this.OpensRepeatScope() && !this.repeatDepths.Contains(this.depth))
				{
					this.isRepeated = true;
					this.repeatDepths.Add(this.depth + 1);
					this.RecordPathDepth(this.depth + 1);
				}
				// A frame is pushed when the keyword differs from the name of frames.A(); with the
				// same name it is pushed only when current holds a state.
				if (this.frames.I() == 0 || !this.frames.A().GetName().Equals(this.frameKeyword))
				{
					this.frames.R(new SchemaFrame(this.frameKeyword, (this.current != null) ? this.current : new JsonQueryState()));
					this.current = null;
				}
				else
				{
					if (this.frames.A().GetName().Equals(this.frameKeyword) && (this.tokenKind == JsonSchemaReader.KindProperties || this.IsNestingKind(this.tokenKind)) && this.current != null)
					{
						this.frames.R(new SchemaFrame(this.frameKeyword, this.current));
						this.current = null;
					}
				}
				this.frameKeyword = token;
				this.frameKind = this.GetKeywordKind(this.frameKeyword);
				return;
			}
			// A key directly below the frame keyword, e.g. pathText ".../properties/name" with
			// frameKeyword "properties" and token "name", may start a child state; keys one level
			// under a repeat depth are skipped.
			if (this.pathText.EndsWith(this.frameKeyword + "/" + (StringUtil2.CZ(token) ? "~empty~" : token)) && !this.IsRepeatDepth(this.depth - 1))
			{
				string text = (!this.propertyKeywords.Contains(token) || this.isRepeated) ? this.pathText : StringHelper.Y(this.pathText, 0, this.pathText.IndexOf("/" + token));
				bool flag = !this.frames.U() && this.frames.A().Node != null && StringUtil2.uQ(this.frames.A().Node.Having, text);
				// Inside allOf, anyOf or oneOf a state starts only right after "{" or a closed
				// object, so each key of one member does not open its own state. Reserved keywords
				// become the Condition only in a repeated scope.
				if (this.current == null && !flag && (!this.IsCompositionKind(this.frameKind) || this.IsOpenBrace(this.previousToken) || this.lastNodeKind == JsonNodeBase<SortedJsonNode>.NodeObjectKind))
				{
					this.current = new JsonQueryState();
					this.current.Having = text;
					if (!this.reservedKeywords.Contains(token) || this.isRepeated)
					{
						this.current.Condition = token;
					}
				}
				return;
			}
			// dependentRequired gets no frame; HandleText fills the dependentRequired map until
			// the keyword closes.
			if (this.tokenKind == JsonSchemaReader.KindDependentRequired)
			{
				this.frameKeyword = token;
				this.frameKind = this.GetKeywordKind(this.frameKeyword);
			}
		}
		/// <summary>
		/// In a properties or nesting scope it closes the frame or child state, or else applies the
		/// keyword to the state being built. In a dependentRequired scope it stores entries. In the
		/// root scope a closing root token finishes the schema.
		/// </summary>
		private void HandleText(string token)
		{
			this.UpdateRepeatState();
			if (this.frameKind == JsonSchemaReader.KindProperties || this.IsNestingKind(this.frameKind))
			{
				// The frame's own keyword is closing; afterwards the frame keyword reverts to the
				// name of frames.A().
				if (this.tokenKind == this.frameKind && !this.isRepeated)
				{
					this.CloseFrame(token);
					if (this.frameKind == this.tokenKind)
					{
						this.frameKeyword = this.frames.A().GetName();
						this.frameKind = this.GetKeywordKind(this.frameKeyword);
						return;
					}
				}
				else
				{
					// A child key closing (not a nesting keyword, and not an option or property
					// keyword unless right after "}"), or any token in a repeated scope, finishes
					// current and attaches it.
					if ((this.pathText.EndsWith(this.frameKeyword + "/" + (StringUtil2.CZ(token) ? "~empty~" : token)) && !this.IsNestingKind(this.tokenKind) && (!this.IsKeyword(token) || this.IsCloseBrace(this.previousToken))) || this.isRepeated)
					{
						if (this.tokenKind == JsonSchemaReader.KindRef)
						{
							this.current.Name = this.ResolveReference();
						}
						this.CloseFrame(token);
						this.current = null;
						return;
					}
					// A composition member closes either at current's path, closed with the token,
					// or at the node path of a composition frame, closed with frameKeyword.
					if (this.IsCompositionKind(this.frameKind))
					{
						if (this.current != null && this.current.Having.Equals(this.pathText))
						{
							this.CloseFrame(token);
							return;
						}
						if (this.frames.I() != 0 && this.IsCompositionKind(this.GetKeywordKind(this.frames.A().Key)) && this.frames.A().Node.Having.Equals(this.pathText))
						{
							this.CloseFrame(this.frameKeyword);
							return;
						}
						this.ApplyKeyword(token);
						return;
					}
					else
					{
						this.ApplyKeyword(token);
					}
				}
			}
			else
			{
				if (this.frameKind == JsonSchemaReader.KindDependentRequired)
				{
					if (this.tokenKind == this.frameKind)
					{
						// Stores the whole dependentRequired map on the top frame's node, and a new
						// map is started for the next block.
						this.frames.A().SetDefinitionRefs(this.dependentRequired);
						this.dependentRequired = new PropertyDictionary<string, ColumnList<string>>();
						this.frameKeyword = this.frames.A().GetName();
						this.frameKind = this.GetKeywordKind(this.frameKeyword);
						return;
					}
					// The closing key of an entry is stored with the values BeginElement collected
					// since the last reset.
					if (this.pathText.EndsWith(this.frameKeyword + "/" + token))
					{
						this.dependentRequired.W(token, this.pendingValues);
						this.pendingValues = null;
						return;
					}
				}
				else
				{
					// The closing root token ends the schema: the node of frames.A() goes to
					// results and frames.D() is called. If reading the frame throws, current is
					// added instead. Clearing inSchema lets the next WriteValue look for a schema
					// again.
					if (this.tokenKind == JsonSchemaReader.KindRoot)
					{
						try
						{
							this.results.Add(this.frames.A().GetNode());
							this.frames.D();
							this.inSchema = false;
							return;
						}
						catch (System.Exception)
						{
							this.results.Add(this.current);
							this.inSchema = false;
							return;
						}
					}
					if (this.tokenKind == JsonSchemaReader.KindRef)
					{
						this.ApplyKeyword(token);
						return;
					}
					this.ApplyKeyword(token);
				}
			}
		}
		/// <summary>
		/// Attaches a finished state to frames.A() in the collection chosen by frameKind. When the
		/// scope of frames.A() itself ends, its node is taken, frames.D() is called and the node
		/// goes to the frame that frames.A() then returns; otherwise a pending current is attached
		/// and cleared. The scope ends when its name and Key match frameKeyword and the token, or
		/// when its Key equals its name and pathText ends with "~empty~", and also its node path
		/// equals pathText and current is null.
		/// </summary>
		private void CloseFrame(string token)
		{
			if (((this.frames.A().GetName().Equals(this.frameKeyword) && this.frames.A().Key.Equals(token)) || (this.frames.A().Key.Equals(this.frames.A().Name) && this.pathText.EndsWith("~empty~"))) && this.frames.A().Node.Having.Equals(this.pathText) && this.current == null)
			{
				// Targets: properties Children, items Joins, definitions Subqueries keyed by
				// pathText, dependentSchemas Unions, allOf Scalars, anyOf Items, oneOf Nodes,
				// children Sources, contains Tables.
				JsonQueryState node = this.frames.A().GetNode();
				this.frames.D();
				if (this.frameKind == JsonSchemaReader.KindProperties)
				{
					this.frames.A().AddContainedSchema(node);
				}
				else
				{
					if (this.frameKind == JsonSchemaReader.KindItems)
					{
						this.frames.A().AddAlternative(node);
					}
					else
					{
						if (this.frameKind == JsonSchemaReader.KindDefinitions)
						{
							this.frames.A().SetDefinition(this.pathText, node);
						}
						else
						{
							if (this.frameKind == JsonSchemaReader.KindDependentSchemas)
							{
								this.frames.A().AddItem(node);
							}
							else
							{
								if (this.frameKind == JsonSchemaReader.KindAllOf)
								{
									this.frames.A().AddDependent(node);
								}
								else
								{
									if (this.frameKind == JsonSchemaReader.KindAnyOf)
									{
										this.frames.A().AddAnyOf(node);
									}
									else
									{
										if (this.frameKind == JsonSchemaReader.KindOneOf)
										{
											this.frames.A().AddPrefixItem(node);
										}
										else
										{
											if (this.frameKind == JsonSchemaReader.KindChildren)
											{
												this.frames.A().AddOneOf(node);
											}
											else
											{
												if (this.frameKind == JsonSchemaReader.KindContains)
												{
													this.frames.A().AddDefinitionNode(node);
													return;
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
				if (this.current != null)
				{
					if (this.frameKind == JsonSchemaReader.KindProperties)
					{
						this.frames.A().AddContainedSchema(this.current);
					}
					else
					{
						if (this.frameKind == JsonSchemaReader.KindItems)
						{
							this.frames.A().AddAlternative(this.current);
						}
						else
						{
							if (this.frameKind == JsonSchemaReader.KindDefinitions)
							{
								this.frames.A().SetDefinition(this.pathText, this.current);
							}
							else
							{
								if (this.frameKind == JsonSchemaReader.KindDependentSchemas)
								{
									this.frames.A().AddItem(this.current);
								}
								else
								{
									if (this.frameKind == JsonSchemaReader.KindAllOf)
									{
										this.frames.A().AddDependent(this.current);
									}
									else
									{
										if (this.frameKind == JsonSchemaReader.KindAnyOf)
										{
											this.frames.A().AddAnyOf(this.current);
										}
										else
										{
											if (this.frameKind == JsonSchemaReader.KindOneOf)
											{
												this.frames.A().AddPrefixItem(this.current);
											}
											else
											{
												if (this.frameKind == JsonSchemaReader.KindChildren)
												{
													this.frames.A().AddOneOf(this.current);
												}
												else
												{
													if (this.frameKind == JsonSchemaReader.KindContains)
													{
														this.frames.A().AddDefinitionNode(this.current);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					this.current = null;
				}
			}
		}
		/// <summary>
		/// Writes one keyword's value to current, or to the node of frames.A() when current is
		/// null. The kind checks come before the keyword lists, so "title" sets Filter and never
		/// reaches Parameters. An unlisted key such as "enum" passes IsOptionKeyword and lands in
		/// Options with GetPendingText().
		/// </summary>
		private void ApplyKeyword(string token)
		{
			if (this.current != null)
			{
				if (this.tokenKind == JsonSchemaReader.KindType)
				{
					// When StringUtil2.CZ holds for currentValue, the collected pendingValues
					// replace Columns, or null when none were collected; otherwise the value is
					// appended to the existing Columns.
					if (StringUtil2.CZ(this.currentValue))
					{
						this.current.Columns = ((this.pendingValues != null && this.pendingValues.U() > 0) ? this.pendingValues : null);
						this.pendingValues = null;
						return;
					}
					this.current.Columns.Add(this.currentValue);
					return;
				}
				else
				{
					if (this.tokenKind == JsonSchemaReader.KindTitle)
					{
						this.current.Filter = this.currentValue;
						return;
					}
					if (this.tokenKind == JsonSchemaReader.KindDescription)
					{
						this.current.Order = this.currentValue;
						return;
					}
					if (this.tokenKind == JsonSchemaReader.KindId)
					{
						this.current.Alias = this.currentValue;
						return;
					}
					if (this.tokenKind == JsonSchemaReader.KindSchema)
					{
						this.current.Group = this.currentValue;
						return;
					}
					if (this.tokenKind == JsonSchemaReader.KindRequired)
					{
						this.current.Fields = ((this.pendingValues != null && this.pendingValues.U() > 0) ? this.pendingValues : null);
						this.pendingValues = null;
						return;
					}
					if (this.tokenKind == JsonSchemaReader.KindRef)
					{
						this.current.Name = this.ResolveReference();
						return;
					}
					if (this.IsPropertyKeyword(token))
					{
						this.current.Parameters.W(token, this.currentValue);
						return;
					}
					if (this.IsOptionKeyword(token))
					{
						this.current.Options.W(token, this.GetPendingText());
						this.pendingValues = null;
						return;
					}
				}
			}
			else
			{
				if (this.frames.I() != 0)
				{
					if (this.tokenKind == JsonSchemaReader.KindType)
					{
						if (StringUtil2.CZ(this.currentValue))
						{
							this.frames.A().Node.Columns = ((this.pendingValues != null && this.pendingValues.U() > 0) ? this.pendingValues : null);
							this.pendingValues = null;
							return;
						}
						this.frames.A().Node.Columns.Add(this.currentValue);
						return;
					}
					else
					{
						if (this.tokenKind == JsonSchemaReader.KindTitle)
						{
							this.frames.A().Node.Filter = this.currentValue;
							return;
						}
						if (this.tokenKind == JsonSchemaReader.KindDescription)
						{
							this.frames.A().Node.Order = this.currentValue;
							return;
						}
						if (this.tokenKind == JsonSchemaReader.KindId)
						{
							this.frames.A().Node.Alias = this.currentValue;
							return;
						}
						if (this.tokenKind == JsonSchemaReader.KindSchema)
						{
							this.frames.A().Node.Group = this.currentValue;
							return;
						}
						if (this.tokenKind == JsonSchemaReader.KindRequired)
						{
							this.frames.A().Node.Fields = ((this.pendingValues != null && this.pendingValues.U() > 0) ? this.pendingValues : null);
							this.pendingValues = null;
							return;
						}
						if (this.tokenKind == JsonSchemaReader.KindRef)
						{
							this.frames.A().Node.Name = this.ResolveReference();
							return;
						}
						if (this.IsPropertyKeyword(token))
						{
							this.frames.A().SetStringProperty(token, this.currentValue);
							return;
						}
						if (this.IsOptionKeyword(token))
						{
							this.frames.A().SetNamedValue(token, this.GetPendingText());
							this.pendingValues = null;
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// A root-named token or a token at rootPath starts a state at pathText. Otherwise only a
		/// direct child of rootPath starts one: rootPath "/json/$jsonSchema" and token "person" at
		/// "/json/$jsonSchema/person" give Condition "person", unless the token is reserved; a $ref
		/// key never does. Any state still in current goes to results first, and repeat tracking
		/// restarts.
		/// </summary>
		private void StartSchema(string token)
		{
			if (this.tokenKind != JsonSchemaReader.KindRoot && !this.rootPath.Equals(this.pathText))
			{
				if ((this.rootPath + "/" + token).Equals(this.pathText) && this.tokenKind != JsonSchemaReader.KindRef)
				{
					if (this.current != null)
					{
						this.results.Add(this.current);
					}
					this.current = new JsonQueryState();
					this.current.Having = this.pathText;
					this.inSchema = true;
					if (!this.reservedKeywords.Contains(token))
					{
						this.current.Condition = token;
					}
					this.frameKeyword = "root";
					this.frameKind = 0;
					this.repeatDepths = new ColumnList<int>();
					this.pathDepths = new PropertyDictionary<string, int>();
				}
				return;
			}
			if (this.current != null)
			{
				this.results.Add(this.current);
			}
			this.current = new JsonQueryState();
			this.current.Having = this.pathText;
			this.inSchema = true;
			this.frameKeyword = "root";
			this.frameKind = 0;
			this.repeatDepths = new ColumnList<int>();
			this.pathDepths = new PropertyDictionary<string, int>();
		}
		/// <summary>
		/// Replaces every "#" in currentValue with the Having path of current, or of
		/// frames.U(0).Node when frames.I() is nonzero; e.g. "#/definitions/a" with Having
		/// "/json/$jsonSchema" gives "/json/$jsonSchema/definitions/a".
		/// </summary>
		private string ResolveReference()
		{
			string reference = this.currentValue.Replace("#", (this.frames.I() == 0) ? this.current.Having : this.frames.U(0).Node.Having);
			return reference;
		}
		/// <summary>
		/// The first level recorded for a path stays; later calls for the same path change nothing.
		/// </summary>
		private void RecordPathDepth(int level)
		{
			if (!this.pathDepths.ContainsKey(this.pathText))
			{
				this.pathDepths.W(this.pathText, level);
			}
		}
		/// <summary>
		/// True only when level is a repeat depth and equals the level recorded for the longest
		/// pathDepths key that StringUtil2.UU accepts for pathText, so the innermost matching scope
		/// decides.
		/// </summary>
		private bool IsRepeatDepth(int level)
		{
			if (!this.repeatDepths.Contains(level))
			{
				return false;
			}
			Cursor keys = this.pathDepths.G();
			string text = null;
			while (keys.xi())
			{
				string text2 = (string)keys.xC();
				if (StringUtil2.UU(this.pathText, text2, true) && (text == null || text.Length < text2.Length))
				{
					text = text2;
				}
			}
			return text != null && level == this.pathDepths.Y(text);
		}
		/// <summary>
		/// Only "{" and "}" change depth; a closing brace also drops repeat depths deeper than the
		/// new depth.
		/// </summary>
		private void TrackDepth(int kind)
		{
			if (kind == JsonSchemaReader.KindOpenBrace)
			{
				this.depth++;
				return;
			}
			if (kind == JsonSchemaReader.KindCloseBrace)
			{
				this.depth--;
				this.TrimRepeatDepths();
			}
		}
		/// <summary>
		/// Walks back from the end while the entry k(i) exceeds depth, then calls V with the first
		/// index of that tail. E.g. [1, 3] with depth 2 stops at i = 0 and calls V(1); with nothing
		/// deeper, V is not called.
		/// </summary>
		private void TrimRepeatDepths()
		{
			int num = this.repeatDepths.U();
			int i = num - 1;
			while (i >= 0)
			{
				int num2 = this.repeatDepths.k(i);
				if (num2 <= this.depth)
				{
					break;
				}
				i--;
			}
			int num3 = i + 1;
			if (num3 != num)
			{
				this.repeatDepths.V(i + 1);
			}
		}
		/// <summary>
		/// A token counts as repeated only inside a properties frame whose depth is a recorded
		/// repeat depth.
		/// </summary>
		private void UpdateRepeatState()
		{
			if (this.repeatDepths.Contains(this.depth) && this.frameKind == JsonSchemaReader.KindProperties && this.IsRepeatDepth(this.depth))
			{
				this.isRepeated = true;
				return;
			}
			this.isRepeated = false;
		}
		/// <summary>
		/// The value is currentValue; when StringUtil2.CZ holds for it, the text of the collected
		/// pendingValues is used instead, or "" when there are none.
		/// </summary>
		private string GetPendingText()
		{
			string text = StringUtil2.CZ(this.currentValue) ? ((this.pendingValues != null && this.pendingValues.U() > 0) ? this.pendingValues.ToString() : "") : this.currentValue;
			return text;
		}
		private bool OpensRepeatScope()
		{
			return this.tokenKind == JsonSchemaReader.KindProperties || this.tokenKind == JsonSchemaReader.KindDependentSchemas;
		}
		/// <summary>
		/// Returns -1 for unknown tokens. Several spellings share a kind, e.g. "items" and
		/// "prefixItems" both give 7. "json" counts as a root name only when rootPath is "/json".
		/// </summary>
		private int GetKeywordKind(string keyword)
		{
			if (keyword.Equals("$jsonSchema") || keyword.Equals("schema") || keyword.Equals("jsonSchema") || keyword.Equals("root"))
			{
				return 0;
			}
			if (keyword.Equals("properties"))
			{
				return 1;
			}
			if (keyword.Equals("id") || keyword.Equals("$id"))
			{
				return 2;
			}
			if (keyword.Equals("type") || keyword.Equals("bsonType"))
			{
				return 3;
			}
			if (keyword.Equals("children"))
			{
				return 4;
			}
			if (keyword.Equals("$defs") || keyword.Equals("definitions"))
			{
				return 5;
			}
			if (keyword.Equals("contains"))
			{
				return 6;
			}
			if (keyword.Equals("items") || keyword.Equals("prefixItems"))
			{
				return 7;
			}
			if (keyword.Equals("dependentSchemas"))
			{
				return 8;
			}
			if (keyword.Equals("dependentRequired"))
			{
				return 9;
			}
			if (keyword.Equals("$ref") || keyword.Equals("$recursiveRef"))
			{
				return 10;
			}
			if (keyword.Equals("allOf"))
			{
				return 11;
			}
			if (keyword.Equals("anyOf"))
			{
				return 12;
			}
			if (keyword.Equals("oneOf"))
			{
				return 13;
			}
			if (keyword.Equals("title"))
			{
				return 14;
			}
			if (keyword.Equals("description"))
			{
				return 15;
			}
			if (keyword.Equals("required"))
			{
				return 16;
			}
			if (keyword.Equals("$schema"))
			{
				return 17;
			}
			if (keyword.Equals("json") && this.rootPath.Equals("/json"))
			{
				return 0;
			}
			if (keyword.Equals("{"))
			{
				return 18;
			}
			if (keyword.Equals("}"))
			{
				return 19;
			}
			return -1;
		}
		/// <summary>
		/// Keywords whose scope gets its own frame; callers test properties separately.
		/// </summary>
		private bool IsNestingKind(int kind)
		{
			return kind == JsonSchemaReader.KindDependentSchemas || kind == JsonSchemaReader.KindDefinitions || kind == JsonSchemaReader.KindItems || kind == JsonSchemaReader.KindAllOf || kind == JsonSchemaReader.KindAnyOf || kind == JsonSchemaReader.KindOneOf || kind == JsonSchemaReader.KindChildren || kind == JsonSchemaReader.KindContains;
		}
		/// <summary>
		/// allOf, anyOf and oneOf, whose members start states only at an object boundary.
		/// </summary>
		private bool IsCompositionKind(int kind)
		{
			return kind == JsonSchemaReader.KindAllOf || kind == JsonSchemaReader.KindAnyOf || kind == JsonSchemaReader.KindOneOf;
		}
		private bool IsCloseBrace(string token)
		{
			return token.Equals("}");
		}
		private bool IsOpenBrace(string token)
		{
			return token.Equals("{");
		}
		private bool IsPropertyKeyword(string token)
		{
			return this.propertyKeywords.Contains(token);
		}
		/// <summary>
		/// Almost any key counts: only "}", tokens matched by StringUtil2.UN against "]", "" and
		/// "$ref", and tokens right after "}" are excluded.
		/// </summary>
		private bool IsOptionKeyword(string token)
		{
			return !this.IsCloseBrace(token) && !StringUtil2.UN(new string[]
			{
				"]",
				"",
				"$ref"
			}, token, true) && !this.IsCloseBrace(this.previousToken);
		}
		private bool IsKeyword(string token)
		{
			return this.IsPropertyKeyword(token) || this.IsOptionKeyword(token);
		}
		/// <summary>
		/// Outside repeated scopes, reservedKeywords never become a state's Condition; ApplyKeyword
		/// stores propertyKeywords in Parameters. Each SetPaths call appends again.
		/// </summary>
		private void InitKeywords()
		{
			this.reservedKeywords.Add("unevaluatedItems");
			this.reservedKeywords.Add("$schema");
			this.reservedKeywords.Add("$id");
			this.reservedKeywords.Add("id");
			this.reservedKeywords.Add("$recursiveAnchor");
			this.reservedKeywords.Add("$jsonSchema");
			this.reservedKeywords.Add("title");
			this.reservedKeywords.Add("required");
			this.reservedKeywords.Add("description");
			this.reservedKeywords.Add("properties");
			this.reservedKeywords.Add("dependentRequired");
			this.reservedKeywords.Add("type");
			this.reservedKeywords.Add("bsonType");
			this.reservedKeywords.Add("unevaluatedProperties");
			this.reservedKeywords.Add("exclusiveMinimum");
			this.reservedKeywords.Add("exclusiveMaximum");
			this.reservedKeywords.Add("minimum");
			this.reservedKeywords.Add("maximum");
			this.reservedKeywords.Add("minLength");
			this.reservedKeywords.Add("maxLength");
			this.reservedKeywords.Add("$defs");
			this.reservedKeywords.Add("definitions");
			this.reservedKeywords.Add("additionalProperties");
			this.reservedKeywords.Add("$comment");
			this.reservedKeywords.Add("readOnly");
			this.reservedKeywords.Add("writeOnly");
			this.reservedKeywords.Add("$anchor");
			this.reservedKeywords.Add("maxContains");
			this.reservedKeywords.Add("minContains");
			this.reservedKeywords.Add("maxProperties");
			this.reservedKeywords.Add("minProperties");
			this.reservedKeywords.Add("contentEncoding");
			this.reservedKeywords.Add("contentMediaType");
			this.reservedKeywords.Add("deprecated");
			this.reservedKeywords.Add("items");
			this.propertyKeywords.Add("maximum");
			this.propertyKeywords.Add("minimum");
			this.propertyKeywords.Add("exclusiveMaximum");
			this.propertyKeywords.Add("exclusiveMinimum");
			this.propertyKeywords.Add("multipleOf");
			this.propertyKeywords.Add("maxLength");
			this.propertyKeywords.Add("minLength");
			this.propertyKeywords.Add("pattern");
			this.propertyKeywords.Add("format");
			this.propertyKeywords.Add("maxItems");
			this.propertyKeywords.Add("minItems");
			this.propertyKeywords.Add("uniqueItems");
			this.propertyKeywords.Add("maxProperties");
			this.propertyKeywords.Add("minProperties");
			this.propertyKeywords.Add("title");
			this.propertyKeywords.Add("description");
			this.propertyKeywords.Add("$comment");
			this.propertyKeywords.Add("readOnly");
			this.propertyKeywords.Add("writeOnly");
			this.propertyKeywords.Add("type");
			this.propertyKeywords.Add("bsonType");
			this.propertyKeywords.Add("id");
			this.propertyKeywords.Add("$id");
			this.propertyKeywords.Add("required");
			this.propertyKeywords.Add("unevaluatedItems");
			this.propertyKeywords.Add("additionalProperties");
		}
		/// <summary>
		/// Values returned by GetKeywordKind; StartSchema sets frameKind to 0 directly, which is
		/// KindRoot.
		/// </summary>
		private static int KindRoot = 0;
		private static int KindProperties = 1;
		private static int KindId = 2;
		private static int KindType = 3;
		private static int KindChildren = 4;
		private static int KindDefinitions = 5;
		private static int KindContains = 6;
		private static int KindItems = 7;
		private static int KindDependentSchemas = 8;
		private static int KindDependentRequired = 9;
		private static int KindRef = 10;
		private static int KindAllOf = 11;
		private static int KindAnyOf = 12;
		private static int KindOneOf = 13;
		private static int KindTitle = 14;
		private static int KindDescription = 15;
		private static int KindRequired = 16;
		private static int KindSchema = 17;
		private static int KindOpenBrace = 18;
		private static int KindCloseBrace = 19;
	}
}
