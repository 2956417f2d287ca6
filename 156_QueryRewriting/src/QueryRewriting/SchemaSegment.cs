/*
 * Represents one segment of a hierarchical record schema: its metadata, an ordered list of
 * SchemaField and a list of child segments. FormatFields lays field values out into one
 * fixed-position text, and ParseFields cuts such a text back into field values. Both use each
 * field's decimal places as its start offset and its field length as its width, counted in bytes
 * when byteBasedLength is set. FindByPath resolves a step-by-step path taken from a Tokenizer,
 * matching children by name, position, last() or a field value. AttachChild and CopyTo keep
 * children as deep copies.
 */
namespace QueryRewriting
{
#region Using directives

    using System;
    using Object = System.Object;
    using Type   = System.Type;

#endregion

    internal class SchemaSegment
    {

        private int segmentLength;
        private int parentNumber;
        private int maxOccurs;
        private int minOccurs;
        private int hierarchyLevel;
        /// <summary>
        /// Set by AttachChild and copied as the same reference by CopyTo; FindByPath follows it for
        /// "..".
        /// </summary>
        private SchemaSegment parent;
        /// <summary>
        /// When true, offsets and lengths in FormatFields and ParseFields are byte counts, which
        /// CharCountForBytes turns into character counts.
        /// </summary>
        private bool byteBasedLength;
        /// <summary>
        /// Chooses whether ParseFields calls k or J on each extracted value.
        /// </summary>
        private bool rightAligned;
        /// <summary>
        /// Holds copies made in AttachChild, not the instances passed in, so later changes to a
        /// passed child do not reach this list.
        /// </summary>
        private RowValues children = new RowValues();
        private RowValues fields = new RowValues();
        private Segment name = new Segment();
        private Segment segmentDef = new Segment();
        private Segment parentSegmentType = new Segment();
        private Segment description = new Segment();
        private Segment alias = new Segment();
        private Segment typeCode = new Segment();

        public SchemaSegment()
        {
            Reset();
        }

        /// <summary>
        /// Clears every member, including fields, children and the parent link; CopyTo calls it on
        /// the target first so nothing from the target's earlier state survives.
        /// </summary>
        public void Reset()
        {
            maxOccurs = 0;
            minOccurs = 0;
            hierarchyLevel = 0;
            byteBasedLength = false;
            rightAligned = false;
            parentNumber = 0;
            this.segmentLength = 0;
            this.parent = null;
            children.Clear();
            fields.Clear();
            name.W();
            this.parentSegmentType.W();
            description.W();
            alias.W();
            typeCode.W();
            segmentDef.W();
        }

        public int GetMaxOccurs()
        {
            return maxOccurs;
        }

        public int SetMaxOccurs(int value)
        {
            maxOccurs = value;
            return 0;
        }

        public int GetMinOccurs()
        {
            return minOccurs;
        }

        public int SetMinOccurs(int value)
        {
            minOccurs = value;
            return 0;
        }

        public int GetHierarchyLevel()
        {
            return hierarchyLevel;
        }

        public int SetHierarchyLevel(int value)
        {
            hierarchyLevel = value;
            return 0;
        }

        public string GetName()
        {
            return name.R();
        }

        public int SetName(string value)
        {
            return name.J(value);
        }

        public string GetSegmentDef()
        {
            return segmentDef.R();
        }

        public int SetSegmentDef(string value)
        {
            return segmentDef.J(value);
        }

        public string GetParentSegmentType()
        {
            return this.parentSegmentType.R();
        }

        public int SetParentSegmentType(string value)
        {
            return this.parentSegmentType.J(value);
        }

        public SchemaSegment GetParent()
        {
            return this.parent;
        }

        public int SetParent(SchemaSegment value)
        {
            this.parent = value;
            return 0;
        }

        public string GetAlias()
        {
            return alias.R();
        }

        public int SetAlias(string value)
        {
            return alias.J(value);
        }

        public int GetParentNumber()
        {
            return parentNumber;
        }

        public int SetParentNumber(int value)
        {
            parentNumber = value;
            return 0;
        }

        public string GetDescription()
        {
            return description.R();
        }

        public int SetDescription(string value)
        {
            return description.J(value);
        }

        public string GetTypeCode()
        {
            return typeCode.R();
        }

        public int SetTypeCode(string value)
        {
            return typeCode.J(value);
        }

