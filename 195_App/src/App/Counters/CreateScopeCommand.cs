/*
 * Creates a scope in a bucket over the REST API after confirming that no scope of that name
 * exists, then polls the bucket's scope listing until the new scope appears or the timeout passes.
 * The scope name is kept in a field so OnStreamEvent can match each parsed entry's name.
 * OnStreamEvent sets the shared scopeFound flag during both the pre-check and the polling.
 */
using System;

namespace App.Counters {
	// Creates a scope in a bucket and waits until it is available
	internal class CreateScopeCommand : RestRequestBase, IProcedure, IJsonCollector {
		/// <summary>
		/// Compared by OnStreamEvent against each entry's name key.
		/// </summary>
		private string scopeName;
		/// <summary>
		/// Cleared before each parse so a true value comes only from the latest listing.
		/// </summary>
		private bool scopeFound = false;

		public string Help(){
			string rsainfo = "";

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			SetRequestContext(rc);
			RequireSetting("CreateScope", "bucket");
			RequireSetting("CreateScope", "name");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			string bucket = rc.YG("bucket");
			string name = rc.YG("name");
			string scopesUrl = "/pools/default/buckets/" + KeywordValidator.jd(bucket) + "/scopes";
			ItemList<string> formNames = new ItemList<string>();
			formNames.Add("name");
			ItemList<string> formValues = new ItemList<string>();
			formValues.Add(name);
			// Must be set before EnsureScopeMissing, whose parse already uses it.
			scopeName = name;
			EnsureScopeMissing(rc, scopesUrl);
			SendRequest("POST", scopesUrl, formNames, formValues, es);

			object syncObj = new object();
			scopesUrl = "/pools/default/buckets/" + KeywordValidator.jd(rc.YG("bucket")) + "/scopes";
			// A Timeout of 10 gives 10000. A result of 0 or less removes the deadline, so polling
			// continues until the scope is seen.
			int waittime = KeywordValidator.ty(rc.YG("Timeout"), 60) * 1000;
			var timeout_wait = Clock.C() + waittime;
			// scopeFound starts false here, since EnsureScopeMissing throws whenever it finds a
			// match.
			while (!scopeFound && (waittime <= 0 || Clock.C() <= timeout_wait)) {
				ResponseBodyCollector resBackup = new ResponseBodyCollector(rc);
				resBackup.SetCollectBody(true);
				SendRequest("GET", scopesUrl, null, null, resBackup);

				scopeFound = false;
				PathSplitter rcHelper = new PathSplitter(rc);
				rcHelper.L(true);
				rcHelper.D(this);
				rcHelper.H(false);
				rcHelper.j("/scopes");
				rcHelper.v(resBackup.GetBody());
				rcHelper.F();
				//wait for the scope to be initialized
				if (!scopeFound) {
					// A failure of the wait call is ignored so the loop keeps polling.
					try {
						KeywordValidator.m(syncObj, 500);
					} catch (Exception) {
						//noop
					}
				}
			}
			if (!scopeFound) {
				throw new ComparisonException("Couchbase", "Timed out while waiting for scope to be initialized.");
            }

			// Pushes success rows on query success
			rc.Tc().fs("*");
			rc.ba("success", "true");
			rc.Te();
		}

		// this method was created to check if resource is avaliable already
		private void EnsureScopeMissing(ProcedureSession session, string url) {
			ResponseBodyCollector res = new ResponseBodyCollector(session);
			res.SetCollectBody(true);
			try {
				SendRequest("GET", url, null, null, res);
			} catch (Exception ex) {
				string msg = KeywordValidator.Mq(ex);
				if(!msg.Contains("Requested resource not found.")) {
					throw;
				}
				return;
			}

			scopeFound = false;
			PathSplitter sessionHelper = new PathSplitter(session);
			sessionHelper.L(true);
			sessionHelper.D(this);
			sessionHelper.H(false);
			sessionHelper.j("/scopes");
			sessionHelper.v(res.GetBody());
			sessionHelper.F();
			//scope already exists
			if (scopeFound) {
				throw new ComparisonException("Couchbase", "Scope with given name already exists");
            }
		}

		// this method is used when need to know if one element already exist
		public void OnStreamEvent(ProcedureSession session) {
			ArgumentMap rowMap = session.Tc();
			// string.Equals is exact and case-sensitive, and a null name in the row never matches.
			if(scopeName.Equals(rowMap.fR("name"))) {
				scopeFound = true;
			}
		}
	}
}
