/*
 * Builds trees of SchemaNode objects from a JSON schema document, fed as start, value and end
 * events through the JsonStream overrides. StartPaths must run first: it fixes rootPath, which
 * TryStartRoot and GetKind read, and fills the keyword lists. Each StartElement and EndElement
 * recomputes the element's path, kind and brace depth, then dispatches to HandleStart or HandleEnd
 * once a root has been seen. Container elements push SchemaFrame entries on a stack while their
 * children are built. CloseFrame attaches each finished child to a frame node under a collection
 * chosen by containerKind, and each finished root ends up in completedNodes.
 */
using System;

namespace QueryEngine
{
	internal class SchemaPathReader : JsonStream
	{
		private SchemaNode currentNode;

		/// <summary>
		/// GetKind returns these same numbers as literals, and TryStartRoot writes 0 directly, so
		/// changing one of these values also means changing those places.
		/// </summary>
		private static int RootKind = 0;

		private static int PropertiesKind = 1;

		private static int IdKind = 2;

		private static int TypeKind = 3;

		private static int ChildrenKind = 4;

		private static int DefinitionsKind = 5;

		private static int ContainsKind = 6;

		private static int ItemsKind = 7;

		private static int DependentSchemasKind = 8;

		private static int DependentRequiredKind = 9;

		private static int RefKind = 10;

		private static int AllOfKind = 11;

		private static int AnyOfKind = 12;

		private static int OneOfKind = 13;

		private static int TitleKind = 14;

		private static int DescriptionKind = 15;

		private static int RequiredKind = 16;

		private static int SchemaKind = 17;

		private static int OpenBraceKind = 18;

		private static int CloseBraceKind = 19;

		/// <summary>
		/// Gets each finished root node, either when the root element ends or when TryStartRoot
		/// starts a new root while currentNode is still set.
		/// </summary>
		private JsonColumnList<SchemaNode> completedNodes = new JsonColumnList<SchemaNode>();

		/// <summary>
		/// Stays null until the first array item arrives. Code that uses it resets it to null: the
		/// type, required and dependentRequired handling and GetValueText callers.
		/// </summary>
		private JsonColumnList<string> listValues;

		/// <summary>
		/// Names listed here are not copied into a new node's y, except in nested mode.
		/// </summary>
		private JsonColumnList<string> reservedNames = new JsonColumnList<string>();

		/// <summary>
		/// These names go into the node's U map, and HandleStart shortens the path stored in X when
		/// one of them starts a node.
		/// </summary>
		private JsonColumnList<string> attributeNames = new JsonColumnList<string>();

		private FrameStack<SchemaFrame> frames = new FrameStack<SchemaFrame>();

		private string rootPath = "";

		private string currentPath;

		/// <summary>
		/// Name of the enclosing container element. TryStartRoot sets it to "root", which GetKind
		/// maps to kind 0.
		/// </summary>
		private string containerKey = "";

		/// <summary>
		/// Name of the previous element, updated only while inside a schema. It lets an attribute
		/// or plain value that ends right after a "}" be told apart.
		/// </summary>
		private string lastElement = "";

		/// <summary>
		/// Collects dependentRequired entries, keyed by name. It is replaced after each hand-off so
		/// two nodes never share one map.
		/// </summary>
		private SyncHashtable<string, JsonColumnList<string>> requiredMap = new SyncHashtable<string, JsonColumnList<string>>();

		private bool inSchema = false;

		private int kind = -1;

		private int containerKind = -1;

		private bool nestedMode = false;

		/// <summary>
		/// Starts at -1, so the first "{" brings the depth to 0.
		/// </summary>
		private int depth = -1;

		/// <summary>
		/// Depths at which properties or dependentSchemas content switches on nested mode.
		/// TryStartRoot clears it for each root.
		/// </summary>
		private JsonColumnList<int> nestedDepths = new JsonColumnList<int>();

		/// <summary>
		/// Keeps the first depth recorded for each path. IsNestedDepth reads it.
		/// </summary>
		private SyncHashtable<string, int> depthByPath = new SyncHashtable<string, int>();

		public SchemaPathReader()
			: base(new ReaderOptionsFactory().x())
		{
		}

		public override void StartPaths(ItemList<string> paths)
		{
			base.StartPaths(paths);
			// With no paths, the default root is "/json/$jsonSchema". With two or more paths a
			// CdcException is thrown.
			if (paths.CountItems() == 0)
			{
				rootPath = "/json/$jsonSchema";
			}
			else
			{
				if (paths.CountItems() > 1)
				{
					throw new CdcException("JsonSchemaReader", "Only 1 repeat xPath supported!");
				}
				rootPath = paths.GetAt(0);
			}
			InitKeywords();
		}

