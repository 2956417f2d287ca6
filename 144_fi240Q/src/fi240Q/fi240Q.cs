/*
 * Builds IV schema objects from a stream of token events, each placed on a slash-separated path
 * read from aiy, following JSON Schema keywords. MH sets the path where a schema begins. ME and Mq
 * then run as each token opens and closes, and MJ collects array values in between. Outside a
 * schema, StartSchemaRoot waits for the root path. Inside one, StartInSchema pushes IQ frames for
 * containers such as properties, items or allOf, and EndInSchema either attaches finished
 * subschemas to their parent frame or writes keyword values. Brace tokens move depth, which with
 * propertyDepths and depthByPath marks where property names sit. Finished root schemas collect in
 * schemas.
 */
using System;
using System.Linq;
using System.Xml.XPath;

namespace fi240Q {
	internal class IU : IW {
		/*
		 * Constructors
		 */

		public IU() : base(new hMU().n()) { }

		/*
		 * Methods
		 */

		public override void MH(OGI<string> xpaths) {
			base.MH(xpaths);
			// With no repeat path the root defaults to "/json/$jsonSchema". Exactly one path
			// replaces it, and two or more throw tW.
			if (xpaths.fU() == 0){
				rootXPath = "/json/$jsonSchema";
			} else if (xpaths.fU() > 1) {
				throw new tW("JsonSchemaReader", "Only 1 repeat xPath supported!");
			} else {
				rootXPath = xpaths.US(0);
			}
			// The keyword lists stay empty until this runs, and StartInSchema, StartSchemaRoot and
			// SetAttribute read them, so MH must come before any token events.
			InitKeywords();
		}

		public override void ME(string name) {
			base.ME(name);
			// Path, kind and depth are all set before branching, so the start handlers see a depth
			// that already counts a "{" token.
			currentPath = aiy.ToString();
			tokenKind = GetKind(name);
			UpdateDepth(tokenKind);
			if (!inSchema) {
				StartSchemaRoot(name);
			} else {
				StartInSchema(name);
			}
			// previousToken is updated last, so the handlers above still compare against the token
			// that came before this one.
			previousToken = name;
		}

		public override void MJ(string name) {
			base.MJ(name);
			if (!inSchema) {
				return;
			}
			// Only values whose last entry in base.C is "[" count as array elements. valueList is
			// created on demand and stays filled until SetAttribute or the dependentRequired
			// branch takes it and resets it to null.
			if (base.C.n(base.C.O() - 1).Equals("[")) {
				if (valueList == null)
					valueList = new htN<string>();
				valueList.Add(aiv);
			}
		}

		public override void Mq(string name) {
			// The path is read before base.Mq runs, so EndInSchema still sees the ending token's
			// own name at the end of currentPath.
			currentPath = aiy.ToString();
			tokenKind = GetKind(name);
			UpdateDepth(tokenKind);
			if (!inSchema) {
				base.Mq(name);
				return;
			}
			EndInSchema(name);
			base.Mq(name);
			// lastTokenType is computed from the token before this one. StartInSchema uses it to
			// tell whether an object has just closed.
			lastTokenType = GetTokenType();
			previousToken = name;
		}

		protected internal override void Mq() { }

		private int GetTokenType() {
			int result;
			// A "}" maps to Id<Ij>.O, a token that jF.on matches with "]" maps to Id<Ij>.F, and
			// anything else maps to Id<Ij>.aia.
			if (IsCloseBrace(previousToken)) {
				result = Id<Ij>.O;
			} else if (jF.on(previousToken, "]")) {
				result = Id<Ij>.F;
			} else {
				result = Id<Ij>.aia;
			}
			return result;
		}

