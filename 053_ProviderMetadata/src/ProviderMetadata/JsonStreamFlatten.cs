using System;

#pragma warning disable CP0003
namespace ProviderMetadata
{
	/// <summary>
	///@exclude
	/// </summary>
	internal class JsonSchemaStream : JsonStream
	{
		private SchemaNode CurrentNode;
		private ColumnMappingList<string> ArrayValues;
		private string CurrentPathText;
		private ColumnMappingList<SchemaNode> Nodes = new ColumnMappingList<SchemaNode>();
		private ColumnMappingList<string> ReservedKeys = new ColumnMappingList<string>();
		private ColumnMappingList<string> Keywords = new ColumnMappingList<string>();
		/// <summary>
		/// Each entry pairs a level name with the node being filled at that level, so closing a
		/// level attaches its node to the parent entry.
		/// </summary>
		private ItemStack<SchemaStackEntry> LevelStack = new ItemStack<SchemaStackEntry>();
		/// <summary>
		/// Key-to-value-list pairs from a dependentRequired block, passed to the enclosing level
		/// when that block ends and then replaced with a new list.
		/// </summary>
		private KeyedList<string, ColumnMappingList<string>> References = new KeyedList<string, ColumnMappingList<string>>();
		private string SchemaRoot = "";
		private string CurrentLevel = "";
		private string LastEnd = "";
		private bool InSchema = false;
		/// <summary>
		/// NodeType is the kind of the element now being handled; LevelType is the kind of the open
		/// level, and -1 means neither is a known schema key.
		/// </summary>
		private int NodeType = -1;
		private int LevelType = -1;

		/// <summary>
		/// Internal Only.
		/// </summary>
		public JsonSchemaStream() : base(new StreamContextFactory().CreateContext())
		{
		}

		/// <summary>
		/// Since $jsonSchema is always the first element of the jsonSchema, we can just start with that element 
		/// </summary>
		/// <param name="ignoreList">
		/// ignored Paths (see FlattenArrays) 
		/// </param>
		public override void BeginPaths(ItemList<string> ignoreList)
		{
			base.BeginPaths(ignoreList);
			// Set once, so a root path fixed before parsing is kept.
			if (SchemaRoot == "")
			{
				SchemaRoot = "/json/$jsonSchema";
			}
			// Keywords are appended on every call, so repeated calls leave duplicates in both
			// lists; Contains still works on them.
			InitKeywords();
		}

		/// <summary>
		/// Called when an element is opened 
		/// </summary>
		public override void HandleStartElement(string characters)
		{
			base.HandleStartElement(characters);
			// Read after the base call has pushed the name, so the path already includes this
			// element.
			CurrentPathText = base.CurrentPath.ToString();
			NodeType = GetNodeType(characters);
			if (InSchema == false)
			{
				StartRoot(characters);
			}
			else {
				EnterLevel(characters);
			}
		}

		/// <summary>
		/// We only want scalars here, we handle objects in HandleStartElement etc.. 
		/// </summary>
		public override void HandleValue(string name)
		{
			base.HandleValue(name);
			if (InSchema == false)
			{
				return;
			}
			// Scalars directly inside an array are collected for later use as the value list of
			// type, required or a dependentRequired key.
			if (Tokenizer.GetNameAt(Tokenizer.GetDepth() - 1).Equals("["))
			{
				if (ArrayValues == null)
				{
					ArrayValues = new ColumnMappingList<string>();
				}
				ArrayValues.Add(CurrentValue);
			}
		}

		/// <summary>
		/// Called when an element is closed 
		/// </summary>
		public override void HandleEndElement(string characters)
		{
			CurrentPathText = base.CurrentPath.ToString();
			NodeType = GetNodeType(characters);
			// Events outside a schema only reach the base handler, so the path stack is popped
			// for them too.
			if (InSchema == false)
			{
				base.HandleEndElement(characters);
				return;
			}

			// Must run before the base handler pops the path, since ExitLevel compares
			// CurrentPathText and reads CurrentValue.
			ExitLevel(characters);
			base.HandleEndElement(characters);
			// The previous end name lets a keyword closing right after a "}" be told apart from a
			// scalar keyword.
			LastEnd = characters;
		}
	
