/*
 * Builds JsonDocumentState trees from JSON Schema documents as the base JsonStream's parser events
 * arrive, instead of emitting rows: FlushResults is empty and finished schemas collect in Schemas.
 * HandleStart opens a schema at $jsonSchema or at a direct child of SchemaRoot, and through
 * BeginNode opens a node for each entry under properties or a collection keyword. HandleValue
 * gathers array elements. HandleEnd, through EndNode, applies keyword values, attaches finished
 * nodes and closes the schema. FrameStack holds a SchemaFrame for each enclosing keyword and node,
 * while CurrentKeyword, ParentKind and CurrentNode describe the level being filled.
 */
using System;
using System.Linq;

namespace QueryEngine
{
	internal class JsonSchemaStream : JsonStream
	{
		/// <summary>
		/// Node for the entry now being read. It is null between entries and after it is saved in a
		/// frame or attached; while it is null, keyword values go to a frame's node instead.
		/// </summary>
		private JsonDocumentState CurrentNode;

		/// <summary>
		/// Elements of the JSON array now being read. It is created on the first element and set
		/// back to null by whichever keyword consumes it, so each array starts empty.
		/// </summary>
		private ValueList<string> ArrayValues;

		/// <summary>
		/// Path of the current event. On end events it is read before base.HandleEnd runs, so it
		/// still names the entry being closed; it is matched with EndsWith against CurrentKeyword +
		/// "/" + name to find entries directly under the active keyword.
		/// </summary>
		private string NodePath;

		/// <summary>
		/// Completed root nodes: one is added when a schema closes or when a new schema replaces an
		/// open node.
		/// </summary>
		private ValueList<JsonDocumentState> Schemas = new ValueList<JsonDocumentState>();

		/// <summary>
		/// Entry names that never become a node Suffix; any other entry name does.
		/// </summary>
		private ValueList<string> ReservedKeywords = new ValueList<string>();

		/// <summary>
		/// Scalar constraint names whose values go to Attributes rather than Mapping.
		/// </summary>
		private ValueList<string> ValueKeywords = new ValueList<string>();

		/// <summary>
		/// Saved enclosing levels. A frame is added when properties or a collection keyword opens,
		/// keyed by the keyword that was active before it.
		/// </summary>
		private ItemStack<SchemaFrame> FrameStack = new ItemStack<SchemaFrame>();

		/// <summary>
		/// Maps each dependentRequired property to its array of names for the block being read. It
		/// is handed to the frame and replaced by a new table when the block ends.
		/// </summary>
		private SynchronizedTable<string, ValueList<string>> DependentValues = new SynchronizedTable<string, ValueList<string>>();

		private string SchemaRoot = "";

		/// <summary>
		/// Keyword whose direct children are read as entries. At schema level it is "root", which
		/// GetKeywordKind maps to -1.
		/// </summary>
		private string CurrentKeyword = "";

		/// <summary>
		/// Name of the last end event inside a schema; "}" means the entry just closed was an
		/// object.
		/// </summary>
		private string PreviousName = "";

		private bool InSchema = false;

		private int KeywordKind = -1;

		/// <summary>
		/// Kind of CurrentKeyword. EndNode uses it to decide whether end events are entries,
		/// dependentRequired arrays or plain keywords.
		/// </summary>
		private int ParentKind = -1;

		public JsonSchemaStream() : base(new ClientFactory().C())
		{
		}

		/// <summary>
		/// Base setup runs first. SchemaRoot gets its default only while it is empty, and the
		/// keyword lists are filled on every call.
		/// </summary>
		public override void RegisterPaths(TypedList<string> paths)
		{
			base.RegisterPaths(paths);
			if (SchemaRoot == "")
			{
				SchemaRoot = "/json/$jsonSchema";
			}
			InitKeywords();
		}