		private void StartInSchema(string name) {
			UpdateNestedProperty();
			// A properties or subschema container keyword opens a new frame. Inside a nested
			// property, the same word is only a property name.
			if ((tokenKind == kindProperties || IsSubschemaContainer(tokenKind)) && !nestedProperty) {
				// For properties and dependentSchemas, depth + 1 is recorded as the level where
				// names sit, and the first depth stored for this path is kept.
				if (IsPropertiesContainer() && !propertyDepths.Contains(depth)) {
					nestedProperty = true;
					propertyDepths.Add(depth + 1);
					RecordDepth(depth + 1);
				}
				// A frame is pushed when the stack is empty or its top key differs. If the key is
				// the same, a frame is pushed only when a loose currentSchema is waiting, so
				// repeated tokens under one key do not stack empty frames.
				if (schemaStack.g() == 0 || !schemaStack.e().n().Equals(currentKey)) {
					schemaStack.T(new IQ(currentKey, currentSchema ?? new IV()));
					currentSchema = null;
				} else if (schemaStack.e().n().Equals(currentKey) && (tokenKind == kindProperties || IsSubschemaContainer(tokenKind)) && currentSchema != null) {
					schemaStack.T(new IQ(currentKey, currentSchema));
					currentSchema = null;
				}
				// The container name becomes currentKey until EndInSchema sees it close and
				// restores the key from the top frame.
				currentKey = name;
				currentKeyKind = GetKind(currentKey);
			} else if (currentPath.EndsWith(currentKey + "/" + (jF.oI(name) ? "~empty~" : name)) && !IsPropertyDepth(depth - 1)) {
				// Under allOf, anyOf or oneOf, no schema is started unless the previous token was
				// "{" or the last ending token was a "}".
				if (currentSchema == null && !(IsCombinator(currentKeyKind) && (!IsOpenBrace(previousToken) && (lastTokenType != Id<Ij>.O)))) {
					currentSchema = new IV();
					// For a constraint keyword outside a nested property, K is derived by hdP.h
					// from currentPath and the index of "/" + name, so it ties the value to its
					// owner. Otherwise the full path is used.
					currentSchema.K = IsConstraintKeyword(name) && !nestedProperty ? hdP.h(currentPath, 0, currentPath.IndexOf("/" + name)) : currentPath;
					// Keyword names are not kept as the schema's name (O) unless they appear as
					// property names.
					if (!keywordNames.Contains(name) || nestedProperty) {
						currentSchema.O = name;
					}
				}
			} else if (tokenKind == kindDependentRequired) {
				// Inside dependentRequired the key switches, so EndInSchema stores each entry in
				// the map.
				currentKey = name;
				currentKeyKind = GetKind(currentKey);
			}
		}

		private void EndInSchema(string name) {
			UpdateNestedProperty();

			// When the current key is a container, the handling depends on whether this token
			// closes the container itself, closes one direct child, or ends an attribute.
			if (currentKeyKind == kindProperties || IsSubschemaContainer(currentKeyKind)) {
				if (tokenKind == currentKeyKind && !nestedProperty) {
					AttachToParent(name);
					if (currentKeyKind == tokenKind) {
						// After the container closes, the key of the frame now on top becomes the
						// current context again.
						currentKey = schemaStack.e().n();
						currentKeyKind = GetKind(currentKey);
					}
				} else if (currentPath.EndsWith(currentKey + "/" + (jF.oI(name) ? "~empty~" : name)) && !IsSubschemaContainer(tokenKind) && !(IsKnownAttribute(name) && !IsCloseBrace(previousToken)) || nestedProperty) {
					if (tokenKind == kindRef) {
						// A $ref child keeps its resolved reference before it is attached and
						// cleared.
						currentSchema.I = ResolveRef();
					}
					AttachToParent(name);
					currentSchema = null;
				} else if (IsCombinator(currentKeyKind)) {
					// A combinator branch whose own schema is ending is attached. When the top
					// frame itself came from a combinator at this path, that frame is attached
					// using currentKey.
					if (currentSchema != null && currentSchema.K.Equals(currentPath)) {
						AttachToParent(name);
					} else {
						if (schemaStack.g() != 0 && IsCombinator(GetKind(schemaStack.e().I)) && schemaStack.e().K.K.Equals(currentPath)) {
							AttachToParent(currentKey);
						} else {
							SetAttribute(name);
						}
					}
				} else {
					SetAttribute(name);
				}
			} else if (currentKeyKind == kindDependentRequired) {
				if (tokenKind == currentKeyKind) {
					// The whole dependentRequired map is stored at once on the top frame, and a
					// new map is started for the next block.
					schemaStack.e().RY(dependentRequired);
					dependentRequired = new FMP<string, htN<string>>();
					currentKey = schemaStack.e().n();
					currentKeyKind = GetKind(currentKey);
				} else if (currentPath.EndsWith(currentKey + "/" + name)) {
					// Each dependency name is paired with the array values MJ collected, and the
					// list is handed over by clearing valueList.
					dependentRequired.T(name, valueList);
					valueList = null;
				}
			} else if (tokenKind == kindRoot) {
				try {
					// Closing the root stores the top frame's schema and pops it. If either step
					// throws, currentSchema is stored instead. Both paths clear inSchema so that a
					// later root can start.
					schemas.Add(schemaStack.e().B());
					schemaStack.T();
					inSchema = false;
				} catch (System.Exception) {
					schemas.Add(currentSchema);
					inSchema = false;
				}
			} else if (tokenKind == kindRef) {
				SetAttribute(name);
			} else {
				SetAttribute(name);
			}
		}