		/// <summary>
		/// since we are setting our step-level here, we don't want to set the step-level in inherited methods 
		/// </summary>
		protected internal override void FlushRecord()
		{
		}

		/// <summary>
		/// This is in charge of setting the step-level if needed 
		/// </summary>
		private void EnterLevel(string characters)
		{
			if ((NodeType == PropertiesType || IsContainer(NodeType)))
			{ //Met a json element in accordance with the schema standards. It's a know type.
			   // A new entry is pushed only when the top entry is not already this level, so
			   // repeated events at one level do not stack.
			   if (LevelStack.Size() == 0 || !LevelStack.Peek().GetName().Equals(CurrentLevel))
			   { //If it's a new level that we have either never met before or is new to the peek of tracking, add a step-level. We want to track anything above this new step level and only this new step level. Once the level is exited, it is removed and col overrides take effect.
					// Adding a level may occur here, or before actual data is synced to the output element (CurrentNode). That is why we check if this output element exists.
					// If it doesn't exist, data for the prior step level is still syncing.  Add the element to the proper index
					LevelStack.Push(new SchemaStackEntry(CurrentLevel, CurrentNode != null ? CurrentNode : new SchemaNode()));
					CurrentNode = null;
			   }
			
				CurrentLevel = characters;
				LevelType = GetNodeType(CurrentLevel);
			}
			else {
				// A named child directly under the open level starts a new node, e.g. level
				// "properties" and path ending ".../properties/name".
				if (CurrentPathText.EndsWith(CurrentLevel + "/" + characters))
				{
					if (CurrentNode == null)
					{ //We met a new level that we don't have in our stepLevel tracker. Add it.
						CurrentNode = new SchemaNode();
						CurrentNode.Path = CurrentPathText;
						
						// Reserved schema keys never become a node name, so a property named
						// "type" is left unnamed.
						if (!ReservedKeys.Contains(characters))
						{
							CurrentNode.Name = characters;
						}
					}
				}
				else if ((NodeType == DependentRequiredType))
				{
					CurrentLevel = characters;
					LevelType = GetNodeType(CurrentLevel);
				}
			}
		}

