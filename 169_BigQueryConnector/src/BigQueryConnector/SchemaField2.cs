/*
 * Models a tree of schema fields, each with a name, a type and a mode, built from flat dotted
 * field paths. AddFieldPaths walks the paths with a moving pointer, climbing to the nearest
 * matching record and adding any missing records below it before the leaf field. The flags
 * flattenRecords and topLevel are inherited when a child is created, and through IsRepeatedRecord
 * they decide which nodes count as single columns. BuildColumnArrays flattens the tree depth first
 * into parallel arrays, and the leaf navigation methods visit the same leaves in the same order.
 */
using System;

namespace BigQueryConnector
{
    class SchemaField2
    {
        #region Director
        /// <summary>
        /// childNames keeps the children in insertion order for indexed walks, while children finds
        /// them by name.
        /// </summary>
        private ConditionBatch<string> childNames;
        private NameMap<string, SchemaField2> children;
        private SchemaField2 parent;
        private int index;
        private string name;
        private string fieldType;
        private string mode;
        private string fullPath;
        private int depth;
        private bool flattenRecords;
        /// <summary>
        /// The five column arrays stay null until BuildColumnArrays runs on this node.
        /// </summary>
        private int[] spans;
        private int[] repeatCounts;
        private bool[] repeatedFlags;
        private string[] names;
        private int[] typeCodes;
        private bool topLevel = true;
        #endregion

        private SchemaField2(SchemaField2 parentField, int position, string fieldName, string type, string fieldMode)
        {
            parent = parentField;
            index = position;
            name = fieldName;
            fieldType = type;
            mode = fieldMode;
            children = new NameMap<string, SchemaField2>();
            childNames = new ConditionBatch<string>();

            // A missing mode becomes 'Required', which IsRepeatedRecord never matches as REPEATED.
            if (mode == null)
            {
                mode = "Required";
            }

            if (parent == null)
            {
                depth = 0;
            }
            else
            {
                // The flags are copied when the child is created, so setting them on the root only
                // reaches fields added after that.
                depth = parent.depth + 1;
                flattenRecords = parent.flattenRecords;
                topLevel = parent.topLevel;
            }

            // The root has a null name, so its children's paths start without a leading dot.
            if (parentField != null && parentField.name != null)
            {
                fullPath = parentField.fullPath + "." + fieldName;
            }
            else
            {
                fullPath = fieldName;
            }
        }

        #region Methods
        public void SetFlattenRecords(bool value)
        {
            flattenRecords = value;
        }

        public void SetTopLevel(bool value)
        {
            topLevel = value;
        }

        public string GetFullPath()
        {
            string result = fullPath;

            return result;
        }

        public string GetFieldType()
        {
            string result = fieldType;

            return result;
        }

        public string GetMode()
        {
            string result = mode;

            return result;
        }

        public string GetName()
        {
            string result = name;

            return result;
        }

        /// <summary>
        /// The root, whose type is null, is never repeated. A RECORD qualifies only when topLevel
        /// is false. With flattenRecords set that test alone applies; otherwise a REPEATED mode
        /// also qualifies. A node that qualifies is treated as one column, and its children are not
        /// visited.
        /// </summary>
        public bool IsRepeatedRecord()
        {
            bool result;

            if (fieldType == null)
            {
                result = false;
            }
            else
            {
                bool record = !topLevel && fieldType.Equals("RECORD");

                if (flattenRecords)
                {
                    result = record;
                }
                else
                {
                    result = mode.Equals("REPEATED") || record;
                }
            }

            return result;
        }

        public int[] GetSpans()
        {
            int[] result = spans;

            return result;
        }

        public int[] GetRepeatCounts()
        {
            int[] result = repeatCounts;

            return result;
        }

        public bool[] GetRepeatedFlags()
        {
            bool[] result = repeatedFlags;

            return result;
        }

        public string[] GetNames()
        {
            string[] result = names;

            return result;
        }

        public int[] GetTypeCodes()
        {
            int[] result = typeCodes;

            return result;
        }
        #endregion

        #region Lazy init arrays
        /// <summary>
        /// Runs CollectColumns over this subtree and copies the five lists into arrays, one entry
        /// per visited node in pre-order.
        /// </summary>
        public void BuildColumnArrays()
        {
            ConditionBatch<int> spanList = new ConditionBatch<int>();
            ConditionBatch<int> repeatList = new ConditionBatch<int>();
            ConditionBatch<bool> flagList = new ConditionBatch<bool>();
            ConditionBatch<string> nameList = new ConditionBatch<string>();
            ConditionBatch<int> typeList = new ConditionBatch<int>();

            this.CollectColumns(spanList, repeatList, flagList, nameList, typeList);
            spans = new int[spanList.oo()];

            for (int i = 0; i < spanList.oo(); i++)
            {
                spans[i] = spanList.dC(i);
            }

            repeatCounts = new int[repeatList.oo()];

            for (int i = 0; i < repeatList.oo(); i++)
            {
                repeatCounts[i] = repeatList.dC(i);
            }

            repeatedFlags = new bool[flagList.oo()];

            for (int i = 0; i < repeatList.oo(); i++)
            {
                repeatedFlags[i] = flagList.dC(i);
            }

            names = new string[nameList.oo()];

            for (int i = 0; i < nameList.oo(); i++)
            {
                names[i] = nameList.dC(i);
            }

            typeCodes = new int[typeList.oo()];

            for (int i = 0; i < typeList.oo(); i++)
            {
                typeCodes[i] = typeList.dC(i);
            }
        }