		public override void HandleStart(string name)
		{
			base.HandleStart(name);
			// NodePath is read after base.HandleStart has handled the name, and KeywordKind is set
			// before the branch so both BeginNode and TryBeginSchema see this event's kind.
			NodePath = CurrentPath.ToString();
			KeywordKind = GetKeywordKind(name);
			if (InSchema)
			{
				BeginNode(name);
			}
			else
			{
				TryBeginSchema(name);
			}
		}

		public override void HandleValue(string value)
		{
			base.HandleValue(value);
			// Values are gathered only inside a schema and only when the Parser entry compared
			// here is "[", so elements of required, type or dependentRequired arrays are collected
			// for the keyword's end event. CurrentValue is used because base.HandleValue has
			// already processed the raw value.
			if (InSchema && Parser.k(Parser.g() - 1).Equals("["))
			{
				if (ArrayValues == null)
				{
					ArrayValues = new ValueList<string>();
				}
				ArrayValues.Add(CurrentValue);
			}
		}

		/// <summary>
		/// End events outside a schema only reach the base class.
		/// </summary>
		public override void HandleEnd(string name)
		{
			// NodePath and KeywordKind are taken before base.HandleEnd changes the path, so
			// EndNode's suffix checks still see the closing entry.
			NodePath = CurrentPath.ToString();
			KeywordKind = GetKeywordKind(name);
			if (InSchema)
			{
				EndNode(name);
				base.HandleEnd(name);
				// Set after EndNode, so the next end event can tell whether the entry just
				// finished was an object.
				PreviousName = name;
			}
			else
			{
				base.HandleEnd(name);
			}
		}

		/// <summary>
		/// Left empty so schema parsing emits no rows, although the base class calls this at the
		/// root end and before entering a top-level scope.
		/// </summary>
		protected internal override void FlushResults()
		{
		}

		/// <summary>
		/// Example: after $jsonSchema opens, the start of properties saves frame ("root", schema
		/// node), clears CurrentNode and makes properties the keyword. The start of a then has
		/// NodePath ending in properties/a, so a node opens with that path as Pattern and a as
		/// Suffix. dependentRequired becomes the keyword without adding a frame.
		/// </summary>
		private void BeginNode(string name)
		{
			if (KeywordKind == KindProperties || IsCollectionKind(KeywordKind))
			{
				// A frame holding the enclosing keyword and its node (or a new empty node if none
				// is open) is added, except when the frame the stack reports already has that
				// keyword as its key.
				if (!(FrameStack.t() != 0 && FrameStack.a().GetKey().Equals(CurrentKeyword)))
				{
					FrameStack.M(new SchemaFrame(CurrentKeyword, CurrentNode != null ? CurrentNode : new JsonDocumentState()));
					CurrentNode = null;
				}
				CurrentKeyword = name;
				ParentKind = GetKeywordKind(CurrentKeyword);
			}
			else if (NodePath.EndsWith(CurrentKeyword + "/" + name))
			{
				if (CurrentNode == null)
				{
					CurrentNode = new JsonDocumentState();
					CurrentNode.Pattern = NodePath;
					// Reserved names used as entry names, such as title, leave Suffix unset.
					if (!ReservedKeywords.Contains(name))
					{
						CurrentNode.Suffix = name;
					}
				}
			}
			else if (KeywordKind == KindDependentRequired)
			{
				CurrentKeyword = name;
				ParentKind = GetKeywordKind(CurrentKeyword);
			}
		}