		public override void StartElement(string name)
		{
			base.StartElement(name);
			// The path and kind are computed before dispatch because every handler compares
			// against them. TrackDepth also runs here, so a "{" start raises depth before
			// HandleStart checks nestedDepths.
			currentPath = Cursor.ToString();
			kind = GetKind(name);
			TrackDepth(kind);
			if (!inSchema)
			{
				TryStartRoot(name);
			}
			else
			{
				HandleStart(name);
			}
			lastElement = name;
		}

		public override void Value(string text)
		{
			base.Value(text);
			if (inSchema)
			{
				// A value goes into listValues only when Parser.C at Parser.I() - 1 equals "[".
				// Values outside a schema are not collected.
				if (Parser.C(Parser.I() - 1).Equals("["))
				{
					if (listValues == null)
					{
						listValues = new JsonColumnList<string>();
					}
					listValues.Add(PendingValue);
				}
			}
		}

		public override void EndElement(string name)
		{
			currentPath = Cursor.ToString();
			kind = GetKind(name);
			// The end of a "}" lowers depth before HandleEnd runs, so UpdateNestedMode sees the
			// level being returned to.
			TrackDepth(kind);
			if (!inSchema)
			{
				base.EndElement(name);
				return;
			}
			HandleEnd(name);
			// Outside a schema only base.EndElement runs, so the base class sees every end
			// event.
			base.EndElement(name);
			lastElement = name;
		}

		/// <summary>
		/// The empty override means any base behaviour for this step does not run for this reader.
		/// </summary>
		protected internal override void FlushPendingElements()
		{
		}

		private void HandleStart(string name)
		{
			// Nested mode is recomputed first, so a flag set by an earlier start lasts only while
			// depth stays in nestedDepths under a properties container.
			UpdateNestedMode();
			// A container, or a properties element outside nested mode, opens a level. A frame is
			// pushed when the stack is empty or its key is not containerKey, using currentNode or
			// a blank node. If the key already matches, a frame is pushed only for container kinds
			// with an open currentNode.
			if ((kind == PropertiesKind || IsContainerKind(kind)) && !nestedMode)
			{
				if (IsPropertyContainer() && !nestedDepths.Contains(depth))
				{
					nestedMode = true;
					nestedDepths.Add(depth + 1);
					RememberDepth(depth + 1);
				}
				if (frames.V() == 0 || !frames.x().GetKey().Equals(containerKey))
				{
					frames.S(new SchemaFrame(containerKey, (currentNode != null) ? currentNode : new SchemaNode()));
					currentNode = null;
				}
				else if (frames.x().GetKey().Equals(containerKey) && IsContainerKind(kind) && currentNode != null)
				{
					frames.S(new SchemaFrame(containerKey, currentNode));
					currentNode = null;
				}
				containerKey = name;
				containerKind = GetKind(containerKey);
			}
			else if (currentPath.EndsWith(containerKey + "/" + ((!StringUtil.wF(name)) ? name : "~empty~")) && !IsNestedDepth(depth - 1))
			{
				if (currentNode == null)
				{
					currentNode = new SchemaNode();
					currentNode.X = (attributeNames.Contains(name) ? LikeMatcher.R(currentPath, 0, currentPath.IndexOf("/" + name)) : currentPath);
					if (!reservedNames.Contains(name) || nestedMode)
					{
						currentNode.y = name;
					}
				}
			}
			else if (kind == DependentRequiredKind)
			{
				containerKey = name;
				containerKind = GetKind(containerKey);
			}
		}

