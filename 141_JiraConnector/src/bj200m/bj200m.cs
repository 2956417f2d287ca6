/*
 * Sets the driver's capability settings and maps operation names to handler types in a static
 * constructor, and builds a chain of request handlers whose members depend on the mode. The map is
 * filled once, before the class is first used. A separate operation creates a custom field: it
 * posts a JSON body built from the input row, then rewrites the response row so that only the
 * field's id, key and name remain.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using EvdeFen.ADO;
using EvdeFen.Data;
using EvdeFen.Data.Core;
using EvdeFen.Data.Tools;
using EvdeFen.ODBC;
using EvdeFen.Upd;
using EvdeFen.Util.sup;
using EvdeFen.Util.Upd;
using EvdeFen.Utilities;
using EvdeFen.Utilities.Certificate;
using EvdeFen.Xml.XSerialize;
using EvdeFen.Xml.XSerialize.Model;
using Ionic.Zip;
using Parse;
using Rsb;

namespace bj200m
{
	/// <summary>Holds the driver settings and the registry of its operations.</summary>
	internal class AfQ
	{
		/// <summary>
		/// Keys are upper-case operation names and values are the handler types registered for them
		/// in the static constructor.
		/// </summary>
		public static UgZ<string, Type> C;
		public static UgZ<string, Type> E;
		public static gLS czm;

		/// <summary>Builds the chain of request handlers.</summary>
		public static Wc BB(SO settings, gLt mode)
		{
			// Innermost handler of the chain; it is given null as its next handler, so the chain
			// ends here.
			Wc chain = new gem(settings, null);
			chain = new geU(settings, chain);
			// Compares mode by reference identity with gLt.u. Only that mode adds UAO and AfW to
			// the chain.
			if (ReferenceEquals(mode, gLt.u))
			{
				chain = new UAO(settings, chain);
				chain = new BZ(settings, chain);
				chain = new Rn(settings, chain);
				chain = new AfW(settings, chain);
			}
			else
			{
				chain = new BZ(settings, chain);
				chain = new Rn(settings, chain);
			}

			// Each new handler wraps the one built before it. The returned handler is the last one
			// created, so it is the outermost: AfW in mode gLt.u and Rn otherwise.
			return chain;
		}

		static AfQ()
		{
			C = new UgZ<string, Type>();
			E = null;
			czm = new gLS();
			czm.R(gLc.DefaultSelectList, "*");
			czm.R(gLc.SupportsPaging, true);
			czm.R(gLc.SupportsTransactions, false);
			czm.R(gLc.SupportsStoredProcedures, true);
			czm.R(gLc.BuiltInScripts, new string[] { "CreateSchema.RSB" });
			// These are one comma-separated string, not an array like the other list settings.
			czm.R(gLc.SensitiveProperties, "User,ApiToken,Password");
			czm.R(gLc.DateFormat, "yyyy-MM-dd");
			czm.R(gLc.PseudoColumns, new string[]
			{
				"JQL", "Attachments", "Comment", "Category", "SprintName", "SprintId", "Filter", "FilePath",
				"ContentEncoded", "Attachments=Name", "Watchers=IssueID", "Projects=Recent"
			});
			czm.R(gLc.LastModifiedColumns, new string[]
			{
				"Issues=Updated", "Worklogs=IssueUpdatedDate", "Comments=IssueUpdatedDate",
				"Attachments=IssueUpdatedDate", "IssueAffectedVersions=IssueUpdatedDate",
				"IssueChangelogs=IssueUpdatedDate", "IssueComponents=IssueUpdatedDate",
				"IssueFixVersions=IssueUpdatedDate", "IssueLinks=IssueUpdatedDate", "IssueSubtasks=IssueUpdatedDate",
				"IssueTransitions=IssueUpdatedDate"
			});
			czm.R(gLc.SupportsUpsert, false);
			czm.R(gLc.TableAliases, new string[] { "ProjectRoles", "Roles" });
			czm.R(gLc.SqlDialect, gtX.B);
			czm.R(gLc.CaseSensitivity, nV.o);
			czm.R(gLc.ConnectionType, typeof(Aff));
			czm.R(gLc.SchemaProviderType, typeof(AfS));
			czm.R(gLc.RequiredProperties, new string[] { "User", "URL" });
			czm.R(gLc.AuthScheme, gjh.G);
			// Each operation name is registered with the type that runs it. For example,
			// "MELMETRO.JIRAADOOPS.SELECT" maps to AfL, the paging select.
			C.R("MELMETRO.JIRAADOOPS.SELECT", typeof(AfL));
			C.R("MELMETRO.JIRAADOOPS.INSERT", typeof(AfU));
			C.R("MELMETRO.JIRAADOOPS.UPDATE", typeof(AfR));
			C.R("MELMETRO.JIRAADOOPS.DELETE", typeof(Afj));
			C.R("MELMETRO.JIRAADOOPS.LISTTABLES", typeof(AfO));
			C.R("MELMETRO.JIRAADOOPS.LISTVIEWS", typeof(Afy));
			C.R("MELMETRO.JIRAADOOPS.LISTCOLUMNS", typeof(Afd));
			C.R("MELMETRO.JIRAADOOPS.TESTCONNECTION", typeof(Afh));
			C.R("MELMETRO.JIRAADOOPS.EXECUTEOPERATION", typeof(Afg));
			C.R("COREOPS.CREATESCHEMA", typeof(hy));
		}
	}

	/// <summary>Creates a custom field through the version 3 API.</summary>
	internal class Afn : Ve, At, Af
	{
		#region Execute

		/// <summary>Query string.</summary>
		public string QL()
		{
			return null;
		}

		/// <summary>Entry point for API.</summary>
		public void QQ(Ucf a)
		{
			string url = a.NX("BaseApiUrl");
			// tX.Xm is given "api/2" and "api/3", so a base URL such as ".../rest/api/2/" is sent
			// on as ".../rest/api/3/field/".
			url = tX.Xm(url, "api/2", "api/3") + "field/";
			// The output is attached to the request before sending so that the response is read as
			// JSON.
			AfX request = new AfX(a, this.CreateOutput(a));
			request.c(this.BuildRequestBody(a), url);
			request.l("post");
		}

		/// <summary>Returns the id, key and name of the created field.</summary>
		public virtual void mJ(Ucf a)
		{
			string id = a.dp().iU("id");
			string key = a.dp().iU("key");
			string name = a.dp().iU("name");
			// Both collections are cleared before re-adding, so the returned row holds only id,
			// key and name.
			a.dp().di().Clear();
			a.dp().dd().Clear();
			a.dp().rC("id", id);
			a.dp().rC("key", key);
			a.dp().rC("name", name);
			a.dr();
		}

		public virtual void my(geB<UOy> a)
		{
		}

		#endregion

		#region PrivateMethods

		/// <summary>Builds the JSON body of the new field.</summary>
		private string BuildRequestBody(Ucf a)
		{
			UOy inputs = a.dy();
			string name = inputs.iU("Name");
			string type = inputs.iU("Type");
			string searcherKey = inputs.iU("SearcherKey");
			ej body = new ej();
			body.o("/json/name", name, AV<AR>.F);
			body.o("/json/type", type, AV<AR>.F);
			// Description is left out of the body when it is empty. Name, type and searcherKey are
			// written even when their values are empty.
			if (!tX.oP(inputs.iU("Description")))
			{
				body.o("/json/description", inputs.iU("Description"), AV<AR>.F);
			}

			body.o("/json/searcherKey", searcherKey, AV<AR>.F);
			return body.ToString();
		}

		/// <summary>Creates the output that reads the JSON response.</summary>
		private AeK CreateOutput(Ucf a)
		{
			AeK output = new AeK(a, false);
			// Response rows are read from the JSON root element.
			output.cvy.Add("/json");
			output.si(this);
			output.wU();
			return output;
		}

		#endregion
	}
}
