/*
 * Represents a LIMIT clause as a count node plus a with-ties flag, built either from an existing
 * SqlNode or from an int. WriteTo appends " LIMIT " and then the count node's own rendering; the
 * leading space lets the clause follow the previous one on the same line. A set with-ties flag is
 * not rendered and raises NotSupportedException instead.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
namespace SqlCommandTranslation {
    #region LIMIT句

    /// <summary>
    /// limit句を表すクラス
    /// </summary>
    internal sealed class LimitClause : SqlNode {
        /// <summary>
        /// Count値
        /// </summary>
        private SqlNode count;
        /// <summary>
        /// With Ties句。
        /// </summary>
        private bool withTies;

        /// <summary>
        /// With Ties句。
        /// </summary>
        internal bool WithTies() {
            bool result;
            result = this.withTies;
            return result;
        }

        /// <summary>
        /// count値
        /// </summary>
        internal SqlNode Inner() {
            SqlNode result;
            result = this.count;
            return result;
        }

        #region テーブルリストの初期化

        /// <summary>
        /// count値を保持する式、With Ties句の有無からLIMIT句を作成します。
        /// </summary>
        /// <param name="count">Count値</param>
        /// <param name="withTies">With Ties句の有無</param>
        internal LimitClause(SqlNode count, bool withTies) {
            this.count = count;
            this.withTies = withTies;
        }

        /// <summary>
        /// int値、With Ties句の有無からLIMIT句を作成します。
        /// </summary>
        /// <param name="count">int値</param>
        /// <param name="withTies">With Ties句の有無</param>
        internal LimitClause(int count, bool withTies) {
            Expression c = new Expression();
            // The int is formatted with the invariant culture, so 1000 reaches d as "1000" with no
            // group separators, whatever the current culture is.
            c.d(count.ToString(CultureInfo.InvariantCulture));
            this.count = c;
            this.withTies = withTies;
        }
        #endregion テーブルリストの初期化

        #region H Members
        public void WriteTo(IndentedWriter writer, RenderContext context) {
            writer.Write(" LIMIT ");
            Inner().WriteTo(writer, context);
            if (this.WithTies()) {
                // This check runs after " LIMIT " and the count are already written, so the writer
                // holds that partial text when the exception is thrown.
                throw new NotSupportedException("WITH TIES");
            }
        }
        #endregion H Members
    }
    #endregion LIMIT句
}
