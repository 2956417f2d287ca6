using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using bj200m;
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
	/// <summary>Performs the LIST COLUMNS operation.</summary>
	internal class Afd : Aet
	{
		#region Execute

		/// <summary>Gets the schema for the Column list.</summary>
		///This method populates a ResultSet based upon a column list.
		public override void wJ()
		{
			// Only the listed internal tables and Issues produce columns; any other table name
			// leaves the result empty.
			string tableName = ((AAc)this).D;
			bool isUsers = tX.Dm(tableName, "Users");
			bool isAttachments = tX.Dm(tableName, "Attachments");
			bool isProjects = tX.Dm(tableName, "Projects");
			bool isComments = tX.Dm(tableName, "Comments");
			bool isWatcher = tX.Dm(tableName, "Watchers");
			bool isWorklogs = tX.Dm(tableName, "Worklogs");
			bool isIssueChangeLogs = tX.Dm(tableName, "IssueChangeLogs");
			bool isRoles = tX.Dm(tableName, "Roles");
			bool isFavouriteFilters = tX.Dm(tableName, "FavouriteFilters");
			bool isFilters = tX.Dm(tableName, "Filters");
			bool isTimeTrackingProviders = tX.Dm(tableName, "TimeTrackingProviders");

			bool isIssueCustomFieldOptions = tX.Dm(tableName, "IssueCustomFieldOptions");

			bool isIssues = tX.Dm(tableName, "Issues");
			bool isInternalTable = isUsers || isAttachments || isProjects || isComments || isWatcher || isWorklogs ||
			                       isIssueChangeLogs || isRoles || isFavouriteFilters || isFilters || isTimeTrackingProviders ||
			                       isIssueCustomFieldOptions;

			// Internal tables take their columns from the schema files returned by wQ, while
			// Issues builds its columns from the field list requested in wy.
			if (isInternalTable)
			{
				o();
				this.S();
			}
			else if (isIssues)
			{
				base.wJ();
			}
		}

		/// <summary>Sets the URL of the field list.</summary>
		public override void wy()
		{
			this.u = cuq + "field";
			base.E.F(new Afe(a));
		}

		/// <summary>No per-row processing is needed.</summary>
		public override void Ea(UOy r)
		{
		}

		#endregion

		#region AdditionalPartFunctions

		/// <summary>Returns the schema files of the internal tables.</summary>
		///The files differ between the cloud and the server version.
		public override UpX wQ()
		{
			// Keys are lower case, and each must name a file for the matching table.
			UpX schemaFiles = new UpX();
			schemaFiles.n("issues", "IssuesInternal.rsd");
			if (cut)
			{
				schemaFiles.n("users", "UsersCloudInternal.rsd");
				schemaFiles.n("projects", "ProjectsCloudInternal.rsd");
				schemaFiles.n("attachments", "AttachmentsCloudInternal.rsd");
				schemaFiles.n("comments", "CommentsCloudInternal.rsd");
				schemaFiles.n("watchers", "WatchersCloudInternal.rsd");
				schemaFiles.n("worklogs", "WorklogsCloudInternal.rsd");
				schemaFiles.n("issuechangelogs", "IssueChangelogsCloudInternal.rsd");
				schemaFiles.n("roles", "RolesCloudInternal.rsd");
				schemaFiles.n("favouritefilters", "FavouriteFiltersCloudInternal.rsd");
				schemaFiles.n("filters", "FiltersCloudInternal.rsd");
				schemaFiles.n("timetrackingproviders", "TimeTrackingProvidersCloudInternal.rsd");
				schemaFiles.n("issuecustomfieldoptions", "IssueCustomFieldOptionsCloudInternal.rsd");
			}
			else
			{
				schemaFiles.n("users", "UsersServerInternal.rsd");
				schemaFiles.n("projects", "ProjectsServerInternal.rsd");
				schemaFiles.n("attachments", "AttachmentsServerInternal.rsd");
				schemaFiles.n("comments", "CommentsServerInternal.rsd");
				schemaFiles.n("watchers", "WatchersServerInternal.rsd");
				schemaFiles.n("worklogs", "WorklogsServerInternal.rsd");
				schemaFiles.n("issuechangelogs", "IssueChangelogsServerInternal.rsd");
				schemaFiles.n("roles", "RolesServerInternal.rsd");
				schemaFiles.n("favouritefilters", "FavouriteFiltersServerInternal.rsd");
			}

			return schemaFiles;
		}

		#endregion
	}

	/// <summary>Performs the LIST TABLES operation.</summary>
	internal class AfO : AeW
	{
		#region Execute

		/// <summary>Gets the schema for the Table list.</summary>
		///This method populates a ResultSet based upon a table list.
		public override void wE()
		{
			wr();
		}

		/// <summary>No per-row processing is needed.</summary>
		public override void Ea(UOy r)
		{
		}

		#endregion

		#region AdditionalPartFunctions

		/// <summary>List the tables.</summary>
		///The method allows list a tables.
		public override void wr()
		{
			var tableResult = new AAX("Issues");
			tableResult.n("Create, modify, delete and query Issues in JIRA.");
			tableResult.g("other:IsIssues", "true");
			tableResult.g("other:IsSearch", "true");
			a.Add(tableResult);

			tableResult = new AAX("Users");
			tableResult.n("Query the available Users in JIRA.");
			a.Add(tableResult);

			tableResult = new AAX("Attachments");
			tableResult.n("Query, insert and delete the available Attachments in JIRA.");
			tableResult.g("other:XPath", "/json/issues");
			tableResult.g("other:RepeatElement", "Id");
			tableResult.g("other:SubRepeatElement", "/json/issues/fields/attachment");
			tableResult.g("other:IsSearch", "true");
			a.Add(tableResult);

			tableResult = new AAX("Projects");
			tableResult.n("Query, update, insert and delete the available Projects in JIRA.");
			tableResult.g("other:CloudXPath", "/json/values");
			a.Add(tableResult);

			tableResult = new AAX("Comments");
			tableResult.n("Query, create, modify and delete the available Comment types in JIRA.");
			tableResult.g("other:XPath", "/json/comments");
			tableResult.g("other:RepeatElement", "Id");
			tableResult.g("other:SubRepeatElement", "/json/issues/fields/comment/comments");
			tableResult.g("other:IsSearch", "true");
			a.Add(tableResult);

			tableResult = new AAX("Worklogs");
			tableResult.n("Create, modify, delete and query the available Worklogs in JIRA.");
			tableResult.g("other:XPath", "/json/worklogs");
			tableResult.g("other:RepeatElement", "Id");
			tableResult.g("other:SubRepeatElement", "/json/issues/fields/worklog/worklogs");
			tableResult.g("other:IsSearch", "true");
			a.Add(tableResult);
		}

		#endregion
	}

	/// <summary>Performs the LIST VIEWS operation.</summary>
	internal class Afy : Aef
	{
		#region Execute

		/// <summary>Gets the schema for the VIEW list.</summary>
		///This method populates a ResultSet based upon a view list.
		public override void wJ()
		{
			wy();
		}

		/// <summary>No per-row processing is needed.</summary>
		public override void Ea(UOy r)
		{
		}

		#endregion

		#region AdditionalPartFunctions

		/// <summary>List the views.</summary>
		///The method allows list a views.
		public override void wy()
		{
			AAX viewResult = new AAX("Watchers");
			viewResult.n("Query the available Watchers in JIRA.");
			viewResult.g("other:XPath", "/json/watchers");
			a.Add(viewResult);

			viewResult = new AAX("IssueChangelogs");
			viewResult.n("Query the available IssueChangelogs in JIRA.");
			viewResult.g("other:RepeatElement", "ItemField");
			viewResult.g("other:SubRepeatElement", "/json/issues/changelog/histories");
			viewResult.g("other:IsSearch", "true");
			viewResult.g("other:XPath", "/json/values");
			a.Add(viewResult);

			viewResult = new AAX("Roles");
			viewResult.n("Query the available Roles in JIRA.");
			a.Add(viewResult);

			viewResult = new AAX("FavouriteFilters");
			viewResult.n("Query the favourite filters in JIRA.");
			a.Add(viewResult);

			if (cut)
			{
				viewResult = new AAX("Filters");
				viewResult.n("Query the set up Filters in JIRA.");
				viewResult.g("other:XPath", "/json/values");
				a.Add(viewResult);

				viewResult = new AAX("IssueCustomFieldOptions");
				viewResult.n("Query custom field options in JIRA.");
				viewResult.g("other:XPath", "/json/values");
				a.Add(viewResult);

				viewResult = new AAX("TimeTrackingProviders");
				viewResult.n("Query the list of all time tracking providers.");
				a.Add(viewResult);
			}
		}

		#endregion
	}

	/// <summary>Collects the roles of a project and returns them as rows.</summary>
	internal class Afp : Amh
	{
		private Ucf context;
		private geB<UOy> rows = new geB<UOy>();
		private string projectId = null;
		private string projectKey = null;

		public Afp() : base(true, true)
		{
		}

		/// <summary>Remembers the context and the project the roles belong to.</summary>
		public override void sw(Ucf r)
		{
			context = r;
			this.projectId = r.NX("ProjectId");
			this.projectKey = r.NX("ProjectKey");
		}

		/// <summary>Writes the collected role rows to the output.</summary>
		public override void sT(Ucf r)
		{
			// Rows are collected in sG and written only here, after every input row has been seen.
			using (UpZ<UOy> items = rows.o())
			{
				while (items.MoveNext())
				{
					UOy item = items.get_Current();
					r.dp().@is(item.di());
					r.dp().iw(item.dd());
					r.dr();
				}
			}
		}

		/// <summary>Turns each role entry of the project into a row.</summary>
		///The role id is taken from the last segment of the role URL.
		public override void sG(UOy r)
		{
			geB<string> roles = new geB<string>();
			// ProjectId and ProjectKey come back as row values alongside the roles, so they are
			// left out to keep them from turning into role rows.
			foreach (string key in r.dV())
			{
				bool isToAdd = !(tX.Dm(key, "ProjectId") || tX.Dm(key, "ProjectKey"));
				if (isToAdd)
				{
					roles.Add(key);
				}
			}

			// The roles are sorted so the rows come out in a stable order.
			AeB.BE(roles, false);
			using (UpZ<string> iterator = roles.o())
			{
				while (iterator.MoveNext())
				{
					var role = iterator.get_Current();
					UOy ro = context.dE();
					ro.id(true);
					ro.rC("RoleName", role);
					// The role value is a URL whose last segment is the id. For example,
					// ".../role/10002" gives "10002", and a value with no '/' is used whole.
					ro.rC("RoleId", r.iU(role).Substring(r.iU(role).LastIndexOf('/') + 1));
					ro.rC("ProjectId", this.projectId);
					ro.rC("ProjectKey", this.projectKey);
					rows.Add(ro);
				}
			}
		}
	}

	/// <summary>For the query by select.</summary>
	///Pages through issues and through the child tables of each issue.
	internal class AfL : Aeg
	{
		private bool isSearch;
		private bool isWorklogs;
		private string repeatElement;
		private AfV parentIssue;
		private iR cache;
		private bool isPaged;
		private UgZ<string, AAd.Ht> customFieldTypes = new UgZ<string, AAd.Ht>();
		private string lastIssueId = "";
		private string lastRowId = "";
		private bool isChildPage = false;

		#region Execute

		/// <summary>Entry point for the Select.</summary>
		public override void wJ()
		{
			cache = AeB.sC(cun);
			wp();
			cun.ra("OpSettings", r);
			cun.mN((Ve)E, ((AAc)this).F, (RR)this, (UOy)null);
		}

		/// <summary>Pre execution for the Select.</summary>
		///Set parameters from the table settings and from the page token.
		protected internal override void wp()
		{
			repeatElement = ((AAc)this).F.iU("RepeatElement");
			isWorklogs = tX.Dm(((AAc)this).D, "Worklogs");
			isSearch = tX.DG(((AAc)this).F.iU("IsSearch"), false) || tX.DG(((AAd)this).B.fr("other:IsIssues"), false);
			// A non-empty page token was queued by NextPage or NextChildPage. Its cache entry is
			// read once and then removed so that it cannot be reused.
			if (!tX.oP(x))
			{
				parentIssue = (AfV)AeB.Bp(cache, x);
				cache.rQ(x);
				string[] tokenParts = tX.uQ(x, ":");
				// A child page token has the form "start:IssueId:id", for example
				// "50:IssueId:10010". Here the query is narrowed to that issue and x keeps only
				// the start offset.
				if (tokenParts.Length == 3 && tX.Dm(tokenParts[1], "IssueId"))
				{
					isChildPage = true;
					// A child page reads one issue's child table directly, so the search layout
					// and the NextChildPage checks are turned off.
					isSearch = false;
					x = tokenParts[0];
					// Single quotes are doubled so that the id stays inside the SQL string
					// literal.
					string issueId = tokenParts[2].Replace("'", "''");
					base.I.v(gSn.j("SELECT * FROM " + ((AAc)this).D + " WHERE IssueId='" + issueId + "'").F());
				}
			}

			((Afm)(object)base.I).HD(tX.DG(m.yQ("IncludeCustomFields"), false));
			((Afm)(object)base.I).HI(isSearch);
			((Afm)(object)base.I).Ho(tX.DG(((AAd)this).B.fr("other:IsIssues"), false));
			if (!tX.oP(((AAc)this).F.iU("JiraTableCode")))
			{
				base.I.x(((AAc)this).F.iU("JiraTableCode"));
			}

			// The base call runs last so that it sees the flags set above.
			base.wp();
		}

		/// <summary>Pre execution for the Select.</summary>
		///The method allows layout preparation of the statement.
		public override void wy()
		{
			u = cuq + base.I.e();
			isSearch = ((Afm)(object)base.I).e();
			isPaged = ((Afm)(object)base.I).v();
			// Search results are read through the sub repeat element, while other tables use the
			// repeat path K.
			K = F(isPaged, isSearch, ((Afm)(object)base.I).cyv);
			if (((Afm)(object)base.I).W())
			{
				cur = "post";
				((AAc)this).F.rC("postdata", ((Afm)(object)base.I).Y());
			}

			r.l("/json/issues/changelog/histories/items");
			r.l("/json/values/items");
			q(customFieldTypes, isSearch ? ((AAc)this).F.iU("subrepeatelement") : K);
			if (tX.Dm(((AAc)this).D, "Issues"))
			{
				cun.ra("CustomFieldsType", customFieldTypes);
			}
		}

		#endregion

		#region Evaluate

		/// <summary>Select by REST per-line.</summary>
		public override void sU(UOy d)
		{
			// Paging is decided once per page, on its first row, because the paging fields are the
			// same on every row of a page.
			if (G == 1)
			{
				NextPage(d);
			}

			if (isSearch)
			{
				NextChildPage(d);
			}
		}

		/// <summary>Writes a row to the output unless it is skipped.</summary>
		public override void sH(UOy d)
		{
			if (!IsSkipped(d))
			{
				// Rows from a child page carry no issue fields, which an empty IssueCreatedDate
				// shows, so they are taken from the cached parent.
				if (parentIssue != null && tX.oP(d.iU("IssueCreatedDate")))
				{
					CopyParentIssue(d);
				}

				cun.dp().id(true);
				cun.dp().@is(d.di());
				cun.dp().iw(d.dd());
				cun.dr();
			}
		}

		#endregion

		#region PrivateMethods

		/// <summary>Pagination method.</summary>
		///This method queues the page tokens of the following pages.
		private void NextPage(UOy d)
		{
			// The page size reported by the server replaces the configured one. A missing __total
			// falls back to the page size, which makes the loop condition false.
			base.a = tX.DW(d.iU("__maxresults"), base.a);
			int total = tX.DW(d.iU("__total"), base.a);
			bool isLast = tX.DG(d.rw("__isLast", 0), true);
			bool hasPagingInfo = d.iU("__startat") != null && d.iU("__maxresults") != null && d.iU("__total") != null;
			// q holds the start offset of the current page, so it must be numeric.
			int startAt = int.Parse(q);
			bool isConsumed = isChildPage
				? parentIssue.PaginationConsumed
				: tX.DG((string)AeB.Bp(cache, "FirstLayerPaginationConsumed"), false);

			// The first call that sees paging info queues every remaining page, so later pages
			// must not queue them again.
			if (isConsumed)
			{
				return;
			}

			if (hasPagingInfo && startAt + base.a < total)
			{
				// For example, with startAt 0, size 50 and total 120, this queues tokens 50 and
				// 100.
				while (startAt + base.a < total)
				{
					startAt += base.a;
					string pageToken = tX.oF(startAt);
					if (isChildPage)
					{
						// Each child token carries the parent issue, which is cached under that
						// token so that its rows can be completed in sH.
						pageToken = pageToken + ":IssueId:" + parentIssue.IssueId;
						parentIssue.PaginationConsumed = true;
						AeB.pJ(cache, pageToken, parentIssue);
					}

					base.B.Ez(pageToken);
				}

				AeB.pJ(cache, "FirstLayerPaginationConsumed", "true");
			}
			else if (!(isLast && (hasPagingInfo || !tX.Dm(((AAc)this).D, "Users") || isPaged)))
			{
				base.B.Ez(tX.oF(startAt + base.a));
			}
		}

		/// <summary>Pagination method for the multi table.</summary>
		///This method queues the first child page of an issue whose child table is truncated.
		private void NextChildPage(UOy d)
		{
			string issueId = d.iU("IssueId");
			int tableTotal = tX.DW(d.iU("tableTotal"), 0);
			int tableMax = tX.DW(d.iU("tableMax"), 0);
			// When an issue's embedded child list is truncated (total above max), the whole list
			// is fetched from offset 0 on a child page. Consecutive rows of the same issue queue
			// it only once.
			if (tableTotal > tableMax && !tX.Dm(issueId, lastIssueId))
			{
				string pageToken = "0:IssueId:" + issueId;
				AeB.pJ(cache, pageToken, new AfV(d));
				base.B.Ez(pageToken);
			}

			lastIssueId = issueId;
		}

		/// <summary>Remove needless lines for the multi table.</summary>
		///This method remove needless lines for the multi table.
		private bool IsSkipped(UOy d)
		{
			bool isNoApply = false;

			if (repeatElement != null)
			{
				isNoApply = d.iU(repeatElement) == null;
			}

			int tableTotal = tX.DW(d.iU("tableTotal"), 0);
			int tableMax = tX.DW(d.iU("tableMax"), 0);
			// Rows of a truncated child list are dropped here because the child page queued by
			// NextChildPage delivers all of them.
			isNoApply = isNoApply || tableTotal > tableMax;

			string rowId = d.iU("Id");
			// A worklog row whose Id equals the previous row's Id is dropped as a repeat. Only
			// adjacent repeats are caught.
			isNoApply = isNoApply || isWorklogs && tX.Dm(lastRowId, rowId);
			lastRowId = rowId;

			return isNoApply;
		}

		/// <summary>Copies the values of the parent issue to a child row.</summary>
		private void CopyParentIssue(UOy d)
		{
			d.rC("IssueId", parentIssue.IssueId);
			d.rC("IssueKey", parentIssue.IssueKey);
			d.rC("IssueCreatedDate", parentIssue.IssueCreatedDate);
			d.rC("IssueUpdatedDate", parentIssue.IssueUpdatedDate);
			d.rC("ProjectId", parentIssue.ProjectId);
			d.rC("ProjectName", parentIssue.ProjectName);
		}

		#endregion
	}

	/// <summary>Holds the parent issue values that are copied to child rows.</summary>
	internal class AfV
	{
		internal string IssueId;
		internal string IssueKey;
		internal string IssueCreatedDate;
		internal string IssueUpdatedDate;
		internal string ProjectId;
		internal string ProjectName;
		internal bool PaginationConsumed = false;

		public AfV(UOy dataRow)
		{
			this.IssueId = dataRow.iU("IssueId");
			this.IssueKey = dataRow.iU("IssueKey");
			this.IssueCreatedDate = dataRow.iU("IssueCreatedDate");
			this.IssueUpdatedDate = dataRow.iU("IssueUpdatedDate");
			this.ProjectId = dataRow.iU("ProjectId");
			this.ProjectName = dataRow.iU("ProjectName");
		}
	}

	/// <summary>Test Connection.</summary>
	internal class Afh : AeS
	{
		#region BeforeExec

		/// <summary>Before Executing Test Connection.</summary>
		///This method generates REST query URL for test connection.
		public override void wB()
		{
			((AAc)this).u = cuq + "myself";
			((AAc)this).F.rC("IsTestConnection", "true");
		}

		#endregion
	}

	/// <summary>For the UPDATE.</summary>
	///Executes this instruction by calling API Operation subclass.
	internal class AfR : Aec
	{
		#region Execute

		/// <summary>Entry point for API.</summary>
		public override void sO()
		{
			I.P();
			u = cuq + I.e();
			// Sprints are updated with POST, and every other table with PUT.
			cur = tX.Dm(((AAc)this).D, "Sprints") ? "post" : "put";
			((AAc)this).F.rC("postdata", AAd.b(((Afm)(object)I).V, ((AAc)this).D, true));
			// The request is sent once. sy only gathers the affected rows.
			o = true;
		}

		/// <summary>Processes the each row.</summary>
		public override void sy(UOy q)
		{
			x.Add(q);
		}

		#endregion
	}

	/// <summary>Moves an issue through a workflow transition.</summary>
	internal class AfB : Ve
	{
		#region Execute

		/// <summary>Query string.</summary>
		public string QL()
		{
			return null;
		}

		/// <summary>The Workflow Execute Method.</summary>
		///This method posts the transition of the issue given by IssueId or IssueKey.
		public void QQ(Ucf a)
		{
			string inputTransitionId = a.NX("TransitionId");
			string issueId;
			// IssueId takes precedence over IssueKey when both are given. Either one fits into the
			// transitions URL.
			if (!tX.oP(a.NX("IssueId")))
			{
				issueId = a.NX("IssueId");
			}
			else if (!tX.oP(a.NX("IssueKey")))
			{
				issueId = a.NX("IssueKey");
			}
			else
			{
				throw new mf("500", "IssueId/IssueKey is required in order to perform this operation.");
			}

			var body = new AZ();
			body.b("/json/transition/id",
				inputTransitionId,
				AV<AR>.s
			);
			string baseUrlInput = a.NX("BaseApiUrl") + "issue/{0}/transitions";

			string url = tX.uJ(baseUrlInput, new string[] { issueId });
			AfX requestJira = new AfX(a);
			requestJira.c(body.ToString(), url);
			requestJira.l("post");

			// Declare return column 'Success'
			a.dp().iN("*");
			a.EK("Success", "true");
			a.dr();
		}

		#endregion
	}

	/// <summary>Downloads an attachment to a local file.</summary>
	internal class Afi : Ve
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
			AfX request = new AfX();
			UOy inputs = a.dE();
			tX.fa(a.dy(), inputs, false);

			if (tX.oP(a.NX("AttachmentId")) || tX.oP(a.NX("FileLocation")))
			{
				throw AfZ.l("500", "'{0}' and '{1}' are required for this operation.", "AttachmentId", "FileLocation");
			}

			string url = a.NX("BaseApiUrl") + "attachment/" + a.NX("AttachmentId");
			inputs.rC("url", url);
			inputs.rC("requesttype", "get");
			inputs.rC("repeatelementxpath", "/json");

			UOy attachment = a.Ez((Ve)request, inputs)[0];

			string attachmentResult = attachment.iU("Content");

			// save to disk
			string filePath = a.NX("FileLocation");
			bool hasFileNameSet = false;

			// A path containing '.' is treated as a full file name, so a folder name with a dot is
			// taken as a file.
			if (filePath.Contains("."))
			{
				hasFileNameSet = true;
			}

			if (!hasFileNameSet)
			{
				// A separator is added only when the path already uses one. A bare name with no
				// separator gets the file name appended directly.
				if (filePath.Contains(@"\"))
				{
					filePath += filePath.EndsWith("\\") ? "" : "\\";
				}
				else if (filePath.Contains("/"))
				{
					filePath += filePath.EndsWith("/") ? "" : "/";
				}
			}

			if (!hasFileNameSet)
			{
				if (tX.oP(a.NX("FileName")))
				{
					// GetFileName keeps only the last segment of the server's file name, so path
					// parts in that name cannot change the target folder.
					filePath += System.IO.Path.GetFileName(attachment.iU("filename"));
				}
				else
				{
					filePath += a.NX("FileName");
				}
			}

			// The first request returned only metadata. This second request streams the Content
			// URL into the file.
			request = new AfX(a, new Aeh(a, filePath));
			request.c(null, attachmentResult);
			request.l("get");

			// Declare return column 'Success'
			a.dp().iN("*");
			a.EK("Success", "True");
			a.dr();
		}

		#endregion
	}

	/// <summary>HttpConnection using API.</summary>
	internal class AfX : AeV
	{
		public AfX()
		{
		}

		public AfX(Ucf g) : base(g)
		{
		}

		public AfX(Ucf g, Aey m) : base(g, m)
		{
		}

		#region Utility

		/// <summary>Builds the OAuth 1.0 authorization value from the certificate settings.</summary>
		private string BuildOAuthAuthorization(Ucf settings)
		{
			Atd oauth = Atd.YH(settings);
			oauth.u(1);
			oauth.Ya(settings.NX("CertificateStore"));
			oauth.YK(settings.NX("CertificateStoreType"));
			oauth.Yc(settings.NX("CertificatePassword"));
			oauth.Yb(settings.NX("CertificateSubject"));
			oauth.b(settings.NX("token"));
			string authorization = Att.I(oauth, ((AmU)(object)cwh).o(), cwh.Ic());
			return authorization;
		}

		#endregion

		#region AdditionalPartFunctions

		/// <summary>Processes pre operation to create REST requests.</summary>
		///This method sets the authorization of the request.
		public override void wd()
		{
			bool isSSO = tX.DG(a.NX("usesso"), false);
			// With SSO the authorization is left unset here.
			if (!isSSO)
			{
				string token = a.NX("token");

				bool isVersion1 = tX.Dm(a.NX("OAuthVersion"), "1.0");
				if (isVersion1)
				{
					// OAuth 1.0 signs the request only once a token exists, and no header is set
					// before that.
					if (!tX.oP(token))
					{
						cwh.P(this.BuildOAuthAuthorization(a));
					}
				}
				else
				{
					base.wd();
				}
			}
		}

		/// <summary>Method for creating the body of a request.</summary>
		///For uploads the file content is attached to the request.
		public override void sd(string value)
		{
			base.sd(value);
			bool isUpload = tX.Dm(((AmU)(object)cwh).o(), "UPLOAD");

			// Uploads need this header, and ContentEncoded wins over FilePath when both are set.
			if (isUpload)
			{
				cwh.D("X-Atlassian-Token", "nocheck");
				byte[] content;
				if (!tX.oP(a.NX("ContentEncoded")))
				{
					// UPLOAD FROM ContentEncoded
					content = tX.EN(a.NX("ContentEncoded"));
				}
				else if (!tX.oP(a.NX("FilePath")))
				{
					// UPLOAD FROM FilePath
					content = tX.W(a, a.NX("FilePath"));
				}
				else
				{
					throw AfZ.l("500", "Column '{0}' or '{1}' is required.", "FilePath", "ContentEncoded");
				}

				base.o.x("file", a.NX("filename"), content);
			}
		}

		/// <summary>Method creating output stream.</summary>
		///This method creates a JSON output stream.
		public override Aey wi()
		{
			AeK output = new AeK(a, false);
			((AB)output.C).n(AB.Y);
			output.C.R('_');
			((AQ)output.C).o("json");
			output.C.g((Af)this);
			output.wU();
			return output;
		}

		/// <summary>Turns the errors of the server into driver exceptions.</summary>
		public override void ss(System.Exception exception)
		{
			if (exception != null)
			{
				string exceptionMessage = tX.Ed(tX.mv(exception));
				// These sprint errors are swallowed, so the operation ends without an exception.
				bool isStartDateNotSet = exceptionMessage.Contains("The board does not support sprints") ||
				                         exceptionMessage.Contains("This board has no columns with a mapped status") ||
				                         exceptionMessage.Contains("The board must be ordered by Rank in order to add a sprint");
				string tableName = a.NX("tablename");
				bool fieldHasNoOptions = tX.Dm(tableName, "IssueCustomFieldOptions") &&
				                         base.o.R() == 400 && (
					                         tX.XG(exceptionMessage, "does not support options.", true) ||
					                         tX.XG(exceptionMessage, "Global context does not exist for the field", true)
				                         );
				if (isStartDateNotSet)
				{
					// Sprint errors of the board are ignored.
				}
				else if (tX.Dm(exceptionMessage, "gh.epic.error.not.found."))
				{
					throw AfZ.l("404",
						"The [Epic Link] must specify the Key column of an issue of type 'Epic'",
						"");
				}
				else if (((base.o.R() == 404 || this.IsNotFoundMessage(exceptionMessage)) &&
				          !(tX.DG(a.NX("IsStoredProcedure"), false)
				            || tX.DG(a.NX("IsTestConnection"), false)))
				         || fieldHasNoOptions)
				{
					throw new Xg("A row with that key was not found");
				}
				else if (exceptionMessage.Contains("You cannot edit") ||
				         exceptionMessage.Contains("Unauthorized") ||
				         exceptionMessage.Contains("401"))
				{
					if (tX.DG(a.NX("IsLDAP"), false))
					{
						// For LDAP, the cached cookies are cleared so that the next request logs
						// in again.
						iR connectionCache = ((OA)a.iy("connection")).QN();
						AeB.pJ(connectionCache, "Cookies", null);
						throw new mO("401", exceptionMessage);
					}
					else if (
						tX.DG(a.NX("IgnorePermissionsErrors"), false)
						&& tX.DG(a.NX("_noCriteriaSpecified"), false)
					)
					{
						// Continue - it is just select * without criteria, no need to check it
					}
					else
					{
						throw AfZ.l("401", "You are not authorized for this operation.");
					}
				}
				else
				{
					throw new mf("JIRA Exception", tX.mv(exception));
				}
			}
		}

		/// <summary>To retain the error message from server error.</summary>
		public override void i(int code, string message)
		{
			// Only the first non-zero code is kept, and later errors do not replace it.
			bool isFirstErrorMessage = this.B == null && code != 0;
			if (isFirstErrorMessage)
			{
				this.B = new AeV.HX(code.ToString(), message);
			}
		}

		/// <summary>Determine not-exist error code.</summary>
		private bool IsNotFoundMessage(string message)
		{
			bool isNotFound = message.Contains("does not exist for the field 'id'") || message.Contains("for field 'key' is invalid") ||
			                  message.Contains("for field 'id' is invalid") || message.Contains("does not exist for field 'key'") ||
			                  message.Contains("does not exist for field 'id'");
			return isNotFound;
		}

		#endregion
	}

	/// <summary>Reads the time tracking options.</summary>
	internal class AfK : Ve
	{
		#region Utility

		/// <summary>Requests the time tracking options.</summary>
		public void QQ(Ucf a)
		{
			string url = a.NX("BaseApiUrl") + "configuration/timetracking/options";
			AfX request = new AfX(a);
			request.c(null, url);
			request.l("get");
		}

		/// <summary>Query string.</summary>
		public string QL()
		{
			string query = "";
			return query;
		}

		#endregion
	}

	/// <summary>Provides the error messages of the driver.</summary>
	internal class AfZ : j
	{
		private UgZ<string, string> messages = null;

		/// <summary>Constructor.</summary>
		protected internal AfZ()
		{
			this.messages = new UgZ<string, string>();
			this.messages.R("Column '{0}' is required.", "");
			this.messages.R("Operator '{0}' not supported.", "");
		}

		/// <summary>Gets the message for the given language.</summary>
		public string a(string language, string message)
		{
			string result = message;

			// Translation applies only to the tW.arw language. An empty translation keeps the
			// original message.
			if (language.Equals(tW.arw))
			{
				string translated = this.messages.l(message);
				if (!tX.oP(translated))
				{
					result = translated;
				}
			}

			return result;
		}

		/// <summary>Creates an exception with a formatted message.</summary>
		public static mf l(string code, string msgTemplate, params object[] txt)
		{
			mf error = tW.F(e, code, msgTemplate, txt);
			return error;
		}

		/// <summary>
		/// This is the shared instance that l passes to tW.F.
		/// </summary>
		public static AfZ e = new AfZ();
	}

	/// <summary>Selects the time tracking provider.</summary>
	internal class ASj : Ve
	{
		#region Execute

		/// <summary>Puts the key of the provider.</summary>
		public void QQ(Ucf a)
		{
			string name = a.NX("Key");
			ej body = new ej();
			body.o("/json/key",
				name,
				AV<AR>.F);

			string url = a.NX("BaseApiUrl") + "configuration/timetracking";
			AfX request = new AfX(a, null);
			request.c(body.ToString(), url);
			request.S("put");

			// Declare return column 'Success'
			a.dp().iN("*");
			a.EK("Success", "true");
			a.dr();
		}

		/// <summary>Query string.</summary>
		public string QL()
		{
			string query = "";
			return query;
		}

		#endregion
	}

	/// <summary>Updates the time tracking options.</summary>
	internal class ASg : Ve
	{
		#region Utility

		/// <summary>Puts the time tracking options.</summary>
		public void QQ(Ucf a)
		{
			// add params into request

			ej body = new ej();
			body.o("/json/workingHoursPerDay",
				a.NX("workingHoursPerDay"),
				AV<AR>.s);
			body.o("/json/workingDaysPerWeek",
				a.NX("workingDaysPerWeek"),
				AV<AR>.s);
			body.o("/json/timeFormat",
				a.NX("timeFormat"),
				AV<AR>.F);
			body.o("/json/defaultUnit",
				a.NX("defaultUnit"),
				AV<AR>.F);

			// add url into request
			string url = a.NX("BaseApiUrl") + "configuration/timetracking/options";
			AfX request = new AfX(a, null);
			request.c(body.ToString(), url);
			request.S("put");

			// Declare return column 'Success'
			a.dp().iN("*");
			a.EK("Success", "true");
			a.dr();
		}

		/// <summary>Query string.</summary>
		public string QL()
		{
			string query = "";
			return query;
		}

		#endregion
	}

	/// <summary>Provides the error messages of the cloud site lookup.</summary>
	internal class ASU : j
	{
		private UgZ<string, string> messages = null;

		/// <summary>Constructor.</summary>
		protected internal ASU()
		{
			this.messages = new UgZ<string, string>();
			this.messages.R("Could not find the Cloud Id for the {0} Atlassian site.", "");
		}

		/// <summary>Creates an exception with a formatted message.</summary>
		public static mf x(string code, string msgTemplate, params object[] txt)
		{
			mf error = tW.F(m, code, msgTemplate, txt);
			return error;
		}

		/// <summary>Gets the message for the given language.</summary>
		public string a(string language, string message)
		{
			string result = message;

			if (language.Equals(tW.arw))
			{
				string translated = this.messages.l(message);
				if (!tX.oP(translated))
				{
					result = translated;
				}
			}

			return result;
		}

		public static ASU m = new ASU();
	}
}