		/// <summary>
		/// Mirrors BeginNode on end events. Inside properties or a collection, the keyword's own
		/// end restores the saved level, an entry's end attaches its node, and anything else is
		/// applied as a keyword. Inside dependentRequired, each entry's array is stored and the
		/// block's end hands the table to the frame. Outside these, $jsonSchema closes the schema,
		/// $ref sets a Title, and other names are applied as keywords.
		/// </summary>
		private void EndNode(string name)
		{
			if (ParentKind == KindProperties || IsCollectionKind(ParentKind))
			{
				// The collection keyword itself is ending. Any pending node is attached, then
				// CurrentKeyword and ParentKind return to the key of the frame now reported; for a
				// schema-level frame that key is root, of kind -1.
				if (KeywordKind == ParentKind)
				{
					AttachNode();
					CurrentKeyword = FrameStack.a().GetKey();
					ParentKind = GetKeywordKind(CurrentKeyword);
				}
				else if (NodePath.EndsWith(CurrentKeyword + "/" + name) && !IsCollectionKind(KeywordKind) && !(IsValueKeyword(name) && !IsObjectEnd(PreviousName)))
				{
					if (KeywordKind == KindRef)
					{
						// "#" in the $ref text is replaced by a Pattern. For example,
						// #/definitions/x with pattern /json/$jsonSchema becomes
						// /json/$jsonSchema/definitions/x.
						CurrentNode.Title = CurrentValue.Replace("#", FrameStack.t() == 0 ? CurrentNode.Pattern : FrameStack.X(0).Node.Pattern);
					}
					AttachNode();
					CurrentNode = null;
				}
				else
				{
					ApplyKeyword(name);
				}
			}
			else if (ParentKind == KindDependentRequired)
			{
				if (KeywordKind == ParentKind)
				{
					// A fresh table is started so that a later dependentRequired block does not
					// share this one.
					FrameStack.a().SetArrayValues(DependentValues);
					DependentValues = new SynchronizedTable<string, ValueList<string>>();
					CurrentKeyword = FrameStack.a().GetKey();
					ParentKind = GetKeywordKind(CurrentKeyword);
				}
				else if (NodePath.EndsWith(CurrentKeyword + "/" + name))
				{
					// The array gathered by HandleValue is recorded under the property name, and
					// ArrayValues is cleared for the next entry.
					DependentValues.Swap(name, ArrayValues);
					ArrayValues = null;
				}
			}
			else if (KeywordKind == KindSchemaRoot)
			{
				// If the frame-stack calls throw, the node still in CurrentNode is stored instead.
				// Either way InSchema is cleared, so later start events go back to TryBeginSchema.
				try
				{
					Schemas.Add(FrameStack.a().GetNode());
					FrameStack.v();
					InSchema = false;
				}
				catch (Exception)
				{
					Schemas.Add(CurrentNode);
					CurrentNode = null;
					InSchema = false;
				}
			}
			else if (KeywordKind == KindRef)
			{
				if (CurrentNode != null)
				{
					CurrentNode.Title = CurrentValue.Replace("#", FrameStack.t() == 0 ? CurrentNode.Pattern : FrameStack.X(0).Node.Pattern);
				}
				else if (FrameStack.t() != 0)
				{
					FrameStack.a().Node.Title = CurrentValue.Replace("#", FrameStack.X(0).Node.Pattern);
				}
			}
			else
			{
				ApplyKeyword(name);
			}
		}

