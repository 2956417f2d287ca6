/*
 * Pairs two Column values, Left and Right, as a SqlNode. Both are public fields that the
 * constructor sets, and callers can reassign them later. WriteTo takes a writer and a render
 * context but writes nothing, so rendering this node adds no text to the SQL output.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
namespace SqlCommandTranslation {
    #region 2項演算子クラス

    /// <summary>
    /// 2項演算子を表すクラス
    /// </summary>
    internal sealed class ColumnAlias : SqlNode {
        /// <summary>
        /// 左辺
        /// </summary>
        public Column Left;

        public Column Right;

        internal static byte[] cachedBytes;

        /// <summary>
        /// 2項演算子インスタンスを初期化します。
        /// </summary>
        /// <param name="left">左辺</param>
        /// <param name="right">右辺</param>
        public ColumnAlias(Column left, Column right) {
            this.Left = left;
            this.Right = right;
        }

        #region H Members

        /// <summary>
        /// 文字列表現を出力する。
        /// </summary>
        /// <param name="writer">文字列表現の出力先。</param>
        public void WriteTo(IndentedWriter writer, RenderContext context) {
            // MongoDBモードは未対応
           }
        #endregion H Members
    }
    #endregion 2項演算子クラス
}
