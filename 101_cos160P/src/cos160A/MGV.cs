/*
 * Runs a named association or search operation. ExecuteOperation picks a handler by the
 * operationname input, sets id on H from s, clears cfh and runs the handler through context.KC,
 * while SN appends each returned row to cfh. Afterwards, association results are copied into new
 * rows from cfi, and other names go through k.
 */
using System;
using cosmos;
namespace cos160A
{
	internal class MGV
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
			this.ExecuteOperation(context);
		}
		public void ExecuteOperation(MKX context)
		{
			Ca operation=
null
				;
			// string.Equals is ordinal and case-sensitive, so a name must match one of the four
			// names exactly.
			string operationName=cfi
					.Wr(
"operationname"
							)
							;
			if (
operationName.Equals(
"odataCreateAssociation"
						))
			{
				
operation
				=
new MXd(
)
					;
			}
			else
			{
				if (
operationName.Equals(
"odataListAssociations"
							))
				{
					
operation
					=
new MXX(
)
						;
				}
				else
				{
					if (
operationName.Equals(
"odataRemoveAssociation"
								))
					{
						
operation
						=
new MXp(
)
							;
					}
					else
					{
						if (
operationName.Equals(
"odataSearch"
									))
						{
							
operation
							=
new MXl(
)
								;
						}
					}
				}
			}
			
this
					.H.SetAttr(
"id"
							,
this
							.s(
false,
this.H
								)
						)
					;
			cfh.Clear(
)
				;
			context.KC(operation
					,
this.H,
this)
					;
			
// This is a substring test, so all three odata*Association names go to AddAssociationResults and
// odataSearch goes to k.
if (
operationName
					.Contains(
"Association"
						)
					==
false
				)
			{
				k(
)
				;
			}
			else
			{
				AddAssociationResults(
)
					;
			}
		}
		public void AddAssociationResults(
)
		{
			MWs languageService=(MWs)cfi
					.hK(
"language.service"
						)
						;
			MTl connection=languageService.Wt(
"_connection"
						)
						;
			// Each cfh result is paired with a new record from cfi.WS, whose row receives the
			// result's WB and WM values through Q and b; cfi.WN follows, giving one WS/WN pair per
			// result.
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
				
				Maa result=
(
Maa
						)cfh
						.H(
index
							)
						;
				Maa row=((
MTz)cfi.WS(
					))
						.w(
)
						;
				row.Q(result
						.WB(
							)
						)
					;
				row.b(result
						.WM(
							)
						)
					;
				cfi.WN(
)
					;
			}
		}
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
"<input name='operationname'   desc='The name of the operation being executed.' required='true' />"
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
