/*
 * Resolves parsed expressions to column descriptors (PQU) and builds select-style expressions from
 * column lists. PMs groups a flat column array into a map keyed by lowercased table name on its
 * first HR call, and looks columns up there. Its static helpers build column arrays from row
 * metadata and wrap column lists into PAe/PAD objects, throwing when there is nothing to wrap. PMR
 * handles each expression kind separately: literals, functions and operators get a freshly typed
 * column, while plain references are looked up in a schema map it shares with PMf, the resolver it
 * hands to typed functions and operators.
 */
using System;



using System.Windows.Forms;
using System.Security.AccessControl;
using cax;
using cao490w;
using cao220w;
using cau337w;
using cawBVS;
using cawBKy;
using cax43r;
using cax1mr;
using Microsoft.Win32;
using cau514w;
using cau8pw;
using cadw0s;
using cadEen;
using caqugd;
using cap3ew;
using cah775w;
using cad787w;
using caf3cs;
using cafnes;
using caa9cd;
using cauoew;
using cagyqs;
using cag2fs;
using cadB3n;
using cadxev;

namespace cao220w {
	/// <summary>
	/// Column lookup over a fixed set of source columns. The map is built from sourceColumns once
	/// and never rebuilt, so later changes to the array's contents are not seen.
	/// </summary>
	internal sealed class PMs : YVx {
	
	/// <summary>
	/// Lowercased table name to its columns; null until the first HR call. Several keys can point
	/// at one YCn instance (see CreateSchemaMap).
	/// </summary>
	private gRl<string,YCn>		mapCachedSchemas;
	private PQU[]				sourceColumns;
	private bool				allowIgnoreTableRef;
	
	public PMs(PQU[] sourceColumns) {
		this.sourceColumns = sourceColumns;
		this.allowIgnoreTableRef = false;
	}
	
	public void B(bool allowIgnoreTableRef) {
		
		this.allowIgnoreTableRef = allowIgnoreTableRef;
	}
	
	/// <summary>
	/// Uses the expression's own table ref when its P() is non-empty, otherwise defaultTableRef. It
	/// then searches that table's group and returns null when either the group or the column is
	/// missing.
	/// </summary>
	public override PQU HR(PAx defaultTableRef, Pei expression) {
		
	
		string sTableName;

		if (this.mapCachedSchemas == null) {
			
			this.mapCachedSchemas = CreateSchemaMap(this.sourceColumns);
			
		}
		
		PAx tableRef = null;
		
		sTableName = null;

		tableRef = expression.Jf();
		
		if (tableRef != null && YTT.pj(tableRef.P()))
		{
						
			tableRef = null;
			
		}

		
		if (tableRef == null)
		{
	
			tableRef = defaultTableRef;
					
		}//if (tableRef == null)
						
		
		if (tableRef != null)
		{
		
			// P() is preferred; K() is only the fallback when P() is empty.
			sTableName = tableRef.P();

			if (YTT.pj(sTableName))
			{
						
				sTableName = tableRef.K();

			}//if (YTT.pj(sTableName))
			
			
		}//if (tableRef != null)
		
		// A lookup with no usable name goes to the same sentinel key that CreateSchemaMap uses for
		// columns without a table name, so it can still match those columns.
		if (YTT.pj(sTableName))
		{
							
			sTableName = "__no_table_ref_#evdefen";

		}//if (YTT.pj(sTableName))
		
		// Keys are stored lowercased, which makes the table match case-insensitive.
		sTableName = sTableName.ToLower();

		YCn schemaColumns = null;
		
		if (this.mapCachedSchemas.ContainsKey(sTableName))
		{
			
			schemaColumns = this.mapCachedSchemas.K(sTableName);

		}//if (mapCachedSchemas.ContainsKey(sTableName))
						

		if (schemaColumns != null)
		{
			
			// Any expression that is not a PVl is forced to look up by column name alone. With the
			// flag false, only PVl expressions take the r() branch.
			bool bAllowIgnoreTableRef = this.allowIgnoreTableRef;
			
			if (!bAllowIgnoreTableRef && !(expression is PVl))
			{
				

				bAllowIgnoreTableRef = true;
				
			}//if (!bAllowIgnoreTableRef)
			
			
			string sColumnName = expression.t();

			int nSourceColumnIndex;
			// An empty t() also falls through to the r() branch, even when ignoring the table ref
			// is allowed.
			if ((bAllowIgnoreTableRef) && !YTT.pj(sColumnName))
			{
							
				nSourceColumnIndex = schemaColumns.i((string)null, sColumnName);

			}
			else
			{
				
				string sTableColumnName = expression.r();

				nSourceColumnIndex = schemaColumns.i(sTableColumnName, (string)null);

			}//if (bAllowIgnoreTableRef)
						
			
			
			if (nSourceColumnIndex > -1)
			{
				return ((YJT<PQU>)schemaColumns).j(nSourceColumnIndex);

			}//if (nSourceColumnIndex > -1)
			
			
			//
			//Fall through to return statement below.
			//
			
		}//if (schemaColumns != null)
		
		return null;
		
	}
	