		/// <summary>
		/// This is in charge of setting the default step-level or step-level if needed
		/// Also handles col overrides 
		/// </summary>
		private void ExitLevel(string characters)
		{
			if ((LevelType == PropertiesType || IsContainer(LevelType)))
			{ //Met a json element in accordance with the schema standards. It's a know type.
			   // The container's own closing event ends the level: its node is attached to the
			   // parent and the parent becomes the current level.
			   if ((NodeType == LevelType))
			   { //If our begin and end are both json elements, we need to boot the current step-level to its parent.
					AttachLevel(); //Add this current step level to it's parent, and remove it from our stepping index.
					CurrentLevel = LevelStack.Peek().GetName(); //Set our new current step level to the previous step level.
					LevelType = GetNodeType(CurrentLevel);
			   }
			   else if (CurrentPathText.EndsWith(CurrentLevel + "/" + characters) && !(IsContainer(NodeType)) && (!(IsKeyword(characters)) || (IsKeyword(characters) && IsObjectEnd(LastEnd))))
			   { //If our current step level matching the end of the current parsing string, we need to add the cur json element to our current step level.
					if ((NodeType == RefType))
					{//$ref
						// "#" in a reference is replaced by the path of the bottom stack entry, or
						// the node's own path when the stack is empty, making the reference a full
						// path.
						CurrentNode.Reference = CurrentValue.Replace("#", (LevelStack.Size() == 0) ? CurrentNode.Path : LevelStack.ElementAt(0).Node.Path);
					}
					
					AttachLevel();
					CurrentNode = null;
			   }
			   else {
				 SetScalar(characters);
			   }
			}
			else if ((LevelType == DependentRequiredType))
			{
				if ((NodeType == LevelType))
				{ //The dependentRequired level ends, so hand its value lists to the current step level.
					LevelStack.Peek().SetValueLists(References);
					References = new KeyedList<string, ColumnMappingList<string>>();
					CurrentLevel = LevelStack.Peek().GetName();
					LevelType = GetNodeType(CurrentLevel);
				}
				else if (CurrentPathText.EndsWith(CurrentLevel + "/" + characters))
				{//store the value list of this key
					// Stores the array gathered for this key; ArrayValues is then cleared, so
					// the next key starts its own list.
					References.Put(characters, ArrayValues);
					ArrayValues = null;
				}
			}
			else
			{ 
				if ((NodeType == SchemaRootType)) //Indicates this is our output/sync level. So we can write the JSON node to a single row. 
				{ 
				   try {
						// Pop on an empty stack throws, and the catch keeps the node in progress
						// instead, so a schema with no open level still yields a node.
						Nodes.Add(LevelStack.Peek().GetNode());
						LevelStack.Pop();
						InSchema = false;
				   }
				   catch (Exception) {
					 Nodes.Add(CurrentNode);
					 InSchema = false;
				   }
				}
				else if ((NodeType == RefType))
				{ //$ref
					CurrentNode.Reference = CurrentValue.Replace("#", LevelStack.Size() == 0 ? CurrentNode.Path : LevelStack.ElementAt(0).Node.Path);
				}
				else {
					SetScalar(characters);
				}
			}
		}

		/// <summary>
		/// Adds the current step level to a json object, and removes the current step level from our step level index. 
		/// </summary>
		private void AttachLevel()
		{
			SchemaNode toAdd;
			// The top entry belongs to the level being closed, so its node is removed and attached
			// one level up.
			if (LevelStack.Peek().GetName().Equals(CurrentLevel))
			{
				toAdd = LevelStack.Peek().GetNode(); //Remove the current step level.
				LevelStack.Pop(); //and remove it from our step level index.

				if ((LevelType == PropertiesType))
				{//properties
					LevelStack.Peek().AddChild(toAdd);
				}
				else if ((LevelType == ItemsType))
				{//items
					LevelStack.Peek().AddElement(toAdd);
				}
				else if ((LevelType == DefinitionsType))
				{//$defs/definitions
					LevelStack.Peek().SetNamedChild(CurrentPathText, toAdd);
				}
				else if ((LevelType == DependentSchemasType))
				{//dependentSchemas
					LevelStack.Peek().AddDependent(toAdd);
				}
				else if ((LevelType == AnyOfType))
				{//anyOf
					LevelStack.Peek().AddAnyOf(toAdd);
				}
				else if ((LevelType == OneOfType))
				{//oneOf
					// oneOf nodes go to Definitions and children nodes to OneOf; the code in this
					// file reads only through these methods, so keep the pairing unless every
					// reader changes.
					LevelStack.Peek().AddDefinition(toAdd);
				}
				else if ((LevelType == ChildrenType))
				{//children
					LevelStack.Peek().AddOneOf(toAdd);
				}
				else if ((LevelType == AllOfType))
				{//allOf
					LevelStack.Peek().AddAllOf(toAdd);
				}
				else if ((LevelType == ContainsType))
				{ //contains
					LevelStack.Peek().AddContained(toAdd);
				}
			}
			else if (!(CurrentNode == null))
			{
				if ((LevelType == PropertiesType))
				{//properties
					LevelStack.Peek().AddChild(CurrentNode);
				}
				else if ((LevelType == ItemsType))
				{//items
					LevelStack.Peek().AddElement(CurrentNode);
				}
				else if ((LevelType == DefinitionsType))
				{//$defs/definitions
					LevelStack.Peek().SetNamedChild(CurrentPathText, CurrentNode);
				}
				else if ((LevelType == DependentSchemasType))
				{//dependentSchemas
					LevelStack.Peek().AddDependent(CurrentNode);
				}
				else if ((LevelType == AllOfType))
				{//allOf
					LevelStack.Peek().AddAllOf(CurrentNode);
				}
				else if ((LevelType == AnyOfType))
				{//anyOf
					LevelStack.Peek().AddAnyOf(CurrentNode);
				}
				else if ((LevelType == OneOfType))
				{//oneOf
					LevelStack.Peek().AddDefinition(CurrentNode);
				}
				else if ((LevelType == ChildrenType))
				{//children
					LevelStack.Peek().AddOneOf(CurrentNode);
				}
				else if ((LevelType == ContainsType))
				{//contains
					LevelStack.Peek().AddContained(CurrentNode);
				}
				CurrentNode = null;
			}
		}

