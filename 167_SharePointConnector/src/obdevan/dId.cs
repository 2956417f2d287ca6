/*
 * Splits a SELECT whose filter uses IN into one query per IN value, and only for connections whose
 * "Schema" is SOAP. gk registers the slice columns (itemid for "attachments", file for
 * "versions"). Slice then looks for an IN comparison on such a column in the WHERE tree, copies
 * the statement once per value and has dIX rewrite each copy to an equality. Other schemas,
 * non-SELECT statements, unlisted tables and queries with no match all yield null.
 */
using System;

namespace obdevan
{
	internal class dId : ggm	{

		/// <summary>
		/// Maps a lower-cased table name to the columns whose IN filters may be sliced.
		/// </summary>
		protected internal UTF<string, string[]> sliceColumns = new UTF<string, string[]>();

		public gap[] gk(WF connection, gap query){
			gap[] result;
			bool notSoap = !Lc.Mx(connection.gP("Schema"), "SOAP");
			if(!notSoap){
				this.InitSliceColumns();
				result = Slice(query);
			}else{
				result = null;
			}
			return result;
		}

		private void InitSliceColumns(){
			UTF<string, string[]> attachmentColumns = sliceColumns;
			string attachmentsTable = "attachments";
			string[] names = new string[1];
			names[0] = "itemid";
			attachmentColumns.ik(attachmentsTable, names);
			UTF<string, string[]> versionColumns = sliceColumns;
			string versionsTable = "versions";
			names = new string[1];
			names[0] = "file";
			versionColumns.ik(versionsTable, names);
		}

		private gap[] Slice(gap query){
			gbb statement;
			string table;
			gIW condition;
			geN<gap> slices;
			gIm inCondition;
			gIs column;
			gIe[] values;
			gbe sliced;
			dIX slicer;
			gap[] result = null;
			// Null queries and anything other than a SELECT are returned unsliced, as null.
			bool skip = query == null || query.S() == null || !(query.S().G() == gWb.Select);
			if(!skip){
				statement = query.S().f();
				table = ((gpJ)statement).u().ToLower();
				condition = statement.DA();
				slices = new geN<gap>();
				skip = !sliceColumns.ContainsKey((object)table) || condition == null;
				if(!skip){
					string[] names = sliceColumns.Nk(table);
					for(int nameIndex = 0; nameIndex < names.Length; nameIndex++){
						inCondition = this.FindInCondition(condition, names[nameIndex]);
						skip = inCondition == null;
						if(!skip){
							column = (gIs)inCondition.a();
							values = ((gYX)inCondition.d()).J();
							// For example, SELECT on attachments WHERE itemid IN (1,2,3) yields
							// three queries, each with itemid equal to one value. Each keeps
							// query.u, x and n.
							for(int valueIndex = 0; valueIndex < values.Length; valueIndex++){
								sliced = query.S().ph();
								slicer = new dIX(column, values[valueIndex]);
								try{
									slicer.gi(sliced);
								}catch(Exception ex){
									throw new Om("QuerySlicer", Lc.XD(ex), ex);
								}
								slices.Add(new gap(sliced, query.u(), query.x(), query.n()));
							}
						}
					}
					result = slices.l(typeof(gap));
					// An empty result is turned into null, which callers cannot tell apart from
					// "not sliced".
					if(result.Length == 0){
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Checks a gIm directly. For a gIv, it searches w() first and then K(), returning the
		/// first match found.
		/// </summary>
		private gIm FindInCondition(gIW condition, string columnName){
			gIm comparison;
			gYL reference;
			gIv junction;
			if(condition is gIm){
				comparison = (gIm)condition;
				if(comparison.a() is gYL && comparison.Q() == gsZ.In && comparison.d() is gYX){
					reference = (gYL)comparison.a();
					if(Lc.Mx(reference.O(), columnName)){
						return comparison;
					}
				}
			}else if(condition is gIv){
				junction = (gIv)condition;
				if(junction.w() is gIW){
					comparison = this.FindInCondition((gIW)junction.w(), columnName);
					if(comparison != null){
						return comparison;
					}
				}
				if(junction.K() is gIW){
					comparison = this.FindInCondition((gIW)junction.K(), columnName);
					if(comparison != null){
						return comparison;
					}
				}
			}
			return null;
		}
	}
}