		/// <summary>
		/// When the reported frame carries CurrentKeyword, its node is the finished one: it is
		/// taken, v() runs, and the node is added to the frame reported next. Otherwise the open
		/// CurrentNode is added. ParentKind picks the SchemaFrame method; for example, properties
		/// uses AddChildNode, items uses AddItem, and definitions stores the node under NodePath.
		/// </summary>
		private void AttachNode()
		{
			if (FrameStack.a().GetKey().Equals(CurrentKeyword))
			{
				JsonDocumentState node = FrameStack.a().GetNode();
				FrameStack.v();
				if (ParentKind == KindProperties)
				{
					FrameStack.a().AddChildNode(node);
				}
				else if (ParentKind == KindItems)
				{
					FrameStack.a().AddItem(node);
				}
				else if (ParentKind == KindDefinitions)
				{
					FrameStack.a().AddNamedNode(NodePath, node);
				}
				else if (ParentKind == KindDependentSchemas)
				{
					FrameStack.a().AddPrefixItem(node);
				}
				else if (ParentKind == KindAllOf)
				{
					FrameStack.a().AddContains(node);
				}
				else if (ParentKind == KindAnyOf)
				{
					FrameStack.a().AddDefinition(node);
				}
				else if (ParentKind == KindOneOf)
				{
					FrameStack.a().AddRequired(node);
				}
				else if (ParentKind == KindChildren)
				{
					FrameStack.a().AddDependent(node);
				}
				else if (ParentKind == KindContains)
				{
					FrameStack.a().AddAlternative(node);
				}
			}
			else if (CurrentNode != null)
			{
				if (ParentKind == KindProperties)
				{
					FrameStack.a().AddChildNode(CurrentNode);
				}
				else if (ParentKind == KindItems)
				{
					FrameStack.a().AddItem(CurrentNode);
				}
				else if (ParentKind == KindDefinitions)
				{
					FrameStack.a().AddNamedNode(NodePath, CurrentNode);
				}
				else if (ParentKind == KindDependentSchemas)
				{
					FrameStack.a().AddPrefixItem(CurrentNode);
				}
				else if (ParentKind == KindAllOf)
				{
					FrameStack.a().AddContains(CurrentNode);
				}
				else if (ParentKind == KindAnyOf)
				{
					FrameStack.a().AddDefinition(CurrentNode);
				}
				else if (ParentKind == KindOneOf)
				{
					FrameStack.a().AddRequired(CurrentNode);
				}
				else if (ParentKind == KindChildren)
				{
					FrameStack.a().AddDependent(CurrentNode);
				}
				else if (ParentKind == KindContains)
				{
					FrameStack.a().AddAlternative(CurrentNode);
				}
				// Only this branch clears CurrentNode; the frame branch leaves it as it was.
				CurrentNode = null;
			}
		}

		/// <summary>
		/// Writes a keyword's value to the open node, or to the reported frame's node when no node
		/// is open; with neither, the value is dropped. title, description, $id/id, $schema, type
		/// and required are tested before the value-keyword check, so they reach their own fields
		/// even though they are listed in ValueKeywords.
		/// </summary>
		private void ApplyKeyword(string name)
		{
			if (CurrentNode != null)
			{
				if (KeywordKind == KindType)
				{
					if (StringUtil.yv(CurrentValue))
					{
						// StringUtil.yv on CurrentValue decides between the gathered array and the
						// single value. The array is kept only when it is non-empty, and
						// ArrayValues is reset either way.
						CurrentNode.Tags = ArrayValues != null && ArrayValues.k() > 0 ? ArrayValues : null;
						ArrayValues = null;
					}
					else
					{
						CurrentNode.Tags.Add(CurrentValue);
					}
				}
				else if (KeywordKind == KindTitle)
				{
					CurrentNode.Separator = CurrentValue;
				}
				else if (KeywordKind == KindDescription)
				{
					CurrentNode.Format = CurrentValue;
				}
				else if (KeywordKind == KindId)
				{
					CurrentNode.Prefix = CurrentValue;
				}
				else if (KeywordKind == KindSchema)
				{
					CurrentNode.Alias = CurrentValue;
				}
				else if (KeywordKind == KindRequired)
				{
					CurrentNode.Notes = ArrayValues != null && ArrayValues.k() > 0 ? ArrayValues : null;
					ArrayValues = null;
				}
				else if (IsValueKeyword(name))
				{
					CurrentNode.Attributes.Swap(name, CurrentValue);
				}
				else if (!(IsObjectEnd(name) || name.Equals("]") || name.Equals("") || IsObjectEnd(PreviousName)))
				{
					CurrentNode.Mapping.Swap(name, CurrentValue);
				}
			}
			else if (FrameStack.t() != 0)
			{
				if (KeywordKind == KindType)
				{
					if (StringUtil.yv(CurrentValue))
					{
						FrameStack.a().Node.Tags = ArrayValues != null && ArrayValues.k() > 0 ? ArrayValues : null;
						ArrayValues = null;
					}
					else
					{
						FrameStack.a().Node.Tags.Add(CurrentValue);
					}
				}
				else if (KeywordKind == KindTitle)
				{
					FrameStack.a().Node.Separator = CurrentValue;
				}
				else if (KeywordKind == KindDescription)
				{
					FrameStack.a().Node.Format = CurrentValue;
				}
				else if (KeywordKind == KindId)
				{
					FrameStack.a().Node.Prefix = CurrentValue;
				}
				else if (KeywordKind == KindSchema)
				{
					FrameStack.a().Node.Alias = CurrentValue;
				}
				else if (KeywordKind == KindRequired)
				{
					FrameStack.a().Node.Notes = ArrayValues != null && ArrayValues.k() > 0 ? ArrayValues : null;
					ArrayValues = null;
				}
				else if (IsValueKeyword(name))
				{
					FrameStack.a().SetProperty(name, CurrentValue);
				}
				else if (!(IsObjectEnd(name) || name.Equals("]") || name.Equals("") || IsObjectEnd(PreviousName)))
				{
					FrameStack.a().SetDependentValue(name, CurrentValue);
				}
			}
		}