		private void HandleEnd(string name)
		{
			UpdateNestedMode();
			if (containerKind == PropertiesKind || IsContainerKind(containerKind))
			{
				// The container's own end closes its frame, then the container goes back to the
				// key of frames.x().
				if (kind == containerKind && !nestedMode)
				{
					CloseFrame(name);
					if (containerKind == kind)
					{
						containerKey = frames.x().GetKey();
						containerKind = GetKind(containerKey);
					}
				}
				else if ((currentPath.EndsWith(containerKey + "/" + ((!StringUtil.wF(name)) ? name : "~empty~")) && !IsContainerKind(kind) && (!IsAttribute(name) || (IsAttribute(name) && IsCloseBrace(lastElement)))) || nestedMode)
				{
					if (kind == RefKind)
					{
						currentNode.c = ResolveRef();
					}
					CloseFrame(name);
					currentNode = null;
				}
				else if (IsCombinatorKind(containerKind))
				{
					if (currentNode != null && currentNode.X.Equals(currentPath))
					{
						CloseFrame(name);
					}
					else if (frames.V() != 0 && IsCombinatorKind(GetKind(frames.x().DisplayName)) && frames.x().node.X.Equals(currentPath))
					{
						CloseFrame(containerKey);
					}
					else
					{
						SetProperty(name);
					}
				}
				else
				{
					SetProperty(name);
				}
			}
			else if (containerKind == DependentRequiredKind)
			{
				if (kind == containerKind)
				{
					// At the end of dependentRequired the collected map is handed to the top
					// frame's node, a new map is started, and the container returns to that
					// frame's key.
					frames.x().SetValueMap(requiredMap);
					requiredMap = new SyncHashtable<string, JsonColumnList<string>>();
					containerKey = frames.x().GetKey();
					containerKind = GetKind(containerKey);
				}
				else if (currentPath.EndsWith(containerKey + "/" + name))
				{
					requiredMap.Put(name, listValues);
					listValues = null;
				}
			}
			else if (kind == RootKind)
			{
				// If reading frames.x() throws, currentNode is stored as the finished root
				// instead. inSchema is cleared in both cases so TryStartRoot can start the next
				// root.
				try
				{
					completedNodes.Add(frames.x().GetNode());
					frames.k();
					inSchema = false;
				}
				catch (Exception)
				{
					completedNodes.Add(currentNode);
					currentNode = null;
					inSchema = false;
				}
			}
			else if (kind == RefKind)
			{
				SetProperty(name);
			}
			else
			{
				SetProperty(name);
			}
		}

		private void CloseFrame(string name)
		{
			// A pushed frame is closed only when no node is open, its node X equals the current
			// path, and its display name matches the ending name. An empty-named child matches via
			// "~empty~" against its parent key. The frame is popped and its node is attached to
			// frames.x().
			if (((frames.x().GetKey().Equals(containerKey) && frames.x().DisplayName.Equals(name)) || (frames.x().DisplayName.Equals(frames.x().ParentKey) && currentPath.EndsWith("~empty~"))) && frames.x().node.X.Equals(currentPath) && currentNode == null)
			{
				SchemaNode frameNode = frames.x().GetNode();
				frames.k();
				// Both branches use the same table from containerKind to a SchemaFrame adder, so a
				// change to one branch needs the same change to the other.
				if (containerKind == PropertiesKind)
				{
					frames.x().AddDefinition(frameNode);
				}
				else if (containerKind == ItemsKind)
				{
					frames.x().AddChildNode(frameNode);
				}
				else if (containerKind == DefinitionsKind)
				{
					frames.x().SetNamedNode(currentPath, frameNode);
				}
				else if (containerKind == DependentSchemasKind)
				{
					frames.x().AddAlternative(frameNode);
				}
				else if (containerKind == AllOfKind)
				{
					frames.x().AddPrefixItem(frameNode);
				}
				else if (containerKind == AnyOfKind)
				{
					frames.x().AddAnyOfNode(frameNode);
				}
				else if (containerKind == OneOfKind)
				{
					frames.x().AddContainsNode(frameNode);
				}
				else if (containerKind == ChildrenKind)
				{
					frames.x().AddOneOfNode(frameNode);
				}
				else if (containerKind == ContainsKind)
				{
					frames.x().AddNestedNode(frameNode);
				}
			}
			else if (currentNode != null)
			{
				if (containerKind == PropertiesKind)
				{
					frames.x().AddDefinition(currentNode);
				}
				else if (containerKind == ItemsKind)
				{
					frames.x().AddChildNode(currentNode);
				}
				else if (containerKind == DefinitionsKind)
				{
					frames.x().SetNamedNode(currentPath, currentNode);
				}
				else if (containerKind == DependentSchemasKind)
				{
					frames.x().AddAlternative(currentNode);
				}
				else if (containerKind == AllOfKind)
				{
					frames.x().AddPrefixItem(currentNode);
				}
				else if (containerKind == AnyOfKind)
				{
					frames.x().AddAnyOfNode(currentNode);
				}
				else if (containerKind == OneOfKind)
				{
					frames.x().AddContainsNode(currentNode);
				}
				else if (containerKind == ChildrenKind)
				{
					frames.x().AddOneOfNode(currentNode);
				}
				else if (containerKind == ContainsKind)
				{
					frames.x().AddNestedNode(currentNode);
				}
				currentNode = null;
			}
		}

