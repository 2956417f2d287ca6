/*
 * Builds and caches schema documents from tables returned over an RfcConnection, and offers a
 * depth-first search for a node path through an XmlNavigator. AddSegment creates an IdocDocument,
 * fills it through ImportInterface, and only then tags its control record and stores it.
 * FindSegment later looks documents up by name and version. ImportInterface reads the DESCRP
 * export parameter, turns each PT_SEGMENTS row into a SchemaSegment, then hangs each PT_FIELDS row
 * on the segment of the same type, so segments must exist before their fields are read.
 */
namespace QueryRewriting
{
#region Using directives

    using System;
    using Object = System.Object;
    using Type   = System.Type;

#endregion

    internal class SchemaImporter
    {

        /// <summary>
        /// Documents in the order AddSegment stored them; FindSegment scans them from the highest
        /// index down.
        /// </summary>
        private readonly ColumnList<IdocDocument> documents =
                new ColumnList<IdocDocument>();

        public SchemaImporter() {}

        /// <summary>
        /// Returns null at once when CZ is true for name, and treats a null version as "". Indices
        /// are walked from U()-1 down to 0. The first document whose control record N() equals name
        /// and t() equals version is returned. Otherwise the highest-index document matching only
        /// the name is the fallback, and the result is null when no name matches.
        /// </summary>
        public IdocDocument FindSegment(string name, string version)
        {
            if(StringUtil2.CZ(name))
            {
                return null;
            }
            version = (version != null) ? version : "";
            IdocDocument fallback = null;
            int index = documents.U();
            while(index-- > 0)
            {
                IdocDocument document = documents.k(index);
                if(name.Equals(document.GetControlRecord().N()))
                {
                    if(version.Equals(document.GetControlRecord().t()))
                    {
                        return document;
                    }
                    if(fallback == null)
                    {
                        fallback = document;
                    }
                }
            }
            return fallback;
        }

        /// <summary>
        /// ImportInterface runs before the control record is set and before the list grows, so if
        /// it throws, documents is left unchanged.
        /// </summary>
        public IdocDocument AddSegment(string name, string version, RfcConnection connection)
        {
            IdocDocument document = new IdocDocument();
            ImportInterface(connection, document);
            document.GetControlRecord().U(name);
            document.GetControlRecord().m(version);
            documents.Add((object)document);
            return document;
        }