		private void AttachToParent(string name) {
			// The top frame is popped only when it was opened for this container, when its schema
			// path equals currentPath, and when no loose currentSchema is pending. The popped
			// schema then joins the list that the new top frame picks by currentKeyKind.
			if ((schemaStack.e().n().Equals(currentKey) && schemaStack.e().I.Equals(name) || schemaStack.e().I.Equals(schemaStack.e().P) && currentPath.EndsWith("~empty~")) && schemaStack.e().K.K.Equals(currentPath) && currentSchema == null) {
				IV child = schemaStack.e().B();
				schemaStack.T();
				if (currentKeyKind == kindProperties) {
					schemaStack.e().L(child);
				} else if (currentKeyKind == kindItems) {
					schemaStack.e().u(child);
				} else if (currentKeyKind == kindDefinitions) {
					// Definitions are keyed by currentPath, unlike the other containers, which
					// append to a list.
					schemaStack.e().L(currentPath, child);
				} else if (currentKeyKind == kindDependentSchemas) {
					schemaStack.e().s(child);
				} else if (currentKeyKind == kindAllOf) {
					schemaStack.e().k(child);
				} else if (currentKeyKind == kindAnyOf) {
					schemaStack.e().j(child);
				} else if (currentKeyKind == kindOneOf) {
					schemaStack.e().h(child);
				} else if (currentKeyKind == kindChildren) {
					schemaStack.e().p(child);
				} else if (currentKeyKind == kindContains) {
					schemaStack.e().T(child);
				}
			} else {
				// Otherwise the loose currentSchema is attached to the top frame in the same way
				// and then cleared. If nothing is pending, nothing changes.
				if (currentSchema != null) {
					if (currentKeyKind == kindProperties) {
						schemaStack.e().L(currentSchema);
					} else if (currentKeyKind == kindItems) {
						schemaStack.e().u(currentSchema);
					} else if (currentKeyKind == kindDefinitions) {
						schemaStack.e().L(currentPath, currentSchema);
					} else if (currentKeyKind == kindDependentSchemas) {
						schemaStack.e().s(currentSchema);
					} else if (currentKeyKind == kindAllOf) {
						schemaStack.e().k(currentSchema);
					} else if (currentKeyKind == kindAnyOf) {
						schemaStack.e().j(currentSchema);
					} else if (currentKeyKind == kindOneOf) {
						schemaStack.e().h(currentSchema);
					} else if (currentKeyKind == kindChildren) {
						schemaStack.e().p(currentSchema);
					} else if (currentKeyKind == kindContains) {
						schemaStack.e().T(currentSchema);
					}
					currentSchema = null;
				}
			}
		}