		/// <summary>
		/// Indicates we have a scalar value to set 
		/// </summary>
		private void SetScalar(string ele)
		{
			// With a node in progress the value goes to it; otherwise it goes to the node of the
			// open level.
			if ((CurrentNode != null))
			{ //If our current step level matching the end of the current parsing string, we need to add the cur json element to our current step level.
			   if ((NodeType == TypeType))
			   { //type
					if (StringHelper.IsNullOrEmpty(CurrentValue))
					{
						// An empty value means type was an array, so the gathered values become
						// the type list; a single string is added to Types, which must already
						// exist.
						CurrentNode.Types = (ArrayValues != null && ArrayValues.Size() > 0) ? ArrayValues : null;
						ArrayValues = null;
					}
					else {
						CurrentNode.Types.Add(CurrentValue);
					}
			   }
			   else if ((NodeType == TitleType))
			   { //title
					CurrentNode.Title = CurrentValue;
			   }
			   else if ((NodeType == DescriptionType))
			   { //description
					CurrentNode.Description = CurrentValue;
			   }
			   else if ((NodeType == IdType))
			   { //id
					CurrentNode.Id = CurrentValue;
			   }
			   else if ((NodeType == SchemaType))
			   {//$schema
					CurrentNode.Schema = CurrentValue;
			   }
			   else if ((NodeType == RequiredType))
			   { //required
					CurrentNode.Required = (ArrayValues != null && ArrayValues.Size() > 0) ? ArrayValues : null;
					// Cleared so the next array starts empty.
					ArrayValues = null;
			   }
			   else if ((IsKeyword(ele)))
			   { //in our list of keywords, so add it to main list
					CurrentNode.Keywords.Put(ele, CurrentValue);
			   }
			   else if (!(IsObjectEnd(ele) || ele.Equals("]") || ele.Equals("") || IsObjectEnd(LastEnd)))
			   { //else add it to unknown list unless we are empty or in pattern or it's a bracket
					CurrentNode.UnknownKeywords.Put(ele, CurrentValue);
			   }
			}
			else if ((LevelStack.Size() != 0))
			{
				if ((NodeType == TypeType))
				{ //type
					if (StringHelper.IsNullOrEmpty(CurrentValue))
					{
						LevelStack.Peek().Node.Types = (ArrayValues != null && ArrayValues.Size() > 0) ? ArrayValues : null;
						ArrayValues = null;
					}
					else {
						LevelStack.Peek().Node.Types.Add(CurrentValue);
					}
				}
				else if ((NodeType == TitleType))
				{ //title
					LevelStack.Peek().Node.Title = CurrentValue;
				}
				else if ((NodeType == DescriptionType))
				{ //description
					LevelStack.Peek().Node.Description = CurrentValue;
				}
				else if ((NodeType == IdType))
				{ //id
					LevelStack.Peek().Node.Id = CurrentValue;
				}
				else if ((NodeType == SchemaType))
				{//$schema
					LevelStack.Peek().Node.Schema = CurrentValue;
				}
				else if ((NodeType == RequiredType))
				{ //required
					LevelStack.Peek().Node.Required = (ArrayValues != null && ArrayValues.Size() > 0) ? ArrayValues : null;
					ArrayValues = null;
				}
				else if ((IsKeyword(ele)))
				{ //in our list of keywords, so add it to main list
					LevelStack.Peek().SetProperty(ele, CurrentValue);
				}
				else if (!(IsObjectEnd(ele) || ele.Equals("]") || ele.Equals("") || IsObjectEnd(LastEnd)))
				{ //else add it to unknown list unless we are empty or in pattern
					LevelStack.Peek().SetDependency(ele, CurrentValue);
				}
			}
		}
		