        private static void ImportInterface(RfcConnection connection, IdocDocument document)
        {
            // Only the first export parameter named exactly DESCRP is used, and its text is
            // appended to the document.
            for(int index = 0; index < connection.GetExportParameters().p(); index++)
            {
                RfcTableField parameter = (RfcTableField)connection.GetExportParameters().U(index);
                if(CompareOrdinal(parameter.GetName(), "DESCRP") == 0)
                {
                    document.AppendText(parameter.GetText());
                    break;
                }
            }

            // Selecting tables one by one leaves the connection on PT_SEGMENTS if found, or on the
            // last table tried otherwise. That is why the name is tested again after the loop.
            for(int table = 0; table < connection.GetTableCount(); table++)
            {
                connection.SelectTable(table);
                if(CompareOrdinal(connection.GetCurrentTableName(), "PT_SEGMENTS") == 0)
                {
                    break;
                }
            }
            if(CompareOrdinal(connection.GetCurrentTableName(), "PT_SEGMENTS") != 0)
            {
                throw new DataException(840, "Error importing IDoc Schema (PT_SEGMENTS table parameter not found).");
            }

            // Each row yields one SchemaSegment. Column values are read into Segments by column
            // name; columns with other names are ignored, and an absent column leaves its Segment
            // as created.
            for(int row = 0; row < connection.GetCurrentRowCount(); row++)
            {
                connection.SelectRow(row);
                Segment segmentType = new Segment();
                Segment segmentDef = new Segment();
                Segment parentNumberText = new Segment();
                Segment description = new Segment();
                Segment maxOccurs = new Segment();
                Segment minOccurs = new Segment();
                Segment hierarchyLevel = new Segment();
                Segment number = new Segment();
                Segment segmentLength = new Segment();
                for(int column = 0; column < connection.GetColumns().p(); column++)
                {
                    Segment columnName = new Segment();
                    TextBuffer columnValue = new TextBuffer();
                    RfcParameter field = (RfcParameter)connection.GetColumns().U(column);
                    columnName.J(field.GetName());
                    columnValue.WriteBlobOrReset(field.GetData());
                    if(columnName.t("SEGMENTTYP"))
                    {
                        segmentType.J(columnValue.ToText());
                    }
                    else if(columnName.t("SEGMENTDEF"))
                    {
                        segmentDef.J(columnValue.ToText());
                    }
                    else if(columnName.t("DESCRP"))
                    {
                        description.J(columnValue.ToText());
                    }
                    else if(columnName.t("PARPNO"))
                    {
                        parentNumberText.J(columnValue.ToText());
                    }
                    else if(columnName.t("OCCMAX"))
                    {
                        maxOccurs.J(columnValue.ToText());
                    }
                    else if(columnName.t("OCCMIN"))
                    {
                        minOccurs.J(columnValue.ToText());
                    }
                    else if(columnName.t("HLEVEL"))
                    {
                        hierarchyLevel.J(columnValue.ToText());
                    }
                    else if(columnName.t("NR"))
                    {
                        number.J(columnValue.ToText());
                    }
                    else if(columnName.t("SEGLEN"))
                    {
                        segmentLength.J(columnValue.ToText());
                    }
                }
                SchemaSegment segment = new SchemaSegment();
                // The row's own NR is stored in the segment's parent number slot, and the PARPNO
                // lookup below compares against that stored NR of earlier segments.
                segment.SetParentNumber(number.m());
                segment.SetName(segmentType.R());
                segment.SetSegmentDef(segmentDef.R());
                segment.SetDescription(description.R());
                segment.SetHierarchyLevel(hierarchyLevel.m());
                segment.SetMaxOccurs(maxOccurs.m());
                segment.SetMinOccurs(minOccurs.m());
                segment.SetSegmentLength(segmentLength.m());
                // A PARPNO of 0 marks a top-level segment. Otherwise only segments added by
                // earlier rows are searched, so a parent must come before its children. With rows
                // NR 1 named E1 and NR 2 with PARPNO 1, the second segment gets parent type E1,
                // while a child listed before its parent gets none.
                int parentNumber = parentNumberText.m();
                if(parentNumber != 0)
                {
                    Segment parentName = new Segment();
                    for(int index = 0; index < document.GetSegmentCount(); index++)
                    {
                        SchemaSegment candidate = document.GetSegment(index);
                        if(candidate.GetParentNumber() == parentNumber)
                        {
                            parentName.J(candidate.GetName());
                            break;
                        }
                    }
                    if(parentName.F() > 0)
                    {
                        segment.SetParentSegmentType(parentName.R());
                    }
                }
                document.AddSegment(segment);
            }

            // Uses the same select-then-recheck search as for PT_SEGMENTS, now for PT_FIELDS. A
            // missing table throws DataException 840 after all segments were already added to the
            // document.
            for(int table = 0; table < connection.GetTableCount(); table++)
            {
                connection.SelectTable(table);
                if(CompareOrdinal(connection.GetCurrentTableName(), "PT_FIELDS") == 0)
                {
                    break;
                }
            }
            if(CompareOrdinal(connection.GetCurrentTableName(), "PT_FIELDS") != 0)
            {
                throw new DataException(840, "Error importing IDoc Schema (PT_FIELDS table parameter not found).");
            }

            for(int row = 0; row < connection.GetCurrentRowCount(); row++)
            {
                connection.SelectRow(row);
                Segment segmentType = new Segment();
                Segment fieldName = new Segment();
                Segment description = new Segment();
                Segment dataType = new Segment();
                Segment externalLength = new Segment();
                Segment byteFirst = new Segment();
                for(int column = 0; column < connection.GetColumns().p(); column++)
                {
                    Segment columnName = new Segment();
                    TextBuffer columnValue = new TextBuffer();
                    RfcParameter field = (RfcParameter)connection.GetColumns().U(column);
                    columnName.J(field.GetName());
                    columnValue.WriteBlobOrReset(field.GetData());
                    if(columnName.t("SEGMENTTYP"))
                    {
                        segmentType.J(columnValue.ToText());
                    }
                    else if(columnName.t("FIELDNAME"))
                    {
                        fieldName.J(columnValue.ToText());
                    }
                    else if(columnName.t("EXTLEN"))
                    {
                        externalLength.J(columnValue.ToText());
                    }
                    else if(columnName.t("DESCRP"))
                    {
                        description.J(columnValue.ToText());
                    }
                    else if(columnName.t("DATATYPE"))
                    {
                        dataType.J(columnValue.ToText());
                    }
                    else if(columnName.t("BYTE_FIRST"))
                    {
                        byteFirst.J(columnValue.ToText());
                    }
                }
                // A field row is attached to the first segment whose name equals SEGMENTTYP
                // ordinally; rows with an empty or unknown segment type are dropped without error.
                SchemaSegment owner = null;
                if(segmentType.F() > 0)
                {
                    for(int index = 0; index < document.GetSegmentCount(); index++)
                    {
                        SchemaSegment candidate = document.GetSegment(index);
                        if(CompareOrdinal(candidate.GetName(), segmentType.R()) == 0)
                        {
                            owner = candidate;
                            break;
                        }
                    }
                    if(owner != null)
                    {
                        // BYTE_FIRST minus 64 is passed in the decimal places position, which
                        // SchemaSegment uses as the field's start offset; EXTLEN becomes its
                        // length.
                        owner.AddField(fieldName.R(), description.R(), dataType.R(), externalLength.m(), byteFirst.m() - 64);
                    }
                }
            }
        }