		private void SetAttribute(string name) {
			// A value goes to the schema being built if there is one, and otherwise to the top
			// frame's schema. With neither, it is dropped.
			if (currentSchema != null) {
				if (tokenKind == kindType) {
					// When jF.oI(aiv) holds, the type came as an array, so the collected valueList
					// is taken, or null if it is empty. Otherwise the single aiv is appended.
					if (jF.oI(aiv)) {
						currentSchema.aig = (valueList != null && valueList.A() > 0) ? valueList : null;
						valueList = null;
					} else {
						currentSchema.aig.Add(aiv);
					}
				} else if (tokenKind == kindTitle) {
					currentSchema.F = aiv;
				} else if (tokenKind == kindDescription) {
					currentSchema.h = aiv;
				} else if (tokenKind == kindId) {
					currentSchema.B = aiv;
				} else if (tokenKind == kindSchema) {
					currentSchema.C = aiv;
				} else if (tokenKind == kindRequired) {
					currentSchema.aih = (valueList != null && valueList.A() > 0) ? valueList : null;
					valueList = null;
				} else if (tokenKind == kindRef) {
					currentSchema.I = ResolveRef();
				} else if (IsConstraintKeyword(name)) {
					currentSchema.W.T(name, aiv);
				} else if (IsExtraKeyword(name)) {
					// Any other name except "}", "]", "", "$ref" or a name following "}" lands in
					// D. Its value comes from aiv or from the array values.
					currentSchema.D.T(name, GetExtraValue());
					valueList = null;
				}
			} else {
				if (schemaStack.g() != 0) {
					if (tokenKind == kindType) {
						if (jF.oI(aiv)) {
							schemaStack.e().K.aig = (valueList != null && valueList.A() > 0) ? valueList : null;
							valueList = null;
						} else {
							schemaStack.e().K.aig.Add(aiv);
						}
					} else if (tokenKind == kindTitle) {
						schemaStack.e().K.F = aiv;
					} else if (tokenKind == kindDescription) {
						schemaStack.e().K.h = aiv;
					} else if (tokenKind == kindId) {
						schemaStack.e().K.B = aiv;
					} else if (tokenKind == kindSchema) {
						schemaStack.e().K.C = aiv;
					} else if (tokenKind == kindRequired) {
						schemaStack.e().K.aih = (valueList != null && valueList.A() > 0) ? valueList : null;
						valueList = null;
					} else if (tokenKind == kindRef) {
						schemaStack.e().K.I = ResolveRef();
					} else if (IsConstraintKeyword(name)) {
						// The frame's u and s write into the same W and D maps of its schema,
						// which the branch above uses.
						schemaStack.e().u(name, aiv);
					} else if (IsExtraKeyword(name)) {
						schemaStack.e().s(name, GetExtraValue());
						valueList = null;
					}
				}
			}
		}

		private void StartSchemaRoot(string name) {
			// A schema starts at a root keyword or at rootXPath itself. Any schema still pending
			// is saved first, and the property depth tracking restarts for each schema.
			if (tokenKind == kindRoot || rootXPath.Equals(currentPath)) {
				if (currentSchema != null) {
					schemas.Add(currentSchema);
				}
				currentSchema = new IV();
				currentSchema.K = currentPath;
				inSchema = true;
				currentKey = "root";
				currentKeyKind = 0;
				propertyDepths = new htN<int>();
				depthByPath = new FMP<string, int>();
			} else if (((rootXPath + "/" + name).Equals(currentPath) && tokenKind != kindRef)) {
				if (currentSchema != null) {
					schemas.Add(currentSchema);
				}
				currentSchema = new IV();
				currentSchema.K = currentPath;
				inSchema = true;

				if (!keywordNames.Contains(name)) {
					currentSchema.O = name;
				}

				currentKey = "root";
				currentKeyKind = 0;
				propertyDepths = new htN<int>();
				depthByPath = new FMP<string, int>();
			}
		}

		private string ResolveRef() {
			// Every "#" in aiv is replaced by a base path. For example, with an empty stack and
			// currentSchema.K "/json/$jsonSchema", "#/$defs/addr" becomes
			// "/json/$jsonSchema/$defs/addr". With frames present, the path of the schema in frame
			// A(0) is used.
			string result = aiv.Replace("#", schemaStack.g() == 0 ? currentSchema.K : schemaStack.A(0).K.K);
			return result;
		}

