/*
 * Gives each column reference a short alias that is unique within its table. RewriteColumn builds
 * a key from the resolved table and column name and reuses any alias already stored under that
 * key. Otherwise MakeUniqueAlias may strip vowels and truncate the name, then uses FindFreeAlias
 * to add a numeric suffix until HasConflict finds no clash with aliases stored under the same
 * table prefix. Wrapped subqueries are cloned and visited recursively.
 */
using System;

namespace Archiving {
  internal class ColumnAliasResolver : ExpressionRewriter2 {
  private bool removeVowels;

  private int maxLength;

  private KeyedStore<string,string> aliases;

  public ColumnAliasResolver() {
aliases = new KeyedStore<string, string>();
}

  public void SetMaxLength(int length) {
maxLength = length;
}

  public void SetRemoveVowels(bool remove) {
removeVowels = remove;
}

  protected override Clause RewriteColumn(Clause column) {
Clause result;
if (column is ColumnExpression) {
ObjectName table = column.GetTable();
ObjectName resolved = scope.ResolveTable(table == null ? null : table.GetName());
string name = column.GetName();
// The key is the qualified table name followed by the column in brackets, such as T[Name].
// HasConflict matches aliases by this bracketed table prefix.
string key = StringUtil.NormalizeKey(resolved.GetQualifiedName() + "[" + name + "]");
string alias;
if (aliases.ContainsKey(key)) {
alias = aliases.Get(key);
} else {
alias = MakeUniqueAlias(aliases, resolved, name, maxLength, removeVowels);
aliases.Put(key, alias);
}
if (scope.GetColumns().IndexOf(column) > -1) {
result = new ColumnExpression(column.GetTable(), alias, column.GetAlias(), column.GetExpression());
} else {
result = new ColumnExpression(column.GetTable(), alias, column.GetExpression());
}
} else if (column is ColumnWrapper) {
QueryBlock query = (QueryBlock)((ColumnInfoSource)column.GetSource()).GetQuery().Clone();
if (this.Visit(new SqlStatement(query))) {
result = new ColumnWrapper(column.GetAlias(), new ColumnInfoSource(query));
} else {
result = column;
}
} else {
result = base.RewriteColumn(column);
}

return result;
}

  public static string MakeUniqueAlias(KeyedStore<string,string> aliases, ObjectName table, string name, int maxLength, bool removeVowels) {
string alias = name;
if (removeVowels) {
foreach (string vowel in Vowels) {
alias = alias.Replace(vowel, "");
}
}
if (maxLength != -1) {
// One character is reserved for a suffix, so maxLength 8 truncates to 7 characters. A maxLength of
// -1 skips both truncation and conflict handling.
maxLength = maxLength - 1;
if (maxLength > 0 && alias.Length > maxLength) {
alias = StringHelper.Substring(alias, 0, maxLength);
}
if (HasConflict(aliases, table, alias)) {
alias = FindFreeAlias(aliases, table, alias, maxLength);
if (alias == null) {
throw ErrorFactory3.Create(ErrorCode.AmbiguousName, "Cannot resolve the conflicted column [{0}]", new object[] { name });
}
}
}
return alias;
}

  private static bool HasConflict(KeyedStore<string,string> aliases, ObjectName table, string alias) {
if (aliases != null) {
string prefix = StringUtil.NormalizeKey(table.GetQualifiedName() + "[");
ParamEnumerator keys = aliases.GetKeys();
while (keys.HasMoreElements()) {
string key = (string)keys.NextElement();
if (StringUtil.ContainsItem(alias, aliases.Get(key)) && key.Length > prefix.Length) {
string start = StringHelper.Substring(key, 0, prefix.Length);
if (StringUtil.ContainsItem(prefix, start)) {
return true;
}
}
}
}
return false;
}

  private static string FindFreeAlias(KeyedStore<string,string> aliases, ObjectName table, string alias, int maxLength) {
if (StringUtil.IsBlank(alias)) {
return null;
}
string stem = StringHelper.Substring(alias, 0, alias.Length - 1);
// Drops the last character and tries stem0, stem1 and so on. For alias ABCDEFG with maxLength 7,
// the stem is ABCDEF and room is 1, so suffixes 0 to 9 are tried before recursing with a shorter
// stem.
int room = maxLength > 0 ? maxLength - stem.Length : int.MaxValue;
for (int suffix = 0; ; suffix++) {
if (string.Concat(suffix).Length > room) {
return FindFreeAlias(aliases, table, stem, maxLength);
}
if (!HasConflict(aliases, table, string.Concat(stem, suffix))) {
return string.Concat(stem, suffix);
}
}
}

  private static readonly string[] Vowels = {"a","e","i","o","u","y","A","E","I","O","U","Y"};
  }
}
