/*
 * Models parsed content as a tree of ElementNode objects, each holding ElementAttribute values,
 * and offers static helpers to build, merge, search and flatten such trees. AddPath creates or
 * reuses nodes along a path. It puts the value in the leaf's Text, or in an attribute when the
 * last segment carries '@'. MergeNodes folds one sibling list into another, recursing into
 * children and attributes, and mergeType picks how completed nodes combine. Serialize walks the
 * tree depth first and writes each node and attribute path, with repeat indices, into one Ln
 * builder whose text it returns.
 */
using System;

namespace QueryRewriting {

	internal class ElementAttribute {
		public string Prefix = "";
		public string Name = "";
		public string Value = "";
		public bool IsQuoted = false;
		public bool IsEscaped = false;

		public ElementAttribute() {}

		public ElementAttribute(string a, string b) {
			Name = a;
			Value = b;
		}

		/// <summary>
		/// Only this constructor sets Prefix, IsQuoted and IsEscaped; the two-argument one leaves
		/// them at their defaults.
		/// </summary>
		public ElementAttribute(string a, string b, string c, bool d, bool e) {
			Prefix = a;
			Name = b;
			Value = c;
			IsQuoted = d;
			IsEscaped = e;
		}

		public ElementAttribute Clone() {
			ElementAttribute copy = new ElementAttribute(Prefix, Name, Value, IsQuoted, IsEscaped);
			return copy;
		}
	}

	internal class ElementNode {
		public TrackedList<ElementNode> Children = new TrackedList<ElementNode>();
		public TrackedList<ElementAttribute> Attributes = new TrackedList<ElementAttribute>();
		public string Name = "";
		public string Text = "";
		public string Path = "";
		public string Namespace = "";
		/// <summary>
		/// Serialize reads Kind: 0 wraps leaf text in braces, 1 wraps it in brackets, and
		/// GetValType maps it further. -1 marks a kind not yet set, which ParseHandler fills in
		/// when the element ends.
		/// </summary>
		public int Kind = -1;
		public bool IsMultiValued = false;
		public bool IsKey = false;
		public bool IsComplete = false;

		public ElementNode() {}

		public ElementNode(string a, string b) {
			Name = a;
			Text = b;
		}

		/// <summary>
		/// Children and attributes are cloned recursively, so the copy shares no node or attribute
		/// objects with the original. Path and Namespace are not copied and keep their empty
		/// defaults.
		/// </summary>
		public ElementNode Clone() {
			ElementNode copy = new ElementNode(Name, Text);
			copy.IsComplete = IsComplete;
			copy.IsKey = IsKey;
			copy.Kind = Kind;
			copy.IsMultiValued = IsMultiValued;
			int i = 0;
			for (; i < Children.s(); i++) {
				copy.Children.Add(Children.H(i).Clone());
			}
			for (i = 0; i < Attributes.s(); i++) {
				copy.Attributes.Add(Attributes.H(i).Clone());
			}
			return copy;
		}
	}

	internal class ResultTreeHelper {

		private ResultTreeHelper() {}

		/// <summary>
		/// Each segment extends path with "/segment". The code searches objs for a sibling with
		/// that name, and the last match wins because the loop does not break. It creates and
		/// appends a node if none matched, then moves down into that node's Children. Example:
		/// nodes {"a","b@id"} with v "7" reuses or creates a, then b under it, and gives b an
		/// attribute id="7" instead of setting its Text.
		/// </summary>
		public static void AddPath(TrackedList<ElementNode> objs, string[] nodes, string nodeNamespace, string v, int index, bool isHad, bool isArrayElement, bool isKey) {
			ElementNode obj = new ElementNode();
			bool isValueSet = false;
			string path = "";
			for (int j = 0; j < nodes.Length; j++) {
				string node = nodes[j];
				path = path + "/" + node;

				// Only the final segment is split at '@'; an '@' in an earlier segment stays part
				// of that node's name.
				isValueSet = (nodes[j].IndexOf('@') > -1 && j == nodes.Length - 1);
				if (isValueSet) {
					node = nodes[j].Substring(0, nodes[j].IndexOf('@'));
				}

				obj = new ElementNode();
				for (int i = 0; i < objs.s(); i++) {
					if (node.Equals(objs.H(i).Name))
						obj = objs.H(i);
				}
				if (Compare.yO(obj.Name)) {
					obj = new ElementNode();
					obj.Name = node;
					obj.Namespace = nodeNamespace;
					// These flags are set only on a newly created node; a reused node keeps the
					// values it had.
					obj.IsComplete = isHad;
					obj.IsMultiValued = isArrayElement;
					obj.Kind = index;
					obj.IsKey = isKey;
					obj.Path = path;
					objs.Add(obj);
				}
				if (isValueSet) {
					AddAttribute(obj, nodes[j].Substring(nodes[j].IndexOf('@') + 1), v, isArrayElement, isKey);
				} else {
					objs = obj.Children;
				}
			}
			// When the last segment had no '@' the value replaces that node's Text. With an empty
			// nodes array, obj is a detached new node and v is not stored in the tree.
			if (!isValueSet)
				obj.Text = v;
		}