		private void RecordDepth(int level) {
			// The first level recorded for a path wins, and later calls for the same path change
			// nothing.
			if (depthByPath.ContainsKey(currentPath)) {
				return;
			}
			depthByPath.T(currentPath, level);
		}

		private bool IsPropertyDepth(int level) {
			// A level counts only if it is in propertyDepths and the longest depthByPath key that
			// jF.bb accepts for currentPath was recorded with that same level.
			if (!propertyDepths.Contains(level)) {
				return false;
			}
			htx keys = depthByPath.u();
			string bestMatch = null;
			while (keys.HE()) {
				string key = (string)keys.Hd();
				if (jF.bb(currentPath, key, true)) {
					if (bestMatch == null || bestMatch.Length < key.Length) {
						bestMatch = key;
					}
				}
			}
			if (bestMatch != null) {
				return level == depthByPath.u(bestMatch);
			}
			return false;
		}

		private void UpdateDepth(int kind) {
			// depth starts at -1, so the first "{" brings it to 0.
			if (kind == kindOpenBrace) {
				depth++;
			} else if (kind == kindCloseBrace) {
				depth--;
				// Leaving an object drops property levels deeper than the new depth, so later
				// tokens are not taken for property names.
				TrimPropertyDepths();
			}
		}

		private void TrimPropertyDepths() {
			int count = propertyDepths.A();
			int index = count - 1;
			// The scan runs from the end to the last level not above depth. For example, with [2,
			// 4, 5] and depth 3 it stops at index 0, keep is 1, and Q(1) is called. If every level
			// is deeper, keep is 0.
			for (; index >= 0; index--) {
				int level = propertyDepths.r(index);
				if (level <= depth) {
					break;
				}
			}
			int keep = index + 1;
			if (keep != count) {
				propertyDepths.Q(index + 1);
			}
		}

		private void UpdateNestedProperty() {
			// This is true only at a recorded property level under properties. There, names such
			// as "type" are treated as property names, not keywords.
			if (propertyDepths.Contains(depth) && currentKeyKind == kindProperties && IsPropertyDepth(depth)) {
				nestedProperty = true;
			} else {
				nestedProperty = false;
			}
		}

		private string GetExtraValue() {
			// A non-empty aiv wins. Otherwise the collected array's text is used, or "" when there
			// is none.
			string result = jF.oI(aiv) ? (valueList != null && valueList.A() > 0 ? valueList.ToString() : "") : aiv;
			return result;
		}

		private bool IsPropertiesContainer() {
			// properties and dependentSchemas both map names to subschemas, so both record
			// property depths.
			bool result = tokenKind == kindProperties || tokenKind == kindDependentSchemas;
			return result;
		}

		private int GetKind(string name) {
			int result;
			// "root" maps to kindRoot, and so does "json" further down when rootXPath is "/json",
			// because that branch returns 0. Unknown names get -1.
			if (name.Equals("$jsonSchema") || name.Equals("schema") || name.Equals("jsonSchema") || name.Equals("root")) {
				result = kindRoot;
			} else if (name.Equals("properties")) {
				result = kindProperties;
			} else if (name.Equals("id") || name.Equals("$id")) {
				result = kindId;
			} else if (name.Equals("type") || name.Equals("bsonType")) {
				result = kindType;
			} else if (name.Equals("children")) {
				result = kindChildren;
			} else if (name.Equals("$defs") || name.Equals("definitions")) {
				result = kindDefinitions;
			} else if (name.Equals("contains")) {
				result = kindContains;
			} else if (name.Equals("items") || name.Equals("prefixItems")) {
				result = kindItems;
			} else if (name.Equals("dependentSchemas")) {
				result = kindDependentSchemas;
			} else if (name.Equals("dependentRequired")) {
				result = kindDependentRequired;
			} else if (name.Equals("$ref") || name.Equals("$recursiveRef")) {
				result = kindRef;
			} else if (name.Equals("allOf")) {
				result = kindAllOf;
			} else if (name.Equals("anyOf")) {
				result = kindAnyOf;
			} else if (name.Equals("oneOf")) {
				result = kindOneOf;
			} else if (name.Equals("title")) {
				result = kindTitle;
			} else if (name.Equals("description")) {
				result = kindDescription;
			} else if (name.Equals("required")) {
				result = kindRequired;
			} else if (name.Equals("$schema")) {
				result = kindSchema;
			} else if (name.Equals("json") && rootXPath.Equals("/json")) {
				result = 0;
			} else if (name.Equals("{")) {
				result = kindOpenBrace;
			} else if (name.Equals("}")) {
				result = kindCloseBrace;
			} else {
				result = -1;
			}
			return result;
		}