	/// <summary>
	/// Groups columns by lowercased Ja(), or by the sentinel key when Ja() is empty. A null array
	/// gives an empty map.
	/// </summary>
	private static gRl<string,YCn> CreateSchemaMap(PQU[] PQUSource) {
		
		
		gRl<string,YCn> map = new gRl<string,YCn>();


		if (PQUSource == null)
		{
			
			return map;
			
		}
		
		for (int i = 0; i < PQUSource.Length; i++)
		{

			PQU column = PQUSource[i];
	
			string sTableName = column.Ja();
			YCn schemaColumns;


			string sTableNameKey = YTT.pj(sTableName) ? "__no_table_ref_#evdefen" : sTableName.ToLower();

			if (map.ContainsKey(sTableNameKey))
			{
				
				schemaColumns = map.K(sTableNameKey);
				
			}
			else
			{
				
				schemaColumns = new YCn();
				
				// A group is registered only when it is first created, so only the first column of
				// each table supplies the InternalTableName alias.
				map.K(sTableNameKey, schemaColumns);


				string sInternalTableName = column.bM("InternalTableName");
				if (!YTT.pj(sInternalTableName))
				{
					
					string sInternalTableNameKey = sInternalTableName.ToLower();
					// The alias key refers to the same YCn instance, so columns added to this
					// group later are visible under both names.
					map.K(sInternalTableNameKey, schemaColumns);
					
				}//if (!YTT.pj(sInternalTableName))
				
				
			}//if (map.ContainsKey(sTableNameKey))
			
			
			schemaColumns.W(column);
						
		}//for (...)
	
		
		return map;
		
	}//private static gRl<string,YCn> CreateSchemaMap(PQU[] PQUSource)

 


/// <summary>
/// Builds one column per schema parameter that PRV.O returns for the base table, naming each after
/// its BaseColumnName metadata when that is present.
/// </summary>
public static PQU[] K(YWK connection, string sTableName, PfU<gQP> rowMetadata) {
	
	
		string sBaseTableName = null;

		// The loop stops at the first row whose TableName is non-null. An empty but non-null value
		// also stops it, and the code then falls back to sTableName below.
		for (int i = 0; i < rowMetadata.pS(); i++)
		{
			
			if (sBaseTableName == null)
			{
				
				sBaseTableName = rowMetadata.DM(i).ap("TableName");
					
			}
			else
			{
				
				break;
				
			}
			
		}//for (int i = 0; i < rowMetadata.pS(); i++)
		
		
		if (YTT.pj(sBaseTableName))
		{
			
			sBaseTableName = sTableName;
			
		}//if (YTT.pj(sBaseTableName))
		
		
		PRV schemaProvider = new PRV(connection, null);
		
		PQU[] inputParams = schemaProvider.O(sBaseTableName, rowMetadata, false);		
		
	
		PQU[] driverFillColumns = new PQU[inputParams.Length];
		
		for (int i = 0; i < inputParams.Length; i++)
		{
			
			PQU inputParam = inputParams[i];
			
			
			// rowMetadata is indexed with the same i as inputParams, so it needs at least as many
			// rows as PRV.O returned parameters.
			string sDataAdapterColumnName = rowMetadata.DM(i).ap("BaseColumnName");
						
			if (sDataAdapterColumnName == null)
			{
				
				sDataAdapterColumnName = inputParam.j();
				
			}
			
			// i becomes the column's index, and U() is passed as two of the arguments.
			driverFillColumns[i] = PQQ.x(i, inputParam.U(), inputParam.U(), sDataAdapterColumnName, inputParam.j(), inputParam);
			
		}//for (...)
		
		return driverFillColumns;
		
}//public static PQU[] K(...)	
	
/// <summary>
/// Builds a PAe holding one PVl per kept parameter, owned by tableRef.P(). A null or zero-length
/// array throws instead, and tableRef must be non-null otherwise.
/// </summary>
public static PAf K(PQU[] paramInfos, PAx tableRef, bool columnsOnly, PWx model) {
	
	
		if (paramInfos != null && paramInfos.Length > 0)
		{	
			
			
			Peg<Pei> exp = new Peg<Pei>();
		
			for (int i = 0; i < paramInfos.Length; i++)
			{
				
				
				PQU paramInfo = paramInfos[i];
				

				// This reduces to columnsOnly && !z(). With columnsOnly set, entries whose z() is
				// false are skipped; otherwise every entry is kept.
				if (columnsOnly && (!columnsOnly || !paramInfo.z()))
				{
					
					continue;
					
				}//if (columnsOnly && (!columnsOnly || !paramInfo.z()))
				
				
				PAx paramTableRef = null;
				Pei exInfo = null;
				
				string sColumnAlias = paramInfo.Jk();
				
				// With a model, the table name U() maps to the model's table ref and the alias
				// Jk() maps to a model expression. Without a model, the PVl has no table ref.
				if (model != null)
				{

					if (!YTT.pj(paramInfo.U()))
					{

						PAx modelTableRef = model.bR(paramInfo.U());
					
						if (modelTableRef != null)
						{

							paramTableRef = new PAx(modelTableRef.P());

						}//if (modelTableRef != null)
						
						
					}//if (!YTT.pj(param.U()))
					
					if (!YTT.pj(sColumnAlias))
					{

						exInfo = model.q(paramInfo.U(), sColumnAlias);

					}//if (!YTT.pj(sColumnAlias))
					
				
				}//if (model != null)
				
				
				PVl sExp;
				
				// When the model knows the alias, the PVl takes the model expression's r() and
				// keeps the alias; otherwise it uses the parameter's own j().
				if (exInfo != null)
				{
					
					sExp = new PVl(paramTableRef, exInfo.r(), sColumnAlias);
					
				}
				else
				{
					
					sExp = new PVl(paramTableRef, paramInfo.j());
					
				}//if (exInfo != null)
				
				
				exp.Add(sExp);
				
			}//for (...)

			string sUsername = tableRef.P();

			PAf from = new PAe(exp, null, null, null, null, false, new PAx(sUsername), null, false, null, null, false, null);
			
			return from;
			
		}//if (paramInfo.Length > 0)
		else
		{
			
			throw YQQ.L("MetadataSchemaMgr", "Unable to get schema.");
			
		}//if (paramInfo.Length > 0)
				
	}//public static PAf K(...)	

