/*
 * Adapts the base filter builder to SharePoint queries. ApplyDefaults adjusts flags from the
 * column info given to SetColumnInfo before the base defaults run, so SetColumnInfo must be called
 * first. The overrides report lookup expressions as unsupported and turn lookup columns with a
 * navigation property into a navigation path. They also leave out columns whose select check fails
 * and return "" for two select-star function kinds. A comparison over several right-hand values
 * becomes eq terms joined by or, or ne terms joined by and for NOT, and Edm.Boolean literals are
 * written as 1 or 0.
 */
using System;
using System.Security.Cryptography;
namespace SharePointConnector {
#pragma warning disable 1591
    // The Sharepoint expression implementation.
    internal class SharePointQueryBuilder : FilterBuilderBase {
        private BatchRequest columnInfo;

        public SharePointQueryBuilder() {
          this.dol = true;
        }
        public override void ApplyDefaults(QueryDescriptor query) {

          // List tables and the Lists table set dok to false and Y to "ExpandAll"; other:islist is
          // the key ListTablesSchema binds. Files clears both dok and doh. Both steps run before
          // base.ApplyDefaults.
          if(ODataHelper.Kq(columnInfo.jm("other:islist"), false) || ODataHelper.Ko("Lists", columnInfo.B())) {
            dok = false;
            Y = "ExpandAll";
          }

          if(ODataHelper.Ko(columnInfo.B(),"Files")){
            dok = false;
            doh = false;
          }
          base.ApplyDefaults(query);
        }

        public void SetColumnInfo(BatchRequest info) {
          columnInfo = info;
        }

        /// <summary>
        /// Any exception from the ServerRelativeUrl lookup gives false.
        /// </summary>
        public bool HasServerRelativeUrl() {
          try {
            return !ODataHelper.hY(dnv.t("ServerRelativeUrl"));
          }
          catch(System.Exception) {
            return false;
          }
        }

        protected internal override FilterBuilderBase.FilterResult ResolveOperand(TextBuffer left, TextBuffer right, ExpressionNode node, bool flag, MessageTable<string, string> aliases, string prefix) {
          if(node is LookupExpression) {
            S(ResultCode.NotSupported, node);
            return FilterBuilderBase.FilterResult.Unsupported;
          }
          else {
            return base.ResolveOperand(left, right, node, flag, aliases, prefix);
          }
        }

        protected internal override string BuildNavigationPath(FilterOperand left, string op, FilterOperand right, string type) {
          // Only columns carrying both other:lookupType and other:navproperty get the form
          // "navproperty/internalcolumnname op value". For example, "Author", "Title", "eq" and
          // "x" give "Author/Title eq x".
          if ((ODataHelper.hY(left.sq().jm("other:lookupType")) == false) && (ODataHelper.hY(left.sq().jm("other:navproperty")) == false)) {
          return left.sq().jm("other:navproperty") + "/" + left.sq().jm("other:internalcolumnname") + " " + op + " " + right.r;
          }
          return base.BuildNavigationPath(left, op, right, type);
        }

        protected internal override void ApplySelect(ColumnDefinition column, string alias, TextBuffer output, ColumnList<string> columns) {
          // Columns whose other:supportsselect check fails are left out of the select list.
          if(ODataHelper.Kq(column.jm("other:supportsselect"), true)) {
            base.ApplySelect(column, alias, output, columns);
          }
        }

        protected internal override string FormatFunctionCall(string expression, string function) {
          if(OperatorKind.M(function) == OperatorKind.ComparisonOperator.SELECTSTARGREATEREQUAL8K || OperatorKind.M(function) == OperatorKind.ComparisonOperator.SELECTSTARBYTEARRAY) {
            return "";
          }
          else {
            return base.FormatFunctionCall(expression, function);
          }
        }


        /// <summary>
        /// Literal and parameter left operands are formatted first. Then each right value becomes
        /// one term, joined with " or " for eq or " and " for NOT's ne. For example, values 1 and 2
        /// on Status give "(Status eq 1 or Status eq 2)". The parenthesised text is returned only
        /// when builder.y() is positive and at most dnz, or dnz is -1; otherwise the result is "".
        /// </summary>
        protected internal override string BuildFilter(FilterOperand left, FilterOperand right, string dataType, string typeSuffix, string leftFormat, string rightFormat, ComparisonNode node) {
            TextBuffer builder = new TextBuffer();
            if (left.Q == Capabilities.ColumnKind.Literal || left.Q == Capabilities.ColumnKind.StringLiteral || left.Q == Capabilities.ColumnKind.NumericLiteral || left.Q == Capabilities.ColumnKind.DateLiteral || left.Q == Capabilities.ColumnKind.Parameter) {
              left.r = FormatLiteralValue(left, dataType, typeSuffix, leftFormat);
            }
            foreach(string value in right.H) {
              // The type suffix is applied to right values only when the right operand is a plain
              // Literal.
              string literal = FormatLiteralValue(value, dataType, right.Q == Capabilities.ColumnKind.Literal ? typeSuffix : "", rightFormat);
                if (node.M() == ComparisonOperator.NOT) {
                builder.vc(builder.y() > 0 ? " and " : "").vc(left.r).vc(" ne ").vc(literal);
                }
                else {
                builder.vc(builder.y() > 0 ? " or " : "").vc(left.r).vc(" eq ").vc(literal);
                }
            }
            return builder.y() > 0 && (builder.y() <= dnz || dnz == -1) ? "(" + builder + ")" : "";
        }

        protected internal override string FormatLiteralValue(string value, string dataType, string typeSuffix, string format) {
          // Edm.Boolean literals are written as "1" or "0" instead of going through the base
          // formatting.
          if (ODataHelper.Ko(dataType, "Edm.Boolean")) {
            return ODataHelper.Kq(value, false) ? "1" : "0";
          }
          else {
          return base.FormatLiteralValue(value, dataType, typeSuffix, format);
          }
        }
    }
}