		private bool IsSubschemaContainer(int kind) {
			bool result = kind == kindDependentSchemas || kind == kindDefinitions || kind == kindItems || kind == kindAllOf || kind == kindAnyOf || kind == kindOneOf || kind == kindChildren || kind == kindContains;
			return result;
		}

		private bool IsCombinator(int kind) {
			bool result = kind == kindAllOf || kind == kindAnyOf || kind == kindOneOf;
			return result;
		}

		private bool IsCloseBrace(string token) {
			bool result = token.Equals("}");
			return result;
		}

		private bool IsOpenBrace(string token) {
			bool result = token.Equals("{");
			return result;
		}

		private bool IsConstraintKeyword(string name) {
			bool result = constraintKeywords.Contains(name);
			return result;
		}

		private bool IsExtraKeyword(string name) {
			// Closing tokens, "]", "", "$ref" and any name right after "}" are excluded, so the
			// end of an object is never stored as an attribute.
			bool result = !IsCloseBrace(name) && !jF.ba(new string[] { "]", "", "$ref" }, name, true) && !IsCloseBrace(previousToken);
			return result;
		}

		private bool IsKnownAttribute(string name) {
			bool result = IsConstraintKeyword(name) || IsExtraKeyword(name);
			return result;
		}

		private void InitKeywords() {
			// keywordNames decides whether a token may become a schema's name (O).
			// constraintKeywords routes values into W. Several names appear in both lists.
			keywordNames.Add("unevaluatedItems");
			keywordNames.Add("$schema");
			keywordNames.Add("$id");
			keywordNames.Add("id");
			keywordNames.Add("$recursiveAnchor");
			keywordNames.Add("$jsonSchema");
			keywordNames.Add("title");
			keywordNames.Add("required");
			keywordNames.Add("description");
			keywordNames.Add("properties");
			keywordNames.Add("dependentRequired");
			keywordNames.Add("type");
			keywordNames.Add("bsonType");
			keywordNames.Add("unevaluatedProperties");
			keywordNames.Add("exclusiveMinimum");
			keywordNames.Add("exclusiveMaximum");
			keywordNames.Add("minimum");
			keywordNames.Add("maximum");
			keywordNames.Add("minLength");
			keywordNames.Add("maxLength");
			keywordNames.Add("$defs");
			keywordNames.Add("definitions");
			keywordNames.Add("additionalProperties");
			keywordNames.Add("$comment");
			keywordNames.Add("readOnly");
			keywordNames.Add("writeOnly");
			keywordNames.Add("$anchor");
			keywordNames.Add("maxContains");
			keywordNames.Add("minContains");
			keywordNames.Add("maxProperties");
			keywordNames.Add("minProperties");
			keywordNames.Add("contentEncoding");
			keywordNames.Add("contentMediaType");
			keywordNames.Add("deprecated");
			keywordNames.Add("items");

			constraintKeywords.Add("maximum");
			constraintKeywords.Add("minimum");
			constraintKeywords.Add("exclusiveMaximum");
			constraintKeywords.Add("exclusiveMinimum");
			constraintKeywords.Add("multipleOf");
			constraintKeywords.Add("maxLength");
			constraintKeywords.Add("minLength");
			constraintKeywords.Add("pattern");
			constraintKeywords.Add("format");
			constraintKeywords.Add("maxItems");
			constraintKeywords.Add("minItems");
			constraintKeywords.Add("uniqueItems");
			constraintKeywords.Add("maxProperties");
			constraintKeywords.Add("minProperties");
			constraintKeywords.Add("title");
			constraintKeywords.Add("description");
			constraintKeywords.Add("$comment");
			constraintKeywords.Add("readOnly");
			constraintKeywords.Add("writeOnly");
			constraintKeywords.Add("type");
			constraintKeywords.Add("bsonType");
			constraintKeywords.Add("id");
			constraintKeywords.Add("$id");
			constraintKeywords.Add("required");
			constraintKeywords.Add("unevaluatedItems");
			constraintKeywords.Add("additionalProperties");
		}

