/*
 * Holds the description of one property or column as public fields: names, type text, size values,
 * navigation details and many boolean flags. The ColumnInfo constructor fills most of these fields
 * from a column. It reads text and flag settings through column.WY with string keys, most of which
 * carry an other: prefix, and gathers every attribute name from column.JV() into extraAttributes.
 * CopyTo then carries a chosen set of fields over to another instance.
 */
using Compression;

namespace Compression
{
    internal class EdmPropertyInfo
    {
        public string name = "";

        public string typeText = "";

        /// <summary>
        /// The ColumnInfo constructor does not set maxLength or precision, so they keep -1 unless
        /// assigned directly or copied in.
        /// </summary>
        public int maxLength = -1;

        public int precision = -1;

        /// <summary>
        /// The column constructor replaces this default with column.P().
        /// </summary>
        public int scale = -99;

        public string schemaSystem = "SYSTEM";

        public string internalDataType = "";

        /// <summary>
        /// Unlike the other text fields this starts as null; the column constructor takes it from
        /// column.tn().
        /// </summary>
        public string defaultValue = null;

        public string entityName = "";

        public string sortOrder = "";

        public string internalColumnName = "";

        public string isCollectionText = "";

        public string navigationEntitySet = "";

        public string navigationRefTable = "";

        public string navigationProperty = "";

        public string navigationTarget = "";

        public string baseName = "";

        public string parentEntitySet = "";

        public string schemaNamespace = "";

        public string schemaNamespaceText = "";

        public string keyText = "";

        public string additionalText = "";

        public string outputText = "";

        /// <summary>
        /// CopyTo assigns this reference as is, so source and target then share one list instance.
        /// </summary>
        public EntryList<ValueTermBuilder> subProperties = null;

        public bool isInternalKey = false;

        public bool isTopLevel = false;

        public bool hasSubItems = false;

        public bool isCollection = false;

        public bool isEnumeration = false;

        /// <summary>
        /// Starts true and is replaced by column.tW() in the column constructor.
        /// </summary>
        public bool isNullable = true;

        public bool isNavigation = false;

        public bool isRequired = false;

        public bool flagO = false;

        public bool isPseudoColumn = false;

        public bool flagM = false;

        /// <summary>
        /// isSelectable, isVisible and isEditable start true and are never read from a column;
        /// CopyTo carries them over.
        /// </summary>
        public bool isSelectable = true;

        public bool isVisible = true;

        public bool isEditable = true;

        public bool isComputed = false;

        /// <summary>
        /// Stays null until the column reports at least one attribute name; each name is then
        /// stored with the value column.WY returns for it.
        /// </summary>
        public LookupTable<string, string> extraAttributes = null;

        public LookupTable<string, EdmPropertyInfo> childProperties = null;

        public EdmPropertyInfo()
        {
        }

        /// <summary>
        /// Some fields come from dedicated accessors on column (name, type, scale, default,
        /// namespace, key text, additional text, sub-item, nullable and top-level flags). Most
        /// other text and flag fields are read through column.WY with a key, and flag strings go
        /// through StringUtil.HL with false as the second argument.
        /// </summary>
        public EdmPropertyInfo(ColumnInfo column)
        {
            name = column.v();
            // string.Concat(object) turns the value of column.B() into text and yields an empty
            // string when that value is null.
            typeText = string.Concat((object)column.B());
            entityName = column.WY("other:entityname");
            scale = column.P();
            internalDataType = column.WY("other:internaldatatype");
            defaultValue = column.tn();
            internalColumnName = column.WY("other:internalcolumnname");
            navigationEntitySet = column.WY("other:navigationentityset");
            navigationRefTable = column.WY("other:navgationreftable");
            isCollectionText = column.WY("other:naviscollection");
            parentEntitySet = column.WY("other:parententityset");
            schemaNamespace = column.te();
            schemaNamespaceText = column.WY("other:schemanamespace");
            keyText = column.h();
            additionalText = column.G();
            isEnumeration = StringUtil.HL(column.WY("other:isenumeration"), false);
            hasSubItems = column.tm();
            isNullable = column.tW();
            isInternalKey = StringUtil.HL(column.WY("other:internalkey"), false);
            isTopLevel = column.tt();
            isNavigation = StringUtil.HL(column.WY("other:isnavigation"), false);
            isCollection = StringUtil.HL(column.WY("other:iscollection"), false);
            // The required and ispseudocolumn keys are read without the other: prefix that the
            // other keys carry.
            isRequired = StringUtil.HL(column.WY("required"), false);
            isPseudoColumn = StringUtil.HL(column.WY("ispseudocolumn"), false);
            navigationProperty = column.WY("other:navproperty");
            isComputed = StringUtil.HL(column.WY("other:isComputed"), false);
            string[] attributeNames = column.JV();
            foreach (string attributeName in attributeNames)
            {
                // The table is created lazily, so an empty attribute list leaves extraAttributes
                // null.
                if (extraAttributes == null)
                {
                    extraAttributes = new LookupTable<string, string>();
                }
                extraAttributes.T(attributeName, column.WY(attributeName));
            }
        }

        /// <summary>
        /// Assigns the listed fields from this instance onto target. Anything not assigned here,
        /// such as extraAttributes, childProperties or isComputed, keeps the value target already
        /// had. Reference fields like subProperties end up shared between the two objects.
        /// </summary>
        public void CopyTo(EdmPropertyInfo target)
        {
            target.name = name;
            target.typeText = typeText;
            target.precision = precision;
            target.maxLength = maxLength;
            target.entityName = entityName;
            target.scale = scale;
            target.internalDataType = internalDataType;
            target.defaultValue = defaultValue;
            target.internalColumnName = internalColumnName;
            target.navigationEntitySet = navigationEntitySet;
            target.navigationRefTable = navigationRefTable;
            target.isCollectionText = isCollectionText;
            target.navigationTarget = navigationTarget;
            target.baseName = baseName;
            target.parentEntitySet = parentEntitySet;
            target.schemaNamespace = schemaNamespace;
            target.schemaNamespaceText = schemaNamespaceText;
            target.keyText = keyText;
            target.outputText = outputText;
            target.isEnumeration = isEnumeration;
            target.subProperties = subProperties;
            target.hasSubItems = hasSubItems;
            target.isNullable = isNullable;
            target.isInternalKey = isInternalKey;
            target.isTopLevel = isTopLevel;
            target.isNavigation = isNavigation;
            target.isCollection = isCollection;
            target.isRequired = isRequired;
            target.isPseudoColumn = isPseudoColumn;
            target.isEditable = isEditable;
            target.isVisible = isVisible;
            target.isSelectable = isSelectable;
            target.navigationProperty = navigationProperty;
        }
    }
}
