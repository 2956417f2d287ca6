/*
 * Holds one column's settings as public fields and derives TableName from Name, Parent and
 * FieldType. ComputeTableName sets it on this object. CopyFrom writes the other fields into
 * another instance and then derives that instance's TableName by the same rules, so TableName
 * itself is not copied.
 */
using System;

namespace NetSuiteConnector
{
    internal sealed class ColumnSettings
    {
        public string Name = "";

        public string Parent = "";

        public string Label = "";

        public string Kind = "";

        public string Id = "";

        public string Value = "";

        public string Alias = "";

        public string Hint = "";

        public string FieldType = "";

        public string Mode = "";

        public string Extra = "";

        public string Join = "";

        public string List = "";

        public string Scope = "";

        public string Origin = "";

        public bool IsHidden = false;

        public string Reference = "";

        public bool IsVisible = true;

        public bool IsRequired = false;

        public bool IsReadOnly = false;

        public bool IsDisabled = false;

        public bool IsSelected = false;

        public string TableName = "";

        public bool IsActive = true;

        /// <summary>
        /// When FieldType is _multipleSelect, _document, _image or _listRecord, or Parent ends with
        /// ",name", and Name also ends with "_name", the text before the last underscore is kept,
        /// lowercased. For example, Name "Vendor_name" with FieldType "_image" gives "vendor".
        /// Otherwise, a cut at the last underscore also happens in two cases: Name has an
        /// underscore after its first character and Parent has a dot after its first character, or
        /// the type is one of those four and Name has any underscore. Any other case keeps the
        /// whole lowercased Name.
        /// </summary>
        public void ComputeTableName()
        {
            string name = Name;
            // Both cutting branches need an underscore in Name, so LastIndexOf never returns -1.
            // Name "_id" with FieldType "_image" reaches the second branch and gives an empty
            // TableName.
            if ((FieldType.Equals("_multipleSelect") || FieldType.Equals("_document") || FieldType.Equals("_image") || FieldType.Equals("_listRecord") || Parent.EndsWith(",name")) && Name.EndsWith("_name"))
                TableName = name.ToLower().Substring(0, name.LastIndexOf('_'));
            else if ((Name.IndexOf('_') > 0 && Parent.IndexOf('.') > 0) || ((FieldType.Equals("_multipleSelect") || FieldType.Equals("_document") || FieldType.Equals("_image") || FieldType.Equals("_listRecord")) && Name.IndexOf('_') > -1))
                TableName = name.ToLower().Substring(0, name.LastIndexOf('_'));
            else
                TableName = Name.ToLower();
        }

        /// <summary>
        /// Copies every field into the target, then sets the target's TableName from the copied
        /// name and type.
        /// </summary>
        public void CopyFrom(ColumnSettings target)
        {
            target.Name = Name;
            target.Join = Join;
            target.Label = Label;
            target.List = List;
            target.Scope = Scope;
            target.Parent = Parent;
            target.Kind = Kind;
            target.Id = Id;
            target.Value = Value;
            target.Alias = Alias;
            target.Hint = Hint;
            target.FieldType = FieldType;
            target.Mode = Mode;
            target.Extra = Extra;
            target.Origin = Origin;
            target.IsVisible = IsVisible;
            target.IsRequired = IsRequired;
            target.IsReadOnly = IsReadOnly;
            target.IsDisabled = IsDisabled;
            target.IsSelected = IsSelected;
            target.IsActive = IsActive;
            target.IsHidden = IsHidden;
            target.Reference = Reference;
            // After the copy, both objects hold the same Name, Parent and FieldType. So mixing
            // target and this in the tests below gives the same result as calling ComputeTableName
            // on the target.
            string name = target.Name;
            if ((target.FieldType.Equals("_multipleSelect") || target.FieldType.Equals("_document") || target.FieldType.Equals("_image") || target.FieldType.Equals("_listRecord") || target.Parent.EndsWith(",name")) && target.Name.EndsWith("_name"))
                target.TableName = name.ToLower().Substring(0, name.LastIndexOf('_'));
            else if ((Name.IndexOf('_') > 0 && Parent.IndexOf('.') > 0) || ((FieldType.Equals("_multipleSelect") || FieldType.Equals("_document") || FieldType.Equals("_image") || FieldType.Equals("_listRecord")) && Name.IndexOf('_') > -1))
                target.TableName = name.ToLower().Substring(0, name.LastIndexOf('_'));
            else
                target.TableName = Name.ToLower();
        }
    }
}
