/*
 * Builds a history-style change query whose rows carry an active flag, an optional operation code
 * and a UTC start time, and wraps the base reader in a FlashbackCursor that adds the end-time
 * column.
 */
namespace QueryEngine {
internal sealed class FlashbackCdcQuery : ChangeSourceBase2
{
	private bool includeOperation;

	public FlashbackCdcQuery(DatabaseMetaDataBase metadata, bool includeOperation)
		: base(metadata)
	{
		this.includeOperation = includeOperation;
	}

	public override DataReader GetChanges(IResultCursor cursor, ExecutionContext context)
	{
		// The base method always returns a MappedRowReader, so the cast holds.
		return new FlashbackCursor((MappedRowReader)base.GetChanges(cursor, context), includeOperation);
	}

	protected internal override string BuildQuery(TableVersionInfo info, IColumnInfo[] columns)
	{
		SqlBuilder builder = new SqlBuilder();
		// Output column order is version, the selected columns, _cdatasync_active, optional
		// _cdatasync_operation, then _cdatasync_start; FlashbackCursor finds the extra columns by
		// name.
		builder.Append("SELECT versions_startscn AS \"").Append("version").Append("\", ");
		for (int i = 0; i < columns.Length; i++)
		{
			builder.Append("\"").Append(columns[i].GetName()).Append("\"");
			if (i < columns.Length - 1)
			{
				builder.Append(", ");
			}
		}
		builder.Append(", ");
		// Deleted rows get 0 and all other operations 1.
		builder.Append("CASE versions_operation when 'D' THEN 0 ELSE 1 END AS \"").Append("_cdatasync_active")
			.Append("\", ");
		if (includeOperation)
		{
			builder.Append("versions_operation AS \"").Append("_cdatasync_operation").Append("\", ");
		}
		// The 'HH24' format is a 24-hour clock, so afternoon times keep their
		// hour.
		builder.Append("TO_UTC_TIMESTAMP_TZ(TO_CHAR(versions_starttime,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS \"")
			.Append("_cdatasync_start")
			.Append("\"");
		builder.Append(" FROM ").Append(info.QualifiedName).Append(" VERSIONS BETWEEN SCN ");
		builder.Append(info.MinVersion).Append(" AND ").Append(info.MaxVersion);
		builder.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
		builder.Append(" (versions_operation = 'D')) ");
		// The lower bound is exclusive: with range 100 to 200, only versions starting after 100
		// are returned.
		builder.Append(" AND versions_startscn > ").Append(info.MinVersion);
		return builder.ToString();
	}
}
} // namespace QueryEngine