		/// <summary>
		/// start of a json element
		/// </summary>
		private void StartRoot(string characters)
		{
			// $jsonSchema starts a whole new schema: any node under construction is stored first.
			if ((NodeType == SchemaRootType))
			{//step -! step over a step level for each sync
				if ((CurrentNode != null))
				{
					Nodes.Add(CurrentNode);
				}

				CurrentNode = new SchemaNode();
				CurrentNode.Path = CurrentPathText;
				InSchema = true;
				// "root" matches no schema key, so the root level has type -1 and only the
				// $jsonSchema end can leave it.
				CurrentLevel = "root";
				LevelType = 0;

			}
			else if ((SchemaRoot + "/" + characters).Equals(CurrentPathText) && NodeType != RefType)
			{ //root
			   if ((CurrentNode != null))
			   {
					Nodes.Add(CurrentNode);
			   }
			   
				CurrentNode = new SchemaNode();
				CurrentNode.Path = CurrentPathText;
				InSchema = true;
			
				if (!ReservedKeys.Contains(characters))
			   {
					CurrentNode.Name = characters;
			   }

				CurrentLevel = "root";
				LevelType = 0;
			}
		}

		/// <summary>
		/// Indicates we have a json step level we should track, which is any json key containing a value of a {}
		/// </summary>
		/// <param name="characters">
		/// the name of the element 
		/// </param>
		/// <returns>
		/// int used for step level tracking 
		/// </returns>
		private int GetNodeType(string characters)
		{
			int nodeType;
			if ((characters.Equals("$jsonSchema")))
			{//$jsonschema
				nodeType = 0;
			}
			else if ((characters.Equals("properties")))
			{//properties  
				nodeType = 1;
			}
			else if ((characters.Equals("id") || characters.Equals("$id")))
			{//$id and id
				nodeType = 2;
			}
			else if ((characters.Equals("type") || characters.Equals("bsonType")))
			{//type and bsonType
				nodeType = 3;
			}
			else if ((characters.Equals("children")))
			{//children
				nodeType = 4;
			}
			else if ((characters.Equals("$defs") || characters.Equals("definitions")))
			{//$defs or definitions
				nodeType = 5;
			}
			else if ((characters.Equals("contains")))
			{//contains
				nodeType = 6;
			}
			else if ((characters.Equals("items") || characters.Equals("prefixItems")))
			{//items or prefixItems
				nodeType = 7;
			}
			else if ((characters.Equals("dependentSchemas")))
			{//dependentSchemas
				nodeType = 8;
			}
			else if ((characters.Equals("dependentRequired")))
			{//dependentRequired 
				nodeType = 9;
			}
			else if ((characters.Equals("$ref") || characters.Equals("$recursiveRef")))
			{//$ref or $recursiveRef
				nodeType = 10;
			}
			else if ((characters.Equals("allOf")))
			{//allOf
				nodeType = 11;
			}
			else if ((characters.Equals("anyOf")))
			{//anyOf
				nodeType = 12;
			}
			else if ((characters.Equals("oneOf")))
			{//oneOf
				nodeType = 13;
			}
			else if ((characters.Equals("title")))
			{//title
				nodeType = 14;
			}
			else if ((characters.Equals("description")))
			{//description
				nodeType = 15;
			}
			else if ((characters.Equals("required")))
			{//required
				nodeType = 16;
			}
			else if ((characters.Equals("$schema")))
			{//$schema
				nodeType = 17;
			}
			else {
				nodeType = -1;
			}

			return nodeType;
		}