		private void SetProperty(string name)
		{
			// Values go to currentNode when one is open, otherwise to the node of frames.x(); with
			// neither, nothing is written.
			if (currentNode != null)
			{
				// The kind checks come before IsAttribute, so names such as title, type or
				// required fill their own fields rather than the U map, even though they are
				// attribute names.
				if (kind == TypeKind)
				{
					// When StringUtil.wF(PendingValue) holds, the collected array is stored, or
					// null if it is empty. Otherwise PendingValue is appended to Y.
					if (StringUtil.wF(PendingValue))
					{
						currentNode.Y = ((listValues != null && listValues.O() > 0) ? listValues : null);
						listValues = null;
					}
					else
					{
						currentNode.Y.Add(PendingValue);
					}
				}
				else if (kind == TitleKind)
				{
					currentNode.V = PendingValue;
				}
				else if (kind == DescriptionKind)
				{
					currentNode.D = PendingValue;
				}
				else if (kind == IdKind)
				{
					currentNode.R = PendingValue;
				}
				else if (kind == SchemaKind)
				{
					currentNode.E = PendingValue;
				}
				else if (kind == RequiredKind)
				{
					currentNode.b = ((listValues != null && listValues.O() > 0) ? listValues : null);
					listValues = null;
				}
				else if (kind == RefKind)
				{
					currentNode.c = ResolveRef();
				}
				else if (IsAttribute(name))
				{
					currentNode.U.Put(name, PendingValue);
				}
				else if (!IsCloseBrace(name) && !name.Equals("]") && !name.Equals("") && !IsCloseBrace(lastElement))
				{
					currentNode.dha.Put(name, GetValueText());
					listValues = null;
				}
			}
			else
			{
				if (frames.V() == 0)
				{
					return;
				}
				if (kind == TypeKind)
				{
					if (StringUtil.wF(PendingValue))
					{
						frames.x().node.Y = ((listValues != null && listValues.O() > 0) ? listValues : null);
						listValues = null;
					}
					else
					{
						frames.x().node.Y.Add(PendingValue);
					}
				}
				else if (kind == TitleKind)
				{
					frames.x().node.V = PendingValue;
				}
				else if (kind == DescriptionKind)
				{
					frames.x().node.D = PendingValue;
				}
				else if (kind == IdKind)
				{
					frames.x().node.R = PendingValue;
				}
				else if (kind == SchemaKind)
				{
					frames.x().node.E = PendingValue;
				}
				else if (kind == RequiredKind)
				{
					frames.x().node.b = ((listValues != null && listValues.O() > 0) ? listValues : null);
					listValues = null;
				}
				else if (kind == RefKind)
				{
					frames.x().node.c = ResolveRef();
				}
				else if (IsAttribute(name))
				{
					frames.x().SetStringProperty(name, PendingValue);
				}
				else if (!IsCloseBrace(name) && !name.Equals("]") && !name.Equals("") && !IsCloseBrace(lastElement))
				{
					frames.x().SetNamedString(name, GetValueText());
					listValues = null;
				}
			}
		}

		private void TryStartRoot(string name)
		{
			// A root starts at a root-kind name anywhere, at rootPath itself, or at a direct child
			// of rootPath that is not a $ref. Example: with rootPath "/json/$jsonSchema", "person"
			// at "/json/$jsonSchema/person" starts a node named "person".
			bool atRoot = kind == RootKind || rootPath.Equals(currentPath);
			if (!atRoot && (!(rootPath + "/" + name).Equals(currentPath) || kind == RefKind))
			{
				return;
			}
			if (currentNode != null)
			{
				completedNodes.Add(currentNode);
			}
			currentNode = new SchemaNode();
			currentNode.X = currentPath;
			inSchema = true;
			if (!atRoot && !reservedNames.Contains(name))
			{
				currentNode.y = name;
			}
			containerKey = "root";
			containerKind = 0;
			// The depth bookkeeping is reset so nested levels from an earlier root cannot match
			// inside this one.
			nestedDepths = new JsonColumnList<int>();
			depthByPath = new SyncHashtable<string, int>();
		}

		private string ResolveRef()
		{
			// Each "#" becomes the X of frames.e(0).node, or of currentNode when the stack is
			// empty. Example: "#/definitions/a" with X "/json/$jsonSchema" gives
			// "/json/$jsonSchema/definitions/a".
			return PendingValue.Replace("#", (frames.V() != 0) ? frames.e(0).node.X : currentNode.X);
		}

