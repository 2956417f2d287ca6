/*
 * Permanently deletes one Dropbox path, or each path listed in the ObjectPathAggregate input, by
 * posting to files/permanently_delete. Exec reads the connection and the ForceDelete flag (default
 * false) into fields, then calls DeletePath per path. Without force, DeletePath first checks the
 * DeletedResources table for the path and throws when it is absent. PermanentlyDelete pushes a
 * success row only for a 200 result.
 */
using System;
using uTnkHe7;
using MelmeTro;
using slahdb.utils;

namespace dwo220T {
	
	internal class DeletePermanentlyOperation: MelmeTro.RSBOperation {

		public void Exec(MelmeTro.RSBContext context) {
			string multiplePathsInputName = "ObjectPathAggregate";
			string multiplePaths = context.GetInput(multiplePathsInputName);
			
			connection = (Mx)context.GetObject("connection");
			
			forceDelete = Wv.wv(context.GetInput("ForceDelete"), false);
			
			if (Wv.gm(multiplePaths)) {
				// a single path is being passed so we iterate once
				DeletePath(context.GetInput("path"), forceDelete, context);
			} else {
				ly aggregate;
				// multiple paths are being passed. we need to parse out each path before iterating
				try {
					// A parse failure of the aggregate text is rethrown wrapped in Wg, so the
					// caller sees one exception type here.
					aggregate = connection.Rl().b(new gfE(multiplePaths));
				} catch (System.Exception e) {
					throw new Wg(e);
				}
				
				if (aggregate.vP() > 0) {
					// The path column index is looked up once and reused for every row the loop
					// visits.
					int i = aggregate.Rf("path");
					while (aggregate.vw()) {
						string pathToDelete = aggregate.RK(i);
						DeletePath(pathToDelete, forceDelete, context);
					}
				}
			}
		}
		
		private void DeletePath(string path, bool useForceDelete, MelmeTro.RSBContext o) {
			if (!useForceDelete) {
				bool path_exists = false;
				// Single quotes are doubled so the path stays one SQL string literal, and a null
				// path becomes an empty one; for example O'Brien becomes O''Brien.
				string escapedPath = (path ?? "").Replace("'", "''");
				MelmeTro.RSBItem[] resources = QCk.t("SELECT Path FROM DeletedResources WHERE Path='"+escapedPath+"'", connection);
				// Each returned row that matches the path triggers its own delete call, so two
				// matching rows mean two requests for the same path.
				foreach (MelmeTro.RSBItem resource in resources) {
					if (Wv.IO(resource.GetAttr("path"), path, true)) {
						path_exists = true;
						PermanentlyDelete(path, o);
					}
				}
				
				// If we have not deleted it
				if (!path_exists) {
					throw OperationsExceptions.CreateException("500", "Path that was requested for permanent deletion was not found.");
				}
			} else {
				PermanentlyDelete(path, o);
			}

		}
		
		private void PermanentlyDelete(string path, MelmeTro.RSBContext o) {
			DropboxRequest q = new DropboxRequest(o);
			// The path goes into the JSON body as given, with no escaping applied here.
			q.F("{\"path\":\""+path+"\"}", "https://api.dropboxapi.com/2/files/permanently_delete");
			q.H.mZ(this);
			q.U("post");
			
			// Success is reported only when q.dih.j() is 200; any other value pushes no row and
			// raises nothing here.
			if (q.dih.j() == 200) { 
				o.SetOutput("success", "true");
				o.PushItem();
			}
		}
		

		public string Info() {
			String result = null;
			return result;
		}
		
		
		Mx connection;
		
		bool forceDelete;
	}
}
