/*
 * Maps each recognised catalogue query, such as SELECT * FROM ASYS_TABLES, to fixed SQL over the
 * asys_tables, asys_tablecolumns, asys_procedures, asys_procedureparameters, asys_constraints,
 * asys_constraintcolumns and asys_foreignkeys tables. The one method tests the incoming text
 * against each literal in turn with StringHelper.mK and returns the SQL of the first branch for
 * which mK returns true. Several views share one source table and differ only by a TableType,
 * ProcedureType or ConstraintType filter. Columns the source tables lack are filled with NULL,
 * empty strings or 0, so each result has a fixed column list.
 */
namespace QueryEngine {
	internal sealed class AsysViewQueryProvider : SchemaQueryBase {
		/// <summary>
		/// Branch order decides the result: a literal is tested only after every earlier mK call
		/// returned false, so a new case is added as another else-if in this chain.
		/// </summary>
		protected internal override string BuildAsysQuery(string query) {
			string result;
			if (StringHelper.mK("SELECT * FROM ASYS_TABLES", query)) {
				// Tables and views both live in asys_tables, and only the TableType value 'TABLE'
				// or 'VIEW' tells them apart, so this branch and the next differ only in that
				// filter.
				result = "SELECT Id, TableName, CatalogName, SchemaName FROM asys_tables WHERE TableType = 'TABLE'";
			} else {
				if (StringHelper.mK("SELECT * FROM ASYS_VIEWS", query)) {
					result = "SELECT Id, TableName, CatalogName, SchemaName FROM asys_tables WHERE TableType = 'VIEW'";
				} else {
					if (StringHelper.mK("SELECT * FROM ASYS_TABLECOLUMNS", query)) {
						// IsNullable is forced to 0 for columns with IsOwnedByDB set, and the same
						// flag is returned as IsIdentity; rows are not filtered by table type, so
						// columns of views come back as well.
						result = "     SELECT Id, ParentId, ColumnName, Ordinal,\n          CASE \n            WHEN IsOwnedByDB THEN 0\n            ELSE IsNullable\n          END AS IsNullable,\n          DataType, IsDbGenerated, IsOwnedByDB as IsIdentity,\n          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n          NULL as Precision, Scale, '' as CollationCatalog, \n          '' as CollationSchema, '' as CollationName, \n          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n          '' as CharacterSetName, 0 as IsMultiSet\n        FROM asys_tablecolumns";
					} else {
						if (StringHelper.mK("SELECT * FROM ASYS_VIEWCOLUMNS", query)) {
							// Apart from leading spaces this is the table-column SQL, so view
							// columns and table columns are read by one unfiltered
							// asys_tablecolumns query.
							result = "        SELECT Id, ParentId, ColumnName, Ordinal,\n          CASE \n            WHEN IsOwnedByDB THEN 0\n            ELSE IsNullable\n          END AS IsNullable,\n          DataType, IsDbGenerated, IsOwnedByDB as IsIdentity,\n          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n          NULL as Precision, Scale, '' as CollationCatalog, \n          '' as CollationSchema, '' as CollationName, \n          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n          '' as CharacterSetName, 0 as IsMultiSet\n        FROM asys_tablecolumns";
						} else {
							if (StringHelper.mK("SELECT * FROM ASYS_PROCEDURES", query)) {
								result = "        SELECT Id, ProcedureName, CatalogName, SchemaName\n        FROM asys_procedures WHERE ProcedureType = 'PROCEDURE'";
							} else {
								if (StringHelper.mK("SELECT * FROM ASYS_FUNCTIONS", query)) {
									// Only Id and ProcedureName are read from asys_procedures;
									// catalog and schema are empty strings and every return type
									// is the constant 'string' with zero sizes.
									result = "     SELECT Id, ProcedureName, '' as CatalogName, '' as SchemaName,\n          'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n          0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n          '' as ReturnCollationSchema, '' as ReturnCollationName,\n          '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n          '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n          0 as IsBuiltIn, 0 as IsNiladic\n        FROM asys_procedures WHERE ProcedureType = 'FUNCTION'";
								} else {
									if (StringHelper.mK("SELECT * FROM ASYS_PROCEDUREPARAMETERS", query)) {
										// Direction is returned twice, once as Direction and once
										// as Mode; the function-parameter branch below returns the
										// same columns, and neither filters by procedure type.
										result = "     SELECT Id, ParentId, ParameterName, Ordinal, \n          Direction, DataType,\n          NULL as MaxLength, NULL as DateTimePrecision,\n          NULL as Precision, Scale, ''as CollationCatalog, \n          '' as CollationSchema, '' as CollationName, \n          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n          '' as CharacterSetName, 0 as IsMultiSet,\n          Direction as Mode, NULL as [Default]\n        FROM asys_procedureparameters";
									} else {
										if (StringHelper.mK("SELECT * FROM ASYS_FUNCTIONPARAMETERS", query)) {
											result = "      SELECT Id, ParentId, ParameterName, Ordinal, \n          Direction, DataType,\n          NULL as MaxLength, NULL as DateTimePrecision,\n          NULL as Precision, Scale, ''as CollationCatalog, \n          '' as CollationSchema, '' as CollationName, \n          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n          '' as CharacterSetName, 0 as IsMultiSet,\n          Direction as Mode, NULL as [Default]\n        FROM asys_procedureparameters";
										} else {
											if (StringHelper.mK("SELECT * FROM ASYS_CONSTRAINTS", query)) {
												// Constraints are joined to asys_tables on
												// c.TableName = t.Id, so TableName here holds a
												// table Id, and only constraints on rows typed
												// 'TABLE' are kept.
												result = "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n          0 as IsInitiallyDeferred, ConstraintType\n        FROM asys_constraints c INNER JOIN asys_tables t\n          ON c.TableName = t.Id AND t.TableType = 'TABLE'";
											} else {
												if (StringHelper.mK("SELECT * FROM ASYS_CHECKCONSTRAINTS", query)) {
													// Expression is always an empty string; only rows
													// with ConstraintType 'CHECK' are listed.
													result = "      SELECT Id, '' as Expression\n        FROM asys_constraints where ConstraintType='CHECK'";
												} else {
													if (StringHelper.mK("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", query)) {
														result = "      SELECT ConstraintId, ColumnId\n        FROM asys_constraintcolumns";
													} else {
														if (StringHelper.mK("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", query)) {
															result = "      SELECT Id, '' as UpdateRule, '' as DeleteRule\n        FROM asys_constraints where ConstraintType='FOREIGN KEY'";
														} else {
															if (StringHelper.mK("SELECT * FROM ASYS_FOREIGNKEYS", query)) {
																result = "      SELECT Id, Ordinal, ConstraintId,\n          FromColumnId, ToColumnId\n        FROM asys_foreignkeys";
															} else {
																if (StringHelper.mK("SELECT * FROM ASYS_VIEWCONSTRAINTS", query)) {
																	// Same as the ASYS_CONSTRAINTS branch, with the join
																	// filter changed to 'VIEW'.
																	result = "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n          0 as IsInitiallyDeferred, ConstraintType\n        FROM asys_constraints c INNER JOIN asys_tables t\n          ON c.TableName = t.Id AND t.TableType = 'VIEW'";
																} else {
																	if (StringHelper.mK("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", query)) {
																		result = "      SELECT ConstraintId, ColumnId\n        FROM asys_constraintcolumns";
																	} else {
																		if (StringHelper.mK("SELECT * FROM ASYS_VIEWFOREIGNKEYS", query)) {
																			// Filters on the literal 'FOREIGN KEY_2' and fills
																			// Ordinal and both column ids with constants.
																			result = "     SELECT Id, 0 as Ordinal, '' as ConstraintId,\n          '' as FromColumnId, '' as ToColumnId\n        FROM asys_constraints where ConstraintType='FOREIGN KEY_2'";
																		} else {
																			// Text that matches no literal yields null rather
																			// than the original query.
																			result = null;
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
				}
			}
			return result;
		}
	}
}
