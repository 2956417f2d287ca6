using System;
using System.Data;
using System.Data.Common;
using mivavik170B;

namespace System.Data.CData.MongoDB
{
	/// <summary>
	/// Represents a parameter to a <see cref="MongoDBCommand"/>, and optionally, its mapping to <see cref="DataSet"/> columns.
	/// </summary>
	public class MongoDBParameter : Lq, ICloneable {

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class.
		/// </summary>
		public MongoDBParameter() : base() { ResetDbType(); }
		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and data type.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">One of the <see cref="DbType"/> values.</param>
		public MongoDBParameter(string name, DbType dbType) : this() { ParameterName = name; DbType = dbType; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and a value.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="value">An <see cref="Object"/> that is the value of the <see cref="MongoDBParameter"/>.</param>
		/// <remarks>
		/// When you specify an <see cref="DbType.Object"/> when using an <see cref="Object"/> value,
		/// the type is inferred from the runtime type of the passed in value.</remarks>
		public MongoDBParameter(string name, object value) : this() { ParameterName = name; this.Value = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, the value and the <see cref="DbType"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="value">An <see cref="Object"/> that is the value of the <see cref="MongoDBParameter"/>.</param>
		/// <param name="dbType">One of the <see cref="DbType"/> values.</param>
		/// <remarks>
		/// When you specify an <see cref="DbType.Object"/> when using an <see cref="Object"/> value,
		/// the type is inferred from the runtime type of the passed in value.</remarks>
		public MongoDBParameter(string name, object value, DbType dbType) : this() { ParameterName = name; DbType = dbType; if (dbType == DbType.Binary) Size = (value == null) ? 0 : ((byte[])value).Length; this.Value = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, the <see cref="DbType"/>, and the size.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">One of the <see cref="DbType"/> values.</param>
		/// <param name="size">The length of the parameter.</param>
		public MongoDBParameter(string name, DbType dbType, int size) : this(name, dbType) { Size = size; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, the type of the parameter, the size of the parameter, and the source column name.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">One of the <see cref="DbType"/> values.</param>
		/// <param name="size">The length of the parameter.</param>
		/// <param name="sourceColumn">The name of the source column.</param>
		public MongoDBParameter(string name, DbType dbType, int size, string sourceColumn) : this(name, dbType) { Size = size; SourceColumn = sourceColumn; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, the type of the parameter and the source column.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">One of the <see cref="DbType"/> values.</param>
		/// <param name="sourceColumn">The name of the source column.</param>
		public MongoDBParameter(string name, DbType dbType, string sourceColumn) : this(name, dbType) { SourceColumn = sourceColumn; }

	    /// <summary>
	    /// Static check on a name alone; needs no parameter instance.
	    /// </summary>
	    public static bool IsParam(string name) {
		    bool ret=mivavik170B.Lq.Or(name);
		    return ret;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the <see cref="DbType"/> of the parameter.
		/// </summary>
		/// <value>One of the <see cref="DbType"/> values.</value>
		public override System.Data.DbType DbType { get { return h(); } set { O(value); } }

		/// <summary>
		/// Gets or sets a value indicating whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
		/// </summary>
		/// <value>One of the <see cref="ParameterDirection"/> values.</value>
		public override ParameterDirection Direction { get { return J(); } set { A(value); } }

		/// <summary>
		/// Gets or sets a value indicating whether the parameter accepts <see langword="null"/> values.
		/// </summary>
		/// <value><see langword="true"/> if <see langword="null"/> values are accepted; otherwise <see langword="false"/>.</value>
		public override bool IsNullable { get { return u(); } set { i(value); } }

		/// <summary>
		/// Gets or sets the name of the <see cref="MongoDBParameter"/>.
		/// </summary>
		/// <value>The name of the <see cref="MongoDBParameter"/>.</value>
		public override string ParameterName { get { return R(); } set { q(value); } }

		/// <summary>
		/// Gets or sets the maximum size, in bytes, of the data within the column.
		/// </summary>
		/// <value>The maximum size of the data within the column.</value>
		public override int Size { get { return q(); } set { D(value); } }

		/// <summary>
		/// Gets or sets the name of the source column mapped to the <see cref="DataSet"/> and used for loading or returning the <see cref="Value"/>.
		/// </summary>
		/// <value>The name of the source column mapped to the <see cref="DataSet"/>.</value>
		public override string SourceColumn { get { return s(); } set { v(value); } }

		/// <summary>
		/// Sets or gets a value which indicates whether the source column is nullable. This allows <see cref="DbCommandBuilder"/> to correctly generate Update statements for nullable columns.
		/// </summary>
		/// <value><see langword="true"/> if the source column is nullable; <see langword="false"/> if it is not.</value>
		public override bool SourceColumnNullMapping { get { return w(); } set { T(value); } }

		/// <summary>
		/// Gets or sets the <see cref="DataRowVersion"/> to use when you load <see cref="Value"/>.
		/// </summary>
		/// <value>One of the <see cref="DataRowVersion"/> values.</value>
		public override DataRowVersion SourceVersion { get { return D(); } set { C(value); } }

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		/// <value>An <see cref="Object"/> that is the value of the parameter.</value>
		public override object Value { get { return F(); } set { OO(value); } }

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clones this object.
		/// </summary>
		/// <returns>An object that is a clone of this object.</returns>
		public virtual MongoDBParameter Clone() {
		  // Copies the name and value through the constructor, then the type and direction, followed by
		  // size, source column, nullability and source version.
		  MongoDBParameter ret = new MongoDBParameter(this.ParameterName,this.Value);
		  // Sets the type after the value, so a value given to the constructor cannot override the
		  // type copied from this parameter.
		  ret.u(this.DbType, ajr);
		  ret.Direction = this.Direction;
		  // Size may fall back to the value's length when none was set, so it is copied only where it
		  // differs from the clone's; an inferred size must not become a fixed one.
		  if (ret.Size != this.Size) {
		    ret.Size = this.Size;
		  }
		  ret.SourceColumn = this.SourceColumn;
		  ret.IsNullable = this.IsNullable;
		  ret.SourceColumnNullMapping = this.SourceColumnNullMapping;
		  ret.SourceVersion = this.SourceVersion;
		  return ret;
		}
		object ICloneable.Clone() {
		  return Clone();
		}

		#endregion
	}
}