	/// <summary>
	/// Calls G without a model, so the items carry no table ref or alias mapping.
	/// </summary>
	public static PAD P(YCn PQUSource, string sOwner, bool columnsOnly) {
		
		return G(PQUSource, sOwner, columnsOnly, null);
		
	}//public static PAD P(YCn, string, bool)
	
	
	/// <summary>
	/// Counterpart of the array overload for YCn, reading the table name O(i), alias E(i), filter
	/// kk(i) and column name y(i) by index.
	/// </summary>
	public static PAD G(YCn PQUSource, string sOwner, bool columnsOnly, PWx model) {
		
		// When PQUSource.P() is true, nothing is built and the same error as the array overload is
		// thrown.
		if (!PQUSource.P())
		{
			
			Peg<Pei> exp = new Peg<Pei>();
		
			for (int i = 0; i < PQUSource.G(); i++)
			{
				
				if (columnsOnly && (!columnsOnly || !PQUSource.kk(i)))
				{
					
					continue;
					
				}//if (columnsOnly && (!columnsOnly || !PQUSource.kk(i)))
				
				
				PAx tableRef = null;
				Pei exInfo = null;
				
				string sColumnAlias = PQUSource.E(i);
				
				if (model != null)
				{

					if (!YTT.pj(PQUSource.O(i)))
					{

						PAx modelTableRef = model.bR(PQUSource.O(i));
					
						if (modelTableRef != null)
						{

							tableRef = new PAx(modelTableRef.P());

						}//if (modelTableRef != null)
						
						
					}//if (!YTT.pj(PQUSource.O(i)))
					
					if (!YTT.pj(sColumnAlias))
					{

						exInfo = model.q(PQUSource.O(i), sColumnAlias);

					}//if (!YTT.pj(sColumnAlias))
					
				
				}//if (model != null)
				
				
				PVl sExp;
				
				if (exInfo != null)
				{
					
					sExp = new PVl(tableRef, exInfo.r(), sColumnAlias);
					
				}
				else
				{
					
					sExp = new PVl(tableRef, PQUSource.y(i));
					
				}//if (exInfo != null)
				
				
				exp.Add(sExp);
				
			}//for (...)

			PAe from = new PAe(exp, null, null, null, null, false, new PAx(sOwner), null, false, null, null, false, null);
			
			
			PAD retVal = new PAD((PWx)from);
			
			return retVal;
			
		}//if (!PQUSource.P())
		else
		{
			
			throw YQQ.L("MetadataSchemaMgr", "Unable to get schema.");
			
		}//if (!PQUSource.P())
					
	}//public static PAD G(YCn, string, bool, PWx)	
	}//internal sealed class PMs : YVx

