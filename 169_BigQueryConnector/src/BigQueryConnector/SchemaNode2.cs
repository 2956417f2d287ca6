/*
 * Builds a tree of nested record fields and then expands it into flat rows, where repeated
 * children occupy extra rows. A parser drives construction: EnterField picks the current child
 * field, CreateChild descends, SetAttribute stores values, and CloseNode computes the node's row
 * span and returns to the parent. PushPath and PopPath keep a dotted prefix that QualifyName puts
 * in front of attribute and field names. FillRows then walks the finished tree and writes each
 * attribute into every row its node covers.
 */
using System;

namespace BigQueryConnector {

	internal class SchemaNode2 {
		private readonly SchemaNode2 parent;
		private readonly String fieldName;
		private NameMap<string, string> attributes;
		/// <summary>
		/// Number of rows this node needs, set by CloseNode, so FillRows on the parent must run
		/// only after every child is closed.
		/// </summary>
		private int rowSpan;
		/// <summary>
		/// Largest number of children under any single field, which is the height of the grid in
		/// FillRows.
		/// </summary>
		private int maxChildren;
		private NameMap<string, ItemList<SchemaNode2>> children;
		private ItemList<string> childKeys;
		private String currentField;
		private bool isValueNode;
		private IndentBuilder path;
		private JsonScopeStack pathLengths;

		public static SchemaNode2 CreateRoot() {
			SchemaNode2 root = new SchemaNode2(null, "");
			return root;
		}

		private SchemaNode2(SchemaNode2 owner, String name) {
			parent = owner;
			fieldName = name;
			attributes = new NameMap<string, string>();
			this.children = new NameMap<string, ItemList<SchemaNode2>>();
			childKeys = new ItemList<string>();
			path = new IndentBuilder();
			pathLengths = new JsonScopeStack();
		}

		public void EnterField(String name) {
			String key = QualifyName(name);
			bool known = this.children.ContainsKey(key);
			if (!known) {
				this.children.X(key, new ItemList<SchemaNode2>());
				childKeys.Add(key);
			}

			currentField = key;
		}

		public void ClearCurrentField() {
			currentField = null;
		}

		/// <summary>
		/// Saves path.p() on the stack before appending "name.", and PopPath passes the saved value
		/// to path.m. Pushes and pops must therefore be made in matching pairs.
		/// </summary>
		public void PushPath(String name) {
			pathLengths.O(path.p());
			path.YH(name).YH(".");
		}

		public void PopPath() {
			path.m(pathLengths.N());
		}

		/// <summary>
		/// Requires a prior EnterField, because the child is filed under currentField.
		/// </summary>
		public SchemaNode2 CreateChild() {
			SchemaNode2 child = new SchemaNode2(this, currentField);
			ItemList<SchemaNode2> siblings = this.children.X(currentField);
			siblings.Add(child);
			maxChildren = System.Math.Max(maxChildren, siblings.oo());
			SchemaNode2 result = child;
			return result;
		}

		/// <summary>
		/// A null name makes this a value node keyed by its own qualified name. Each call resets
		/// the flag, so the last SetAttribute call decides it.
		/// </summary>
		public void SetAttribute(string name, string value) {
			isValueNode = name == null;
			attributes.X(QualifyName(name), value);
		}

		/// <summary>
		/// The span is the largest per-field sum of child spans, with a minimum of 1. For example,
		/// field a with two 1-row children and field b with one 3-row child gives max(2, 3) = 3.
		/// </summary>
		public SchemaNode2 CloseNode() {
			int span = 0;
			using (ItemEnumerator<string> keys = childKeys.N()) {
				while (keys.MoveNext()) {
					String key = keys.Current;
					int total = 0;
					using (ItemEnumerator<SchemaNode2> nodes = this.children.X(key).N()) {
						while (nodes.MoveNext()) {
							SchemaNode2 node = nodes.Current;
							total += node.rowSpan;
						}
					}

					span = System.Math.Max(total, span);
				}
			}

			rowSpan = span;
			bool notEmpty = !(rowSpan == 0);
			if (!notEmpty) {
				rowSpan++;
			}

			SchemaNode2 result = parent;
			return result;
		}

		/// <summary>
		/// With a null name, fieldName "a" and path "b." give "a.b." trimmed to "a.b". With name
		/// "x", the root gives path + "x" and other nodes give "a.b.x".
		/// </summary>
		private String QualifyName(String name) {
			String qualified, result;
			bool flag = !(name == null);
			if (!flag) {
				qualified = fieldName + "." + path;
                flag = !qualified.EndsWith(".");
                if (!flag)
                {
                    result = qualified.Substring(0, qualified.Length - 1);
                }
                else
                {
                    result = qualified;
                }
			} else {
				flag = !(parent == null);
				if (!flag) {
					result = path + name;
				} else {
					result = fieldName + "." + path + name;
				}
			}

			return result;
		}