        public int GetSegmentLength()
        {
            return this.segmentLength;
        }

        public int SetSegmentLength(int value)
        {
            this.segmentLength = value;
            return 0;
        }

        protected internal int SetByteBasedLength(bool value)
        {
            byteBasedLength = value;
            return 0;
        }

        protected internal int SetRightAligned(bool value)
        {
            rightAligned = value;
            return 0;
        }

        public RowValues GetFields()
        {
            return fields;
        }

        /// <summary>
        /// Fields are handled in list order, and output is never reset here, so each call extends
        /// what the caller passes in. For each field, value is first made to match the field
        /// length, then output is made to match the field's offset before value is added. Both use
        /// NV when F() is above the target and c(' ') repeated for the difference otherwise. A
        /// field whose offset lies below output's F() therefore cuts back earlier content.
        /// </summary>
        public void FormatFields(Segment output)
        {
            for(int index = 0; index < fields.p(); index++)
            {
                SchemaField field = (SchemaField)fields.U(index);
                Segment value = new Segment();
                int offset = field.GetDecimalPlaces();
                int length = field.GetFieldLength();
                value.I(field.GetValue());
                int padding;
                // NUMC fields with a positive length are rebuilt by PadNumber from value.m(), so
                // leading zeros fill the width.
                if(field.GetDataType().Equals("NUMC") && length > 0)
                {
                    PadNumber(value.m(), length, value);
                }
                if(length > 0)
                {
                    // In byte mode the byte width is converted against the characters of the value
                    // itself.
                    if(byteBasedLength)
                    {
                        length = CharCountForBytes(value, 0, length);
                    }
                    if(value.F() > length)
                    {
                        value.NV(length);
                    }
                    else
                    {
                        padding = length - value.F();
                        while(padding-- > 0)
                        {
                            value.c(' ');
                        }
                    }
                }
                // An offset of 0 skips this step. In byte mode the offset is converted against the
                // characters already in output.
                if(offset > 0)
                {
                    if(byteBasedLength)
                    {
                        offset = CharCountForBytes(output, 0, offset);
                    }
                    if(output.F() > offset)
                    {
                        output.NV(offset);
                    }
                    else
                    {
                        padding = offset - output.F();
                        while(padding-- > 0)
                        {
                            output.c(' ');
                        }
                    }
                }
                output.I(value.R());
            }
        }

        /// <summary>
        /// Counts characters from start until their byte total reaches byteCount; a character above
        /// 256 counts as two bytes, any other (256 included) as one. For byteCount 4 and characters
        /// a, a wide one, b, the totals are 1, 3, 4, giving 3. If a wide character steps over
        /// byteCount, as with a, b, wide and byteCount 3 (totals 1, 2, 4), the exact total is never
        /// hit and byteCount itself is returned. byteCount 0 returns 0.
        /// </summary>
        private int CharCountForBytes(Segment text, int start, int byteCount)
        {
            int bytes = 0;
            for(int position = start; position < start + byteCount; position++)
            {
                if(text.NY(position) > 256)
                {
                    bytes += 2;
                }
                else
                {
                    bytes++;
                }
                if(bytes == byteCount)
                {
                    return position - start + 1;
                }
            }
            return byteCount;
        }

        /// <summary>
        /// Works on a separate Segment loaded from input, so input is not touched. When that copy's
        /// F() is below segmentLength, c(' ') is called segmentLength minus F() times before any
        /// field is cut.
        /// </summary>
        public void ParseFields(Segment input)
        {
            Segment record = new Segment();
            record.Z(input);
            if(record.F() < this.segmentLength)
            {
                int padding = this.segmentLength - record.F();
                while(padding-- > 0)
                {
                    record.c(' ');
                }
            }
            // Each field's range starts at its offset and spans its length, given to m as the
            // bounds offset and offset + length. In byte mode the offset is converted from the
            // start of the record, and the length from that converted offset.
            for(int index = 0; index < fields.p(); index++)
            {
                SchemaField field = (SchemaField)fields.U(index);
                int offset = field.GetDecimalPlaces();
                int length = field.GetFieldLength();
                Segment value = new Segment();
                if(byteBasedLength)
                {
                    offset = CharCountForBytes(record, 0, offset);
                    length = CharCountForBytes(record, offset, length);
                }
                value.J(record.R());
                value.m(offset, offset + length);
                if(rightAligned)
                {
                    value.k();
                }
                else
                {
                    value.J();
                }
                // An empty extracted value leaves the field's previous value in place. A non-empty
                // one goes through SetValue and can throw DataException 850 against a non-zero
                // field length.
                if(value.F() > 0)
                {
                    field.SetValue(value.R());
                }
            }
        }