	/// <summary>
	/// Types the expressions within a query model. Plain columns come from cachedSchemas, keyed by
	/// lowercased table name.
	/// </summary>
	internal sealed class PMR : YVx
	{
	
	private PWx				model;
	private PAx				defaultTableRef;
	private gRl<string,YCn>	cachedSchemas;
	private YVC				expressionTyper;
	private YQV				columnResolver;
	/// <summary>
	/// When set, a reference to an unknown column of a known table yields a placeholder column
	/// instead of null.
	/// </summary>
	private bool			synthesizeMissingColumns;
		
	public PMR(YWP context, PWx model, gRl<string,YCn> cachedSchemas, bool synthesizeMissingColumns) {
		
		this.model = model;
		
		this.cachedSchemas = cachedSchemas;
		
		expressionTyper = new YVC();

		defaultTableRef = model.pM();
		
		// The resolver shares cachedSchemas and the default table, so columns that functions and
		// operators refer to are found through the same cache.
		columnResolver = new PMf(context, model, defaultTableRef, cachedSchemas);

		this.synthesizeMissingColumns = synthesizeMissingColumns;	
		
	}

	/// <summary>
	/// Checks PVP, Pen and PAY in that order; every other expression is treated as a table column
	/// reference.
	/// </summary>
	public override PQU HR(PAx parentTableRef, Pei expression) {
		
		PQU retVal;
		
		if (expression is PVP)
		{
	
			retVal = this.GetOperatorColumn((PVP)expression);

		}
		else if (expression is Pen)
		{
	
			retVal = this.GetLiteralColumn((Pen)expression);

		}
		else if (expression is PAY)
		{
						
			retVal = this.GetFunctionColumn((PAY)expression);
			
		}
		else
		{

			retVal = this.GetTableColumn(parentTableRef, expression);
			
		}
		
		return retVal;
		
	}//public override PQU HR(PAx parentTableRef, Pei expression)
		
	
	
	/// <summary>
	/// A literal has no source table, so its names are empty and its index is -1. Scale, precision
	/// and maximum size come from the type code q() via YAT; precision also depends on the computed
	/// scale.
	/// </summary>
	private PQU GetLiteralColumn(Pen literal) {
		
		POD literalType = literal.Jv();
		
		int scale = YAT.i(literalType.q());
		int precis = YAT.t(literalType.q(), scale);
		int max = YAT.G(literalType.q());
	
		PQU column = new PQU(-1, "", "", null, null, literal.r(), literal.t(), literalType.q(), 0, scale, precis, max,
							false, false, false, true, true, false, false, null, null, null);
		return column;
		
	}//private PQU GetLiteralColumn(Pen literal) 

	
	/// <summary>
	/// RX produces a typed wrapper whose RH resolves argument columns through columnResolver. The
	/// resulting type, scale, precision and size fill the new column.
	/// </summary>
	private PQU GetFunctionColumn(PAY pv) {
		
		PYe typedFunction = (PYe)this.expressionTyper.RX(pv);
		
		PWA typeInfo = typedFunction.RH(this.columnResolver);
		
		PQU column = new PQU(-1, "", "", null, null, pv.r(), pv.t(), typeInfo.P, 0, typeInfo.a, typeInfo.g, typeInfo.w,
							false, false, false, true, true, false, false, null, null, null);
		return column;
		
		
	}//private PQU GetFunctionColumn(PAY pv)


