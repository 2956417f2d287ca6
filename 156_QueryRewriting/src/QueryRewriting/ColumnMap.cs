/*
 * Builds the column positions and names used as keys for a reader. Load maps each key name the
 * reader reports to an ordinal; when the reader reports none, it takes every non-null column that
 * IsSupported accepts. SetIndexes then fills the matching names.
 */
namespace QueryRewriting {
	internal class ColumnMap
{
public int[] columnIndexes;

public string[] columnNames;

public readonly ColumnInfo2[] columns;

/// <summary>
/// Each name at position i comes from columns at indexes[i], so every index must fall within
/// columns.
/// </summary>
public void SetIndexes(int[] indexes)
{
this.columnIndexes = indexes;
this.columnNames = new string[this.columnIndexes.Length];
for (int index = 0; index < this.columnIndexes.Length; index++)
{
this.columnNames[index] = this.columns[this.columnIndexes[index]].J();
}
}

protected internal virtual void Load(ResultReaderBase reader)
{
if (this.columns != null)
{
string[] keyNames = reader.GetKeyNames();
if (keyNames == null)
{
this.SetIndexes(this.GetDefaultIndexes());
}
else
{
this.columnIndexes = new int[keyNames.Length];
for (int index = 0; index < keyNames.Length; index++)
{
this.columnIndexes[index] = reader.GetOrdinal(keyNames[index]);
}
this.SetIndexes(this.columnIndexes);
}
}
}

/// <summary>
/// Example: columns [a, null, c] with a and c supported give [0, 2].
/// </summary>
private int[] GetDefaultIndexes()
{
ResultList<int> indexes = new ResultList<int>();
for (int index = 0; index < this.columns.Length; index++)
{
if (this.columns[index] != null && this.IsSupported(this.columns[index]))
{
indexes.Add(index);
}
}
int[] result = new int[indexes.ra()];
for (int index = 0; index < indexes.ra(); index++)
{
result[index] = indexes.LB(index);
}
return result;
}

protected internal virtual bool IsSupported(ColumnInfo2 column)
{
bool result = column.SS();
return result;
}

public virtual void Clear()
{
}

public virtual void Resize(int size)
{
}
}}