        /// <summary>
        /// The child's parent is set before copying, so the stored copy carries this segment as
        /// parent. The caller's instance keeps that parent link too, but it is not the object the
        /// list holds.
        /// </summary>
        public void AttachChild(SchemaSegment child)
        {
            child.SetParent(this);
            SchemaSegment copy = new SchemaSegment();
            child.CopyTo(copy);
            children.Add((object)copy);
        }

        /// <summary>
        /// Deep copy: fields are rebuilt with the six-argument SchemaField constructor and children
        /// are copied recursively, but the parent is the same reference. A copied child takes its
        /// parent from the source child, so it points at the source segment rather than at target.
        /// </summary>
        public void CopyTo(SchemaSegment target)
        {
            target.Reset();
            target.SetName(this.GetName());
            target.SetSegmentDef(GetSegmentDef());
            target.SetParentSegmentType(GetParentSegmentType());
            target.SetAlias(GetAlias());
            target.SetDescription(GetDescription());
            target.SetSegmentLength(this.GetSegmentLength());
            target.SetParentNumber(GetParentNumber());
            target.SetMaxOccurs(this.GetMaxOccurs());
            target.SetMinOccurs(GetMinOccurs());
            target.SetHierarchyLevel(this.GetHierarchyLevel());
            target.SetParent(GetParent());
            target.SetTypeCode(this.GetTypeCode());
            target.SetByteBasedLength(byteBasedLength);
            target.SetRightAligned(rightAligned);
            for(int index = 0; index < fields.p(); index++)
            {
                SchemaField source = (SchemaField)fields.U(index);
                SchemaField copy = new SchemaField(source.GetName(), source.GetDescription(), source.GetFieldLength(), source.GetDecimalPlaces(), source.GetDataType(), source.GetValue());
                target.fields.Add((object)copy);
            }
            for(int index = 0; index < children.p(); index++)
            {
                SchemaSegment copy = new SchemaSegment();
                SchemaSegment child = (SchemaSegment)children.U(index);
                child.CopyTo(copy);
                target.children.Add((object)copy);
            }
        }

        public int GetChildCount()
        {
            return children.p();
        }

        public SchemaSegment GetChild(int index)
        {
            return (SchemaSegment)children.U(index);
        }

        public void ClearChildren()
        {
            children.Clear();
        }

        /// <summary>
        /// Adds a field with an empty value; fieldLength is not checked here, and decimalPlaces is
        /// the start offset used by FormatFields and ParseFields.
        /// </summary>
        public void AddField(string fieldName, string fieldDescription, string dataType, int fieldLength, int decimalPlaces)
        {
            SchemaField field = new SchemaField();
            field.SetName(fieldName);
            field.SetDescription(fieldDescription);
            field.SetDataType(dataType);
            field.SetFieldLength(fieldLength);
            field.SetDecimalPlaces(decimalPlaces);
            fields.Add((object)field);
        }

