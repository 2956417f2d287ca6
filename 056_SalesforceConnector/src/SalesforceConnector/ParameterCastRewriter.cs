/*
 * Rewrites filter conditions that compare an entity field with a value using IsLike or NotLike,
 * when the field's column has data-type code 5. The value is read either as text (code 16) or as a
 * typed value (codes 5 and 6), shifted by one day and rebuilt, and the condition becomes Eq or
 * NotEq against it. Column metadata comes from the settings reader, loaded on first use and kept
 * for the rewriter's life. Every node, rewritten or not, then goes through the base visitor.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal sealed class ParameterCastRewriter : ExpressionRewriter
	{
		private ISettingsReader settingsReader;

		private ConnectorTypeMap<string, ColumnListBuilder> columnMaps;

		public ParameterCastRewriter(ISettingsReader metadataManager)
		{
			settingsReader = metadataManager;
			columnMaps = null;
		}

		protected override IQueryTable Visit(IQueryTable node)
		{
			IQueryTable result;
			if (node is IReportFilterItem)
			{
				IReportFilterItem item = (IReportFilterItem)node;
				IReportFilterNode left = item.GetLeft();
				IReportFilterNode right = item.GetRight();
				if (left is EntityFieldDescriptor && right is IReportValue)
				{
					FieldDescriptor field = (FieldDescriptor)left;
					if (columnMaps == null)
					{
						// Loaded lazily with the current Context and reused for all later nodes.
						columnMaps = settingsReader.LoadColumnMaps(Context);
					}
					EntityDefinition entity = Context.ResolveEntity((field.GetOwner() == null) ? null : field.GetOwner().GetName());
					ColumnListBuilder columns = columnMaps.Get(entity.GetName().ToLower());
					// Fields that are not listed for the entity, and entities that have no column
					// map, are left unchanged.
					if (columns != null && columns.IndexOf(field.GetName(), field.GetQualifier()) != -1)
					{
						ColumnDescriptor column = columns.FindColumn(field.GetName());
						if (column.GetDataType() == 5)
						{
							IReportValue value = (IReportValue)right;
							ReportFilterOperator op = item.GetOperator();
							if (op == ReportFilterOperator.IsLike || op == ReportFilterOperator.NotLike)
							{
								IReportValue replacement = null;
								int valueType = value.GetDataType();
								switch (valueType)
								{
								case 16:
								{
									string text = value.GetString();
									DateFormatter date = DateFormatter.Parse(text, false);
									// The day shift happens before the date, time and zone parts
									// are copied into a fresh formatter.
									date.AddDays(1);
									DateFormatter adjusted = new DateFormatter(date.GetDatePart(), date.GetTimePart(), date.GetZonePart());
									replacement = new IReportValue(ValueKind.String, adjusted.ToString());
									break;
								}
								case 5:
								case 6:
								{
									DateFormatter date = (DateFormatter)value.GetValue();
									date.AddDays(1);
									DateFormatter adjusted = new DateFormatter(date.GetDatePart(), date.GetTimePart(), date.GetZonePart());
									replacement = new IReportValue(value.GetValueKind(), new INumericValue(value.GetDataType(), adjusted, INumericValue.DefaultFormat));
									break;
								}
								}
								// Values of any other data type leave the condition as it was.
								if (replacement != null)
								{
									if (op == ReportFilterOperator.IsLike)
									{
										node = new IReportFilterItem(left, ReportFilterOperator.Eq, replacement);
									}
									else if (op == ReportFilterOperator.NotLike)
									{
										node = new IReportFilterItem(left, ReportFilterOperator.NotEq, replacement);
									}
								}
							}
						}
					}
				}
			}
			result = base.Visit(node);
			return result;
		}
	}
}