		/// <summary>
		/// The first value for a name wins: a later call with an existing key is ignored and does
		/// not update Value. AddPath passes its isArrayElement and isKey flags in the isQuoted and
		/// isEscaped positions.
		/// </summary>
		public static void AddAttribute(ElementNode obj, string key, string v, bool isQuoted, bool isEscaped) {
			bool isSet = false;
			foreach (ElementAttribute val in obj.Attributes) {
				if (val.Name.Equals(key)) {
					isSet = true;
					break;
				}
			}
			if (!isSet) {
				ElementAttribute kv = new ElementAttribute(key, v);
				kv.IsQuoted = isQuoted;
				kv.IsEscaped = isEscaped;
				obj.Attributes.Add(kv);
			}
		}

		public static void MergeNodes(TrackedList<ElementNode> baseElements, TrackedList<ElementNode> toAppendElements, int mergeType) {
			MergeNodes(baseElements, toAppendElements, mergeType, false);
		}

		/// <summary>
		/// Each appended element is matched by name against the base list, and unmatched ones go to
		/// the end. lastPath and lastMatched let a run of same-named appended elements whose first
		/// member found no match be added directly without searching again.
		/// </summary>
		public static void MergeNodes(TrackedList<ElementNode> baseElements, TrackedList<ElementNode> toAppendElements, int mergeType, bool caseSensitive) {
			string lastPath = "";
			bool lastMatched = false;
			for (int i = 0; i < toAppendElements.s(); i++) {
				bool added = false;
				ElementNode singleObj = toAppendElements.H(i);
				bool sameAsLast = (caseSensitive && Compare.sm(lastPath, singleObj.Name)) || (!caseSensitive && lastPath.Equals(singleObj.Name));
				if (sameAsLast && !lastMatched) {
					baseElements.Add(toAppendElements.H(i));
				} else {
					lastPath = singleObj.Name;
					lastMatched = false;
					for (int j = 0; j < baseElements.s(); j++) {
						ElementNode baseObj = baseElements.H(j);

						if ((caseSensitive && Compare.sm(singleObj.Name, baseObj.Name)) || (!caseSensitive && singleObj.Name.Equals(baseObj.Name))) {
							lastMatched = added = true;
							// An appended node with children or attributes, where neither side is
							// complete, is merged into the base. Two childless nodes take the
							// appended text, otherwise the children merge recursively, and the
							// attributes merge in both cases.
							if (!((singleObj.Children.s() <= 0 && singleObj.Attributes.s() <= 0) || singleObj.IsComplete || baseObj.IsComplete)) {
								if (baseObj.Children.s() <= 0 && singleObj.Children.s() <= 0) {
									baseObj.Text = singleObj.Text;
								} else {
									MergeNodes(baseObj.Children, singleObj.Children, mergeType, caseSensitive);
								}
								MergeAttributes(baseObj.Attributes, singleObj.Attributes, caseSensitive);
								break;
							}
							// Reached when the appended node is empty and neither side is
							// complete: text, namespace and kind are overwritten in place.
							if (!singleObj.IsComplete && !baseObj.IsComplete) {
								baseObj.Text = singleObj.Text;
								baseObj.Namespace = singleObj.Namespace;
								baseObj.Kind = singleObj.Kind;
								break;
							}
							// With mergeType 0 and children, every consecutive appended element
							// with the same name gets its own clone of baseObj with its children
							// merged in. That loop advances i and consumes those elements. A
							// childless appended node is marked complete and handed to YT at j.
							if (mergeType == 0) {
								if (singleObj.Children.s() > 0) {
									while (singleObj.Name.Equals(baseObj.Name)) {
										ElementNode copy = baseObj.Clone();
										MergeNodes(copy.Children, singleObj.Children, mergeType);
										baseElements.YS(j++, copy);
										if (i + 1 >= toAppendElements.s()) {
											j = baseElements.s();
											break;
										}
										i++;
										singleObj = toAppendElements.H(i);
									}
								} else {
									bool replace = baseObj.Children.s() == 0 && baseObj.Attributes.s() == 0;
									if (!singleObj.IsComplete)
										singleObj.IsComplete = true;
									baseElements.YT(singleObj, j);
									if (replace) {
										baseElements.I(j + 1);
									} else {
										j++;
									}
									break;
								}
							} else if (mergeType == 1) {
								ElementNode baseKey = null;
								foreach (ElementNode o in singleObj.Children) {
									if (o.IsKey) {
										baseKey = o;
										break;
									}
								}
								bool merged = false;
								if (baseKey == null) {
									throw new ConnectorException("500", "Unable to find a key on element " + singleObj.Name + ".");
								}
								while (singleObj.Name.Equals(baseObj.Name)) {
									ElementNode matchingElement = null;
									foreach (ElementNode o in baseObj.Children) {
										if (o.Name.Equals(baseKey.Name)) {
											matchingElement = o;
											break;
										}
									}
									if (matchingElement != null && baseKey.Name.Equals(matchingElement.Name) && baseKey.Text.Equals(matchingElement.Text)) {
										MergeNodes(baseObj.Children, singleObj.Children, mergeType);
										// Setting j to the list size ends the outer search loop
										// once the keyed element has been merged.
										j = baseElements.s();
										merged = true;
										break;
									}
									if (j + 1 >= baseElements.s()) {
										throw new ConnectorException("500", "Unable to match key " + baseKey.Text + " with an existing key!");
									}
									j++;
									baseObj = baseElements.H(j);
								}
								if (!merged)
									baseElements.YT(singleObj, j++);
							}
						}
					}
					if (!added)
						baseElements.Add(toAppendElements.H(i));
				}
			}
		}

