/*
 * Lists drives, workbooks, worksheets and drive schemas by turning connection settings and WHERE
 * criteria into one GET request URL, then reshaping each returned JSON row. wn runs first: it
 * fills the request properties in base.y and hands them to dyr.mD with this object as the row
 * callback, so Gn is then called once per returned row. A shared cache from G.sT() carries the
 * personal drive id and the drive type between queries. The tracker J collects drive ids that
 * later personal-drive listings skip.
 */
using System;
using System.Security;

namespace lordaro {
	internal class Vfl : VfX, mH, zJ {
		/// <summary>
		/// Suffix counter per base schema name, so repeated drive names become distinct schema
		/// names.
		/// </summary>
		private readonly AKV<string, int> schemaNameCounts = new AKV<string, int>();
		private UAC pageProvider;
		/// <summary>
		/// Only the first row's nextLink is passed to the page provider; later rows do not change
		/// it.
		/// </summary>
		private bool firstPage = true; // controls paging for single api call
		private bool isWorkbooksTable = false;
		private bool listingSharedWithMe = false;
		private VgJ mirroredColumns;
		private bool workbookFromConnection = false;
		private string catalogName;
		private string workbookId;
		private bool retrievePersonalDrive = false;
		private bool listDriveItems = false;
		public void wn(VAz context) {
			U(context);
			catalogName = dN.Mc(context.cE("CatalogName"), G.mZ());
			string nextRows = base.y.of("rows@next");
			pageProvider = (UAC)context.cV("pageprovider");
			if (pageProvider is UVK) {
				((UVK)pageProvider).a(true);
			}
			// True when neither Drive nor user is set but SharepointURL is, so the connection
			// names a site rather than one drive.
			bool siteOnly = dN.mo(base.y.of("Drive")) && dN.mo(base.y.of("user")) && !dN.mo(base.y.of("SharepointURL"));
			listDriveItems = VfU.F(G);
			isWorkbooksTable = dN.Md(dzi, "workbooks");
			retrievePersonalDrive = dN.Me(base.y.of("RetrievePersonalDrive"), false);
			workbookId = base.y.of("Workbook");
			// Reuse a tracker from the context only while this instance's own tracker is still
			// empty.
			if (J.Hw() == 0 && context.cV("driveidtracker") != null) {
				J = (USz<string>)context.cV("driveidtracker");
			}
			VgJ criteria = new VgJ();
			if (!dzf) {
				criteria = S.O();
			}
			string driveId = null;
			// For workbooks, the request is skipped when the requested drive id matches the cached
			// personal drive and its stored flag is true, unless shared documents are being
			// listed. Shared listing only goes ahead when the cached personal drive id is known
			// and matches the requested drive.
			if (dN.Md(dzi, "workbooks")) {
				UVA cache = G.sT();
				VfR personalDrive = (VfR)cache.GT("PersonalDriveId");
				string personalDriveId = "";
				driveId = criteria.ContainsKey((object)"driveid") ? ((VJO)criteria.oo("driveid")).e() : "";
				bool listingShared = dN.Me(base.y.of("ListingSharedDocuments"), false);
				if (personalDrive != null) {
					personalDriveId = personalDrive.M();
					if (dN.Md(personalDriveId, driveId) && personalDrive.W() && !listingShared) {
						return;
					}
				}
				if (listingShared) {
					if (!dN.mo(personalDriveId) && dN.Md(personalDriveId, driveId)) {
						listingSharedWithMe = true;
					} else {
						return;
					}
				}
			}
			// A rows@next value replaces the built URL, so later pages reuse the link the service
			// returned.
			string url = dN.mo(nextRows) ? BuildUrl(dzf, dzi, criteria, driveId) : nextRows;
			if (dzi.Equals("worksheets")) {
				if (criteria.ContainsKey((object)"workbookid")) {
					// The worksheets URL has a {0} slot that takes the workbook id, from the WHERE
					// clause first and then from the connection.
					url = dN.TJ(url, dN.mi(((VJO)criteria.oo("workbookid")).e()));
				} else if (!dN.mo(workbookId)) {
					url = dN.TJ(url, workbookId);
					workbookFromConnection = true;
				} else {
					throw VpI.t("500", "[{0}] column is required in the WHERE clause in order to perform this operation", "WorkbookId");
				}
				if (siteOnly) {
					throw VpI.t("500", "Connection properties or query WHERE clause must point to a single drive.");
				}
			}
			base.y.JT("tableName", dzi);
			base.y.JT("usevectoritem", "true");
			base.y.JT("requesttype", "GET");
			base.y.JT("url", url);
			bool isDrives = dN.Md(dzi, "drives");
			if (dzf || isDrives) {
				// A site-wide listing, or a drives query by siteid, returns a value array, so
				// paths start at /json/value/. A single drive, or a drive fetched by id, is read
				// from /json/ directly. Indexes 0 to 4 pair each element path with its output
				// name.
				if ((siteOnly || criteria.ContainsKey((object)"siteid")) && !retrievePersonalDrive && !(isDrives && criteria.ContainsKey((object)"id"))) {
					if (!isDrives) {
						base.y.BR("elementpath", "/json/value/name", 0);
						base.y.BR("elementname", "BaseSchemaName", 0);
						base.y.BR("elementpath", "/json/value/id", 1);
						base.y.BR("elementname", "DriveId", 1);
						base.y.BR("elementpath", "/json/value/driveType", 2);
						base.y.BR("elementname", "DriveType", 2);
						base.y.BR("elementpath", "/json/value/list/id", 3);
						base.y.BR("elementname", "ListId", 3);
						base.y.BR("elementpath", "/json/value/list/parentReference/siteId", 4);
						base.y.BR("elementname", "SiteId", 4);
					}
					base.y.JT("repeatElementXPath", "/json/value/");
				} else {
					if (!isDrives) {
						base.y.BR("elementpath", "/json/name", 0);
						base.y.BR("elementname", "BaseSchemaName", 0);
						base.y.BR("elementpath", "/json/id", 1);
						base.y.BR("elementname", "DriveId", 1);
						base.y.BR("elementpath", "/json/driveType", 2);
						base.y.BR("elementname", "DriveType", 2);
						base.y.BR("elementpath", "/json/list/id", 3);
						base.y.BR("elementname", "ListId", 3);
						base.y.BR("elementpath", "/json/list/parentReference/siteId", 4);
						base.y.BR("elementname", "SiteId", 4);
					}
					base.y.JT("repeatElementXPath", "/json/");
				}
			} else if (dN.Md(dzi, "workbooks") && listDriveItems) {
				base.y.JT("repeatElementXPath", "/json/value/driveItem/");
			} else {
				base.y.JT("repeatElementXPath", "/json/value/");
			}
			if (!dzf) {
				string repeatPath = base.y.of("repeatElementXPath");
				// A column's realname may list several comma-separated JSON names; each becomes an
				// element path under the repeat path.
				foreach (AUf column in B.g()) {
					string realName = column.yH("other:realname");
					if (dN.mo(realName)) {
						continue;
					}
					string[] names = dN.nX(realName, true, ",");
					foreach (string name in names) {
						base.y.JD("elementpath", repeatPath + name);
						base.y.JD("elementname", column.I());
					}
				}
			} else {
				base.y.JT("isSchemaCall", "true");
			}
			// Reserving "ExcelOnline" forces a drive with that name to be renamed, so it cannot
			// clash with the default schema added after the call.
			schemaNameCounts.g("ExcelOnline", 0);
			try {
				dyr.mD((mH)new Vpe(), base.y, (zJ)this);
			} catch (gO ex) {
				if (ex is UVT || ex is YS) {
					throw;
				}
				string message = dN.XE(ex);
				if (!dN.LT(message, "[accessDenied] Access denied", true)) {
					throw new gO("500", message);
				}
			}
			// A schema call, unless it lists the personal drive, ends with one extra row for the
			// default ExcelOnline schema.
			if (dzf && !retrievePersonalDrive) {
				dyr.Jf("BaseCatalogName", catalogName);
				dyr.Jf("BaseSchemaName", "ExcelOnline");
				dyr.Vw();
			} else if (isDrives && criteria.ContainsKey((object)"pushpersonaldrive")) {
				dyr.Jf("Id", "Internal_PersonalDrive");
				dyr.Vw();
			}
		}
		public void Gn(VId row) {
			if (firstPage && !dN.mo(row.of("nextLink"))) {
				pageProvider.ni(row.of("nextLink"));
				firstPage = false;
			}
			// Workbook rows for which l returns true are dropped.
			if (isWorkbooksTable && this.l(row, listingSharedWithMe)) {
				return;
			}
			// While listing the personal drive, its id is cached once and drives already recorded
			// in J are skipped. Other drive listings add their ids to J.
			if (retrievePersonalDrive) {
				if (dN.Md(dzi, "Drives")) {
					UVA cache = G.sT();
					VfR personalDrive = (VfR)cache.GT("PersonalDriveId");
					if (personalDrive == null) {
						cache.mq("PersonalDriveId", new VfR(row.of("id"), dzg));
					}
					if (J.Contains(row.of("id"))) {
						return;
					}
				} else if (J.Contains(row.of("DriveId"))) {
					return;
				}
			} else if (dzf) {
				J.Add(row.of("DriveId"));
			} else if (dN.Md(dzi, "Drives")) {
				J.Add(row.of("id"));
			}

			// The mirror-column map is built once, from the first row, and reused for all later
			// rows.
			if (mirroredColumns == null) {
				mirroredColumns = new VgJ();
				if (!dzf) {
					Jf.g((VgJ)row.VK(), B, dys.h(), mirroredColumns, "other:mirrortooutput");
				}
			}
			if (dzf) {
				dyr.Jf("BaseCatalogName", catalogName);
				string schemaName = dN.Mc(row.of("BaseSchemaName"), "Drive");
				string driveType = dN.Mc(row.of("DriveType"), "");
				StoreDriveType(driveType);
				if (dN.Md(driveType, "personal")) {
					schemaName = "Personal";
				}
				// Example: three drives named Documents become Documents, Documents_1 and
				// Documents_2. After each, the counter is advanced and the new name is recorded,
				// so a later drive literally named Documents_1 still gets a fresh suffix.
				if (dN.Md(schemaName, "ExcelOnline") || schemaNameCounts.ContainsKey((object)schemaName)) {
					string uniqueName = schemaName;
					int suffix;
					if (schemaNameCounts.ContainsKey((object)schemaName)) {
						suffix = schemaNameCounts.d(schemaName);
					} else {
						suffix = 0;
					}

					while (schemaNameCounts.ContainsKey((object)uniqueName)) {
						suffix++;
						uniqueName = schemaName + "_" + suffix;
					}

					schemaNameCounts.g(schemaName, suffix);
					if (!dN.Ms(uniqueName, schemaName)) {
						schemaNameCounts.g(uniqueName, 0);
					}
					dyr.Jf("BaseSchemaName", uniqueName);
				} else {
					// A first-seen name only fills BaseSchemaName when nothing has set it yet.
					if (dN.mo(dyr.Vm().of("BaseSchemaName"))) {
						dyr.Jf("BaseSchemaName", schemaName);
					}
					schemaNameCounts.g(schemaName, 0);
				}
			}
			if (workbookFromConnection) {
				dyr.Jf("WorkbookId", workbookId);
			}
			if (retrievePersonalDrive) {
				dyr.Jf("IsUsersOneDrive", "True");
				dyr.Jf("OnlyListSharedDocs", "True");
			} else if (dN.mo(base.y.of("Drive")) && dN.mo(base.y.of("SharepointURL")) && !dzh) {
				dyr.Jf("IsUsersOneDrive", "True");
			}
			var metadata = (VgT)row.VP();
			Jf.C((VgJ)row.VK(), metadata, mirroredColumns);
			// Workbooks with no DriveId in the output take the user setting, or else the Drive
			// setting.
			if (dN.Md(dzi, "workbooks") && dN.mo(dyr.Vm().of("DriveId"))) {
				if (!dN.mo(G.BB("user"))) {
					dyr.Jf("DriveId", G.BB("user"));
				} else if (!dN.mo(G.BB("Drive"))) {
					dyr.Jf("DriveId", G.BB("Drive"));
				}
			}
			dyr.Vw();
		}
		private string BuildUrl(bool schemaCall, string table, VgJ criteria, string driveId) {
			bool useDrivePrefix;
			// Only non-schema queries on a single drive, with no site or shared listing, get the
			// drive-specific prefix from M.
			if (!schemaCall && !listingSharedWithMe && !criteria.ContainsKey((object)"siteid") &&
			    !dN.LD(new string[] {"Drives", "SharedDocuments"}, dzi, true)) {
				useDrivePrefix = true;
			} else {
				useDrivePrefix = false;
			}

			string url = useDrivePrefix ? this.M(driveId) : VfN.g;

			VgJ tables = VfU.M();
			if (tables.ContainsKey((object)table)) {
				string externalQuery;
				if (base.H) {
					externalQuery = "?allowexternal=true";
				} else {
					externalQuery = "";
				}
				if (table.Equals("workbooks")) {
					if (listingSharedWithMe) {
						url = url + "me/drive/sharedWithMe" + externalQuery;
					} else if (listDriveItems) {
						// The drive's SiteId and ListId are found by querying the Drives table for
						// that id, with quotes doubled, and the first row's values build the items
						// URL. That URL is returned as it is, without the prefix.
						driveId = dN.Mc(driveId, base.y.of("Drive"));
						AKV<string, string> properties = new AKV<string, string>();
						properties.g(dN.mH("ShowSharedDocuments"), dN.mS(false));
						VId[] drives = VfU.l(G, properties,
							"SELECT * FROM [ExcelOnline].[Drives] WHERE [Id] = '" + (driveId ?? "").Replace("'", "''") + "'");
						string itemsUrl = VfU.N(drives[0].of("SiteId"), drives[0].of("ListId"));
						return itemsUrl;
					} else {
						url += X;
					}
				} else if (table.Equals("shareddocuments")) {
					url = url + "me/drive/sharedWithMe" + externalQuery;
				} else if (table.Equals("worksheets")) {
					url = url + "/items/{0}/workbook/worksheets/";
				} else if (table.Equals("drives")) {
					// ?expand=list is added unless dzh is false and VfV.M returns true.
					string expand = !dzh && new VfV(dyr, base.y).M() ? "" : "?expand=list";
					if (!retrievePersonalDrive && criteria.ContainsKey((object)"siteid")) {
						url = url + "sites/" + ((VJO)criteria.oo("siteid")).e() + "/drives" + expand;
					} else if (!retrievePersonalDrive && criteria.ContainsKey((object)"id")) {
						url = url + "drives/" + ((VJO)criteria.oo("id")).e() + expand;
					} else {
						url = url + GetDrivePath() + expand;
					}
				}
			} else {
				url += GetDrivePath();
				if (listDriveItems) {
					url += "?expand=list";
				}
			}

			return url;
		}
		/// <summary>
		/// Checked in order: personal drive, User, Drive, SharePoint site URL, client-credential
		/// mode (dzh), and finally me/drive. The first one that matches decides the path.
		/// </summary>
		private string GetDrivePath() {
			string drivePath;
			if (retrievePersonalDrive) {
				drivePath = "me/drive";
			} else if (!dN.mo(base.y.of("User"))) {
				drivePath = "users/" + base.y.of("User") + "/drive";
			} else if (!dN.mo(base.y.of("Drive"))) {
				drivePath = "drives/" + base.y.of("Drive");
			} else if (!dN.mo(base.y.of("SharepointURL"))) {
				Yp siteUrl = VfU.a(base.y.of("SharepointURL"));
				string host = siteUrl.g();
				// Slashes are trimmed from the site path; an empty path falls back to the host's
				// root site drives.
				string sitePath = dN.mu(dN.TY(siteUrl.M(), '/'));
				string path;
				if (!dN.mo(sitePath)) {
					path = "sites/" + host + ":/" + sitePath + ":/drives";
				} else {
					path = "sites/" + host + "/drives";
				}
				drivePath = path;
			} else if (dzh) {
				string clientId = G.BB("oauthclientid");
				drivePath = dN.mo(clientId) ? "drive" : G.BB("OAuthClientId") + "/drive";
			} else {
				drivePath = "me/drive";
			}

			return drivePath;
		}
		/// <summary>
		/// Only the first drive type seen is cached; later calls leave it unchanged.
		/// </summary>
		private void StoreDriveType(string driveType) {
			Jp existing = G.sT().GT("DriveType");
			if (existing == null) {
				G.sT().mq("DriveType", new VfW(driveType));
			}
		}
		public string wm() {
			string result = null;
			return result;
		}
	}
}
