/*
 * Concrete parameter type whose constructors fill the base fields. Each DbParameter property
 * forwards to the matching ParameterBase helper. Every public constructor chains to the private
 * name-only constructor for defaults: input direction, current row version, Object type, nullable,
 * and size -1. It then applies its own type, size, source column or value. Constructors given a
 * DbType mark it explicit before any value is set, so SetValue keeps that type.
 */
namespace System.Data.CData.ActiveDirectory
{
	using System;
	using System.Data;
	using System.Data.Common;
	using QueryRewriting;

	public class ActiveDirectoryParameter: ParameterBase, ICloneable
    {
		public ActiveDirectoryParameter()
            : this(null)
		{
		}

		public ActiveDirectoryParameter(string name, DbType dbType) : this(name) {
            this.ColumnDbType = dbType;
            this.TypeExplicitlySet = true;
		}

		public ActiveDirectoryParameter(string name, object value)
            : this(name) {
            this.SetValue(value);
		}

		/// <summary>
		/// The int is boxed and goes through the same SetValue path as any other object value.
		/// </summary>
		public ActiveDirectoryParameter(string name, int value) : this(name) {
            this.SetValue(value);
		}


        /// <summary>
        /// Flagging the type first makes SetValue keep dbType. For example, DbType.String with a
        /// byte array stores the array itself rather than a StreamWrapper.
        /// </summary>
        public ActiveDirectoryParameter(string name, object value, DbType dbType)
            : this(name)
        {
            this.ColumnDbType = dbType;
            this.TypeExplicitlySet = true;
            this.SetValue(value);
        }

        public ActiveDirectoryParameter(string name, DbType dbType, int size)
            : this(name)
        {
            this.ColumnDbType = dbType;
            this.TypeExplicitlySet = true;
            // Stored as declared. A later byte-array value longer than this is cut to this length
            // by SetValue.
            this.SizeValue = size;
        }

        public ActiveDirectoryParameter(string name, DbType dbType, int size, string sourceColumn)
            : this(name)
        {
            this.ColumnDbType = dbType;
            this.TypeExplicitlySet = true;
            this.SizeValue = size;
            this.SourceColumnName = sourceColumn;
        }

        public ActiveDirectoryParameter(string name, DbType dbType, string sourceColumn)
            : this(name)
        {
            this.ColumnDbType = dbType;
            this.TypeExplicitlySet = true;
            this.SourceColumnName = sourceColumn;
        }

        private ActiveDirectoryParameter(string name)
		{
            this.ParamNameText = name;
			this.SourceRowVersion = DataRowVersion.Current;
			this.ParamDirection = ParameterDirection.Input;
			this.ColumnDbType = System.Data.DbType.Object;
			this.ParamValue = null;
			this.SourceColumnName = null;
			this.TypeExplicitlySet = false;
			this.NullableFlag = true;
			this.SizeValue = -1;
		}

		/// <summary>
		/// Throws ArgumentNullException for null or empty names, as HasAtPrefix does.
		/// </summary>
		public static bool IsParam(string name) {
			return ParameterBase.HasAtPrefix(name);
		}

		/// <summary>
		/// Copies the name, value, source column, nullability, row version, direction, type,
		/// explicit-type flag and declared size. The value is shared by reference, so a wrapped
		/// stream is the same object in both parameters.
		/// </summary>
		public virtual ActiveDirectoryParameter Clone() {
			ActiveDirectoryParameter clone = new ActiveDirectoryParameter(this.ParamNameText);
			clone.ParamValue = this.ParamValue;
			clone.SourceColumnName = this.SourceColumnName;
			clone.NullableFlag = this.NullableFlag;
			clone.SourceRowVersion = this.SourceRowVersion;
			clone.ParamDirection = this.ParamDirection;
			clone.ColumnDbType = this.ColumnDbType;
			clone.TypeExplicitlySet = this.TypeExplicitlySet;
			clone.SizeValue = this.SizeValue;

			return(clone);
		}

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// Setting DbType through this property marks the type explicit, which changes how later
		/// Value assignments are typed.
		/// </summary>
		public override DbType DbType
		{
			get { return GetDbType(); }
			set { SetDbType(value); }
		}

		public override ParameterDirection Direction
		{
			get { return GetDirection(); }
			set { SetDirection(value); }
		}

		public override bool IsNullable
		{
			get { return GetIsNullable(); }
			set { SetIsNullable(value); }
		}

		public override string ParameterName
		{
			get { return GetParameterName(); }
			set { SetParameterName(value); }
		}

		public override int Size
		{
			// The getter may measure the current value rather than return what was set; see
			// GetSize.
			get { return GetSize(); }
			set { SetSize(value); }
		}

		public override string SourceColumn
		{
			get { return GetSourceColumn(); }
			set { SetSourceColumn(value); }
		}

		public override bool SourceColumnNullMapping
		{
			get { return GetSourceColumnNullMapping(); }
			set { SetSourceColumnNullMapping(value); }
		}

		public override DataRowVersion SourceVersion
		{
			get { return GetSourceVersion(); }
			set { SetSourceVersion(value); }
		}

		public override object Value
		{
			get { return GetValue(); }
			// Assigning Value runs the full SetValue logic, so the stored value can differ from
			// the one assigned, such as a StreamWrapper in place of a byte array.
			set { SetValue(value); }
		}
	}
}