		private void RememberDepth(int level)
		{
			if (!depthByPath.ContainsKey(currentPath))
			{
				depthByPath.Put(currentPath, level);
			}
		}

		private bool IsNestedDepth(int level)
		{
			// Only levels in nestedDepths are checked. The first depthByPath key for which
			// StringUtil.Y(currentPath, key, true) holds decides: the result is whether its stored
			// level equals level. If no key matches, the result is false.
			if (nestedDepths.Contains(level))
			{
				KeyEnumerator keys = depthByPath.GetKeySnapshot();
				while (keys.NN())
				{
					string key = (string)keys.NP();
					if (StringUtil.Y(currentPath, key, true))
					{
						return level == depthByPath.Get(key);
					}
				}
				return false;
			}
			return false;
		}

		private void TrackDepth(int elementKind)
		{
			if (elementKind == OpenBraceKind)
			{
				depth++;
			}
			else if (elementKind == CloseBraceKind)
			{
				depth--;
			}
		}

		private void UpdateNestedMode()
		{
			// Nested mode is on only when the current depth was recorded and the container is
			// properties; a dependentSchemas container clears it.
			bool flag = nestedDepths.Contains(depth) && containerKind == PropertiesKind;
			nestedMode = flag;
		}

		private string GetValueText()
		{
			// Gives PendingValue, or, when StringUtil.wF holds for it, the collected list's
			// ToString, or "" when no items were collected.
			return StringUtil.wF(PendingValue) ? ((listValues != null && listValues.O() > 0) ? listValues.ToString() : "") : PendingValue;
		}

		private bool IsPropertyContainer()
		{
			return kind == PropertiesKind || kind == DependentSchemasKind;
		}

		private int GetKind(string name)
		{
			// Unrecognised names give -1, which matches no kind field. "json" counts as root only
			// when rootPath is exactly "/json".
			if (name.Equals("$jsonSchema") || name.Equals("schema") || name.Equals("jsonSchema") || name.Equals("root"))
			{
				return 0;
			}
			if (name.Equals("properties"))
			{
				return 1;
			}
			if (name.Equals("id") || name.Equals("$id"))
			{
				return 2;
			}
			if (name.Equals("type") || name.Equals("bsonType"))
			{
				return 3;
			}
			if (name.Equals("children"))
			{
				return 4;
			}
			if (name.Equals("$defs") || name.Equals("definitions"))
			{
				return 5;
			}
			if (name.Equals("contains"))
			{
				return 6;
			}
			if (name.Equals("items") || name.Equals("prefixItems"))
			{
				return 7;
			}
			if (name.Equals("dependentSchemas"))
			{
				return 8;
			}
			if (name.Equals("dependentRequired"))
			{
				return 9;
			}
			if (name.Equals("$ref") || name.Equals("$recursiveRef"))
			{
				return 10;
			}
			if (name.Equals("allOf"))
			{
				return 11;
			}
			if (name.Equals("anyOf"))
			{
				return 12;
			}
			if (name.Equals("oneOf"))
			{
				return 13;
			}
			if (name.Equals("title"))
			{
				return 14;
			}
			if (name.Equals("description"))
			{
				return 15;
			}
			if (name.Equals("required"))
			{
				return 16;
			}
			if (name.Equals("$schema"))
			{
				return 17;
			}
			if (name.Equals("json") && rootPath.Equals("/json"))
			{
				return 0;
			}
			if (name.Equals("{"))
			{
				return 18;
			}
			if (name.Equals("}"))
			{
				return 19;
			}
			return -1;
		}

		private bool IsContainerKind(int elementKind)
		{
			// properties is left out here because HandleStart and HandleEnd test it separately.
			return elementKind == DependentSchemasKind || elementKind == DefinitionsKind || elementKind == ItemsKind || elementKind == AllOfKind || elementKind == AnyOfKind || elementKind == OneOfKind || elementKind == ChildrenKind || elementKind == ContainsKind;
		}

		private bool IsCombinatorKind(int elementKind)
		{
			return elementKind == AllOfKind || elementKind == AnyOfKind || elementKind == OneOfKind;
		}

		private bool IsCloseBrace(string name)
		{
			return name.Equals("}");
		}

		private bool IsAttribute(string name)
		{
			return attributeNames.Contains(name);
		}

