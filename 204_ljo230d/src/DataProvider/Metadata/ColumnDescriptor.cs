/*
 * Holds one column's metadata as public fields, either left at their defaults by the parameterless
 * constructor or filled from an AttributeMetadata. CopyTo copies most of those fields onto another
 * descriptor. The metadata constructor reads named keys for the navigation, schema and flag
 * fields, then gathers every attribute name it is given into the Attributes map. Nothing in this
 * type checks the values it stores.
 */
namespace DataProvider.Metadata {
    internal class ColumnDescriptor {
        public string SourceName = "";
        public string DisplayValue = "";
        /// <summary>
        /// Ordinal and Depth start at -1, and the metadata constructor does not assign them.
        /// Descriptors built from AttributeMetadata keep -1 unless CopyTo or outside code sets
        /// them.
        /// </summary>
        public int Ordinal = -1;
        public int Depth = -1;
        public int SourceIndex = -99;
        /// <summary>
        /// SchemaSource only ever holds this default here, because neither constructor nor CopyTo
        /// assigns it.
        /// </summary>
        public string SchemaSource = "SYSTEM";
        public string InternalDataType = "";
        public string PathExpression = null;
        public string EntityTypeName = "";
        public string Prefix = "";
        public string InternalColumnName = "";
        public string NavigationIsCollection = "";
        public string NavigationEntitySet = "";
        public string NavigationReferenceTable = "";
        public string NavigationProperty = "";
        public string Alias = "";
        public string Tag = "";
        public string ParentEntitySet = "";
        public string NamespaceName = "";
        public string SchemaNamespace = "";
        public string SchemaKind = "";
        public string ContainerName = "";
        public string Description = "";
        /// <summary>
        /// Facets, Attributes and ChildColumns stay null until assigned, so readers must check for
        /// null before using them.
        /// </summary>
        public FacetList<AnnotationTerm> Facets = null;
        public bool IsInternalKey = false;
        public bool IsFixedWidth = false;
        public bool IsAbstract = false;
        public bool IsCollection = false;
        public bool IsEnumeration = false;
        public bool IsPrimitive = true;
        public bool IsNavigation = false;
        public bool IsRequired = false;
        public bool IsReserved = false;
        public bool IsPseudoColumn = false;
        public bool IsHidden = false;
        public bool IsVisible = true;
        public bool IsEnabled = true;
        public bool IsSelectable = true;
        public bool IsComputed = false;
        public ColumnMap<string, string> Attributes = null;
        public ColumnMap<string, ColumnDescriptor> ChildColumns = null;
        public ColumnDescriptor() {
        }
        /// <summary>
        /// Copies field by field onto target. Facets is assigned by reference, so both descriptors
        /// then share one list. SchemaSource, Prefix, ContainerName, IsReserved, IsHidden,
        /// IsComputed, Attributes and ChildColumns are not assigned, so target keeps its own values
        /// for those. A new field is copied only if it is added here explicitly.
        /// </summary>
        public void CopyTo(ColumnDescriptor target) {
            target.SourceName = SourceName;
            target.DisplayValue = DisplayValue;
            target.Depth = Depth;
            target.Ordinal = Ordinal;
            target.EntityTypeName = EntityTypeName;
            target.SourceIndex = SourceIndex;
            target.InternalDataType = InternalDataType;
            target.PathExpression = PathExpression;
            target.InternalColumnName = InternalColumnName;
            target.NavigationEntitySet = this.NavigationEntitySet;
            target.NavigationReferenceTable = NavigationReferenceTable;
            target.NavigationIsCollection = NavigationIsCollection;
            target.Alias = this.Alias;
            target.Tag = this.Tag;
            target.ParentEntitySet = ParentEntitySet;
            target.NamespaceName = this.NamespaceName;
            target.SchemaNamespace = SchemaNamespace;
            target.SchemaKind = this.SchemaKind;
            target.Description = Description;
            target.IsEnumeration = IsEnumeration;
            target.Facets = Facets;
            target.IsAbstract = IsAbstract;
            target.IsPrimitive = this.IsPrimitive;
            target.IsInternalKey = this.IsInternalKey;
            target.IsFixedWidth = IsFixedWidth;
            target.IsNavigation = IsNavigation;
            target.IsCollection = IsCollection;
            target.IsRequired = IsRequired;
            target.IsPseudoColumn = IsPseudoColumn;
            target.IsSelectable = IsSelectable;
            target.IsEnabled = IsEnabled;
            target.IsVisible = IsVisible;
            target.NavigationProperty = NavigationProperty;
        }
        /// <summary>
        /// Fills the descriptor from metadata. Ordinal, Depth, Prefix, Alias, Tag, Description,
        /// Facets, SchemaSource, IsReserved, IsHidden, IsVisible, IsEnabled, IsSelectable and
        /// ChildColumns keep their defaults.
        /// </summary>
        public ColumnDescriptor(AttributeMetadata metadata) {
            SourceName = metadata.S();
            DisplayValue = string.Concat(metadata.V());
            EntityTypeName = metadata.pX("other:entityname");
            SourceIndex = metadata.h();
            InternalDataType = metadata.pX("other:internaldatatype");
            PathExpression = metadata.Ny();
            InternalColumnName = metadata.pX("other:internalcolumnname");
            this.NavigationEntitySet = metadata.pX("other:navigationentityset");
            NavigationReferenceTable = metadata.pX("other:navgationreftable");
            NavigationIsCollection = metadata.pX("other:naviscollection");
            ParentEntitySet = metadata.pX("other:parententityset");
            this.NamespaceName = metadata.Nq();
            SchemaNamespace = metadata.pX("other:schemanamespace");
            this.SchemaKind = metadata.y();
            ContainerName = metadata.l();
            IsEnumeration = StringUtil.My(metadata.pX("other:isenumeration"), false);
            IsAbstract = metadata.NN();
            this.IsPrimitive = metadata.z();
            this.IsInternalKey = StringUtil.My(metadata.pX("other:internalkey"), false);
            IsFixedWidth = metadata.Nr();
            IsNavigation = StringUtil.My(metadata.pX("other:isnavigation"), false);
            IsCollection = StringUtil.My(metadata.pX("other:iscollection"), false);
            // The required and ispseudocolumn keys carry no other: prefix, unlike the other keys
            // read here.
            IsRequired = StringUtil.My(metadata.pX("required"), false);
            IsPseudoColumn = StringUtil.My(metadata.pX("ispseudocolumn"), false);
            NavigationProperty = metadata.pX("other:navproperty");
            IsComputed = StringUtil.My(metadata.pX("other:isComputed"), false);
            // Attributes is created only when the first name arrives, so it stays null when
            // metadata.Ie() returns no names. Each name's value comes from metadata.pX, as for the
            // fields above.
            string[] attributeNames = metadata.Ie();
            foreach (string attributeName in attributeNames) {
                if (Attributes == null) {
                    Attributes = new ColumnMap<string, string>();
                }
                Attributes.E(attributeName, metadata.pX(attributeName));
            }
        }
    }
}
