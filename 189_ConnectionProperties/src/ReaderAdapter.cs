/*
 * Wraps an ADO.NET DbDataReader as a QueryResult and converts each column value into the form the
 * rest of the provider expects. The constructor reads the schema table once to build column
 * definitions through SchemaMetadataReader.GetColumnSchema, and caches the
 * NullByteReplacementCharacter connection property and the connection's bulk command.
 * GetConvertedValue dispatches on a numeric type code: for code 16 it re-checks the schema row for
 * Teradata date, timestamp and time provider types and hands those to the bulk command's Ix, and
 * for text it swaps NUL characters for the configured replacement. Read, Close and RecordsAffected
 * tolerate a null reader; GetValue, GetConvertedValue and FieldCount do not.
 */
using System;
using System.Data.Common;

namespace ConnectionProperties
{
	internal class ReaderAdapter : QueryResult
	{
		/// <summary>
		/// Bulk command taken from the connection, used only to convert Teradata date, time and
		/// timestamp values.
		/// </summary>
		private QueryCommand command;
		private DbDataReader reader = null;
		private ColumnDefinition[] columns = null;
		/// <summary>
		/// Text put in place of each NUL character in string values; null or empty leaves strings
		/// unchanged.
		/// </summary>
		private string nullByteReplacement = null;
		public ReaderAdapter(ConnectionHandle connection, DbDataReader dataReader)
		{
			reader = dataReader;
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			nullByteReplacement = connection.Mx("NullByteReplacementCharacter");
			// The cast requires the connection to be a DataConnection; any other ConnectionHandle
			// makes the constructor throw InvalidCastException.
			command = ((DataConnection)connection).GetBulkCommand();
			// Column definitions are built once here and GetColumnInfos returns this same array on
			// every call.
			columns = SchemaMetadataReader.GetColumnSchema(connection, schemaTable);
		}
		public bool Read()
		{
			bool result;
			bool hasReader = reader != null;
			if (hasReader)
			{
				result = reader.Read();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public void Close()
		{
			bool hasReader = reader != null;
			if (hasReader)
			{
				reader.Close();
			}
		}
		public ColumnInfo[] GetColumnInfos()
		{
			ColumnInfo[] result = columns;
			return result;
		}
		public object GetValue(int ordinal)
		{
			// The code -99 matches no branch in GetConvertedValue, so the provider's own value is
			// returned, with NUL replacement applied when it is a string.
			object value = GetConvertedValue(ordinal, -99);
			return value;
		}
		public object GetConvertedValue(int ordinal, int typeCode)
		{
			object value = DBNull.Value;
			// A database null yields null rather than DBNull.Value, whatever type code was asked
			// for.
			bool flag = !reader.IsDBNull(ordinal);
			object result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				// When text is requested, the schema row is read again so Teradata date, timestamp
				// and time columns go through the bulk command instead of GetString.
				flag = !(typeCode == 16);
				if (!flag)
				{
					System.Data.DataRow schemaRow = reader.GetSchemaTable().Rows[ordinal];
					System.Type dataType = (System.Type)schemaRow["DataType"];
					flag = !dataType.Equals(typeof(DateTime));
					if (!flag)
					{
						// A missing ProviderSpecificDataType defaults to DateTime, whose name
						// matches neither Teradata name, so such a column falls through to
						// GetString.
						System.Type providerType = (System.Type)SchemaMetadataReader.GetValueOrDefault(schemaRow, "ProviderSpecificDataType", typeof(DateTime));
						flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdDate");
						if (!flag)
						{
							DecimalRange range = new DecimalRange(reader.GetDateTime(ordinal));
							range.Uv(1);
							result = command.Ix(range);
							return result;
						}
						flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdTimestamp");
						if (!flag)
						{
							DecimalRange range = new DecimalRange(reader.GetDateTime(ordinal));
							range.Uv(0);
							result = command.Ix(range);
							return result;
						}
					}
					else
					{
						flag = !dataType.Equals(typeof(TimeSpan));
						if (!flag)
						{
							System.Type providerType = (System.Type)SchemaMetadataReader.GetValueOrDefault(schemaRow, "ProviderSpecificDataType", typeof(DateTime));
							flag = !providerType.FullName.Equals("Teradata.Client.Provider.TdTime");
							if (!flag)
							{
								// TdTime values arrive as a TimeSpan, so their tick count, not a
								// DateTime, seeds the range.
								DecimalRange range = new DecimalRange(((TimeSpan)reader.GetValue(ordinal)).Ticks);
								range.Uv(2);
								result = command.Ix(range);
								return result;
							}
						}
					}
					// Ordinary columns, and DateTime or TimeSpan columns with other provider
					// types, are read here with GetString.
					string text = reader.GetString(ordinal);
					// Example: with replacement "?", the text "a\0b" becomes "a?b"; a null or
					// empty replacement skips the step.
					flag = (text == null || string.IsNullOrEmpty(nullByteReplacement));
					if (!flag)
					{
						text = text.Replace("\0", nullByteReplacement);
					}
					value = text;
				}
				else
				{
					flag = !(typeCode == 3);
					if (!flag)
					{
						value = reader.GetBoolean(ordinal);
					}
					else
					{
						// Codes 5 and 6 both read a DateTime; code 17, which GetColumnSchema gives
						// TdTime columns, takes the raw value instead.
						flag = !(typeCode == 5 || typeCode == 6);
						if (!flag)
						{
							value = reader.GetDateTime(ordinal);
						}
						else
						{
							flag = !(typeCode == 17);
							if (!flag)
							{
								value = reader.GetValue(ordinal);
							}
							else
							{
								flag = !(typeCode == 7);
								if (!flag)
								{
									value = reader.GetDecimal(ordinal);
								}
								else
								{
									flag = !(typeCode == 8);
									if (!flag)
									{
										value = reader.GetDouble(ordinal);
									}
									else
									{
										flag = !(typeCode == 15);
										if (!flag)
										{
											value = reader.GetFloat(ordinal);
										}
										else
										{
											flag = !(typeCode == 10);
											if (!flag)
											{
												value = reader.GetInt16(ordinal);
											}
											else
											{
												flag = !(typeCode == 11);
												if (!flag)
												{
													value = reader.GetInt32(ordinal);
												}
												else
												{
													flag = !(typeCode == 12);
													if (!flag)
													{
														value = reader.GetInt64(ordinal);
													}
													else
													{
														// Codes 18 and 19 reuse the Int32 and Int64 getters
														// of codes 11 and 12.
														flag = !(typeCode == 18);
														if (!flag)
														{
															value = reader.GetInt32(ordinal);
														}
														else
														{
															flag = !(typeCode == 19);
															if (!flag)
															{
																value = reader.GetInt64(ordinal);
															}
															else
															{
																flag = !(typeCode == 2);
																if (!flag)
																{
																	value = reader.GetByte(ordinal);
																}
																else
																{
																	// Any unlisted code, including -99 from GetValue,
																	// returns the provider's own object, with NUL
																	// replacement only when that object is a string.
																	value = reader.GetValue(ordinal);
																	flag = (value == null || !(value is string) || string.IsNullOrEmpty(nullByteReplacement));
																	if (!flag)
																	{
																		value = ((string)value).Replace("\0", nullByteReplacement);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				result = value;
			}
			return result;
		}
		public int FieldCount()
		{
			int count = reader.FieldCount;
			return count;
		}
		public int RecordsAffected()
		{
			int count;
			bool hasReader = reader != null;
			if (hasReader)
			{
				count = reader.RecordsAffected;
			}
			else
			{
				count = 0;
			}
			return count;
		}
	}
}
