/*
 * Builds OData insert requests in one of two modes, chosen by GU.n on the _query object. In the
 * single mode, CT fills cfh with column rows. Each kept column then becomes either property
 * attributes or a link# attribute on H, MXs runs, and the first result's entry:id may be filled
 * in. In the bulk mode, records are read from the temp table named by TempSelectTable and sent as
 * one multipart batch with a POST per record through MXC, then one LastResultInfo row is written
 * per result. SN appends each record's row to cfh, and every phase clears cfh before the
 * context.KC call whose rows it then reads.
 */
using System;
using System.Text;
using cosmos;
namespace cos160A
{
	internal class MGT
						:
					MGO
						,
					Ca
						,
					Qz
	{
		/// <summary>
		/// Passed to c with a navigation column's name, entity set and connection, then read back
		/// with s under the same column name to get the key whose data-source type goes into w.
		/// </summary>
		internal MNa<string,MTl> NavigationKeys=
new MNa<string,MTl>(
)
			;
		/// <summary>
		/// Q(context) runs before the insert; the insert then reads cfi, cfh and cfj, none of which
		/// this class assigns.
		/// </summary>
		public void SW(MKX context)
		{
			this.Q(context);
			this.ExecuteInsert(context);
		}
		public void ExecuteInsert(MKX context)
		{
			MWs languageService=(MWs)context.hK(
"language.service"
					)
					;
			MTl connection=languageService.Wt(
"_connection"
					)
					;
			MTl query=languageService.Wt(
"_query"
					)
					;
			// MEO.G is given true as its second argument; in the single path the flag is only used
			// to skip a column named etag.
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
			
// Every query type other than BulkInsert, not only a plain insert, takes this single-record path.
if (queryType
					!=
GU.KM.BulkInsert
					)
			{
				this.H.SetAttr(
"query:table"
						,
query.GetAttr(
"table"
							)
							)
						;
				this.H.SetAttr(
"connectionobject",
connection.GetAttr(
"connectionobject"
							)
						)
						;
				// Clearing first matters because the loop below treats everything in cfh as a
				// column description from CT.
				cfh.Clear(
)
					;
				context.KC(
new CT
						(
)
						,
this.H,
this)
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
index++)
				{
					
					Maa column=
(
Maa
							)cfh.G(
index
								)
								;
					
if (
index
							==
0
							&&
MEO
									.Ms(column
											.R(
"entityname"
												))
											==
false
										&&
MEO
									.Ms(column
											.R(
"schemanamespace"
												))
											==
false
							)
					{
						this.H.SetAttr(
"entityname"
								,
column
								.R(
"entityname"
									))
								;
						this.H.SetAttr(
"schemanamespace"
								,
column
								.R(
"schemanamespace"
									))
								;
					}
					string dataType=column.R(
"other:datasourcedatatype"
							)
							;
					
// When the data-source type fails the MEO.Ms check, the type is derived from systemdatatype
// through MGO.U instead.
if (
MEO.Ms(dataType
							)
							)
					{
						dataType
							=
MGO.U(
column
								.R(
"systemdatatype"
									)
									)
								;
					}
					string propertyName=column.R(
"other:int_columnname"
							)
							;
					bool isCollection=
false
						;
					
if (
MEO
							.Ms(column
									.R(
"other:iscollection"
										)
										)
									==
false
								)
					{
						
isCollection
						=
MEO.G(
column.R(
"other:iscollection"
									)
									,
false
									)
							;
					}
					
// A collection column with type T gets propertytype #Collection(T), the wrapper being added after
// any fallback type was chosen.
if (
isCollection
							)
					{
						dataType
							=
"#Collection("
								+
dataType
								
+
")"
							;
					}
					string columnName=column.R(
"columnname"
							)
							;
					// Columns whose internal name carries this prefix are skipped before any other
					// test.
					if (
MEO.Ms(
propertyName
								)
								==
false
							&&
propertyName
							.StartsWith(
"MelmeTro."
								)
							)
					{
						continue
						;
					}
					// Without an internal name the plain column name is used, and only in that
					// case are id (when cfj is set) and etag (when useEtags is set) dropped; both
					// comparisons lowercase first, so Id or ETAG match too.
					if (
MEO.Ms(
propertyName
								)
							)
					{
						
propertyName
						=
columnName
							;
						if (
propertyName
								.ToLower(
)
								.Equals(
"id"
									)
									&&
cfj
								)
						{
							continue
							;
						}
						if (
propertyName
								.ToLower(
)
								.Equals(
"etag"
									)
									&&
useEtags
								)
						{
							continue
							;
						}
					}
					// A column is also left out whenever cfi.Wr for its column name passes the
					// MEO.Ms check.
					if (
MEO.Ms(cfi
									.Wr(column
											.R(
"columnname"
												))
											)
								)
					{
						continue
						;
					}
					bool isNavigation=
MEO.G(
column.R(
"other:isnavigation"
									)
									,
false
									)
							;
					// A navigation column produces a link# attribute instead of the property
					// triple; linkedRecords starts with a single empty slot.
					if (
isNavigation
							)
					{
						
GU navigationHelper=
new GU(
cfi
								)
								;
						string navigationValue=
cfi
								.Wr(
columnName
									)
									;
						
MTl[]
																	linkedRecords
						=new
							MTl[1
							]
							;
						// The #temp test uses IndexOf > 0, so a value holding #temp after its
						// first character matches, while one starting with #temp does not; a value
						// starting with <, [ or { always matches. For example, "[x]" goes through
						// GU.f and GU.R.
						if (
navigationValue
								.ToLower(
)
								.IndexOf(
"#temp"
									)
									>
0
								||
navigationValue
								.IndexOf(
'<'
									)
									==
0
								||
navigationValue
								.IndexOf(
'['
									)
									==
0
								||
navigationValue
								.IndexOf(
'{'
									)
									==
0
							)
						{
							
linkedRecords
							=
navigationHelper
									.f(
navigationValue
										,
columnName
										,
propertyName
										,
true
										,
true)
									;
							navigationHelper
									.R(
navigationValue
										)
									;
						}
						else
						{
							// Any other value is linked as an existing record, which is allowed
							// only with cfj set; otherwise MFl is thrown.
							if (
cfj
									)
							{
								
									MTl
									linkedRecord
								=
								cfi
									.Wh(
)
									;
								
linkedRecords
									[
									0
									]=
								linkedRecord
									;
								if (
navigationValue
										.ToLower(
)
										.IndexOf(
"http://"
											)
											==
0
										||
navigationValue
										.ToLower(
)
										.IndexOf(
"https://"
											)
											==
0)
								{
								}
								else
								{
									
c(
NavigationKeys,
columnName,
column.R(
"other:navigationentityset"
											)
											,
connection)
										;
									
										MTl
										navigationKey
									=
									NavigationKeys
										.s(
columnName
											)
									;
									
									// w receives the navigation key's data-source type, the raw
									// value, the version from Qr and the navigation entity set.
									navigationValue
									=
									w(
											navigationKey.GetAttr("other:datasourcedatatype")
											,navigationValue
											,
Qr(connection
													)
													,
column.R(
"other:navigationentityset"
													)
												)
										;
								}
								linkedRecord
									.SetAttr(
"id"
											,
navigationValue)
										;
							}
							else
							{
								throw 
new MFl(
"UseIdUrl must be set to true in order to link to an existing record on insert or update."
									)
									;
							}
						}
						// This key is read without the other: prefix, and MEO.G is given false for
						// it.
						bool navigationIsCollection=
MEO.G(
column.R(
"naviscollection"
									)
									,
false
									)
							;
						string contentType=
b(
connection,
Qr(connection
									)
									)
							;
						string link=
g(
column.R(
"other:navigationentityset"
									)
									,
context,
linkedRecords,
propertyName,
navigationIsCollection,
contentType,
"  "
									)
							;
						// When MEO.Ms holds for g's result, no link# attribute is added for this
						// column.
						if (
MEO.Ms(
link
									)
									==
false
								)
						{
							this
									.H.SetAttr(
"link#"
											,
link)
										;
						}
					}
					else
					{
						// For each kept non-navigation column, all three attributes are set, and
						// the value is read again from cfi by column name.
						this
								.H.SetAttr(
"propertyname#"
										,
propertyName)
									;
						this
								.H.SetAttr(
"propertyvalue#"
										,
cfi
										.Wr(column
												.R(
"columnname"
													))
												)
									;
						this
								.H.SetAttr(
"propertytype#"
										,
dataType)
									;
					}
				}
				
this
						.H.SetAttr(
"entityset"
								,
query.GetAttr(
"table"
									))
								;
				// id is derived by s(false, H) only after all property and link attributes are on
				// H.
				this
						.H.SetAttr(
"id"
								,
this
								.s(
false
										,
this
										.
H
									)
								)
							;
				w
				(
this
				.H
				)
				;
				// Cleared again so that only MXs's rows are inspected afterwards.
				cfh.Clear(
)
					;
				context.KC(
new MXs
						(
)
						,
this.H,
this)
						;
				
// Runs only when cfj is set and MXs returned rows. When MEO.Ms holds for the first row's entry:id,
// that value is replaced with s(true, entry), where entry is an MTz built from that row.
if (
cfj
						&&
cfh
						.WA(
)
						>
0
					)
				{
					
Maa firstResult
					=
((Maa)cfh
						.G(
0
							))
						;
					if (
MEO.Ms(
firstResult
								.R(
"entry:id"
									))
							)
					{
						
						MTz
						entry=
new MTz(
firstResult
							)
							;
						string entryId=
this
							.s(
true
									,
entry
									)
								;
						firstResult
							.oP(
"entry:id"
									,
entryId)
								;
					}
				}
				k(
)
				;
			}
			else
			{
				// The body uses OData batch multipart layout: a batch boundary, a changeset
				// boundary opening a mixed part, and one application/http part per record, with
				// fresh GUIDs as the boundary names.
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
				// Only an exactly empty TempSelectTable is rejected here.
				if (
tempTable.Equals(
""
					))
				{
					throw 
MXG.T(
"Insert"
						,
"Unable to determine the name of the temporary table used to perform the bulk operation."
						,
new object[0]
						)
						;
				}
				// The version from Qr drives both the content type chosen by b and each record
				// body.
				double odataVersion=
Qr(connection
						)
						;
				string contentType=
b(
connection,
odataVersion
								)
							;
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
				// Cy's first row supplies the table name and tablehref used below; no row at all
				// means the table is reported as not found.
				context.KC(
new Cy
						(
)
						,
this.H,
this)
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
"Insert"
						,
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
				// The +3 is the length of "://", so the index passed points just past the scheme
				// separator; any later slash is then cut off by MNl.n.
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
				MNK columns=
new MNK(
)
					;
				
MNK keyColumns=
new MNK(
)
					;
				
MGW tableInfo=
new 
MGW(
)
					;
				
// columns, keyColumns and tableInfo start empty, are handed to f, and are then used by every b
// call and by the result mapping.
this
						.f(
tableName,
context,
columns,
keyColumns,
tableInfo
							)
						;
				GU tempTableHelper=
new GU(
cfi
						)
						;
				MTl[] records=tempTableHelper
						.U(
tempTable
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
					// Attribute names are listed from the first record only and reused for every
					// record.
					string[] attributeNames=records
							[0
							]
							.ListAttrs(
)
								;
					for (
int recordIndex=
0
							;
recordIndex
							<
records.Length
							;
recordIndex++)
					{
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
						// Content-ID counts from 1 in record order, so the third record (index 2)
						// is sent with Content-ID 3.
						postData
									.hC(
"POST "
										+
tableHref
										
+
"/ HTTP/1.1\r\nHost: "
										+
host
										
+
"\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: "
										+
contentType
										
+
"\r\nContent-ID: "
										+(
recordIndex
										+
1
										)
										
+
"\r\n"
										)
										;
						// Only the exact content type application/atom+xml gets the XML accept
						// header; any other type asks for JSON.
						if (
contentType
										.Equals(
"application/atom+xml"
											))
						{
							postData.hC(
"accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n\r\n"
										)
										;
						}
						else
						{
							postData.hC(
"accept: application/json\r\n\r\n"
										)
										;
						}
						string body=
b(records
								[
								recordIndex
								]
								,
contentType,
odataVersion,
tableInfo,
columns,
keyColumns,
attributeNames,
""
													)
												;
						
// The XML declaration is prepended only to a body that fails the MEO.Ms check and whose content
// type contains xml.
if (
MEO.Ms(
body
										)
										==
false
									&&
contentType
									.Contains(
"xml"
										))
						{
							body
									=
"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n"
										+
body
									;
						}
						postData.hC(
body
										+
"\r\n\r\n"
										)
										;
					}
				}
				// The closing delimiters carry the trailing -- of multipart, and the changeset is
				// closed before the batch.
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
				// LastResultInfo is passed to tempTableHelper.Q before the result rows are written
				// again below.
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
				// With cfj, the result table keys on a single Id column of up to 2000 characters.
				// Otherwise it has one VARCHAR(255) column per keyColumns entry, named by what
				// keyColumns.Q returns for that key.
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
				// The loop below maps each column returned by c to the result attribute it is
				// copied from; an empty source key means nothing is copied.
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
				
// -1 marks that no Success or ErrorMessage column was found, so those values are then never
// written.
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
								// ErrorMessage is copied from error_message and is also assigned
								// directly from errorMessage after the copy loop.
								sourceKeys
											[
											columnIndex
											]=
										"error_message"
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
									// With cfj, an Id column is read from entry:id. Otherwise a
									// key column C is read from properties:K, where K is the
									// keyColumns entry whose value equals C.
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
										sourceKeys
													[
													columnIndex
													]=
												"entry:id"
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
															"properties:"
																+
															keyName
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
				
// Results are matched to output rows only by their position in cfh, and each result adds one row
// to LastResultInfo.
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
					
					Maa result
								=
								((
									Maa
									)cfh
									.H(
resultIndex
										)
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
									result
										.R(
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
		/// Returns a fixed rsb:info block declaring a wildcard input and id plus wildcard outputs;
		/// it reads no state.
		/// </summary>
		public string VX(
)
		{
			MUM info=
new MUM(
)
					;
			info.hC(
"<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>"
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
		/// The record is cast to MTz, so any other MTl type raises InvalidCastException before its
		/// row reaches cfh.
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
