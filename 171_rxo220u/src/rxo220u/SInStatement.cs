using System;
using rxo220u.S1Y;
using rxo220u.S1Y.Se.S1R;
using rxo220u.S1Y.Se.cl;
using rxo220u.S1Y.Se.W;
using rxo220u.S1Y.Se;
using rxo220u.S1Y.S4N;
using rxo220u.S1Y.SV;

namespace rxo220u {
	/// <summary>
	/// A result list that filters file entries by date and name-pattern criteria as they are added;
	/// folders, and everything when checkFilesOnly is false, pass through unfiltered.
	/// </summary>
	internal class SIl : JQl<SeS> {

		public SIl(JQl<SIQ> defaultCriteria, JQl<SIQ> exclusionCriteria, bool checkFilesOnly) {
			this.defaultCriteria = defaultCriteria;
			this.exclusionCriteria = exclusionCriteria;
			this.checkFilesOnly = checkFilesOnly;
		}

		#region Super Method Overrides
		public override void Add(SeS item) {
			if (this.checkFilesOnly && item.j()) {
				// The file must not match the exclusion criteria and must match the criteria
				if (MatchesCriteria(item, exclusionCriteria) == false &&
					MatchesCriteria(item, defaultCriteria)) {

					base.Add(item);
				}
			} else {
				// always add any remote item in this case
				base.Add(item);
			}
		}
		#endregion

		public void T(JQl<SeS> resultSet) {
			if (resultSet.oc() > 0) {
				foreach (SeS fileMetadata in resultSet) {
					Add(fileMetadata);
				}
			}
		}

		#region Private methods

		/// <summary>
		/// Returns false when the criteria list is null or empty, so an empty exclusion list never
		/// excludes and an empty default list rejects every file. Date rules must all hold; name
		/// rules pass if any one matches.
		/// </summary>
		private bool MatchesCriteria(SeS fileMetadata, JQl<SIQ> criteria) {
			if (criteria != null && criteria.oc() > 0) {
				bool isClaimed = true;
				bool isSimpleMatch = false;
				bool isWildcardMatch = false;

				foreach (SIQ criterionObj in criteria) {
					if (criterionObj.s) { // applies the rule
						AG currentValue = null;

						// A date of -1 means the listing gave no timestamp, so the date rule is
						// skipped rather than failing the file.
						if (criterionObj.W.StartsWith("CreatedDate") && fileMetadata.w() != -1) {
							currentValue = AG.i(fileMetadata.w(), true);
						} else if (criterionObj.W.StartsWith("ModifiedDate") && fileMetadata.n() != -1) {
							currentValue = AG.i(fileMetadata.n(), true);
						}

						if (currentValue != null) { // Comparar date is not null
							AG expectedCompareValue = (AG) criterionObj.p;
							JXY juryDecision = criterionObj.u;
							// Depending on juryDecision we perform a different checkup
							if (juryDecision == JXY.GreaterOrEqual) {
								isClaimed = (currentValue.Jw(expectedCompareValue) >= 0);
							} else if (juryDecision == JXY.Greater) {
								// Greater requires a comparison result of exactly 1, unlike the
								// other operators, which test the sign.
								isClaimed = (currentValue.Jw(expectedCompareValue) == 1);
							} else if (juryDecision == JXY.Less) {
								isClaimed = (currentValue.Jw(expectedCompareValue) < 0);
							} else if (juryDecision == JXY.LessOrEqual) {
								isClaimed = (currentValue.Jw(expectedCompareValue) <= 0);
							}

							if (isClaimed == false) {
								return false; // Already decided to abort this file discovery process
							}
						}
					} else {
						isWildcardMatch = true;

						string ruleValue = (string) criterionObj.p;

						// Once one name rule has matched, the remaining name rules are not
						// evaluated.
						if (isSimpleMatch == false) {
							if (pO.QN(ruleValue, "NOEXT")) {// Artificial extension (represents undefined)
								isSimpleMatch = fileMetadata.G().IndexOf('.') == -1;
							}

							// Simple match actual filename and the rule value
							isSimpleMatch |= pO.ru(ruleValue, fileMetadata.G());

							// let's test our file name with a pattern
							string pattern = ruleValue;
							if (pattern != null && pattern.Length > 0) {
								char firstChar = pattern[0];
								// if extension, then will add a wild char at the beginning!
								if (firstChar == '.') {
									// Example: ".csv" becomes "*.csv" and "csv" becomes "*.csv",
									// so a bare extension matches any file name ending in it.
									pattern = "*" + pattern;
								} else if (firstChar != '*') { // if it doesnt have wild char, add one at the beginning as well
									pattern = "*." + pattern;
								}
							}

							// Use wildcard match actual filename vs the rule value 
							isSimpleMatch |= pO.ru(pattern, fileMetadata.G());
						}
					}
				}

				// if no wilcard match, then be true. Otherwise, just see what the result says
				return !isWildcardMatch || isSimpleMatch;
			}

			return false;
		}

		#endregion

		private readonly bool checkFilesOnly;
		private readonly JQl<SIQ> defaultCriteria;
		private readonly JQl<SIQ> exclusionCriteria;
	}

	/// <summary>
	/// A parameter object to encapsulate a SQL criteria.
	/// </summary>
	internal class SIQ {
		public SIQ() {
		}

		public bool s = false;
		public object p = null;
		public JXY u = JXY.None;
		public string W = null;
	}
}