		public static void MergeAttributes(TrackedList<ElementAttribute> baseAttributes, TrackedList<ElementAttribute> toAppendAttributes, bool caseSensitive) {
			for (int i = 0; i < toAppendAttributes.s(); i++) {
				bool found = false;
				for (int j = 0; j < baseAttributes.s(); j++) {
					ElementAttribute singleAttr = toAppendAttributes.H(i);
					ElementAttribute baseAttr = baseAttributes.H(j);
					if ((caseSensitive && Compare.sm(singleAttr.Name, baseAttr.Name)) || (!caseSensitive && singleAttr.Name.Equals(baseAttr.Name))) {
						found = true;
						baseAttr.Value = singleAttr.Value;
						break;
					}
				}
				if (!found)
					baseAttributes.Add(toAppendAttributes.H(i));
			}
		}

		/// <summary>
		/// Returns nodes named nodeToGet whose attributes agree with every given key pair. A key
		/// name absent from a node does not disqualify it. If either array is null or the lengths
		/// differ, no key filtering happens and every same-named node matches.
		/// </summary>
		public static TrackedList<ElementNode> FindMatchingNodes(TrackedList<ElementNode> baseElements, string nodeToGet, string[] keyNames, string[] keyValues) {
			TrackedList<ElementNode> returnObjs = new TrackedList<ElementNode>();
			for (int i = 0; i < baseElements.s(); i++) {
				ElementNode obj = baseElements.y(i);
				if (obj.Name.Equals(nodeToGet)) {
					bool isMatch = true;
					if (keyNames != null && keyValues != null && keyNames.Length == keyValues.Length) {
						for (int j = 0; j < keyNames.Length && isMatch; j++) {
							bool found = false;
							for (int k = 0; k < obj.Attributes.s() && !found; k++) {
								ElementAttribute attr = obj.Attributes.y(k);
								if (attr.Name.Equals(keyNames[j])) {
									found = true;
									if (!attr.Value.Equals(keyValues[j])) {
										isMatch = false;
										break;
									}
								}
							}
						}
					}
					if (isMatch) {
						returnObjs.Add(obj);
						baseElements.I(i);
						i = i - 1;
					}
				}
			}
			return returnObjs;
		}

