/*
 * Declares interface contracts only, with no behavior, for types that reference each other. fEB
 * items link fEM nodes through Ba, return them from Su, and turn fES lists into fui results
 * through cL and cn. fEE exposes an fLf from Ok and lookups keyed by fGn, and fEW takes an fEE in
 * rG and maps fES lists in SG and Sc. fEM joins fEB, fEf and fui, and fEx extends fEM, so any
 * member added to a base interface must be implemented by every class behind these.
 */
using System.Collections.Generic; namespace eo160p{internal interface fEB:fEf{string ST();
fEB SJ();void Ba(fEM toSelf,fEM newLink);fEp<fEM> Su();bool SE();bool Sk();bool SL();bool Sn( );bool Sa( );bool Sy( );bool Sd( );string SW( );string Si( );int Sz( );void cJ(int iPosition);int Ov();void cu(int iTableOrder);fhn cE(int iId);
void ck(fLf sTableSchema);fui cL(fES iResult);fui cn(fES iResult);fEB[ ] Of();}internal interface fEE{bool Oq( );fEp<fGn> ci(int iTableIndex);fEp<fEB> OT( );fEp<fEB> OJ( );fEp<fEB> Ou();int OE( );fLf Ok();void Bi(int iResultLength,int iTableSchemaLength);fky<fkE,fnr> Bz(fGn columnReference,int iTableSchemaId);string cz(fGn columnReference);fEp<fhW> Sv(fGn columnReference);void rv(int csColumnIndex,fEp<fGn> columnsIndices);void Sf(bool bOneLinkFromCatalogFieldAllowed);void rf(fEp<fhW> columnsInfos,fLL primaryKey);void rB(fky<string,fLr> associatedColumns,bool bColumnsAlreadyAssociated);void r(bool bAlwaysUseSubquery,bool bAllowSubqueryOpt,fEp<fGn> selectList,fLS<string,
fhn> columnNameMap,fhn[ ] allColumnsFromSelectList,int iUnionLength);void SB(int iInitialTablesReferenced);int OL( );void Sr(int iInner);int On( );bool SM(fGn columnReference);}internal interface fEM:fEB,fEf,fui{bool Or();void ca(bool property);}internal interface fES:System.Collections.Generic.IList<fui>,System.Collections.Generic.ICollection<fui>,System.Collections.Generic.IEnumerable<fui>,System.Collections.IEnumerable{int Op();int Oc();fui cd(int index);void cW(fui value);fES OS();}internal interface fEW{fEd Oy();int Od();void rG(fEE parseState,int intSubquerySelectListStartIndex);void OW();void Sx(fEW subqueryContext);bool SG(bool bCanUseSelectAlias);fEp<fES> SG(fEp<fES> preTransformFields);fEp<fES> Oi( );int Oz();fhn[] qv();bool Sh(bool bInhibitUnqualifiedFieldsErrors);
bool qf( );void Sp(fvx parser);fES Sc(fES preparedFields);}internal interface fEd{fEp<fES> Oa();}internal interface fEf{void cq(object value);bool cT(object field);bool cT(fEp<object> fields);}internal interface fEx:fEM,fEB,fEf,fui{void fv(fES selectList,int iOrderLength,bool bAlwaysUseSubquery);bool OM();bool Ox();}internal interface fLB:fES,System.Collections.Generic.IList<fui>,System.Collections.Generic.ICollection<fui>,System.Collections.Generic.IEnumerable<fui>,System.Collections.IEnumerable{int Sa(fLB lstItem);fLB qJ();void Sy(fLB lstAdd);}internal interface fLf{
/// <summary>
/// fLf is what fEE.Ok returns and fEB.ck takes; its qT yields the fLL that fEE.rf also accepts.
/// </summary>
fEp<fhW> qq();fEp<fkE> Sn(string sColumnName);fLL qT();}}