        /// <summary>
        /// Searches with mode 1, which matches nodes by local name against nodeName, and leaves the
        /// first match's path in result.
        /// </summary>
        protected internal static void CollectNodePaths(XmlNavigator navigator, string nodeName, string path, Segment result)
        {
            FindNodePath(navigator, nodeName, path, 1, result);
        }

        /// <summary>
        /// Depth-first search from path. The node at path is tested first, then each child in turn,
        /// recursing into a child before moving to the next one. In mode 0 an element node matches
        /// when, for some attribute index, navigator.J gives "name" or navigator.O gives nodeName.
        /// In mode 1 a node matches when its local name equals nodeName. The search stops at the
        /// first match, which callers detect by result.F() being above 0.
        /// </summary>
        private static void FindNodePath(XmlNavigator navigator, string nodeName, string path, int mode, Segment result)
        {
            Segment current = new Segment();
            current.J(path);
            navigator.Z(current.R());
            if(mode == 0 && CompareOrdinal(LocalName(navigator.b()), "element") == 0)
            {
                for(int attribute = 0; attribute < navigator.N(); attribute++)
                {
                    if(CompareOrdinal(navigator.J(attribute), "name") == 0 || CompareOrdinal(navigator.O(attribute), nodeName) == 0)
                    {
                        result.J(current.R());
                        return;
                    }
                }
            }
            else if(mode == 1 && CompareOrdinal(LocalName(navigator.b()), nodeName) == 0)
            {
                result.J(current.R());
                return;
            }
            // Children are numbered from 1 up to navigator.t(). Each child's path is built from
            // the parent's baseLength with "/[", the child number and "]".
            int childCount = navigator.t();
            int baseLength = current.F();
            for(int child = 1; child <= childCount; child++)
            {
                current.NV(baseLength);
                current.I("/[");
                current.O(child);
                current.I("]");
                // The navigator is moved to each child's path on every iteration, because the
                // recursive call below leaves it positioned elsewhere.
                navigator.Z(current.R());
                if(mode == 0 && CompareOrdinal(LocalName(navigator.b()), "element") == 0)
                {
                    for(int attribute = 0; attribute < navigator.N(); attribute++)
                    {
                        if(CompareOrdinal(navigator.J(attribute), "name") == 0 || CompareOrdinal(navigator.O(attribute), nodeName) == 0)
                        {
                            result.J(current.R());
                            return;
                        }
                    }
                }
                else
                {
                    if(mode == 1 && CompareOrdinal(LocalName(navigator.b()), nodeName) == 0)
                    {
                        result.J(current.R());
                        return;
                    }
                    // A child that did not match is searched recursively; that call tests the
                    // child once more before its own children, and any non-empty result ends the
                    // loop.
                    FindNodePath(navigator, nodeName, current.R(), mode, result);
                    if(result.F() > 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only a colon after the first character triggers the split; a name that starts with ':'
        /// or has no colon is returned unchanged.
        /// </summary>
        private static string LocalName(string qualifiedName)
        {
            int colon = qualifiedName.IndexOf(':');
            string localName;
            if(colon > 0)
            {
                localName = StringHelper.N(qualifiedName, colon + 1);
            }
            else
            {
                localName = qualifiedName;
            }
            return localName;
        }

        /// <summary>
        /// Ordinal comparison, case-sensitive and independent of culture; callers only test the
        /// result against 0.
        /// </summary>
        private static int CompareOrdinal(string first, string second)
        {
            int result = string.Compare(first, second, System.StringComparison.Ordinal);
            return result;
        }

    }
}
