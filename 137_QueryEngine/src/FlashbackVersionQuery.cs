/*
 * Builds a change query that returns each row version with its version number and a deleted flag;
 * GetChanges is not overridden, so callers get the base reader unchanged.
 */
namespace QueryEngine {
internal sealed class FlashbackVersionQuery : ChangeSourceBase2
{
	public FlashbackVersionQuery(DatabaseMetaDataBase metadata)
		: base(metadata)
	{
	}

	protected internal override string BuildQuery(TableVersionInfo info, IColumnInfo[] columns)
	{
		SqlBuilder builder = new SqlBuilder();
		builder.Append("SELECT versions_startscn AS \"").Append("version").Append("\", ");
		// Unlike the CDC variant, this flag is 1 for deletes and 0 otherwise, and it comes before
		// the selected columns.
		builder.Append("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").Append("_cdatasync_deleted")
			.Append("\", ");
		for (int i = 0; i < columns.Length; i++)
		{
			builder.Append("\"").Append(columns[i].GetName()).Append("\"");
			if (i < columns.Length - 1)
			{
				builder.Append(", ");
			}
		}
		builder.Append(" FROM ").Append(info.QualifiedName).Append(" VERSIONS BETWEEN SCN ");
		builder.Append(info.MinVersion).Append(" AND ").Append(info.MaxVersion);
		builder.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
		builder.Append(" (versions_operation = 'D')) ");
		// Same row filter as the CDC query: versions still current and not deleted, plus deletes,
		// all above the exclusive lower bound.
		builder.Append(" AND versions_startscn > ").Append(info.MinVersion);
		return builder.ToString();
	}
}
} // namespace QueryEngine