        /// <summary>
        /// Adds one entry per node to every list, depth first, and returns the number of leaf
        /// columns in the subtree. Repeated nodes and childless nodes are leaves, with span 1,
        /// count 1, and type code 0 when repeated.
        /// </summary>
        public int CollectColumns(ConditionBatch<int> spanList, ConditionBatch<int> repeatList, ConditionBatch<bool> flagList, ConditionBatch<string> nameList, ConditionBatch<int> typeList)
        {
            nameList.Add(name);
            bool repeated = IsRepeatedRecord();

            if (repeated || children.f() == 0)
            {
                spanList.Add(1);
                repeatList.Add(1);
                flagList.Add(repeated);
                typeList.Add(repeated ? 0 : QueryResponseHandler.GetTypeCode(fieldType));

                return 1;
            }
            else
            {
                int span = 1;
                int leafCount = 0;
                // Placeholders are reserved at this node's position and filled in once the
                // children are counted.
                int position = spanList.oo();

                spanList.Add(0);
                repeatList.Add(0);
                flagList.Add(false);
                typeList.Add(0);

                foreach (string childName in childNames)
                {
                    int before = spanList.oo();
                    leafCount += children.X(childName).CollectColumns(spanList, repeatList, flagList, nameList, typeList);
                    int after = spanList.oo();
                    span += after - before;
                }

                // span counts this node plus every entry its descendants added, and repeatList
                // gets the leaf count. For a root holding record a (x, y) and field z, the names
                // are null, a, x, y, z; the spans are 5, 3, 1, 1, 1; and the counts are 3, 2, 1,
                // 1, 1.
                spanList.m(position, span);
                repeatList.m(position, leafCount);

                return leafCount;
            }
        }
        #endregion

        public SchemaField2 GetParent()
        {
            SchemaField2 result = parent;

            return result;
        }

        /// <summary>
        /// Uses this node's index among the parent's children, so it needs a parent and cannot be
        /// called on the root. It returns null after the last child.
        /// </summary>
        public SchemaField2 GetNextSibling()
        {
            int nextIndex = index + 1;

            if (nextIndex == parent.children.f())
            {
                return null;
            }

            string siblingName = parent.childNames.dC(nextIndex);
            SchemaField2 sibling = parent.children.X(siblingName);

            return sibling;
        }

        public SchemaField2 GetFirstChild()
        {
            if (children.f() > 0)
            {
                return children.X(childNames.dC(0));
            }

            return null;
        }

        /// <summary>
        /// Descends through first children until it reaches a repeated node or one with no
        /// children, the same test CollectColumns uses for leaves.
        /// </summary>
        public SchemaField2 GetFirstLeaf()
        {
            SchemaField2 current = this;

            while (!current.IsRepeatedRecord() && current.children.f() > 0)
            {
                current = current.GetFirstChild();
            }

            return current;
        }

        /// <summary>
        /// Climbs to the nearest node, starting with this one, that has a next sibling, and returns
        /// that sibling's first leaf; it returns null once the root is reached. With a (x, y) then
        /// z: x gives y, y gives z, and z gives null.
        /// </summary>
        public SchemaField2 GetNextLeaf()
        {
            SchemaField2 current = this;

            while (current.parent != null)
            {
                SchemaField2 sibling = current.GetNextSibling();

                if (sibling != null)
                {
                    return sibling.GetFirstLeaf();
                }
                else
                {
                    current = current.parent;
                }
            }

            return null;
        }

        public SchemaField2 AddChild(string fieldName, string type, string fieldMode)
        {
            // The index is the number of children added before this one, which GetNextSibling
            // relies on.
            SchemaField2 child = new SchemaField2(this, children.f(), fieldName, type, fieldMode);
            childNames.Add(fieldName);
            children.X(fieldName, child);

            SchemaField2 result = child;

            return result;
        }

        #region Directory Management

        public static SchemaField2 CreateRoot()
        {
            SchemaField2 root = new SchemaField2(null, 0, null, null, null);

            return root;
        }

        /// <summary>
        /// Reads paths and types as parallel arrays. Paths listed in repeatedPaths get mode
        /// REPEATED and all others NULLABLE, and a null root starts a new tree.
        /// </summary>
        public static SchemaField2 AddFieldPaths(SchemaField2 root, string[] paths, string[] types, NameMap<string, string> repeatedPaths)
        {
            if (root == null)
            {
                root = CreateRoot();
            }

            SchemaField2 current = root;

            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i];

                // Climbs from the last record used until its path is a prefix of the new path,
                // stopping at the root, whose fullPath is null. Records are reused only through
                // this pointer, so one record's fields must come one after another; otherwise that
                // record is added a second time.
                while (current.fullPath != null)
                {
                    string prefix = current.fullPath.Equals("") ? "" : (current.fullPath + ".");

                    if (path.StartsWith(prefix))
                    {
                        break;
                    }

                    current = current.parent; // Go one level up the tree
                }

                string[] segments = StringUtils.la(path, '.');

                // Adds records for the segments below current's depth. From the root, 'a.b.c' adds
                // a and b and then leaf c, and a following 'a.b.d' finds b already current and
                // adds only d.
                for (int level = current.depth; level < segments.Length - 1; level++)
                {
                    if (repeatedPaths.ContainsKey(string.Join(".", segments, 0, level + 1)))
                    {
                        current = current.AddChild(segments[level], "RECORD", "REPEATED");
                    }
                    else
                    {
                        current = current.AddChild(segments[level], "RECORD", "NULLABLE");
                    }
                }

                if (repeatedPaths.ContainsKey(path))
                {
                    current.AddChild(segments[segments.Length - 1], types[i], "REPEATED");
                }
                else
                {
                    current.AddChild(segments[segments.Length - 1], types[i], "NULLABLE");
                }
            }

            SchemaField2 result = root;

            return result;
        }
        #endregion
    }
}