		#region Export helper functions
		public static string Serialize(TrackedList<ElementNode> objs) {
			string json = Serialize(objs, new Ln());
			return json;
		}

		public static string Serialize(TrackedList<ElementNode> objs, bool expand) {
			// ExpandNested is static and stays set, so this choice also applies to later
			// one-argument Serialize calls.
			ExpandNested = expand;
			string json = Serialize(objs);
			return json;
		}

		private static string Serialize(TrackedList<ElementNode> objs, Ln sb) {
			CacheList<string> pathHadKey = new CacheList<string>();
			string key, jsonType;
			int valType;
			foreach (ElementNode obj in objs) {
				key = obj.Text;
				valType = GetValType(obj.Kind);
				if (obj.Children.s() == 0) {
					key = obj.Text.Trim();
					// Example: a Kind 1 leaf with text "a","b" becomes ["a","b"]; an empty Kind 1
					// leaf becomes [] and an empty Kind 0 leaf becomes {}.
					if (obj.Kind == 1) {
						if (!Compare.yO(key)) {
							if (key[0] != '[')
								key = "[" + key;
							if (key[key.Length - 1] != ']')
								key = key + "]";
						} else {
							key = "[]";
						}
					}
					if (obj.Kind == 0) {
						if (!Compare.yO(key)) {
							if (key[0] != '{')
								key = "{" + key;
							if (key[key.Length - 1] != '}')
								key = key + "}";
						} else {
							key = "{}";
						}
					}
				}
				// A node is skipped when yO holds for its key, it has no attributes, and either it
				// has children or KeepEmptyLeaves is false; its children are still visited below.
				if (!(Compare.yO(key) && (!KeepEmptyLeaves || obj.Children.s() > 0) && obj.Attributes.s() <= 0)) {
					string index = "";
					// pathHadKey is local to one sibling list. The first node with a path gets no
					// suffix, the second is written with "[1]" and the third with "[2]", counted
					// by CustomIndexOf.
					if (pathHadKey.Contains(obj.Path))
						index = CustomIndexOf(pathHadKey, obj.Path);

					foreach (ElementAttribute keyValue in obj.Attributes) {
						sb.y(KeyedNodePath(obj.Path) + index + "@" + keyValue.Name, keyValue.Value);
					}
					sb.r(KeyedNodePath(obj.Path) + index, key, valType);
					pathHadKey.Add(obj.Path);
				}
				if (obj.Children.s() > 0) {
					Serialize(obj.Children, sb);
				}
			}

			// Every recursive call computes this text from the shared builder, but the caller only
			// uses the outermost result.
			if (ExpandNested) {
				jsonType = Compare.Qc(sb.ToString());
			} else {
				jsonType = sb.ToString();
			}
			return jsonType;
		}
		#endregion

		/// <summary>
		/// -1, 0 and 1 all map to LR&lt;LA&gt;.R. Values 2 through 5 each have their own result,
		/// and any other value, such as 6, falls back to LR&lt;LA&gt;.n like 2.
		/// </summary>
		private static int GetValType(int valType) {
			int returnType;
			if (valType == -1 || valType == 0 || valType == 1) {
				returnType = LR<LA>.R;
			} else if (valType == 2) {
				returnType = LR<LA>.n;
			} else if (valType == 3) {
				returnType = LR<LA>.w;
			} else if (valType == 4) {
				returnType = LR<LA>.I;
			} else if (valType == 5) {
				returnType = LR<LA>.Y;
			} else {
				returnType = LR<LA>.n;
			}
			return returnType;
		}

		private static string KeyedNodePath(string s) {
			string rs = Compare.Pv(s, "/[", "[");
			return rs;
		}

		/// <summary>
		/// Counts the exact matches of v in l and returns the count in brackets. The cursor is
		/// disposed in finally whenever it implements IDisposable.
		/// </summary>
		private static string CustomIndexOf(CacheList<string> l, string v) {
			int c = 0;
			Cursor<string> cursor = l.H();
			try {
				while (cursor.MoveNext()) {
					if (cursor.Current.Equals(v)) {
						c = c + 1;
					}
				}
			} finally {
				IDisposable disposable = cursor as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			return "[" + c + "]";
		}

		private static bool ExpandNested = true;
		/// <summary>
		/// Nothing in this class sets KeepEmptyLeaves, so it stays false here.
		/// </summary>
		private static bool KeepEmptyLeaves = false;
	}
}
