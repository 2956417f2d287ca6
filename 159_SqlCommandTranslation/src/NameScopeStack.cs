/*
 * Keeps a stack of name scopes, each a case-insensitive map from a name to a Column. PushScope
 * opens a scope, Define binds a name in the innermost scope, and Resolve searches from the
 * innermost scope outward, returning null when no scope has the name. With "t" bound to A in an
 * outer scope and "T" bound to B in an inner one, Resolve("t") gives B until PopScope runs, and A
 * after that.
 */
using System;
using System.Collections.Generic;
namespace SqlCommandTranslation {
    /// <summary>
    /// 名前とDbExpressionの関連を扱う環境を表します。
    /// </summary>
    internal sealed class NameScopeStack {

        /// <summary>
        /// このワークスペースに登録されている名前スコープ一覧。
        /// </summary>
        private List<Dictionary<string, Column>> scopes = new List<Dictionary<string, Column>>();


        /// <summary>
        /// ワークスペースに新しい名前スコープを追加します。
        /// </summary>
        internal void PushScope() {
            scopes.Add(new Dictionary<string, Column>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// ワークスペースから名前スコープを削除します。
        /// </summary>
        internal void PopScope() {
            // With no scope pushed, both this and Define throw ArgumentOutOfRangeException.
            scopes.RemoveAt(scopes.Count - 1);
        }

        /// <summary>
        /// 現在の名前スコープに、名前情報を登録します。
        /// </summary>
        /// <param name="name">登録する名前</param>
        /// <param name="table">名前情報に結びつく問合せ式。</param>
        internal void Define(string name, Column table) {
            // A second Define of the same name in one scope replaces the earlier Column.
            scopes[scopes.Count - 1][name] = table;
        }

        /// <summary>
        /// ワークスペースを捜索し、名前情報を解決します。
        /// </summary>
        /// <param name="name">捜索する名前</param>
        /// <returns>捜索した名前情報</returns>
        internal Column Resolve(string name) {
            for (int i = scopes.Count - 1; i >= 0; i--) {
                if (scopes[i].ContainsKey(name)) {
                    return scopes[i][name];
                }
            }
            return null;
        }
    }
}