		private void InitKeywords()
		{
			// Entries are appended on every StartPaths call; lookups use Contains only, so order
			// does not matter.
			reservedNames.Add("unevaluatedItems");
			reservedNames.Add("$schema");
			reservedNames.Add("$id");
			reservedNames.Add("id");
			reservedNames.Add("$recursiveAnchor");
			reservedNames.Add("$jsonSchema");
			reservedNames.Add("title");
			reservedNames.Add("required");
			reservedNames.Add("description");
			reservedNames.Add("properties");
			reservedNames.Add("dependentRequired");
			reservedNames.Add("type");
			reservedNames.Add("bsonType");
			reservedNames.Add("unevaluatedProperties");
			reservedNames.Add("exclusiveMinimum");
			reservedNames.Add("exclusiveMaximum");
			reservedNames.Add("minimum");
			reservedNames.Add("maximum");
			reservedNames.Add("minLength");
			reservedNames.Add("maxLength");
			reservedNames.Add("$defs");
			reservedNames.Add("definitions");
			reservedNames.Add("additionalProperties");
			reservedNames.Add("$comment");
			reservedNames.Add("readOnly");
			reservedNames.Add("writeOnly");
			reservedNames.Add("$anchor");
			reservedNames.Add("maxContains");
			reservedNames.Add("minContains");
			reservedNames.Add("maxProperties");
			reservedNames.Add("minProperties");
			reservedNames.Add("contentEncoding");
			reservedNames.Add("contentMediaType");
			reservedNames.Add("deprecated");
			reservedNames.Add("items");
			attributeNames.Add("maximum");
			attributeNames.Add("minimum");
			attributeNames.Add("exclusiveMaximum");
			attributeNames.Add("exclusiveMinimum");
			attributeNames.Add("multipleOf");
			attributeNames.Add("maxLength");
			attributeNames.Add("minLength");
			attributeNames.Add("pattern");
			attributeNames.Add("format");
			attributeNames.Add("maxItems");
			attributeNames.Add("minItems");
			attributeNames.Add("uniqueItems");
			attributeNames.Add("maxProperties");
			attributeNames.Add("minProperties");
			attributeNames.Add("title");
			attributeNames.Add("description");
			attributeNames.Add("$comment");
			attributeNames.Add("readOnly");
			attributeNames.Add("writeOnly");
			attributeNames.Add("type");
			attributeNames.Add("bsonType");
			attributeNames.Add("id");
			attributeNames.Add("$id");
			attributeNames.Add("required");
			attributeNames.Add("unevaluatedItems");
			attributeNames.Add("additionalProperties");
		}
	}
	internal sealed class SchemaFrame
	{
		/// <summary>
		/// The container key at the moment the frame was pushed. HandleEnd and CloseFrame use it to
		/// restore containerKey.
		/// </summary>
		internal string ParentKey;

		internal string DisplayName;

		internal SchemaNode node;

		internal SchemaFrame(string key, SchemaNode schemaNode)
		{
			ParentKey = key;
			node = schemaNode;
			// Falls back to the container key when the node's y equals "". CloseFrame compares
			// this value against ending element names.
			DisplayName = (schemaNode.y.Equals("") ? key : schemaNode.y);
		}

		public void AddDefinition(SchemaNode child)
		{
			node.dgy.Add(child);
		}

		public void AddChildNode(SchemaNode child)
		{
			node.dgz.Add(child);
		}

		public void SetNamedNode(string name, SchemaNode child)
		{
			node.J.Put(name, child);
		}

		public void AddAlternative(SchemaNode child)
		{
			node.F.Add(child);
		}

		public void AddPrefixItem(SchemaNode child)
		{
			node.n.Add(child);
		}

		public void AddAnyOfNode(SchemaNode child)
		{
			node.Q.Add(child);
		}

		public void AddOneOfNode(SchemaNode child)
		{
			node.k.Add(child);
		}

		public void AddContainsNode(SchemaNode child)
		{
			node.w.Add(child);
		}

		public void AddNestedNode(SchemaNode child)
		{
			node.l.Add(child);
		}

		public void SetValueMap(SyncHashtable<string, JsonColumnList<string>> map)
		{
			node.g = map;
		}

		public void SetStringProperty(string name, string value)
		{
			node.U.Put(name, value);
		}

		public void SetNamedString(string name, string value)
		{
			node.dha.Put(name, value);
		}

		public string GetKey()
		{
			return ParentKey;
		}

		public SchemaNode GetNode()
		{
			return node;
		}
	}
}