		/// <summary>
		/// Pads rows up to start + rowSpan, with limit capping that unless it is -1, and returns
		/// the index after the last row filled. When start already equals limit, nothing is
		/// written.
		/// </summary>
		public int FillRows(ItemList<RowValues> rows, ConnectionProperties columns, int start, int limit) {
			int end = limit == -1 ? start + rowSpan : System.Math.Min(limit, start + rowSpan);
			bool flag = rows.oo() >= end;
			if (!flag) {
				int missing = end - rows.oo();
				for (int added = 0; added < missing; added++) {
					RowValues row = new RowValues();
					row.E(columns.f());
					rows.Add(row);
				}
			}

			int result;
			flag = !(start == limit);
			if (!flag) {
				result = start;
			} else {
				String[] names = new String[attributes.f()];
				int[] indexes = new int[attributes.f()];
				DictionaryCursor cursor = StringUtils.Mv(attributes);
				int position = 0;
				while (cursor.go()) {
					String name = (string) cursor.gd();
					names[position] = name;
					// The two _evdefen_Partition names are looked up as the _PARTITIONDATE and
					// _PARTITIONTIME columns. Values are still read under their stored names.
					flag = !name.Equals("_evdefen_PartitionDate");
					if (!flag) {
						name = "_PARTITIONDATE";
					} else {
						flag = !name.Equals("_evdefen_PartitionTime");
						if (!flag) {
							name = "_PARTITIONTIME";
						}
					}

					indexes[position] = columns.ContainsKey(StringUtils.ho(name)) ? (int) columns.Q(StringUtils.ho(name)) : -1;
					position++;
				}

				bool[] valueGroups = new bool[childKeys.oo()];
				// The grid has one column per field and one row per child position, at index
				// rowIndex * fieldCount + column. A group's nodes that come before its first value
				// node go into the grid, and scanning that group stops at the value node.
				SchemaNode2[] grid = new SchemaNode2[maxChildren * this.children.f()];
				int column = 0;
				using (ItemEnumerator<string> keys = childKeys.N()) {
					while (keys.MoveNext()) {
						String key = keys.Current;
						int rowIndex = 0;
						using (ItemEnumerator<SchemaNode2> nodes = this.children.X(key).N()) {
							while (nodes.MoveNext()) {
								SchemaNode2 node = nodes.Current;
								if (node.isValueNode) {
									valueGroups[column] = true;
									break;
								}

								grid[rowIndex * this.children.f() + column] = node;
								rowIndex++;
							}
						}

						column++;
					}
				}

				// Within a value group, each child fills rows after the previous child, starting
				// from start. valueEnd keeps the furthest row any such group reached.
				int valueEnd = start + 1;
				for (int group = 0; group < childKeys.oo(); group++) {
					if (valueGroups[group]) {
						int groupEnd = start;
						using (ItemEnumerator<SchemaNode2> nodes = this.children.X(childKeys.dC(group)).N()) {
							while (nodes.MoveNext()) {
								SchemaNode2 node = nodes.Current;
								groupEnd = node.FillRows(rows, columns, groupEnd, limit);
							}
						}

						valueEnd = System.Math.Max(valueEnd, groupEnd);
					}
				}

				int cell = 0;
				int rowStart = start;
				int rowEnd = start + 1;
				// Each grid level starts where the deepest node of the previous level ended. For
				// example, two leaves under a and one under b fill row 0 at level 0 and row 1 at
				// level 1, which returns 2.
				for (int level = 0; level < maxChildren; level++) {
					if (rowStart == limit) {
						break;
					}

					bool filled = false;
					for (int field = 0; field < this.children.f(); field++) {
						SchemaNode2 node = grid[cell];
						if (node != null) {
							filled = true;
							rowEnd = System.Math.Max(rowEnd, node.FillRows(rows, columns, rowStart, limit));
						}

						cell++;
					}

					if (filled) {
						rowEnd = System.Math.Max(rowStart + 1, rowEnd);
					}

					rowStart = rowEnd;
				}

				rowEnd = System.Math.Max(rowEnd, valueEnd);
				// Attribute values are copied into every row from start to rowEnd, so parent
				// values repeat beside each child row. Attributes with no matching column are
				// skipped.
				for (int attribute = 0; attribute < names.Length; attribute++) {
					int index = indexes[attribute];
					String name = names[attribute];
					String value = attributes.X(name);
					if (indexes[attribute] != -1) {
						for (int rowIndex = start; rowIndex < rowEnd; rowIndex++) {
							rows.dC(rowIndex).t(index, value);
						}
					}
				}

				result = rowEnd;
			}

			return result;
		}
	}
}
