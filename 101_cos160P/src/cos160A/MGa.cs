/*
 * Builds OData delete requests in one of two modes, chosen by GU.n on _query. In the single mode,
 * H receives id from s and entityset, MXH runs through context.KC, and then the same id goes to
 * context.ot before WN. In the bulk mode, the table is resolved with Cy and its columns with CT,
 * records are read from the temp table, and one multipart batch is built whose changeset holds a
 * DELETE per record with an optional If-Match line. MXC then runs, and one LastResultInfo row per
 * result is filled from the key values recorded while the batch was built.
 */
using System;
using System.Text;
using cosmos;
namespace cos160A
{
	internal class MGa
						:
					MGO
						,
					Ca
						,
					Qz
	{
		public void SW(MKX context)
		{
			this.Q(context);
			this.ExecuteDelete(context);
		}
		public void ExecuteDelete(MKX context)
		{
			MWs languageService=(MWs)context.hK(
"language.service")
				;
			MTl query=languageService.Wt(
"_query")
				;
			MTl connection=languageService.Wt(
"_connection")
				;
			// MEO.G is given true; in the bulk path this flag decides whether each DELETE part
			// carries an If-Match line.
			bool useEtags=MEO
				.G(connection.
GetAttr(
"useetags")
				,
true
				)
				;
			GU.KM queryType=GU 
				.n
				(
query
				)
				;
			
// Every query type other than BulkDelete takes this single delete path.
if (queryType
!=
GU.KM.BulkDelete
				)
			{
				String entryId=this
				.s(false
				,
this
				.
H
				)
				;
				this
				.H.SetAttr(
"id"
					,
entryId)
					;
				this
				.H.SetAttr(
"entityset"
					,
query.GetAttr(
"table"
						))
					;
				w
				(
this
				.H
				)
				;
				cfh.Clear(
)
					;
				context.KC(
new MXH
					(
)
					,
this.H,
this
					)
					;
				// The entryId computed before MXH ran is handed to context.ot, and this path reads
				// no rows from cfh.
				context.ot(
"id"
					,
entryId)
					;
				context.WN()
				;
			}
			else
			{
				string batchId=Guid.NewGuid().ToString(
)
					;
				MUM postData=
new MUM(
)
					;
				postData.hC(
"--batch_"
					+
batchId
					
+
"\r\n"
					)
					;
				string changesetId=Guid.NewGuid().ToString(
)
					;
				postData.hC(
"Content-Type: multipart/mixed; boundary=changeset_"
					+
changesetId
					
+
"\r\n\r\n"
					)
					;
				string tempTable=
query.GetAttr(
"TempSelectTable"
					)
					;
				string tableName=
query.GetAttr(
"Table"
					)
					;
				if (
tempTable.Equals(
""
					))
				{
					throw 
MXG.T(
"Delete"
						,
"Unable to determine the name of the temporary table used to perform the bulk operation."
						,
new object[0]
						)
						;
				}
				// The version starts at 3 and is taken from odataversion only when MEO.Ms is false
				// and MEO.Mk is true for it. Even then, the CT loop below overwrites it from the
				// first column's detected_odata_version, with 4 passed as the default.
				double odataVersion=
3
					;
				
if (
MEO.Ms(
connection.GetAttr(
"odataversion"
						))
						||
MEO.
Mk(
connection.GetAttr(
"odataversion"
						)
						)
						==
false
						)
				{
				}
				else
				{
					
odataVersion
=
MEO.
H(
connection.GetAttr(
"odataversion"
						)
						,
odataVersion
						)
						;
				}
				
this
				.H.SetAttr(
"tablename"
					,
tableName)
					;
				
this
				.H.SetAttr(
"connectionobject",
MGM.Q(context)
					)
					;
				
cfh.Clear(
)
					;
				
context.KC(
new Cy
					(
)
					,
this.H,
this
					)
					;
				
if (
cfh.WA(
)
						==
0
					)
				{
					throw 
MXG.T(
"Delete",
"Unable to find a table that matches {0}."
						,
new object[]{context.Wr(
"tablename")}
						)
						;
				}
				
tableName
=
((Maa)cfh.G(0
					))
					.R(
"tablename"
					)
					;
				string tableHref=((
Maa)cfh.G(0
					))
					.R(
"tablehref"
					)
					;
				// The +3 skips the length of "://"; MNl.n then cuts the result at its first slash,
				// if any.
				string host=
MNl.J(
tableHref,
tableHref.IndexOf(
"://"
						)
						+
3
						)
						;
				if (
host.IndexOf(
"/"
						)
						>
-
1
					)
				{
					host
					=
MNl.n(
host,
0,
host.IndexOf(
"/"
							)
							)
						;
				}
				string schemaNamespace=
""
					;
				string entityName=
""
					;
				
MNK columns=
new MNK(
)
					;
				
MNK keyColumns=
new MNK(
)
					;
				
// CT is run with the table name returned by Cy rather than the one from the query.
this
				.H.SetAttr(
"query:table"
					,
tableName)
					;
				
this
				.H.SetAttr(
"connectionobject",
MGM.Q(context)
					)
					;
				
cfh.Clear(
)
					;
				
context.KC(
new CT
					(
)
					,
this.H,
this
					)
					;
				
schemaNamespace
				=
((Maa)
cfh.G(0
					))
					.R(
"schemanamespace"
					)
					;
				
entityName
				=
((Maa)
cfh.G(0
					))
					.R(
"entityname"
					)
					;
				
for (
int index
					=
0
					;
index
					<
cfh.WA(
)
					;
index
					++)
				{
					Maa column=
(
Maa
						)
						cfh
						.G(
index
							)
						;
					
// Each schema row gets a fresh MGK: U takes columnname, p other:int_ColumnName, t SystemDataType,
// b other:DataSourceDataType, m SchemaNamespace, and H the iskey flag, with false passed as its
// default.
MGK columnInfo
					=
new MGK(
)
						;
					
columnInfo.U
					=
column
						.R(
"columnname"
							)
							;
					
columnInfo.p
					=
column
						.R(
"other:int_ColumnName"
							)
							;
					
// Columns whose internal name starts with "MelmeTro." are skipped and never added to columns or
// keyColumns.
if (
columnInfo.p
							.StartsWith(
"MelmeTro."
								))
					{
						continue
						;
					}
					
columnInfo.t
					=
column
						.R(
"SystemDataType"
							)
							;
					
columnInfo.b
					=
column
						.R(
"other:DataSourceDataType"
							)
							;
					
columnInfo.m
					=
column
						.R(
"SchemaNamespace"
							)
							;
					
columnInfo.H
					=
MEO
						.G(
column
							.R(
"iskey"
								)
								,
false
								)
						;
					
if (
columnInfo.H
							)
					{
						// Later code reads keyColumns values as column names: result columns are
						// named by them, and record attributes are fetched by them.
						keyColumns
								.Q(
columnInfo.p
									,
columnInfo.U
									)
								;
					}
					
columns
								.Q(
columnInfo
									.U
									.ToLower(
)
									,
columnInfo)
								;
					
// Only the first schema row, including one later skipped for its prefix, sets the version.
if (
index
								==
0
							)
					{
						odataVersion
								=
MEO
									.H(
column
										.R(
"detected_odata_version"
											)
											,
4
											)
									;
					}
				}
				GU tempTableHelper=
new 
GU(
cfi
					)
					;
				MTl[] records=tempTableHelper
					.U(
tempTable
						)
						;
				
// One key map is added per record in batch order, so result n can be paired with record n later.
Myp sentRecords=
new Myp(
)
					;
				
cfh.Clear(
)
					;
				
if (
records.Length
						>
0
					)
				{
					string[] attributeNames=records
							[0
							]
							.ListAttrs(
"*"
								)
								;
					for (
int index
							=
0
							;
index
							<
records.Length
							;
index
							++)
					{
						MTl record=records[index
								]
								;
						// F's result is the DELETE target and, with cfj, also the Id stored for
						// this record.
						String entryId=
F(
columns,
record,
tableHref,
odataVersion
								)
								;
						string etag=record
								.GetAttr(
"etag"
									)
									;
						postData.hC(
"--changeset_"
									+
changesetId
									
+
"\r\n"
									)
									;
						postData.hC(
"Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n"
									)
									;
						// Content-ID counts from 1 in record order, so the third record is sent
						// with Content-ID 3.
						postData
									.hC(
"DELETE "
										+
entryId
										
+
" HTTP/1.1\r\nHost: "
										+
host
										
+
"\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: application/http\r\nContent-ID: "
										+(
index
										+
1
										)
										
+
"\r\n"
										)
										;
						// With etags on, a record whose etag passes MEO.Ms sends If-Match: *, and
						// any other sends its own etag; with etags off, no If-Match line is
						// written.
						if (
useEtags
										)
						{
							postData.hC(
MEO.Ms(
etag
											)
											?
"If-Match: *\r\n"
:
"If-Match: "
												+
etag
												
+
"\r\n"
												)
												;
						}
						
if (
cfj
										)
						{
							MNK keyValues=
new MNK(
)
								;
							
keyValues.Q(
"Id"
									,
entryId)
								;
							
sentRecords.Add(
keyValues)
								;
						}
						else
						{
							// Without cfj, the map stores, for each key column C, the record's
							// attribute C under C.
							MNK keyValues=
new MNK(
)
								;
							MNM keyEnumerator=keyColumns
									.
c(
)
								;
							while (
keyEnumerator
									.
WC(
)
								)
							{
								String keyName=(
string
										)
										keyEnumerator
										.
WA(
)
											;
								String columnName=(
String)keyColumns
										.Q(
keyName
											)
										;
								keyValues
										.Q(
columnName
											,
record.GetAttr(
columnName
													)
												)
											;
							}
							sentRecords.Add(
keyValues)
								;
						}
						// Each DELETE part has no body, so only the blank separator lines follow
						// its headers.
						postData.hC(
"\r\n\r\n"
									)
									;
					}
				}
				postData.hC(
"--changeset_"
									+
changesetId
									
+
"--\r\n\r\n"
									)
									;
				postData.hC(
"--batch"
									+
"_"
									+
batchId
									
+
"--\r\n"
									)
									;
				
this
				.H.SetAttr(
"batchid"
						,
batchId)
						;
				
this
				.H.SetAttr(
"postdata"
						,
postData.ToString(
)
						)
						;
				
this
				.H.SetAttr(
"continueonerror"
						,
connection.GetAttr(
"continueonerror"
							)
							)
						;
				
w
				(
this
				.H
				)
				;
				
cfh.Clear(
)
					;
				
context.KC(
new MXC
					(
)
					,
this.H,
this);
				tempTableHelper.
					Q(
"LastResultInfo"
							);
				XE[]idColumns={
new XE(
"Id"
							,
"VARCHAR"
							,
2000
							)};
				
XE[] resultColumns=null
						;
				// The result columns are built as in the insert path: one Id VARCHAR(2000) column
				// with cfj, otherwise one VARCHAR(255) column per key.
				if (
cfj
						)
				{
					
resultColumns
						=
idColumns;
				}
				else
				{
					
resultColumns
						=
new XE[
keyColumns
							.
x(
)
							]
							;
					
MNM enumerator=keyColumns
							.
c(
)
							;
					
int columnIndex=0
							;
					
while (
enumerator
							.
WC(
)
							)
					{
						String keyName=(
string
								)
								
enumerator
								.
WA(
)
									;
						resultColumns
								[
							columnIndex++]=
							new XE
							(
(
string
										)
										keyColumns
										.Q(
keyName
											)
											,
"VARCHAR",
255
										)
									;
					}
				}
				XE[] resultTableColumns=tempTableHelper
						.
c(
resultColumns
							)
						;
				string[] sourceKeys=
new string[
resultTableColumns
						.Length
						]
						;
				
int successIndex=-
1
						,
errorMessageIndex=-
1
						;
				for (
int columnIndex=
0
						;
columnIndex
						<
resultTableColumns.Length
						;
columnIndex++)
				{
					if (resultTableColumns
							[
columnIndex
								]
								.n(
)
								.Equals(
"Success"
									))
					{
						sourceKeys
										[
										columnIndex
										]=
									""
									;
						successIndex
									=
columnIndex
									;
					}
					else
					{
						if (resultTableColumns
								[
columnIndex
									]
									.n(
)
									.Equals(
"ErrorStatusCode"
										))
						{
							sourceKeys
										[
										columnIndex
										]=
									""
									;
						}
						else
						{
							if (resultTableColumns
									[
columnIndex
										]
										.n(
)
										.Equals(
"ErrorMessage"
											))
							{
								// Here ErrorMessage gets no source key; its value comes only from
								// error_message after the copy loop.
								sourceKeys
											[
											columnIndex
											]=
										""
										;
								errorMessageIndex
										=
columnIndex
										;
							}
							else
							{
								if (resultTableColumns
										[
columnIndex
											]
											.n(
)
											.Equals(
"ErrorDescription"
												))
								{
									sourceKeys
												[
												columnIndex
												]=
											""
											;
								}
								else
								{
									if (
cfj
												&&
resultTableColumns
												[
columnIndex
													]
													.n(
)
													.Equals(
"Id"
															))
									{
										// Source keys in this path name entries of the sentRecords
										// key maps (Id or a column name), not attributes of the
										// result row.
										sourceKeys
													[
													columnIndex
													]=
												"Id"
												;
									}
									else
									{
										if (
keyColumns
												.ContainsValue(
resultTableColumns
														[
columnIndex
															]
															.n(
)
														))
										{
											MNM enumerator=keyColumns
													.
c(
)
												;
											while (
enumerator
													.
WC(
)
												)
											{
												String keyName=(
string
															)
															
enumerator
															.
WA(
)
																;
												String columnName=(
string
															)
															keyColumns
															.Q(
keyName
																)
															;
												if (
columnName
													.Equals(
resultTableColumns
															[
															columnIndex
															]
															.n(
)
														))
												{
													sourceKeys
																[
																columnIndex
																]=
															columnName
															;
													break
													;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// sentRecords.G and cfh.H are both indexed by resultIndex, so results must arrive
				// in batch order and number no more than the records sent.
				for (
int resultIndex=
0
					;
resultIndex
					<
cfh.WA(
)
					;
resultIndex++)
				{
					MNK keyValues=(
MNK
							)sentRecords
							.G(
resultIndex
								)
								;
					
Maa result=(
Maa
							)cfh
							.H(
resultIndex
								)
								;
					string[] values=
new string[
resultTableColumns
							.Length
							]
							;
					for (
int index
							=
0
							;
index
							<
sourceKeys.Length
							;
index++)
					{
						if (
MEO.Ms(
sourceKeys
									[
									index
									]
									)
									==
false
							)
						{
							values
										[
										index
										]=
									(
									string
										)keyValues
										.Q(
sourceKeys
											[
											index
											]
											)
										;
						}
					}
					
string errorMessage=result
							.R(
"error_message"
								)
								;
					if (
successIndex
							>
-
1
						)
					{
						// Success is True exactly when MEO.Ms holds for the result's
						// error_message.
						values
									[
									successIndex
									]=
								MEO
										.Ms(
errorMessage
											)
											?
										"True"
:
"False"
										;
					}
					
if (
errorMessageIndex
							>
-
1
						)
					{
						values
										[
										errorMessageIndex
										]=
									errorMessage
									;
					}
					
tempTableHelper
							.U(
"LastResultInfo"
								,
resultTableColumns
								,
values)
							;
				}
				
tempTableHelper.Q(
tempTable
						)
						;
			}
		}
		/// <summary>
		/// Returns a fixed rsb:info block with a wildcard input and id plus wildcard outputs,
		/// independent of any state.
		/// </summary>
		public string VX(
)
		{
			MUM info=
new MUM(
)
					;
			info.hC(
"<rsb:info                     desc='Searches for an entity given an object type and entity name.'>"
					)
					;
			info.hC(
"<input name='*'               desc='Inputs may vary for various operations.' />"
					)
					;
			info.hC(
"<output name='id'             desc='Id of the returned entity.' />"
					)
					;
			info.hC(
"<output name='*'              desc='Entities may be returned with many values.' />"
					)
					;
			info.hC(
"</rsb:info>"
					)
					;
			return info
					.
ToString(
)
					;
		}
		/// <summary>
		/// The record must be an MTz, since it is cast before its row is appended to cfh.
		/// </summary>
		public void SN(MTl record)
		{
			Maa row=((MTz)record)
					.w(
)
					;
			cfh.Add(row
					)
					;
		}
	}
}
