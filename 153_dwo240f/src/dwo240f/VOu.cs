/*
 * Reads the version history of one list item and emits one vector row per version entry. Exec
 * checks the list name and item id, maps each internalname input to its input position in
 * columnIndexes, and sends a GET for the item's Versions. fP places each entry node's content in
 * the column found by GetColumnIndex. Strings go in directly, and structured values go through
 * ProcessObject, which picks a child element by SP type. When several values land in one column,
 * SetCollectionContent joins them with ";".
 */
using System;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using IH = MelmeTro.RSBContext;
    using J = MelmeTro.RSBOperation;

    internal class VOu : J, VOM
    {
        IH context;
        JAC columnIndexes = null;

        public void Exec(IH context)
        {
            this.context = context;
            VAY listType = new VAY(this, false);
            VAh sharePointHelper = new VAh(context, listType);
            sharePointHelper.U();

            string originalTableName = context.GetInput("originaltablename");
            if (LA.Gh(originalTableName))
            {
                throw VAB.y("SharePointException", "A list name must be specified.");
            }
            string itemId = context.GetInput("itemid");
            if (LA.Gh(itemId))
            {
                throw VAB.y("SharePointException", "A item id must be specified.");
            }

            // columnIndexes is rebuilt on each Exec, with names compared after LA.jo. For example,
            // inputs Author and Author map Author to 0 and Author_id to 1, and ProcessObject later
            // fills that second slot with lookup or taxonomy ids.
            columnIndexes = new JAC();
            int fieldsCount = this.context.GetInputCount("internalname");
            for (int i = 0; i < fieldsCount; i++)
            {
                string iname = LA.jo(this.context.GetInput("internalname", i));
                if (!columnIndexes.ContainsKey(iname))
                {
                    columnIndexes.j(iname, i);
                }
                else
                {
                    columnIndexes.j(iname + "_id", i);
                }
            }
            string sitequery = sharePointHelper.e() + "/lists/getbytitle('{0}')/Items({1})/Versions";
            sitequery = LA.EV(sitequery, sharePointHelper.fZ(new string[] { originalTableName, itemId }));
            sharePointHelper.i(context, sitequery, "GET", null);
            if (listType.b() != null)
            {
                throw listType.b();
            }
        }

        public String Info()
        {
            string info = null;
            return info;
        }

        public void fP(VAX entry)
        {
            // columnIndexes becomes the key index, so each value's position matches the position
            // of its internalname input.
            context.GetOutputItem().UseVectorItem(true);
            context.GetOutputItem().SetKeyIndex(columnIndexes);
            JAL values = new JAL();
            values.y(columnIndexes.Q());

            for (int i = 0; i < entry.d.m(); i++)
            {
                // A node name is normalised by VAZ.y before lookup; a node without a matching
                // column gets index -1 in RowItem and is dropped.
                string nodeName = VAZ.y((string)entry.d.m(i));
                Object content = entry.v.m(i);
                RowItem(values, nodeName, content);
            }
            context.GetOutputItem().SetValues(values);
            context.PushItem();
        }

        private void RowItem(JAL values, string nodeName, Object content)
        {
            int index = GetColumnIndex(nodeName);
            if (index != -1)
            {
                // A string fills the column directly. A VAX with s set is treated as a collection,
                // and each VAX child is processed under the type name from GetChildName. Content
                // of any other type is ignored.
                if (content is string)
                {
                    values.o(index, (string)content);
                }
                else if (content is VAX)
                {
                    VAX chcontent = (VAX)content;

                    if (chcontent.s)
                    {
                        string idxname = GetChildName(chcontent.q);
                        for (int i = 0; i < chcontent.v.m(); i++)
                        {
                            if (chcontent.v.m(i) is VAX)
                            {
                                ProcessObject(values, index, nodeName, idxname, (VAX)chcontent.v.m(i));
                            }
                        }
                    }
                    else
                    {
                        ProcessObject(values, index, nodeName, chcontent.q, chcontent);
                    }

                }
            }
        }

        private string FindChildElementValue(string elementName, JAL names, JAL contents)
        {
            // Returns the first string content whose name matches under LA.NL. It returns null
            // when either list is null, the counts differ, or no string matches; a non-string
            // match is skipped.
            string result = null;
            if (names != null && contents != null && names.m() == contents.m())
            {
                for (int i = 0; i < names.m(); i++)
                {
                    if (LA.NL(elementName, (string)names.m(i)) && contents.m(i) is string)
                    {
                        result = (string)contents.m(i);
                        break;
                    }
                }
            }
            return result;
        }

        private string GetChildName(string structType)
        {
            // For example, "X(SP.FieldUserValue)" has "(" at 1 and ")" at 19, so JqD.Q gets 2 and
            // 19. A name without "(" before ")" is returned unchanged.
            int idx1 = structType.IndexOf("(");
            int idx2 = structType.IndexOf(")");
            if (idx1 >= 0 && idx2 >= 0 && idx1 < idx2)
            {
                return JqD.Q(structType, idx1 + 1, idx2);
            }
            else
            {
                return structType;
            }
        }

        private int GetColumnIndex(string internalName)
        {
            int result = -1;
            string iname = internalName;
            // "OData_" is 6 characters, so "OData_Title" passes 6 and 11 to JqD.Q. LA.jo then runs
            // on the result, as it did when columnIndexes was built.
            if (iname.StartsWith("OData_"))
            {
                iname = JqD.Q(iname, "OData_".Length, iname.Length);
            }
            iname = LA.jo(iname);

            if (columnIndexes.ContainsKey(iname))
            {
                result = (int)columnIndexes.S(iname);
            }
            return result;
        }

        private void SetCollectionContent(JAL values, int index, String value)
        {
            // The first value fills an empty slot and later ones are appended after ";". For
            // example, "A" then "B" gives "A;B", and a null value appended to "A" gives "A;".
            String path = (String)values.m(index);
            if (path == null)
            {
                values.o(index, value);
            }
            else
            {
                values.o(index, path + ";" + value);
            }
        }

        private void ProcessObject(JAL values, int parentIdx, String internalName, String namespaceVal, VAX o)
        {
            // Only these four SP types write anything, and any other type leaves the row
            // unchanged. For taxonomy, user and lookup values, the id is written only when a name
            // + "_id" column exists.
            if (LA.NL("SP.ContentTypeId", namespaceVal))
            {
                SetCollectionContent(values, parentIdx, FindChildElementValue("StringValue", o.d, o.v));
            }
            else if (LA.NL("SP.Taxonomy.TaxonomyFieldValue", namespaceVal))
            {
                SetCollectionContent(values, parentIdx, FindChildElementValue("Label", o.d, o.v));
                int lengthIdx = GetColumnIndex(internalName + "_id");
                if (lengthIdx != -1)
                {
                    SetCollectionContent(values, lengthIdx, FindChildElementValue("WssId", o.d, o.v));
                }
            }
            else if (LA.NL("SP.FieldUserValue", namespaceVal) ||
                LA.NL("SP.FieldLookupValue", namespaceVal))
            {
                SetCollectionContent(values, parentIdx, FindChildElementValue("LookupValue", o.d, o.v));
                int lengthIdx = GetColumnIndex(internalName + "_id");
                if (lengthIdx != -1)
                {
                    SetCollectionContent(values, lengthIdx, FindChildElementValue("LookupId", o.d, o.v));
                }
            }
        }
    }
}