	private PQU GetOperatorColumn(PVP PVP) {
		
		Yxi typedOperation = (Yxi)this.expressionTyper.RX(PVP);
		
		PWA typeInfo = typedOperation.RH(this.columnResolver);
		
		PQU column = new PQU(-1, "", "", null, null, PVP.r(), PVP.t(), typeInfo.P, 0, typeInfo.a, typeInfo.g, typeInfo.w,
							false, false, false, true, true, false, false, null, null, null);
		
		
		return column;
		
	}//private PQU GetOperatorColumn(PVP PVP)
	
	
	/// <summary>
	/// Looks for a table in this order: the expression's own table, then the parent table, each
	/// resolved through the model by P(), and finally defaultTableRef. Returns null when no table
	/// or no cached schema is found.
	/// </summary>
	private PQU GetTableColumn(PAx parentTableRef, Pei expression) {
		
		

		PAx tableRef;
	
		if (expression.Jf() != null)
		{
					
			tableRef = model.bR(expression.Jf().P());
						
		}
		else if (parentTableRef != null)
		{
			
			tableRef = model.bR(parentTableRef.P());
			
		}//if (tableRef == null)
		else
		{
						
			tableRef = defaultTableRef;
			
		}//if (tableRef == null)
			
		
		if (tableRef == null)
		{
			return null;
		}
		// The lookup uses m(), not P(), lowercased to match the cache keys.
		string sTableName = tableRef.m();

		string sTableNameLeadName = sTableName.ToLower();

		YCn schemaColumns;



		if (cachedSchemas.ContainsKey(sTableNameLeadName))
		{
			
			schemaColumns = cachedSchemas.K(sTableNameLeadName);

			string sColumnName = expression.r();


			if (schemaColumns != null && schemaColumns.m(sColumnName))
			{

				PQU column = schemaColumns.F(sColumnName);
				

				// When model.JQ() is true, a new column with index -1 is copied from the cached
				// one. Otherwise the cached instance itself is returned and shared by every
				// caller.
				if (model != null && model.JQ())
				{

					PQU newColumn = new PQU(-1, column.r(), column.F(), column.U(), column.j(), column.A(), 
								0, column.h(), column.L(), column.q(),
								false, false, false, true, false, false, false, column.VV(), 
								column.Vr(), PQn.L(column));
							
					return newColumn;

				}//if (model != null && model.JQ())

								

				return column;

			}//if (schemaColumns != null && schemaColumns.m(sColumnName))
			

			// Applies only when the table is in the cache; an unknown table still yields null.
			if (synthesizeMissingColumns)
			{
				
				PQU column = new PQU(-1, "", "", sTableName, sColumnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false,
									false, null, null, null);
					
				return column;
				
			}//if (synthesizeMissingColumns)
			
			
		}//if (cachedSchemas.ContainsKey(sTableNameLeadName))
					
		return null;
		
	}//private PQU GetTableColumn(PAx parentTableRef, Pei expression)
	
	}//internal sealed class PMR : YVx

	/// <summary>
	/// The column resolver used while typing functions and operators. It maps an expression to a
	/// cached column by lowercased table name m().
	/// </summary>
	internal sealed class PMf : YQA
		{

	private gRl<string,YCn>	cachedSchemas;
	private string			defaultTableName;
	
	public PMf(YWP context, PWx model, PAx defaultTableRef, gRl<string,YCn> cachedSchemas) : base(context, model, null) {
		
				
		// Null when there is no default table; unqualified expressions then resolve to null.
		this.defaultTableName = (defaultTableRef!=null) ? defaultTableRef.m().ToLower() : null;

		this.cachedSchemas = cachedSchemas;
				
	}


	public override PQU uQ(Pei expression) {
			
		string sTableName = this.defaultTableName;
			
		PAx tableRef = expression.Jf();

		if (tableRef != null)
		{
				
			sTableName = tableRef.m().ToLower();


		}//if (tableRef != null)
			
			
		if (!YTT.pj(sTableName) && this.cachedSchemas.ContainsKey(sTableName))
		{
			
			YCn schemaColumns = this.cachedSchemas.K(sTableName);
				
			int nIndex;
				
			// Ju() selects lookup by t() alone, otherwise by r(), mirroring the two lookup forms
			// in PMs.HR.
			if (expression.Ju())
			{

				nIndex = schemaColumns.i((string)null, expression.t());

			}
			else
			{
				
				nIndex = schemaColumns.i(expression.r(), (string)null);

			}//if (expression.Ju())
			
				
			if (nIndex > -1)
			{
				
				PQU pqu = ((YJT<PQU>)schemaColumns).j(nIndex);
				
				return pqu;
				
			}//if (nIndex > -1)
			
		}//if (!YTT.pj(sTableName) && this.cachedSchemas.ContainsKey(sTableName))
		
		return null;
		
	}
	
	} 
}
