/*
 * Base class for page-based readers: subclasses fetch raw pages through Hj and report through Gj
 * whether more pages remain. GI turns the first non-empty page into the cached result biw. Along
 * the way, rows flagged with @isschema are split off into bix, and for table queries a JA column
 * description is built from metadata and from the field names seen in rows. Mode Q, tested through
 * fM, then trims the result to no rows, one row or the whole page. The constructor registers the
 * instance in context H as "pageprovider", and GB clears the cached result and the context's
 * "statestore".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;


namespace dxo220r
{
    abstract class DBu : DDr, DDC, rr
    {

	protected internal qD S;

	protected internal LX V;

	protected internal Xvu l;


	protected internal XWG H;

	protected internal object m;

	protected internal uA bis;

	protected internal DqT v;

	protected internal int Q;

	protected internal int F;

	protected internal long r;

	protected internal long bit;

	protected internal System.Exception biu;


	protected internal bool biv;

	protected internal DCO<XAX> biw;
	protected internal DCO<XAX> bix;

	protected internal JA C;

	protected internal System.Collections.Generic.Queue<string> A;


	protected internal DBu(qD parent, LX settings, XWG context, Xvu options, uA source, DqT query, object state, int mode)
	{

	    this.S = parent;
	    this.V = settings;
	    this.l = options;
	    this.bis = source;
	    this.v = query;
	    this.Q = mode;
	    this.H = context;
	    this.m = state;

	    this.biv = false;

	    this.bit = XvD.X();

	    this.A = new System.Collections.Generic.Queue<string>();


	    // Register the page provider
	    this.H.Sm("pageprovider", this);

	}
	public DCO<XAX> GZ()
	{

	    DCO<XAX> result = this.bix;

	    return result;

	}

	public JA Hx()
	{

	  JA result = this.C;

	  return result;

	}


      public abstract bool Gj();

	public abstract string Gq();

	protected internal abstract DCO<XAX> Hj();

	public abstract void fA(string value);

		
      public DCO<XAX> GI()
      {
  	  DCO<XAX> page;

	    bool isKeyNotFound;
	    bool isTableQuery;
	    DPf table;
	    DPv statement;
	    DPf parsed;

	    bool inSchema;
	    DCO<XAX> dataRows;



          int i;

          XAX row;

	    DCO<XAX> result;

	    // Once computed, the result stays cached in biw, and later calls return it without calling
	    // Hj until GB clears it.
	    if (this.biw != null)
	    {

		    result = this.biw;

		    return result;
	    }


		    page = null;

		    // Recover from a missing key with an empty page, unless ThrowsKeyNotFound is set
		    try
		    {

			    page = this.Hj();
		    }
		    catch (BL ex)
		    {

			    // A BL is absorbed only when nG.BW matches it against DXD and the
			    // ThrowsKeyNotFound setting is false. The page then becomes empty, and the
			    // exception is kept for Hf.
			    isKeyNotFound = nG.BW(ex, typeof(DXD));
			    if (((!isKeyNotFound) || this.V.uf("ThrowsKeyNotFound", false)))
			    {

				    throw ;
			    }

			    page = new DCO<XAX>();

			    this.biu = ex;

		    }

	    // biv records that a non-empty or final page has been reached. While it is false, the loop
	    // classifies each page and keeps fetching while pages are empty and Gj reports more.
	    if (!this.biv)
	    {

		    while (true)
		    {

			    isTableQuery = Gn.DX(this.v, this.V);

			    if (isTableQuery)
			    {

				    table = null;

				    // Without a U() object, the table comes from parsing the query text: a DPf is
				    // built only when parsed.z() has at least three entries, otherwise DUMMY is
				    // used.
				    if (this.v.p().U() == null)
				    {

					    statement = new DPv(this.v.p().N());
					    parsed = DWO.b(statement);

					    if (parsed.z().Length >= 3)
					    {

						    table = new DPf(parsed.i());
					    }
				    }
				    else
				    {

					    table = this.v.p().U().CB();
				    }

				    if (table == null)
				    {

					    table = new DPf("DUMMY");
				    }

				    // Pages carrying schema rows leave C null. Otherwise C is rebuilt for every
				    // page the loop visits, so the last page examined decides it.
				    if (this.W(page))
				    {

					    this.C = null;
				    }
				    else
				    {

					    this.C = this.BuildSchema(table.h(), table.X(), table.i(), page);
				    }


				    // fM.L gives an empty result, and fM.N keeps only the first row, leaving biw
				    // unchanged when the page is empty. Any other mode keeps the whole page.
				    if (fM.L(this.Q))
				    {

					    this.biw = new DCO<XAX>();
				    }
				    else if (fM.N(this.Q))
				    {

					    if (page != null && page.Ck() > 0)
					    {

						    this.biw = new DCO<XAX>();
						    this.biw.Add(page.Ge(0));

					    }

				    }
				    else
				    {

					    this.biw = page;
				    }
			    }
			    else
			    {

				    if (this.W(page))
				    {

					    inSchema = true;

					    this.bix = new DCO<XAX>();
					    dataRows = new DCO<XAX>();

                        // Leading @isschema rows go to bix. Once bix holds a row, the first
                        // non-schema row ends the schema block, so later @isschema rows count as
                        // data. Non-schema rows that come before any schema row are data but do
                        // not end the block.
                        for (i = 0; i < page.Ck(); i++)
                        {

							    row = page.Ge(i);

							    if (inSchema && row.nS("@isschema") != null)
							    {

								    this.bix.Add(row);

							    }
							    else
							    {

								    if (this.bix.Ck() > 0)
								    {
									    inSchema = false;

								    }
								    dataRows.Add(row);
							    }

                        }

					    if (fM.L(this.Q))
					    {

						    this.biw = new DCO<XAX>();
					    }
					    else if (fM.N(this.Q))
					    {


						    if (dataRows != null && dataRows.Ck() > 0)
						    {
							    this.biw = new DCO<XAX>();
							    this.biw.Add(dataRows.Ge(0));
						    }
					    }
					    else
					    {

						    this.biw = dataRows;
					    }

				    }
				    else
				    {

					    if (fM.L(this.Q))
					    {

						    this.biw = new DCO<XAX>();
					    }
					    else if (fM.N(this.Q))
					    {


						    if (page != null && page.Ck() > 0)
						    {
							    this.biw = new DCO<XAX>();
							    this.biw.Add(page.Ge(0));
						    }
					    }
					    else
					    {

						    this.biw = page;
					    }
				    }
			    }

			    // A non-empty page ends the loop. An empty page triggers another Hj call when Gj
			    // is true; otherwise the loop stops with whatever result that empty page produced.
			    if ((page != null && page.Ck() > 0))
			    {

				    this.biv = true;

			    }
			    else if (this.Gj())
			    {

			        page = Hj();
			    }
			    else
			    {

				    this.biv = true;
			    }

			    if (this.biv)
			    {

			        break;
			    }
		    }
	    }
	    else
	    {

		    // This branch runs when biv is already set but biw is null, as after GB. It skips
		    // empty pages while Gj is true and stores the raw page with no schema split and no
		    // mode trimming.
		    while ((page == null || page.Ck() == 0) && this.Gj())
		    {

			    page = this.Hj();
		    }

		    this.biw = page;
	    }

	    result = this.biw;

	    return result;
      }


	protected internal static void L(LX settings, DhW request)
	{

	  // The DTD request runs only for its errors: the first reported error is thrown, and nothing
	  // is returned.
	  DTD query = new DTD(settings, request);

	  query.GY();

	    DCO<nS> errors = query.X();

	    if ( errors.Ck() > 0)
	    {

		    throw errors.Ge(0);
	    }

      }

	protected internal DCO<XAX> d(DTD query)
	{

	    // Rows are fetched before the errors are checked; any error discards them by throwing the
	    // first one.
	    DCO<XAX> rows = query.Gr();

          DCO<nS> errors = query.X();

	    DCO<XAX> result;

	    if ( errors.Ck() > 0)
	    {

		    throw errors.Ge(0);
	    }
	    else {

		    result = rows;

		    return result;

	    }

	}

      protected internal static Xvu o(Xvu source)
      {

	  Xvu copy;

          Xvi keys;

	  object key;

	  Xvu result;

          // A null source yields a new empty Xvu rather than null; otherwise every key is copied
          // with its value into a fresh map.
          if (source == null)
	    {
		    result = new Xvu();
	    }
	    else
	    {

		    copy = new Xvu();

            for (keys = source.o(); keys.wY(); ) {
							
                            key = keys.ww();

                            copy.F(key, source.W(key));

            }

	      result = copy;
		    return result;
	    }
            return result;
      }



      /// <summary>
      /// Clear the state store in case the driver needs to clear the cache.
      /// </summary>

      public virtual void GB()
      {

	  DDW stateStore;

	    if (this.biw != null)
	    {

		    this.biw = null;
	    }

          // The context may hold no statestore, in which case only the cached result is cleared.
          stateStore = (DDW)this.H.nx("statestore");

	    if (stateStore != null)
	    {

		    stateStore.Hn();
	    }

      }

      /// <summary>
      /// Get caught exceptions. 
      /// </summary>
      /// <returns> The last caught exception
      /// </returns>

      public System.Exception Hf()
      {

        System.Exception error = this.biu;

        return error;
      }

      protected internal bool W(DCO<XAX> rows)
      {

          int i;

          XAX row;

	    bool found;

          if (rows != null)
          {

              if (rows.Ck() > 0)
              {

                 i = 0;
                    
                  while (true)
                  {

                      row = rows.Ge(i);

                        try {

					    if (row.nS("@isschema") != null) {
						    return true;
					    }

                        } catch (BL) {}

                        i++;

                        if (i >=  rows.Ck() )
                        {

                            break;
                        }
                   }
              }
          }

	  found=false;
          return found;

      }

      private JA BuildSchema(string catalog, string schema, string table, DCO<XAX> rows)
      {

          DCO<DAO> columns = new DCO<DAO>();


	  // Metadata columns come first. Only entries with M(i) == 6 become columns, and their names
	  // are recorded so that columns derived from rows never duplicate them.
	  DTv metadata = this.V.g(catalog, schema, table);

          DCO<string> names = new DCO<string>();

          int i;
          int size;

	  string catalogName, schemaName, tableName, columnName, typeName;

 	  int ordinal;

	    DTC keys;
          string key;
          XAX row;


          string[] fields;

      
          int k;

      
          string field;
	  int count;

	  string arrayName, name;


	  int index;


	    JA result;



	  if (metadata.o() > 0)
	  {

		  for (i = 0; i < metadata.o(); i++)
		  {

			  if (metadata.M(i) == 6)
			  {

			      catalogName = metadata.W(i);

			      schemaName = metadata.y(i);

			      tableName = metadata.p(i);

			      columnName = metadata.Q(i);

			      size = metadata.g(i);

			      ordinal = metadata.E(i);

			      typeName = DOL.E(metadata.a(i));

			      columns.Add(DOL.x(catalogName, schemaName, tableName, columnName, "" + size, ordinal, typeName, false, true, (string)null, "", "", "", false, (string)null, false));


			      names.Add(columnName);
			  }

		  }


	  }


	  // When no catalog or schema is given, V.Df() and V.Du() supply the defaults for columns
	  // derived from row data.
	  catalogName = catalog;

	  if (catalogName == null)
	  {
	    catalogName = this.V.Df();
	  }

	  schemaName = schema;

	  if (schemaName == null)
	  {
	    schemaName = this.V.Du();
	  }


	  ordinal = 0;


	  Hashtable schemaTable = null;
	  // When the first row is an XAS whose wD() is true, its wl() table supplies the extra column
	  // names and the per-row scan is skipped.
	  if ((rows != null) && (rows.Ck() > 0) && ((XAS)(object)rows.Ge(0)).wD())
	  {

      	  schemaTable = ((XAS)(object)rows.Ge(0)).wl();
	  } 


	  if (schemaTable != null)
	  {

		  keys = new DTC(schemaTable);
		  keys.L();


		  for (i = 0; i < keys.o(); i++)
		  {


		    key = keys.g(i);
		    if (!this.ContainsName(names, key))
		    {


			    // Extra columns are declared as string with size 2000, and their ordinal counts
			    // from 0 independently of the metadata ordinals.
			    columns.Add(DOL.x(catalogName, schemaName, table, keys.g(i), "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));


			    names.Add(key);
			  }
		  }

	  }
	  else if (rows != null)
	  {

		  XvM<XAX> enumerator = rows.N();
		  try
		  {

			  while (enumerator.MoveNext())
			  {

				  row = enumerator.Current;
				  fields = row.wP();

				  for (k = 0; k < fields.Length; k++)
				  {

					  field = fields[k];

					  if (schemaTable == null)
					  {
						  count = row.nG(field);

					  } else {


						  count = 1;
                               

					  }

					  // When V.U() is true, repeated fields collapse to a single column; a count
					  // of 0 stays 0, and that field adds no columns.
					  if (this.V.U())
					  {

						  count = count > 0 ? 1 : 0;
					  }

					  // A field appearing more than once gets a field# column plus numbered ones.
					  // With count 3 for "tag", the columns are tag#, then tag# followed by
					  // nG.FY(1), FY(2) and FY(3).
					  if (count > 1)
					  {

						  arrayName = field + "#";
						  if (!this.ContainsName(names, arrayName))
						  {

							  columns.Add(DOL.x(catalogName, schemaName, table, arrayName, "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));

							  names.Add(arrayName);
						  }
					  }

					  for (index = 0; index < count; index++)
					  {

						  if (count > 1)
						  {


							  name = field + "#" + nG.FY(index + 1);
						  }
						  else
						  {


							  name = field;
						  }


						  // A name matching rows@next under nG.FI never becomes a column, and
						  // neither does a name already present.
						  if (nG.FI(name, "rows@next"))
						  {

						  }
						  else if (this.ContainsName(names, name))
						  {

						  }
						  else
						  {

							  columns.Add(DOL.x(catalogName, schemaName, table, name, "2000", ordinal++, "string", false, true, (string)null, "", "", "", false, (string)null, false));

							  names.Add(name);
						  }
					  }


				  }


			  }
		  }
		  finally
		  {

			  if (enumerator != null)
			  {
				  ((IDisposable)enumerator).Dispose();
			  }
		  }

	  }


      result = new JA(columns.U(typeof(DAO)));

      return result;

    }

	/// <summary>
	/// Linear search comparing names with nG.FI. It runs for every candidate name, so the work
	/// grows with the square of the column count.
	/// </summary>
	private bool ContainsName(DCO<string> list, string name)
	{

        string item;

	    bool found;

	    XvM<string> enumerator = list.N();
	    try
	    {

	        while (enumerator.MoveNext())
	        {

		       item = enumerator.Current;
               if (nG.FI(item, name))
               {

                   found = true;

                   return found;
               }
	       
	        }
	    }
	    finally
	    {

	        if (enumerator != null)
	        {
	            ((IDisposable)enumerator).Dispose();
	        }
	    }

	    found = false;

	    return found;
	}
    }
}