        /// <summary>
        /// Returns the first field for which candidateName.t(fieldName) holds, or null; a later
        /// field with the same name is never returned by this lookup.
        /// </summary>
        public SchemaField FindField(string fieldName)
        {
            Segment candidateName = new Segment();
            RowValues list = GetFields();
            for(int index = 0; index < list.p(); index++)
            {
                SchemaField field = (SchemaField)list.U(index);
                candidateName.J(field.GetName());
                if(candidateName.t(fieldName))
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Throws DataException 851 for an unknown field name; SetValue may still throw 850 when
        /// the field length is exceeded.
        /// </summary>
        public void SetFieldValue(string fieldName, string value)
        {
            SchemaField field = FindField(fieldName);
            if(field == null)
            {
                throw new DataException(851, "Invalid field name: " + fieldName + ".");
            }
            field.SetValue(value);
        }

        /// <summary>
        /// Consumes one token per call and recurses with isRoot false while tokens remain and a
        /// match exists, so a/b/c is resolved step by step from this segment. With isRoot true the
        /// step describes this segment itself. In that case a non-matching name, a numeric
        /// predicate other than 1, or a failed field test returns null; otherwise the match is
        /// this. With isRoot false the step selects among the children, while "." keeps this
        /// segment and ".." moves to the parent.
        /// </summary>
        public SchemaSegment FindByPath(Tokenizer path, bool isRoot)
        {
            SchemaSegment match = null;
            Segment step = new Segment();
            step.J(path.NextToken());
            if(step.t("."))
            {
                match = this;
            }
            else if(step.t(".."))
            {
                match = GetParent();
            }
            else
            {
                int start = 0;
                int end = 0;
                Segment predicate = new Segment();
                // For a step such as E1[2], the text between the brackets becomes the predicate
                // and the step keeps only the part before '['.
                if((start = step.E("[")) > -1)
                {
                    end = step.I("]", start);
                    predicate.Z(step);
                    predicate.m(start + 1, end);
                    predicate.J();
                    step.m(0, start);
                    step.J();
                }
                if(step.F() > 0 && isRoot && !MatchesName(step))
                {
                    return null;
                }
                // Predicates are evaluated only when there is at least one child. Otherwise a
                // non-root step falls through to the plain name search below, which finds nothing.
                if(predicate.F() > 0 && GetFirstChild() != null)
                {
                    // A numeric predicate is a 1-based position among children whose name matches,
                    // first bounded by the total child count. For children A, B, A and step A[2],
                    // the counter drops at index 0 and at index 2, so the third child is chosen.
                    // A[3] passes the bound check but ends with the counter at 1 and gives null.
                    if(IsNumeric(predicate))
                    {
                        int position = predicate.m();
                        if(position < 1 || position > GetChildCount())
                        {
                            return null;
                        }
                        if(!isRoot)
                        {
                            for(int index = 0; index < GetChildCount(); index++)
                            {
                                match = GetChild(index);
                                if(match.MatchesName(step))
                                {
                                    position--;
                                }
                                if(position == 0)
                                {
                                    break;
                                }
                            }
                            if(position != 0)
                            {
                                match = null;
                            }
                        }
                        else if(position != 1)
                        {
                            return null;
                        }
                    }
                    else if(predicate.F("@"))
                    {
                        // Field predicates look like @NAME="value" or @NAME='value'. The '=' must
                        // sit at index 2 or later, so the field name has at least one character.
                        // Quotes are stripped from both ends using the character found at the end,
                        // so [@SEGNUM="001"] compares SEGNUM with 001. Without '=', the text after
                        // '@' becomes the value and the field name stays empty.
                        Segment fieldName = new Segment();
                        Segment fieldValue = new Segment();
                        if((start = predicate.I("=", 1)) > 1)
                        {
                            fieldName.Z(predicate);
                            fieldName.m(1, start);
                            fieldName.J();
                            start++;
                            end = predicate.F() - 1;
                            char quote = predicate.NY(end);
                            if(quote == '"' || quote == '\'')
                            {
                                while(start <= end && predicate.NY(start) == quote)
                                {
                                    start++;
                                }
                            }
                            quote = predicate.NY(end);
                            if(quote == '"' || quote == '\'')
                            {
                                while(end >= start && predicate.NY(end) == quote)
                                {
                                    end--;
                                }
                            }
                            fieldValue.Z(predicate);
                            fieldValue.m(start, end + 1);
                            fieldValue.J();
                        }
                        else
                        {
                            fieldValue.Z(predicate);
                            fieldValue.U(1);
                            fieldValue.J();
                        }
                        // For a non-root step the first child whose name and field value both
                        // match is chosen. The test is repeated after the loop because the loop
                        // variable holds the last child even when nothing matched.
                        if(!isRoot)
                        {
                            match = GetFirstChild();
                            if(match != null)
                            {
                                for(int index = 0; index < GetChildCount(); index++)
                                {
                                    match = GetChild(index);
                                    if(match.MatchesName(step) && match.HasFieldValue(fieldName, fieldValue))
                                    {
                                        break;
                                    }
                                }
                                if(!(match.MatchesName(step) && match.HasFieldValue(fieldName, fieldValue)))
                                {
                                    match = null;
                                }
                            }
                        }
                        else if(!HasFieldValue(fieldName, fieldValue))
                        {
                            return null;
                        }
                    }
                    else if(predicate.F("last()"))
                    {
                        // last() alone picks the last child with a matching name; last()-n skips n
                        // matches counting backwards, and a non-numeric n returns null. For
                        // children A, B, A, the step A[last()-1] skips the child at index 2 and
                        // stops at index 0.
                        int skip = 0;
                        if((start = predicate.E("-")) > -1)
                        {
                            Segment offset = new Segment();
                            offset.Z(predicate);
                            offset.U(start + 1);
                            offset.J();
                            if(IsNumeric(offset))
                            {
                                skip = offset.m();
                            }
                            else
                            {
                                return null;
                            }
                        }
                        match = this.GetLastChild();
                        if(match != null)
                        {
                            for(int index = GetChildCount() - 1; index >= 0; index--)
                            {
                                match = GetChild(index);
                                if(match.MatchesName(step))
                                {
                                    if(skip == 0)
                                    {
                                        break;
                                    }
                                    skip--;
                                }
                            }
                            if(skip != 0 || !match.MatchesName(step))
                            {
                                match = null;
                            }
                        }
                    }
                    else
                    {
                        // Any other predicate form is not recognised and yields null.
                        return null;
                    }
                }
                else if(!isRoot)
                {
                    match = GetFirstChild();
                    if(match != null)
                    {
                        for(int index = 0; index < GetChildCount(); index++)
                        {
                            match = GetChild(index);
                            if(match.MatchesName(step))
                            {
                                break;
                            }
                        }
                        if(!match.MatchesName(step))
                        {
                            match = null;
                        }
                    }
                }
            }
            // For a root step the result is this segment once the checks above have passed,
            // whatever a child search assigned.
            if(isRoot)
            {
                match = this;
            }
            if(path.HasMoreTokens() && match != null)
            {
                return match.FindByPath(path, false);
            }
            return match;
        }

        /// <summary>
        /// A null, empty or "*" pattern matches any segment name; otherwise pattern.m decides.
        /// </summary>
        private bool MatchesName(Segment pattern)
        {
            if(pattern == null || pattern.F() == 0 || pattern.t("*"))
            {
                return true;
            }
            return pattern.m(this.GetName());
        }

        private SchemaSegment GetFirstChild()
        {
            if(GetChildCount() == 0)
            {
                return null;
            }
            return GetChild(0);
        }

        private SchemaSegment GetLastChild()
        {
            if(GetChildCount() == 0)
            {
                return null;
            }
            return GetChild(GetChildCount() - 1);
        }

        /// <summary>
        /// True when some field passes both fieldName.m on its name and fieldValue.t on its value;
        /// fields are checked in list order.
        /// </summary>
        private bool HasFieldValue(Segment fieldName, Segment fieldValue)
        {
            for(int index = 0; index < fields.p(); index++)
            {
                SchemaField field = (SchemaField)fields.U(index);
                if(fieldName.m(field.GetName()) && fieldValue.t(field.GetValue()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts only a non-empty run of ASCII digits, so signs, spaces and the empty text all
        /// fail; FindByPath checks this before reading a number from a predicate.
        /// </summary>
        public static bool IsNumeric(Segment text)
        {
            if(text.F() == 0)
            {
                return false;
            }
            for(int position = 0; position < text.F(); position++)
            {
                char character = text.NY(position);
                if(character < '0' || character > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// W and then O(number) are called on output. When F() is below length, the difference is
        /// filled with "0" strings placed in front, so F() 2 and length 5 gives three leading
        /// zeros. When F() is length or more, NV(length) is called instead.
        /// </summary>
        public static void PadNumber(int number, int length, Segment output)
        {
            output.W();
            output.O(number);
            if(length > output.F())
            {
                int zeros = length - output.F();
                Segment padded = new Segment();
                for(int index = 0; index < zeros; index++)
                {
                    padded.I("0");
                }
                padded.I(output.R());
                output.Z(padded);
            }
            else
            {
                output.NV(length);
            }
        }

        /// <summary>
        /// Acts only on a non-empty path for which b('.') is not -1. A path for which F("_.") holds
        /// first gets U(1), and then b(".", "/") is called.
        /// </summary>
        public static void NormalizePath(Segment path)
        {
            if(path.F() > 0 && path.b('.') != -1)
            {
                if(path.F("_."))
                {
                    path.U(1);
                }
                path.b(".", "/");
            }
        }

    }
}