		/// <summary>
		/// Keys that contain more keys than just {} 
		/// </summary>
		private bool IsContainer(int nodeType)
		{
			bool ans = nodeType == DependentSchemasType 
				|| nodeType == DefinitionsType 
				|| nodeType == ItemsType 
				|| nodeType == AllOfType 
				|| nodeType == AnyOfType 
				|| nodeType == OneOfType 
				|| nodeType == ChildrenType 
				|| nodeType == ContainsType;
		
			return ans;
		}
		
		/// <summary>
		/// sees if it possibly is a scalar 
		/// </summary>
		private bool IsObjectEnd(string ele)
		{
			bool ans = ele.Equals("}");
			return ans;
		}

		/// <summary>
		/// looks to see if this key is one of the keywords we are searching for 
		/// </summary>
		private bool IsKeyword(string ele)
		{
			bool ans = Keywords.Contains(ele);
			return ans;
		}

		/// <summary>
		/// sets up the list of keywords 
		/// </summary>
		private void InitKeywords()
		{
			// ReservedKeys are never node names; Keywords are the keys stored as known keywords
			// instead of unknown ones.
			ReservedKeys.Add("unevaluatedItems");
			ReservedKeys.Add("$schema");
			ReservedKeys.Add("$id");
			ReservedKeys.Add("id");
			ReservedKeys.Add("$recursiveAnchor");
			ReservedKeys.Add("$jsonSchema");
			ReservedKeys.Add("title");
			ReservedKeys.Add("required");
			ReservedKeys.Add("description");
			ReservedKeys.Add("properties");
			ReservedKeys.Add("dependentRequired");
			ReservedKeys.Add("type");
			ReservedKeys.Add("bsonType");
			ReservedKeys.Add("unevaluatedProperties");
			ReservedKeys.Add("exclusiveMinimum");
			ReservedKeys.Add("exclusiveMaximum");
			ReservedKeys.Add("minimum");
			ReservedKeys.Add("maximum");
			ReservedKeys.Add("minLength");
			ReservedKeys.Add("maxLength");
			ReservedKeys.Add("$defs");
			ReservedKeys.Add("definitions");
			ReservedKeys.Add("additionalProperties");
			ReservedKeys.Add("$comment");
			ReservedKeys.Add("readOnly");
			ReservedKeys.Add("writeOnly");
			ReservedKeys.Add("$anchor");
			ReservedKeys.Add("maxContains");
			ReservedKeys.Add("minContains");
			ReservedKeys.Add("maxProperties");
			ReservedKeys.Add("minProperties");
			ReservedKeys.Add("contentEncoding");
			ReservedKeys.Add("contentMediaType");
			ReservedKeys.Add("deprecated");
			ReservedKeys.Add("items");
			Keywords.Add("maximum");
			Keywords.Add("minimum");
			Keywords.Add("exclusiveMaximum");
			Keywords.Add("exclusiveMinimum");
			Keywords.Add("multipleOf");
			Keywords.Add("maxLength");
			Keywords.Add("minLength");
			Keywords.Add("pattern");
			Keywords.Add("format");
			Keywords.Add("maxItems");
			Keywords.Add("minItems");
			Keywords.Add("uniqueItems");
			Keywords.Add("maxProperties");
			Keywords.Add("minProperties");
			Keywords.Add("title");
			Keywords.Add("description");
			Keywords.Add("$comment");
			Keywords.Add("readOnly");
			Keywords.Add("writeOnly");
			Keywords.Add("type");
			Keywords.Add("id");
			Keywords.Add("$id");
			Keywords.Add("required");
			Keywords.Add("unevaluatedItems");
		}

		/// <summary>
		/// @exclude
		/// <para>$jsonSchema </para>
		/// </summary>
		private static int SchemaRootType = 0;

