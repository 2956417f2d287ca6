using System;

namespace DataProvider
{
   /// <summary>
   /// This class represents elements of Queries that must be represented by a static or dynamic value (such as a column name in a
   /// select expression, or a string or date value in a where clause.)
   /// </summary>
   public sealed class ValueExpression : Expression
   {
      #region Constructors

      /// <summary>
      /// Create an unnamed expression holding a literal value.
      /// </summary>
      /// <param name="kind">Kind of the value.</param>
      /// <param name="text">Value of this expression.</param>
      public ValueExpression(LiteralKind kind, string text) : this(null, new SqlValue(kind, text)) { }

      /// <summary>
      /// A name-only expression has no value, so Evaluate returns NULL and IsResolved is false
      /// until SetValue is called.
      /// </summary>
      public ValueExpression(string name) : this(name, null) { }

      public ValueExpression(SqlValue value) : this(null, value) { }

      /// <summary>
      /// Create a column expression referencing name.
      /// </summary>
      /// <param name="name">Name of column to reference.</param>
      /// <param name="value">Value of the column.</param>
      public ValueExpression(string name, SqlValue value) : this(name, false, value) { }

      /// <summary>
      /// Create a column expression with given name and record flag.
      /// </summary>
      /// <param name="name">Name of column to reference.</param>
      /// <param name="fromRecord">Does this column come from a record.</param>
      /// <param name="value">Value of the column.</param>
      public ValueExpression(string name, bool fromRecord, SqlValue value) : this(name, fromRecord, value, null) { }

      /// <summary>
      /// The name, record flag and table id are fixed here; only the value can change later.
      /// </summary>
      public ValueExpression(string name, bool fromRecord, SqlValue value, string tableId) {
         this.value = value;
         this.name = name;
         this.fromRecord = fromRecord;
         this.tableId = tableId;
      }

      #endregion

      #region Fields

      /// <summary>
      /// Value to hold.
      /// </summary>
      private SqlValue value;

      /// <summary>
      /// Name of column.
      /// </summary>
      private readonly string name;

      /// <summary>
      /// Does this column come from a record?
      /// </summary>
      private readonly bool fromRecord;

      /// <summary>
      /// Convenient Null representation.
      /// </summary>
      private static readonly ValueExpression nullExpression = new ValueExpression(SqlValue.GetNullValue());

      /// <summary>
      /// Convenient True representation.
      /// </summary>
      private static readonly ValueExpression trueExpression = new ValueExpression(SqlValue.GetTrueValue());

      /// <summary>
      /// Convenient False representation.
      /// </summary>
      private static readonly ValueExpression falseExpression = new ValueExpression(SqlValue.GetFalseValue());

      /// <summary>
      /// The table id.
      /// </summary>
      private readonly string tableId;

      #endregion

      #region Instance Methods

      /// <summary>
      /// Get the record flag.
      /// </summary>
      /// <returns>This columns record flag.</returns>
      public bool IsQualified() {
         bool result = fromRecord;
         return result;
      }

      /// <summary>
      /// A missing value evaluates to the shared NULL instance, never to null.
      /// </summary>
      public override SqlValue Evaluate() {
         SqlValue result;
         bool hasValue = !(value == null);

         if (!hasValue) {
            result = SqlValue.GetNullValue();
         } else {
            result = value;
         }

         return result;
      }

      public override bool IsResolved() {
         bool result = !(value == null);
         return result;
      }

      public bool HasName() {
         // Both a null name and an empty name count as unnamed.
         bool result = name != null && !name.Equals("");
         return result;
      }

      /// <summary>
      /// Get the name of this column.
      /// </summary>
      /// <returns>Column name.</returns>
      public string GetName() {
         string result = name;
         return result;
      }

      /// <summary>
      /// Gets the native value of this instance.
      /// </summary>
      /// <returns>The native value of this column, or null.</returns>
      public object GetRawValueObject() {
         // Null is returned both when there is no SqlValue and when it holds NULL.
         object result;
         bool noValue = value == null;

         if (!noValue) {
            noValue = !value.IsNullValue();

            if (!noValue) {
               result = null;
            } else {
               result = value.GetRawValue();
            }
         } else {
            result = null;
         }

         return result;
      }

      /// <summary>
      /// Gets the string value of this instance.
      /// </summary>
      /// <returns>The str value of this column.</returns>
      public string GetStringValue() {
         string result;
         bool noValue = value == null;

         if (!noValue) {
            result = value.FormatOrDefault(null);
         } else {
            result = null;
         }

         return result;
      }

      /// <summary>
      /// Get the type of this columns value
      /// </summary>
      public int GetTypeCode() {
         int result;
         bool noValue = value == null;

         if (!noValue) {
            result = value.GetTypeCode();
         } else {
            // -99 marks an unresolved expression and matches no type code in SqlValue.
            result = -99;
         }

         return result;
      }

      /// <summary>
      /// Returns this column's name, without its first character, in the format of the given options.
      /// </summary>
      /// <param name="format">How to format the result.</param>
      /// <returns>The string.</returns>
      public string QuoteName(NameCaseOptions format) {
         string pattern = StringUtil.tQ(format.B(), "@{0}");
         string suffix = "";
         string result;

         bool empty = name == null || !(name.Length > 0);

         if (!empty) {
            // The first character of the name is dropped, so "#abc" gives "abc". An empty or null
            // name gives "".
            suffix = StringSlicer.j(name, 1);
         }

         string template = pattern;
         string[] args = new string[1];
         args[0] = suffix;
         result = StringUtil.rb(template, args);
         return result;
      }

      /// <summary>
      /// Sets the value of this column expression.
      /// </summary>
      /// <param name="newValue">New native value.</param>
      public void SetValue(SqlValue newValue) {
         value = newValue;
      }

      /// <summary>
      /// Duplicate this instance using a deep copy.
      /// </summary>
      /// <returns>A deep copy of this instance.</returns>
      public override object Clone() {
         // The name, record flag and table id pass to the new node; CopyFrom copies the value.
         ValueExpression copy = new ValueExpression(name, fromRecord, null, tableId);
         copy.CopyFrom(this);
         object result = copy;
         return result;
      }

      /// <summary>
      /// Get a copy of this column expression with a new name.
      /// </summary>
      /// <param name="newName">New name to use.</param>
      /// <returns>Copy of this with the new name.</returns>
      public ValueExpression WithName(string newName) {
         // Unlike Clone, the record flag and table id are not carried over.
         ValueExpression copy = new ValueExpression(newName, null);
         copy.CopyFrom(this);
         ValueExpression result = copy;
         return result;
      }

      /// <summary>
      /// Internal copy method. Copies the value of other into this instance.
      /// </summary>
      /// <param name="other">The instance to make this instances values match</param>
      protected override void CopyFrom(Expression other) {
         ValueExpression source = (ValueExpression)other;
         // The SqlValue is cloned, so SetValue on the copy does not affect the original.
         value = source.value == null ? null : (SqlValue)source.value.Clone2();
      }

      /// <summary>
      /// Return NULL wrapped by a column expression
      /// </summary>
      /// <returns>Column expression of NULL</returns>
      public static ValueExpression GetNullExpression() {
         // The shared expressions hold the shared SqlValues, so callers should not call SetValue
         // on them.
         ValueExpression result = nullExpression;
         return result;
      }

      public static ValueExpression GetTrueExpression() {
         ValueExpression result = trueExpression;
         return result;
      }

      public static ValueExpression GetFalseExpression() {
         ValueExpression result = falseExpression;
         return result;
      }
            #endregion
   }
}