		/*
		 * Fields
		 */
		private string currentPath;
		/// <summary>
		/// Finished top-level schemas, in the order their roots closed or were replaced.
		/// </summary>
		private htN<IV> schemas = new htN<IV>();
		private htN<string> valueList;
		private htN<string> keywordNames = new htN<string>();
		private htN<string> constraintKeywords = new htN<string>();
		private IV currentSchema;
		/// <summary>
		/// One frame per open container. The top frame receives attached children and attributes
		/// when no currentSchema is pending.
		/// </summary>
		private hdt<IQ> schemaStack = new hdt<IQ>();
		private FMP<string, htN<string>> dependentRequired = new FMP<string, htN<string>>();
		private string rootXPath = "";
		private string currentKey = "";
		private string previousToken = "";
		private int lastTokenType;
		private bool inSchema = false;
		private int tokenKind = -1;
		private int currentKeyKind = -1;
		private bool nestedProperty = false;
		/// <summary>
		/// Nesting count of "{" tokens, starting at -1 before the first object.
		/// </summary>
		private int depth = -1;
		/// <summary>
		/// Levels where property names sit, added in nesting order and trimmed by
		/// TrimPropertyDepths.
		/// </summary>
		private htN<int> propertyDepths = new htN<int>();
		/// <summary>
		/// The first property level recorded for each container path. IsPropertyDepth matches
		/// against it.
		/// </summary>
		private FMP<string, int> depthByPath = new FMP<string, int>();

		/*
		 * Private Symbols
		 */
		private static int kindRoot = 0;
		private static int kindProperties = 1;
		private static int kindId = 2;
		private static int kindType = 3;
		private static int kindChildren = 4;
		private static int kindDefinitions = 5;
		private static int kindContains = 6;
		private static int kindItems = 7;
		private static int kindDependentSchemas = 8;
		private static int kindDependentRequired = 9;
		private static int kindRef = 10;
		private static int kindAllOf = 11;
		private static int kindAnyOf = 12;
		private static int kindOneOf = 13;
		private static int kindTitle = 14;
		private static int kindDescription = 15;
		private static int kindRequired = 16;
		private static int kindSchema = 17;
		private static int kindOpenBrace = 18;
		private static int kindCloseBrace = 19;
	}
}

namespace fi240Q {
	internal sealed class IQ {
		internal IQ(string key, IV schema) {
			P = key;
			K = schema;
			I = schema.O.Equals("") ? key : schema.O;
		}

		public void L(IV child) {
			K.c.Add(child);
		}

		public void u(IV child) {
			K.M.Add(child);
		}

		public void L(string path, IV child) {
			K.l.T(path, child);
		}

		public void s(IV child) {
			K.J.Add(child);
		}

		public void k(IV child) {
			K.E.Add(child);
		}

		public void j(IV child) {
			K.d.Add(child);
		}

		public void p(IV child) {
			K.q.Add(child);
		}

		public void h(IV child) {
			K.aij.Add(child);
		}

		public void T(IV child) {
			K.aii.Add(child);
		}

		/// <summary>
		/// Stores the map object itself. The caller then starts a new map so that later entries do
		/// not reach this schema.
		/// </summary>
		public void RY(FMP<string, htN<string>> required) {
			K.Y = required;
		}

		public void u(string name, string value) {
			K.W.T(name, value);
		}

		public void s(string name, string value) {
			K.D.T(name, value);
		}

		//Return methods
		public string n() {
			string result = P;
			return result;
		}

		public IV B() {
			IV result = K;
			return result;
		}

		/*
		 * Fields
		 */
		internal string P;
		internal string I;
		internal IV K;
	}
}