		/// <summary>
		/// @exclude
		/// <para>properties </para>
		/// </summary>
		private static int PropertiesType = 1;

		/// <summary>
		/// @exclude
		/// <para> id </para>
		/// </summary>
		private static int IdType = 2;

		/// <summary>
		/// @exclude
		/// <para>type </para>
		/// </summary>
		private static int TypeType = 3;

		/// <summary>
		/// @exclude
		/// <para>children </para>
		/// </summary>
		private static int ChildrenType = 4;

		/// <summary>
		/// @exclude
		/// <para>$defs </para>
		/// </summary>
		private static int DefinitionsType = 5;

		/// <summary>
		/// @exclude
		/// <para>contains </para>
		/// </summary>
		private static int ContainsType = 6;

		/// <summary>
		/// @exclude
		/// <para>items </para>
		/// </summary>
		private static int ItemsType = 7;

		/// <summary>
		/// @exclude
		/// <para>dependentSchemas </para>
		/// </summary>
		private static int DependentSchemasType = 8;

		/// <summary>
		/// @exclude
		/// <para> dependentRequired </para>
		/// </summary>
		private static int DependentRequiredType = 9;

		/// <summary>
		/// @exclude
		/// <para> $ref </para>
		/// </summary>
		private static int RefType = 10;

		/// <summary>
		/// @exclude
		/// <para>allOf </para>
		/// </summary>
		private static int AllOfType = 11;

		/// <summary>
		/// @exclude
		/// <para> anyOf </para>
		/// </summary>
		private static int AnyOfType = 12;

		/// <summary>
		/// @exclude
		/// <para>oneOf </para>
		/// </summary>
		private static int OneOfType = 13;

		/// <summary>
		/// @exclude
		/// <para> title </para>
		/// </summary>
		private static int TitleType = 14;

		/// <summary>
		/// @exclude
		/// <para>description </para>
		/// </summary>
		private static int DescriptionType = 15;

		/// <summary>
		/// @exclude
		/// <para> required </para>
		/// </summary>
		private static int RequiredType = 16;

		/// <summary>
		/// @exclude
		/// <para> $schema </para>
		/// </summary>
		private static int SchemaType = 17;
	}

	/// <summary>
	///@exclude
	/// </summary>
	internal sealed class SchemaStackEntry
	{
		internal SchemaNode Node;
		internal string Name = "";

		internal SchemaStackEntry(string name, SchemaNode node)
		{
			this.Name = name;
			this.Node = node;
		}

		public void AddChild(SchemaNode node)
		{
			this.Node.Children.Add(node);
		}

		public void AddElement(SchemaNode node)
		{
			this.Node.Elements.Add(node);
		}

		public void SetNamedChild(string name, SchemaNode node)
		{
			this.Node.NamedChildren.Put(name, node);
		}

		public void AddDependent(SchemaNode node)
		{
			this.Node.Dependents.Add(node);
		}

		public void AddAllOf(SchemaNode node)
		{
			this.Node.AllOf.Add(node);
		}

		public void AddAnyOf(SchemaNode node)
		{
			this.Node.AnyOf.Add(node);
		}

		public void AddOneOf(SchemaNode node)
		{
			this.Node.OneOf.Add(node);
		}

		public void AddDefinition(SchemaNode node)
		{
			this.Node.Definitions.Add(node);
		}

		public void AddContained(SchemaNode node)
		{
			this.Node.Contained.Add(node);
		}

		public void SetValueLists(KeyedList<string, ColumnMappingList<string>> lists)
		{
			this.Node.ValueLists = lists;
		}

		public void SetProperty(string key, string value)
		{
			this.Node.Keywords.Put(key, value);
		}

		public void SetDependency(string key, string value)
		{
			this.Node.UnknownKeywords.Put(key, value);
		}

		public string GetName()
		{
			string name = this.Name;
			return name;
		}

		public SchemaNode GetNode()
		{
			SchemaNode node = this.Node;
			return node;
		}
	}
}