		/// <summary>
		/// A schema opens at $jsonSchema, or at a direct child of SchemaRoot other than $ref, such
		/// as NodePath /json/$jsonSchema/person for name person. A node still open from an earlier
		/// schema is moved to Schemas first. CurrentKeyword root with ParentKind KindSchemaRoot
		/// marks the schema level.
		/// </summary>
		private void TryBeginSchema(string name)
		{
			if (KeywordKind == KindSchemaRoot)
			{
				if (CurrentNode != null)
				{
					Schemas.Add(CurrentNode);
				}
				CurrentNode = new JsonDocumentState();
				CurrentNode.Pattern = NodePath;
				InSchema = true;
				CurrentKeyword = "root";
				ParentKind = KindSchemaRoot;
			}
			else if ((SchemaRoot + "/" + name).Equals(NodePath) && KeywordKind != KindRef)
			{
				if (CurrentNode != null)
				{
					Schemas.Add(CurrentNode);
				}
				CurrentNode = new JsonDocumentState();
				CurrentNode.Pattern = NodePath;
				InSchema = true;
				if (!ReservedKeywords.Contains(name))
				{
					CurrentNode.Suffix = name;
				}
				CurrentKeyword = "root";
				ParentKind = KindSchemaRoot;
			}
		}

		/// <summary>
		/// Synonyms share a kind: type and bsonType, items and prefixItems, $ref and $recursiveRef,
		/// $defs and definitions. Any other name, including root, gives -1.
		/// </summary>
		private int GetKeywordKind(string name)
		{
			if (name.Equals("$jsonSchema"))
			{
				return KindSchemaRoot;
			}
			if (name.Equals("properties"))
			{
				return KindProperties;
			}
			if (name.Equals("id") || name.Equals("$id"))
			{
				return KindId;
			}
			if (name.Equals("type") || name.Equals("bsonType"))
			{
				return KindType;
			}
			if (name.Equals("children"))
			{
				return KindChildren;
			}
			if (name.Equals("$defs") || name.Equals("definitions"))
			{
				return KindDefinitions;
			}
			if (name.Equals("contains"))
			{
				return KindContains;
			}
			if (name.Equals("items") || name.Equals("prefixItems"))
			{
				return KindItems;
			}
			if (name.Equals("dependentSchemas"))
			{
				return KindDependentSchemas;
			}
			if (name.Equals("dependentRequired"))
			{
				return KindDependentRequired;
			}
			if (name.Equals("$ref") || name.Equals("$recursiveRef"))
			{
				return KindRef;
			}
			if (name.Equals("allOf"))
			{
				return KindAllOf;
			}
			if (name.Equals("anyOf"))
			{
				return KindAnyOf;
			}
			if (name.Equals("oneOf"))
			{
				return KindOneOf;
			}
			if (name.Equals("title"))
			{
				return KindTitle;
			}
			if (name.Equals("description"))
			{
				return KindDescription;
			}
			if (name.Equals("required"))
			{
				return KindRequired;
			}
			if (name.Equals("$schema"))
			{
				return KindSchema;
			}
			return -1;
		}

