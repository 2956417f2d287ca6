/*
 * Creates a collection inside a bucket scope over the REST API, refusing to proceed if the
 * collection already exists, then polls the bucket's scope listing until the new collection shows
 * up. Execute stores the target scope and collection names in fields. EnsureCollectionMissing
 * parses the listing once before the POST, and the polling loop parses it again after. The helper
 * in each parse is handed this object, and OnStreamEvent sets the shared found flag when a row
 * carries both names.
 */
using System;

namespace App.Counters {
	// Creates a collection in a bucket scope and waits until it is available
	internal class CreateCollectionCommand : RestRequestBase, IProcedure, IJsonCollector {
		/// <summary>
		/// Target names that OnStreamEvent compares against, so they must be set before any listing
		/// is parsed.
		/// </summary>
		private string scopeName;
		private string collectionName;
		/// <summary>
		/// Set to true only by OnStreamEvent, and cleared before each parse so it reflects the
		/// latest listing alone.
		/// </summary>
		private bool found;

		public string Help(){
			string rsainfo = "";

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			SetRequestContext(rc);
			RequireSetting("CreateCollection", "bucket");
			RequireSetting("CreateCollection", "scope");
			RequireSetting("CreateCollection", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("bucket");
			string scope = rc.YG("scope");
			string name = rc.YG("name");
			string collectionsUrl;
			collectionsUrl = "/pools/default/buckets/" + KeywordValidator.jd(bucket) + "/scopes/" + KeywordValidator.jd(scope) + "/collections";
			ItemList<string> formNames = new ItemList<string>();
			formNames.Add("name");
			ItemList<string> formValues = new ItemList<string>();
			formValues.Add(name);
			string scopesUrl;
            scopesUrl = "/pools/default/buckets/" + KeywordValidator.jd(rc.YG("bucket")) + "/scopes";
			// Assigned before EnsureCollectionMissing because its parse already compares rows
			// against these fields.
			scopeName = scope;
			collectionName = name;
			// The existence check runs before the POST, so an existing collection ends the command
			// with an exception and no create request is sent.
			EnsureCollectionMissing(rc, scopesUrl);
			SendRequest("POST", collectionsUrl, formNames, formValues, es);

			object syncObj = new object();
			UserInputStore addrow1 = new UserInputStore();
			// The labels collection and scope are the same row keys OnStreamEvent reads, so the
			// two places must stay in step.
			addrow1.t("/scopes/collections/name", "collection");
			addrow1.t("/scopes/name", "scope");
			ItemList<string> arrayPaths = new ItemList<string>();
			arrayPaths.Add("/scopes");
			arrayPaths.Add("/scopes/collections");
			// The Timeout value is scaled by 1000, so a Timeout of 5 gives 5000. A result of 0 or
			// less turns off the deadline, and the loop then runs until the collection is found.
			int waittime = KeywordValidator.ty(rc.YG("Timeout"), 60) * 1000;
			var timeout_wait = Clock.C() + waittime;
			// found is false on entry, because EnsureCollectionMissing either leaves it false or
			// throws.
			while (!found && (waittime <= 0 || Clock.C() <= timeout_wait)) {
				ResponseBodyCollector resBackup = new ResponseBodyCollector(rc);
				resBackup.SetCollectBody(true);
				SendRequest("GET", scopesUrl, null, null, resBackup);

				found = false;
				PathSplitter rcHelper = new PathSplitter(rc);

				rcHelper.OV(addrow1);
				rcHelper.D(this);
				rcHelper.H(false);
				rcHelper.On(arrayPaths);

				rcHelper.v(resBackup.GetBody());
				rcHelper.F();
				//wait for the collection to be initialized
				if (!found) {
					// Exceptions from the wait call are swallowed so they never end the polling
					// early.
					try {
						KeywordValidator.m(syncObj, 500);
					} catch (Exception) {
						//noop
					}
				}
			}
			// Reached only when the deadline passed without a match.
			if (!found) {
				throw new ComparisonException("Couchbase", "Timed out while waiting for collection to be initialized.");
            }

			// Pushes success rows on query success
			rc.Tc().fs("*");
			rc.ba("success", "true");
			rc.Te();
		}

		// this method was created to check if resource is avaliable already
		private void EnsureCollectionMissing(ProcedureSession session, string url) {
			ResponseBodyCollector res = new ResponseBodyCollector(session);
			res.SetCollectBody(true);
			try {
				SendRequest("GET", url, null, null, res);
			} catch (Exception ex) {
				string msg = KeywordValidator.Mq(ex);
				// Any other request failure is rethrown with its original stack.
				if(!msg.Contains("Requested resource not found.")) {
					throw;
				}
				return;
			}

			UserInputStore addrow1 = new UserInputStore();
			addrow1.t("/scopes/collections/name", "collection");
			addrow1.t("/scopes/name", "scope");
			ItemList<string> arrayPaths = new ItemList<string>();
			arrayPaths.Add("/scopes");
			arrayPaths.Add("/scopes/collections");
			found = false;
			PathSplitter sessionHelper = new PathSplitter(session);

			sessionHelper.OV(addrow1);
			sessionHelper.D(this);
			sessionHelper.H(false);
			sessionHelper.On(arrayPaths);

			sessionHelper.v(res.GetBody());
			sessionHelper.F();
			//collection already exists
			if (found) {
				throw new ComparisonException("Couchbase", "Collection with given name already exists");
            }
		}

		// this method is used when need to know if one element already exist
		public void OnStreamEvent(ProcedureSession session) {
			ArgumentMap rowMap = session.Tc();
			if(scopeName.Equals(rowMap.fR("scope")) && collectionName.Equals(rowMap.fR("collection"))) {
				found = true;
			}
		}
	}
}
