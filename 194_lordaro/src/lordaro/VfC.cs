/*
 * Runs one worksheet-listing request for a single workbook and adds a Vfm entry for each returned
 * sheet to worksheets. LE does the work; afterwards p exposes the collected entries and u the
 * request index, which VfK.LS uses to file the result. Some failures are swallowed and the rest
 * are rethrown as a 500 gO with the workbook id appended.
 */
#pragma warning disable 1591

namespace lordaro
{
	using System;
	
	
	
	internal class VfC : WU
	{
		
		private readonly VAz connection;
		private readonly VId request;
		private readonly VId workbook;
		private readonly string workbookIdColumn;
		/// <summary>
		/// VfK.LS passes this value to int.Parse, so it must hold an integer string.
		/// </summary>
		private readonly string requestIndex;
		private readonly string tenantId;
		private readonly string driveId;
		private readonly VgH<Vfm> worksheets = new VgH<Vfm>();
		/// <summary>
		/// These are the message texts VfU.k is given when it decides whether a failure counts as
		/// not found.
		/// </summary>
		private readonly string[] notFoundMessages = new string[] {"Invalid Id or Not Found"};
		
		internal VfC(VAz connection,
					VId request,
					VId workbook,
					string workbookIdColumn,
					string requestIndex,
					string tenantId,
					string driveId)
		{
			this.connection = connection;
			this.request = request;
			this.workbook = workbook;
			this.workbookIdColumn = workbookIdColumn;
			this.requestIndex = requestIndex;
			this.tenantId = tenantId;
			this.driveId = driveId;
		} // VfC
		
		public VgH<Vfm> p()
		{
			VgH<Vfm> result = worksheets;
			return result;
		} // p
		
		public string u()
		{
			string result = requestIndex;
			return result;
		} // u
		
		public void LE(UVe context)
		{
			((JS)connection.cV("connection")).BT();

			// Created for each call so that the finally block in VfK.d and the catch below can
			// both inspect the same duc.
			Vpe cancellationToken = new Vpe();
			USz<VId> sheets;
			try
			{
				sheets = VfK.d(connection, request, cancellationToken);

				using (Vgm<VId> sheetEnumerator = sheets.U())
				{
					while (sheetEnumerator.MoveNext())
					{
						VId sheet = sheetEnumerator.Current;
						string workbookName = dN.nK(workbook.of("name"), ".xlsx", "");
						workbookName = dN.nK(workbookName, ".xlsm", "");
						// Curly braces in the sheet id are percent-encoded so the id can sit in a
						// URL path.
						Vfm sheetMetadata = new Vfm(workbook.of(workbookIdColumn), workbookName, sheet.of("name"), sheet.of("id").Replace("{", "%7B").Replace("}", "%7D"), tenantId, driveId);
						worksheets.Add(sheetMetadata);
					} // while
				}
			} // try
			catch (System.Exception e)
			{
				string message = dN.XE(e);
				// When duc is null, the failure is never treated as not found.
				bool       notFound = !(cancellationToken.duc == null) && VfU.k(message, cancellationToken.duc.e(), request, notFoundMessages);
				bool       isExternal = !dN.mo(tenantId);
				// A swallowed failure keeps any sheets already added to worksheets before it.
				if (!notFound && !isExternal)
				{
					throw new gO("500", message + " WorksheetId:" + workbook.of("id"));
				}
			} // catch
		} // LE
	} // VfC
}
