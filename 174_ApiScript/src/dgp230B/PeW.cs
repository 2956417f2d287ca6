/*
 * Runs CREATE TABLE either through the normal plan-and-execute path or, when Mx has enabled schema
 * generation, by filling the CreateUserTable.rsb template. Mx must run first because it sets
 * generateSchemaFiles. Either path may be followed by a cache reset whose failure is only logged.
 */
using System;

namespace dgp230B
{
	/// <summary>Implements the CreateTableStatement class for the MongoDB provider.</summary>
	/// <remarks>The CreateTableStatement class is used in the execution of SQL CREATE TABLE queries against the
	/// provider. It is used in combination with other classes to correctly execute a SQL CREATE TABLE query.</remarks>
	internal sealed class PeW : RZ
	{
		private ZG schemaContent;

		protected internal override eD Ms()
		{
			jPb execData = new jPb(C, E, null, null);
			eD res = null;
			// generateSchemaFiles is decided in Mx, so Ms must run after it.
			if (generateSchemaFiles)
			{
				res = CreateUserTable();
			}
			else
			{
				Dc source = W();
				P = wr(source, execData);
				res = W().KM(P, u, bnl);
			}

			// The reset runs only when option 121 is set. An exception here is logged at level 3,
			// and the statement result is still returned.
			if (bni.we((jWG)121, false))
			{
				try
				{
					m();
				}
				catch (Exception ex)
				{
					bni.KC(3, XH.TP, ("Resetting cache in CREATE TABLE statement is failed. Error: " 
                        + Ga.Ld(ex)), new object[0]);
				}
			}

			return (res);
		}

		protected internal override void Mx()
		{
			base.Mx();
			if (s && !bni.bK(Zy.A))
				throw Zc.q("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"CREATE"});
			string sMode = bni.NN("GenerateSchemaFiles");
			bool bignore = bni.uQ("_ignore_generateschemafiles", false);
			// Schema generation is on only when the GenerateSchemaFiles mode matches OnCreate and
			// _ignore_generateschemafiles is false. It then needs a second permission check.
			generateSchemaFiles = (Ga.uB("OnCreate", sMode) && bignore == false);
			if (generateSchemaFiles == true && s && !bni.bK(Zy.w))
				throw Zc.q("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"CREATE SCHEMA"});
		}

		/// <summary>
		/// When the template is missing, nothing is created and an m(0) result is returned.
		/// Otherwise the template inputs come from the parsed table definition, and the template's
		/// AffectedTables count decides whether bni.ux is told about the new table.
		/// </summary>
		private eD CreateUserTable()
        {
            PTF ct = C.a();
            PTk<PTD> cd = ct.D();
            ZG content = GetContent();
            ZD template = content.f("CreateUserTable.rsb");
            if (template != null)
            {
                PPb tableCols = new PPb();
                jFQ rs = content.k(null, tableCols);
                vPX robj = (vPX)(object)rs.Oj();
                jZc root = robj.S();
                PcF tn = ct.AY();

                root.xe("CreateNotExist", string.Concat((object)ct.L()));
                // An empty catalog or schema part falls back to the connection's value from
                // bni.NI() or bni.Nr().
                if (Ga.UG(tn.k()))
                {
                    root.xe("CatalogName", bni.NI());
                }
                else
                {
                    root.xe("CatalogName", tn.k());
                }
                if (Ga.UG(tn.c()))
                {
                    root.xe("SchemaName", bni.Nr());
                }
                else
                {
                    root.xe("SchemaName", tn.c());
                }
                root.xe("TableName", tn.D());

                // Each column property goes into a "#"-suffixed input at index i, so all eight
                // inputs stay aligned per column; a null scale becomes an empty string.
                for (int i = 0; i < cd.m(); i++)
                {
                    PTD col = cd.f(i);
                    root.NI("ColumnNames#", col.f, i);
                    root.NI("ColumnDataTypes#", col.a, i);
                    root.NI("ColumnSizes#", col.E, i);
                    root.NI("ColumnScales#", col.T == null ? "" : col.T, i);
                    root.NI("ColumnIsKeys#", string.Concat((object)col.q), i);
                    root.NI("ColumnIsNulls#", string.Concat((object)col.X), i);
                    root.NI("ColumnDefaults#", col.N, i);
                    root.NI("ColumnAutoIncrements#", col.s, i);
                }

                root.xe("location", bni.ij());
                content.D(rs, template);

                Psk<vPy> rows = tableCols.E();
                int affectedTables = 0;
                // With no result rows, or an unparsable value, the count stays 0 and bni.ux is not
                // called.
                if (rows.Ar() > 0)
                {
                    affectedTables = Ga.ud(rows.xg(0).PH("AffectedTables"), 0);
                }
                if (affectedTables > 0)
                {
                    bni.ux(tn.k(), tn.c(), tn.D());
                }
            }

            return new Pes(bni, null).m(0).L();
        }

		private ZG GetContent()
		{
			ZG result;
			if (schemaContent == null)
			{
				schemaContent = new ZG(x, W());
			}

			result = schemaContent;
			return result;
		}
		private bool generateSchemaFiles = false;
	}
}