		/// <summary>
		/// Keywords whose children each become a node attached to the frame. properties is tested
		/// separately, and dependentRequired holds arrays rather than nodes.
		/// </summary>
		private bool IsCollectionKind(int kind)
		{
			return kind == KindDependentSchemas || kind == KindDefinitions || kind == KindItems || kind == KindAllOf || kind == KindAnyOf || kind == KindOneOf || kind == KindChildren || kind == KindContains;
		}

		private bool IsObjectEnd(string name)
		{
			return name.Equals("}");
		}

		private bool IsValueKeyword(string name)
		{
			return ValueKeywords.Contains(name);
		}

		private void InitKeywords()
		{
			ReservedKeywords.Add("unevaluatedItems");
			ReservedKeywords.Add("$schema");
			ReservedKeywords.Add("$id");
			ReservedKeywords.Add("id");
			ReservedKeywords.Add("$recursiveAnchor");
			ReservedKeywords.Add("$jsonSchema");
			ReservedKeywords.Add("title");
			ReservedKeywords.Add("required");
			ReservedKeywords.Add("description");
			ReservedKeywords.Add("properties");
			ReservedKeywords.Add("dependentRequired");
			ReservedKeywords.Add("type");
			ReservedKeywords.Add("bsonType");
			ReservedKeywords.Add("unevaluatedProperties");
			ReservedKeywords.Add("exclusiveMinimum");
			ReservedKeywords.Add("exclusiveMaximum");
			ReservedKeywords.Add("minimum");
			ReservedKeywords.Add("maximum");
			ReservedKeywords.Add("minLength");
			ReservedKeywords.Add("maxLength");
			ReservedKeywords.Add("$defs");
			ReservedKeywords.Add("definitions");
			ReservedKeywords.Add("additionalProperties");
			ReservedKeywords.Add("$comment");
			ReservedKeywords.Add("readOnly");
			ReservedKeywords.Add("writeOnly");
			ReservedKeywords.Add("$anchor");
			ReservedKeywords.Add("maxContains");
			ReservedKeywords.Add("minContains");
			ReservedKeywords.Add("maxProperties");
			ReservedKeywords.Add("minProperties");
			ReservedKeywords.Add("contentEncoding");
			ReservedKeywords.Add("contentMediaType");
			ReservedKeywords.Add("deprecated");
			ReservedKeywords.Add("items");
			ValueKeywords.Add("maximum");
			ValueKeywords.Add("minimum");
			ValueKeywords.Add("exclusiveMaximum");
			ValueKeywords.Add("exclusiveMinimum");
			ValueKeywords.Add("multipleOf");
			ValueKeywords.Add("maxLength");
			ValueKeywords.Add("minLength");
			ValueKeywords.Add("pattern");
			ValueKeywords.Add("format");
			ValueKeywords.Add("maxItems");
			ValueKeywords.Add("minItems");
			ValueKeywords.Add("uniqueItems");
			ValueKeywords.Add("maxProperties");
			ValueKeywords.Add("minProperties");
			ValueKeywords.Add("title");
			ValueKeywords.Add("description");
			ValueKeywords.Add("$comment");
			ValueKeywords.Add("readOnly");
			ValueKeywords.Add("writeOnly");
			ValueKeywords.Add("type");
			ValueKeywords.Add("id");
			ValueKeywords.Add("$id");
			ValueKeywords.Add("required");
			ValueKeywords.Add("unevaluatedItems");
		}

		/// <summary>
		/// The kind codes are the distinct values 0 to 17; -1 from GetKeywordKind means no keyword.
		/// </summary>
		private static int KindSchemaRoot = 0;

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
	}
}
