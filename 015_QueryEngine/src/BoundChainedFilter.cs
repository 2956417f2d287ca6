/*
 * Evaluates a filter made of chained links, with an injected converter merging the links into one
 * result. At binding, BuildResultSet resolves each link against the schema and gathers one
 * column-or-schema pair per element. It then passes all pairs to the converter, which either
 * yields a ready column definition or leads to a synthesized column plus a cached constant value.
 * At evaluation, GetValueRow and GetValueRowFor return that constant when it exists. Otherwise
 * they collect one value per link for the row and convert them into a RecordValue tagged with the
 * type recorded at binding.
 */
using System;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class BoundChainedFilter : ChainedFilterBase
	{
		private IValueConverter converter;

		/// <summary>
		/// When non-null, both value methods return it for every row without reading the links; it
		/// is set only when conversion yields no column definition.
		/// </summary>
		private INodeItem constantValue;

		/// <summary>
		/// Stays -99 until BuildResultSet runs; every RecordValue built later carries this type.
		/// </summary>
		private int dataType = -99;
		
		public BoundChainedFilter(IGroupTerm term, string name, IElementNode parent, IValueConverter valueConverter)
			: base(term, name, parent)
		{
			converter = valueConverter;
		}

		protected override ColumnDefinition BuildResultSet(ISchemaTable schema)
		{
			// Sized by link count at first; one slot is filled per element of every link, so the
			// array grows when a link has more than one element.
			IPairSource[] pairs = new IPairSource[GetFilters().Size()];
			int index = 0;
			ItemEnumerator<ChainLink> enumerator = GetFilters().GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ChainLink link = enumerator.Current;
					link.Resolve(schema);
					int position = 0;
					IElementNode[] elements = link.AsArray();
					for (int i = 0; i < elements.Length; i++)
					{
						IElementNode element = elements[i];
						ColumnDefinition column = null;
						ColumnSchema columnSchema = null;
						// An attribute whose source term has a schema contributes that schema and
						// a null column; every other element contributes a column reference and a
						// null schema.
						if (element is IAttributeNode)
						{
							ITerm term = ((IAttributeNode)element).GetSourceType();
							if (term != null && term.HasSchema())
							{
								columnSchema = term.GetSchema();
							}
						}
						if (columnSchema == null)
						{
							// position is the element's index within its own link, since it
							// restarts at 0 for each link.
							column = element.CreateColumnRef(-1, position);
						}
						position++;
						if (index == pairs.Length)
						{
							// For example, two links with 3 and 1 elements start with 2 slots and
							// grow one slot at a time to 4.
							Array.Resize(ref pairs, index + 1);
						}
						pairs[index++] = new PairHolder(column, columnSchema);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// The converter reduces all pairs to one source: a column definition in the first
			// pair, or failing that a schema in the second.
			IPairSource converted = converter.ConvertPairs(pairs);
			ColumnDefinition result;
			if (converted.GetFirstPair() != null)
			{
				result = converted.GetFirstPair();
			}
			else
			{
				// Fallback path: the type and constant come from the converted schema, whose
				// ConvertValue is applied to a fixed literal.
				ColumnSchema resultSchema = converted.GetSecondPair();
				int type = -99;
				if (resultSchema != null)
				{
					type = resultSchema.GetDataType();
					constantValue = ColumnBase.CreateValue(resultSchema, resultSchema.ConvertValue("<null>"));
				}
				else
				{
					// With neither a column nor a schema, the constant is EmptyFilter.Instance and
					// the type stays -99.
					constantValue = EmptyFilter.Instance;
				}
				result = new ColumnInfo2(-1, "", "", "", "", GetKey(), GetColumnName(), type, 0, DataTableBuilder.GetTypeName(type), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
			dataType = result.GetDataType();
			return result;
		}

		protected override INodeItem GetValueRow(ValueKey key)
		{
			if (constantValue != null)
			{
				return constantValue;
			}
			ItemList<object> values = new ItemList<object>();
			ItemEnumerator<ChainLink> enumerator = GetFilters().GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ChainLink link = enumerator.Current;
					INodeItem item = link.GetValueFromRow(key);
					object value = item.GetPayload();
					// DateTime payloads are wrapped in DateTimeValue with fractional digits set
					// from the item's sentinel before conversion.
					if (value != null && value is System.DateTime)
					{
						value = new DateTimeValue((System.DateTime)value);
						ExecutionContext2.ApplyFractionalDigits((DateTimeValue)value, item.GetSentinel());
					}
					values.Add(value);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			// Values are passed in link order, so argument positions match the links.
			return new RecordValue(converter.ConvertArgs(values.ToArray(typeof(object))), dataType);
		}

		protected override INodeItem GetValueRowFor(ValueKey key)
		{
			if (constantValue != null)
			{
				return constantValue;
			}
			ItemList<object> values = new ItemList<object>();
			ItemEnumerator<ChainLink> enumerator = GetFilters().GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ChainLink link = enumerator.Current;
					INodeItem item = link.GetValueAt(key);
					if (item != null)
					{
						object value = item.GetPayload();
						if (value != null && value is System.DateTime)
						{
							value = new DateTimeValue((System.DateTime)value);
							ExecutionContext2.ApplyFractionalDigits((DateTimeValue)value, item.GetSentinel());
						}
						values.Add(value);
					}
					else
					{
						// A missing item still takes a slot, keeping later arguments aligned with
						// their links.
						values.Add(null);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return new RecordValue(converter.ConvertArgs(values.ToArray(typeof(object))), dataType);
		}
	}
}
