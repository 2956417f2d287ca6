/*
 * Runs a paged search over a table through YtL jobs. The first page request creates or reuses a
 * job, stores its sid in query state and passes "0" to the page provider. Later requests read
 * rows@next as an offset, fetch up to a page of CSV rows from that job, and tag each row with the
 * job id in Yl. Page size F is capped by the server's row limit, which is read once per session.
 */
using System;

namespace fu220A {
	internal class Ytf : YpM, QY, vD {
		private string currentJobId;
		public string YO() {
			String emit = "";
			return emit;
		}

		public void eN(cra query) {
			this.tQ(query);
			EnsurePageSizeLimit();
			WWp transaction = (WWp)query.iS("pageprovider");
			WLp requestedTableFromQuery = ((YpO)this).n.h();
			int limit = requestedTableFromQuery.T();
			dii.bY("OTHER:TABLEPATH", ME.L(query, requestedTableFromQuery.u(), true).SU("OTHER:TABLEPATH"));
			string nextOffset = query.ic("rows@next");
			if (pf.DY(nextOffset)) {
				String jobId = ME.VG(((YpO)this).n.v().VO(), "jobid");
				if (pf.DY(jobId)) {
					((YpO)this).n.f();
					cvn parameterList = ((YpO)this).n.k();
					string search = (string)parameterList.L("search");
					long seconds = pf.vi(dii.id("timeout"), 60L);
					WhI<Ytt> searches = GetCachedSearches();
					// A cached job is reused only if it covers this search and its expiry is more
					// than timeout seconds away; with 60 seconds, it needs more than 60000 ms
					// left.
					Ytt matchingCache = Ytt.o(Ytt.P(requestedTableFromQuery, search), searches, seconds * 1000L);
					YtL job;
					if (matchingCache != null) {
						job = new YtL(((YpO)this).L, dii, din, matchingCache.J());
					} else {
						job = YtL.y(((YpO)this).L, dii, din, parameterList);
						searches.Add(Ytt.n(requestedTableFromQuery, search, job));
					}
					jobId = job.k();
				}
				YXz.h(YXz.L(query), "sid", jobId);
				if (transaction is WcY)
					((WcY)transaction).R(F);
				transaction.Fm("0");
			} else {
				this.currentJobId = (string)YXz.s(YXz.L(query), "sid");
				int offset = this.ParseOffset(transaction, nextOffset);
				// limit <= 0 means no limit; otherwise count is cut to the rows left, so limit
				// 250, offset 200 and F 100 give count 50.
				if (limit <= 0 || limit > offset) {
					((YpO)this).L.dG().iG(true);
					((YpO)this).L.dG().bY("JobId", "");
					int count = F;
					if (limit > 0 && limit - offset < count)
						count = limit - offset;
					int fetched = new YtL(((YpO)this).L, dii, this.din, this.currentJobId).h(this, count, offset);
					if (fetched > 0)
						ME.Vq(query.dG().te(), YtO.s(dij, ((YpO)this).n));
					// A further offset is passed to Fm only after a full page: offset 200 with 100
					// rows fetched passes 300.
					if (fetched == F)
						transaction.Fm(pf.Dr(offset + fetched));
				}
			}
		}

		public void Yl(cQJ a) {
			a.bY("JobId", currentJobId);
			((YpO)this).L.dU();
		}

		private int ParseOffset(WWp a, string i) {
			int csv;
			if (a is WcY) {
				csv = WcY.D(i, null);
			} else {
				csv = pf.vM(i, 0);
			}
			return csv;
		}

		private void EnsurePageSizeLimit() {
			WWL sess = YXz.D(((YpO)this).L);
			if (sess.jO(MaxPageSizeKey) == null) {
				object sync = ((YpO)this).L.iS("connection");
				// The second check inside the lock on the connection object stops concurrent
				// callers from querying the limit twice for one session.
				lock (sync) {
					if (sess.jO(MaxPageSizeKey) == null) {
						cQJ request = ((YpO)this).L.dO();
						pf.JZ(dii, request, false);
						request.bY("requesttype", "GET");
						YgI responseFormatMgr = new YgI();
						responseFormatMgr.n("raw");
						request.bY("url", l + "services/properties/limits/restapi/maxresultrows");
						String response;
						try {
							cQJ[] execResultList = ((YpO)this).L.jH(responseFormatMgr, request);
							response = execResultList[0].id("response").Trim();
						}
						catch (Exception) {
							// Any failure, including an empty result list, stores 50000.
							response = "50000"; //Default for servers
						}
						YXz.h(sess, MaxPageSizeKey, response);
					}
				}
			}
			int serverLimit = pf.vM((string)YXz.s(sess, MaxPageSizeKey), 50000);
			if (serverLimit < F) {
				F = serverLimit;
				dii.bY("PageSize", serverLimit + "");
			}
		}

		private WhI<Ytt> GetCachedSearches() {
			object cached = YXz.L(((YpO)this).L, "cached_searches");
			WhI<Ytt> searches;
			if (cached == null) {
				searches = new WhI<Ytt>();
				YXz.w(((YpO)this).L, "cached_searches", searches);
			} else {
				searches = (WhI<Ytt>)cached;
			}
			Ytt.I(searches);
			return searches;
		}

		private static readonly string MaxPageSizeKey = "max_pagesize";
	}
}
