/*
 * Presents a source reader's rows under a column list chosen by a ColumnMapping2, which is built
 * from the query and the source columns, and turns each requested ordinal into a source ordinal.
 * GetColumns hands the mapping to mappingBuilder.V and fills the ordinal map once. GetValue and
 * GetValueOfType then read through that map. Until GetColumns has run, every map entry is 0, so
 * every ordinal reads source column 0. ReadNext and Close pass straight to the source.
 */
using System;

namespace QueryRewriting
{
	internal class ColumnMappedReader : DataReaderWrapper
	{
		private QueryDefinition query;
		private IMappingBuilder mappingBuilder;
		private DataReaderWrapper source;
		private ColumnDescriptor[] columns;
		private ColumnMapping2 mapping;
		private int[] ordinalMap;
		public ColumnMappedReader(IMappingBuilder mappingBuilder, QueryDefinition query, DataReaderWrapper source)
		{
			this.query = query;
			this.mappingBuilder = mappingBuilder;
			this.source = source;
			this.mapping = new ColumnMapping2(this.query, this.source.GetColumns());
			this.ordinalMap = new int[this.mapping.O.Length];
		}
		public bool HasPendingRow()
		{
			bool result = false;
			return result;
		}
		public bool ReadNext()
		{
			bool result = this.source.ReadNext();
			return result;
		}
		public bool IsNull(int ordinal)
		{
			bool result = false;
			return result;
		}
		public void Close()
		{
			this.source.Close();
		}
		public ColumnDescriptor[] GetColumns()
		{
			if (this.columns == null)
			{
				this.mappingBuilder.V(this.mapping);
				// With d null, the source columns are used as they are and each ordinal maps to
				// itself, so ordinal 3 reads source column 3.
				if (this.mapping.d == null)
				{
					this.columns = this.source.GetColumns();
					for (int index = 0; index < this.mapping.O.Length; index++)
					{
						this.ordinalMap[index] = index;
					}
				}
				else
				{
					this.columns = this.mapping.d;
					// Each entry in d is matched to the first entry in O whose native type name
					// compares equal under StringUtil.nk. The break keeps the first match when
					// names repeat, and a column with no match keeps the value 0.
					for (int index = 0; index < this.mapping.d.Length; index++)
					{
						string name = this.mapping.d[index].GetNativeTypeName();
						for (int sourceIndex = 0; sourceIndex < this.mapping.O.Length; sourceIndex++)
						{
							if (StringUtil.nk(name, this.mapping.O[sourceIndex].GetNativeTypeName()))
							{
								this.ordinalMap[index] = sourceIndex;
								break;
							}
						}
					}
				}
			}
			return this.columns;
		}
		public object GetValue(int ordinal)
		{
			object result = this.source.GetValue(this.ordinalMap[ordinal]);
			return result;
		}
		public object GetValueOfType(int ordinal, int typeCode)
		{
			object result = this.source.GetValueOfType(this.ordinalMap[ordinal], typeCode);
			return result;
		}
		public int GetFieldCount()
		{
			// Any exception from GetColumns is swallowed and reported as zero fields.
			try
			{
				return this.GetColumns().Length;
			}
			catch (System.Exception)
			{
			}
			return 0;
		}
		public int GetDepth()
		{
			int result = this.source.GetDepth();
			return result;
		}
		public void Configure(IHashSink sink)
		{
		}
	}
}
