/*
 * Builds a catalogue of API resource descriptions whose titles run from A to J by appending one
 * string array per resource to a list supplied by the caller. Method c receives that list, and
 * each local it declares is only another reference to the same list, so every Add lands in the
 * caller's list in the order written and nothing is returned. Each array starts with a kind
 * marker, "VIEW" or "TABLE", followed by key/value pairs: "desc", "title" and a set of "other:"
 * settings such as apiPath, apiPrefix and repeatPath. Entries refer to one another by title
 * through ownerTable and parentTable, and each title named that way is added earlier in the same
 * call. c keeps no state of its own, so calling it twice appends the same rows a second time.
 */
using System.Collections.Generic;

namespace alviNor
{
	internal partial class RF{
		/// <summary>
		/// Appends rows to tables and returns nothing; it never reads or clears the list, so
		/// whatever the list already holds stays in front and the new rows follow it in source
		/// order. A null argument makes the first Add throw NullReferenceException before any row
		/// is added. No check for repeated titles is made, so a second call, or another method
		/// adding an entry with a title used here, yields duplicate rows.
		/// </summary>
		private static void c(List<string[]> tables) {
			// Assigning the list to a new local copies only the reference, not the list;
			// academicCalendars and each later local in this method point at the same List object
			// as tables. The one-local-per-resource pattern affects naming only, so renaming or
			// removing a local does not change what ends up in the list.
			List<string[]> academicCalendars=tables;
			// Index 0 holds the kind marker and the rest alternates key then value, so a key sits
			// at odd index 2k+1 and its value at 2k+2. This array has 1 + 8 pairs = 17 elements,
			// with "title" at index 3 and "AcademicCalendars" at index 4. Inserting or deleting a
			// single string instead of a whole pair moves every later key onto a value slot and
			// every later value onto a key slot.
			academicCalendars.Add(new string[]{
				"VIEW",
				"desc","Retrieves a collection of academic calendars.",
				"title","AcademicCalendars",
				"other:apiPath","/academicCalendars/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A sub-resource of AcademicCalendars: apiPath extends the owner's
			// "/academicCalendars/{ID}" with "/academicYears/{subresourceID}", and ownerTable
			// names the owner by its title string. Renaming the AcademicCalendars title therefore
			// needs a matching change here. After desc and title, the "other:" keys appear in
			// alphabetical order, and ownerTable falls between isinternal and repeatPath.
			List<string[]> academicCalendarsAcademicYears=tables;
			academicCalendarsAcademicYears.Add(new string[]{
				"VIEW","desc","Retrieves the academic year associated with an academic calendar with the specified ID.",
				"title","AcademicCalendarsAcademicYears",
				"other:apiPath","/academicCalendars/{ID}/academicYears/{subresourceID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","AcademicCalendars",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Unlike the sub-resource above, this entry reuses its parent's apiPath unchanged and
			// locates its data inside the parent's instead. parentTable names AcademicCalendars,
			// parentRepeatPath "/" matches the parent's own repeatPath, and repeatPath
			// "/periodTypes" points at the nested part. With desc, title, apiPath, apiPrefix,
			// collectionOnly, isinternal, parentRepeatPath, parentSliced, parentTable, repeatPath
			// and supportLimitOffset, the array holds 11 pairs, 1 + 22 = 23 elements.
			List<string[]> academicCalendarsPeriodTypes=tables;
			academicCalendarsPeriodTypes.Add(new string[]{
				"VIEW","desc","Reads /periodTypes entries from the AcademicCalendars table.",
				"title","AcademicCalendarsPeriodTypes",
				"other:apiPath","/academicCalendars/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","AcademicCalendars",
				"other:repeatPath","/periodTypes",
				"other:supportLimitOffset","true"});
			// A plain top-level entry with no owner or parent keys and repeatPath "/". Its apiPath
			// ends in {ID}, and in this file an apiPath ending in a placeholder goes with
			// collectionOnly "false".
			List<string[]> academicLevels=tables;
			academicLevels.Add(new string[]{
				"VIEW","desc","Retrieves the academic level with the specified ID.",
				"title","AcademicLevels",
				"other:apiPath","/academicLevels/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Parent of the two nested entries that follow. Both copy this entry's apiPath,
			// apiPrefix, collectionOnly and supportLimitOffset values, so changing one of those
			// values here leaves the children out of step unless they are edited as well.
			List<string[]> academicPeriods=tables;
			academicPeriods.Add(new string[]{
				"VIEW","desc","Retrieves the academic period with the specified ID.",
				"title","AcademicPeriods",
				"other:apiPath","/academicPeriods/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// parentSliced is "false" here, while the three AcademicUnits children below use
			// "true". The flag is chosen per child rather than per parent: the Courses and
			// CourseSections children later mix both values under one parent.
			List<string[]> academicPeriodsPeriodUsages=tables;
			academicPeriodsPeriodUsages.Add(new string[]{
				"VIEW","desc","Reads /periodUsages entries from the AcademicPeriods table.",
				"title","AcademicPeriodsPeriodUsages",
				"other:apiPath","/academicPeriods/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","AcademicPeriods",
				"other:repeatPath","/periodUsages",
				"other:supportLimitOffset","true"});
			// Second nested entry under AcademicPeriods. It differs from the previous one only in
			// desc, title and repeatPath, which is the smallest set of values to change when
			// adding another nested part of the same parent.
			List<string[]> academicPeriodsPeriodWeights=tables;
			academicPeriodsPeriodWeights.Add(new string[]{
				"VIEW","desc","Reads /periodWeights entries from the AcademicPeriods table.",
				"title","AcademicPeriodsPeriodWeights",
				"other:apiPath","/academicPeriods/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","AcademicPeriods",
				"other:repeatPath","/periodWeights",
				"other:supportLimitOffset","true"});
			// Parent of the three nested entries after it. All three mark parentSliced "true" and
			// share this apiPath.
			List<string[]> academicUnits=tables;
			academicUnits.Add(new string[]{
				"VIEW","desc","Retrieves the Academic Unit with the specified ID.",
				"title","AcademicUnits",
				"other:apiPath","/academicUnits/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// The nested title is the parent title joined with the repeatPath segment in
			// capitalised form, AcademicUnits + Levels. The same joining produces the nested
			// titles that follow, including multi-segment ones such as
			// CasesSatisfactionSurveyResultsQuestionnaireResponseQuestionAnswerPair.
			List<string[]> academicUnitsLevels=tables;
			academicUnitsLevels.Add(new string[]{
				"VIEW","desc","Reads /levels entries from the AcademicUnits table.",
				"title","AcademicUnitsLevels",
				"other:apiPath","/academicUnits/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","AcademicUnits",
				"other:repeatPath","/levels",
				"other:supportLimitOffset","true"});
			// repeatPath "/relatedSupervisoryOrganizations" is resolved from the parent location
			// given by parentRepeatPath "/". Since the parent's own repeatPath is also "/", both
			// values point at the top of the parent's data.
			List<string[]> academicUnitsRelatedSupervisoryOrganizations=tables;
			academicUnitsRelatedSupervisoryOrganizations.Add(new string[]{
				"VIEW","desc","Reads /relatedSupervisoryOrganizations entries from the AcademicUnits table.",
				"title","AcademicUnitsRelatedSupervisoryOrganizations",
				"other:apiPath","/academicUnits/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","AcademicUnits",
				"other:repeatPath","/relatedSupervisoryOrganizations",
				"other:supportLimitOffset","true"});
			// Last AcademicUnits child. parentSliced is "true" like its two siblings.
			List<string[]> academicUnitsSubordinates=tables;
			academicUnitsSubordinates.Add(new string[]{
				"VIEW","desc","Reads /subordinates entries from the AcademicUnits table.",
				"title","AcademicUnitsSubordinates",
				"other:apiPath","/academicUnits/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","AcademicUnits",
				"other:repeatPath","/subordinates",
				"other:supportLimitOffset","true"});
			// First entry under the "/systemMetrics/v1" prefix. desc is still written as a pair
			// even though its value is empty, which keeps the key/value alignment of the array
			// intact.
			List<string[]> activeTasks=tables;
			activeTasks.Add(new string[]{
				"VIEW","desc","",
				"title","ActiveTasks",
				"other:apiPath","/activeTasks/{ID}",
				"other:apiPrefix","/systemMetrics/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Shares the systemMetrics prefix with the previous entry. apiPrefix and apiPath are
			// kept as separate values, so moving a resource to another prefix changes only
			// apiPrefix.
			List<string[]> activeUserSessions=tables;
			activeUserSessions.Add(new string[]{
				"VIEW","desc","Retrieves a collection of active user sessions.",
				"title","ActiveUserSessions",
				"other:apiPath","/activeUserSessions/{ID}",
				"other:apiPrefix","/systemMetrics/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// apiPath has no {ID} placeholder, and collectionOnly is "true". Throughout this file
			// the two go together: collectionOnly is "true" where apiPath does not end in a
			// placeholder, as the "/values/" lists and the Events step lists also show.
			List<string[]> activityLogging=tables;
			activityLogging.Add(new string[]{
				"VIEW","desc","Retrieves a collection of user activity log entries in a specified time frame.",
				"title","ActivityLogging",
				"other:apiPath","/activityLogging",
				"other:apiPrefix","/privacy/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// First "TABLE" entry. Unlike BillableTransactions below, it carries no updateMethod
			// key, so the kind marker and the presence of updateMethod are set independently.
			List<string[]> adHocProjectTimeTransactions=tables;
			adHocProjectTimeTransactions.Add(new string[]{
				"TABLE","desc","Retrieves a collection of ad hoc project time transactions.",
				"title","AdHocProjectTimeTransactions",
				"other:apiPath","/adHocProjectTimeTransactions/{ID}",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A "VIEW" nested under a "TABLE" parent. The kind marker is given per entry and is
			// not taken from the entry named by parentTable.
			List<string[]> adHocProjectTimeTransactionsWorktags=tables;
			adHocProjectTimeTransactionsWorktags.Add(new string[]{
				"VIEW","desc","Reads /worktags entries from the AdHocProjectTimeTransactions table.",
				"title","AdHocProjectTimeTransactionsWorktags",
				"other:apiPath","/adHocProjectTimeTransactions/{ID}",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","AdHocProjectTimeTransactions",
				"other:repeatPath","/worktags",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/helpArticle/v1", the same prefix that ArticleVersions and
			// CommonAudiencesValues use further on.
			List<string[]> articleStatuses=tables;
			articleStatuses.Add(new string[]{
				"VIEW","desc","Retrieves a list of article version statuses for all articles.",
				"title","ArticleStatuses",
				"other:apiPath","/articleStatuses/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Parent of four nested entries: audience, createdByWorker, lastUpdatedByWorker and
			// tags. All four share this apiPath and apiPrefix and mark parentSliced "false".
			List<string[]> articleVersions=tables;
			articleVersions.Add(new string[]{
				"VIEW","desc","Retrieve an article version and the plain text content for the article version.",
				"title","ArticleVersions",
				"other:apiPath","/articleVersions/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// repeatPath "/audience" is one segment below the parent's root. The entry shape is
			// the same whether the segment names a list or a single value.
			List<string[]> articleVersionsAudience=tables;
			articleVersionsAudience.Add(new string[]{
				"VIEW","desc","Reads /audience entries from the ArticleVersions table.",
				"title","ArticleVersionsAudience",
				"other:apiPath","/articleVersions/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","ArticleVersions",
				"other:repeatPath","/audience",
				"other:supportLimitOffset","true"});
			// Nested under ArticleVersions. Only desc, title and repeatPath set it apart from its
			// siblings.
			List<string[]> articleVersionsCreatedByWorker=tables;
			articleVersionsCreatedByWorker.Add(new string[]{
				"VIEW","desc","Reads /createdByWorker entries from the ArticleVersions table.",
				"title","ArticleVersionsCreatedByWorker",
				"other:apiPath","/articleVersions/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","ArticleVersions",
				"other:repeatPath","/createdByWorker",
				"other:supportLimitOffset","true"});
			// Same shape as the createdByWorker entry above. The repeatPath segment is the only
			// part that decides which part of the parent data this entry covers.
			List<string[]> articleVersionsLastUpdatedByWorker=tables;
			articleVersionsLastUpdatedByWorker.Add(new string[]{
				"VIEW","desc","Reads /lastUpdatedByWorker entries from the ArticleVersions table.",
				"title","ArticleVersionsLastUpdatedByWorker",
				"other:apiPath","/articleVersions/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","ArticleVersions",
				"other:repeatPath","/lastUpdatedByWorker",
				"other:supportLimitOffset","true"});
			// Last ArticleVersions child. The repeatPath "/tags" also appears under CourseSections
			// and Courses further on. Because parentTable and title differ, the shared segment
			// does not make these entries collide.
			List<string[]> articleVersionsTags=tables;
			articleVersionsTags.Add(new string[]{
				"VIEW","desc","Reads /tags entries from the ArticleVersions table.",
				"title","ArticleVersionsTags",
				"other:apiPath","/articleVersions/{ID}",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","ArticleVersions",
				"other:repeatPath","/tags",
				"other:supportLimitOffset","true"});
			// "TABLE" entry under "/helpCase/v3" with supportLimitOffset "false", one of the few
			// top-level entries that turn it off. The key is written out explicitly in each entry
			// rather than being left out when false.
			List<string[]> attachments=tables;
			attachments.Add(new string[]{
				"TABLE","desc","Uploads an attachment when creating a case.",
				"title","Attachments",
				"other:apiPath","/attachments/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Top-level "VIEW" under "/absenceManagement/v1". It has no nested or sub-resource
			// entries in this method.
			List<string[]> balances=tables;
			balances.Add(new string[]{
				"VIEW","desc","Retrieves the specified balance of all absence plan and leave of absence types.",
				"title","Balances",
				"other:apiPath","/balances/{ID}",
				"other:apiPrefix","/absenceManagement/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// updateMethod "PATCH" appears here as a trailing pair. Because the "other:" keys are
			// kept in alphabetical order, it comes after supportLimitOffset. Across this file the
			// value is either "PATCH" or "PUT", and the key appears only on some entries.
			List<string[]> billableTransactions=tables;
			billableTransactions.Add(new string[]{
				"TABLE","desc","Retrieves a single billable transaction instance.",
				"title","BillableTransactions",
				"other:apiPath","/billableTransactions/{ID}",
				"other:apiPrefix","/revenue/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// A "VIEW" sub-resource under a "TABLE" owner, with no updateMethod of its own. The
			// apiPath repeats the owner's "/billableTransactions/{ID}" before
			// "/billingRateApplication/{subresourceID}", and ownerTable links to the owner by its
			// title.
			List<string[]> billableTransactionsBillingRateApplication=tables;
			billableTransactionsBillingRateApplication.Add(new string[]{
				"VIEW","desc","Retrieves a collection of billing rate applications for the specified billable transaction.",
				"title","BillableTransactionsBillingRateApplication",
				"other:apiPath","/billableTransactions/{ID}/billingRateApplication/{subresourceID}",
				"other:apiPrefix","/revenue/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","BillableTransactions",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// The title BusinessProcessTypes is not derived from the apiPath segment "/types".
			// Titles are written out explicitly, and the title, not the path, is what ownerTable
			// values such as the next entry's have to match.
			List<string[]> businessProcessTypes=tables;
			businessProcessTypes.Add(new string[]{
				"VIEW","desc","Retrieves all business process types.",
				"title","BusinessProcessTypes",
				"other:apiPath","/types/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A sub-resource whose apiPath ends without {subresourceID}. Unlike
			// AcademicCalendarsAcademicYears, it therefore has collectionOnly "true" while still
			// naming an ownerTable.
			List<string[]> businessProcessTypesAttachmentCategories=tables;
			businessProcessTypesAttachmentCategories.Add(new string[]{
				"VIEW","desc","Retrieves attachment categories for a business process type.",
				"title","BusinessProcessTypesAttachmentCategories",
				"other:apiPath","/types/{ID}/attachmentCategories",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","BusinessProcessTypes",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/common/v1" with supportLimitOffset "false". No other entry
			// here names it as owner or parent.
			List<string[]> businessTitleChanges=tables;
			businessTitleChanges.Add(new string[]{
				"VIEW","desc","Retrieves a business title change instance.",
				"title","BusinessTitleChanges",
				"other:apiPath","/businessTitleChanges/{ID}",
				"other:apiPrefix","/common/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Root of a two-level group. CasesSatisfactionSurvey… nests directly in Cases through
			// parentTable, while CasesTimeline is a sub-resource that has nested entries of its
			// own.
			List<string[]> cases=tables;
			cases.Add(new string[]{
				"TABLE","desc","Retrieves a list of cases that the user is secured to view.",
				"title","Cases",
				"other:apiPath","/cases/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// repeatPath can span several segments. Here four segments lead from the Cases data
			// down to questionAnswerPair, and the title joins all four onto the parent title.
			// Dropping or reordering a segment would change the location this entry describes.
			List<string[]> casesSatisfactionSurveyResultsQuestionnaireResponseQuestionAnswerPair=tables;
			casesSatisfactionSurveyResultsQuestionnaireResponseQuestionAnswerPair.Add(new string[]{
				"VIEW","desc","Reads /satisfactionSurvey/results/questionnaireResponse/questionAnswerPair entries from the Cases table.",
				"title","CasesSatisfactionSurveyResultsQuestionnaireResponseQuestionAnswerPair",
				"other:apiPath","/cases/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Cases",
				"other:repeatPath","/satisfactionSurvey/results/questionnaireResponse/questionAnswerPair",
				"other:supportLimitOffset","true"});
			// A "TABLE" sub-resource that also serves as parentTable for the four entries after
			// it, so it is both a child of Cases through ownerTable and a parent.
			List<string[]> casesTimeline=tables;
			casesTimeline.Add(new string[]{
				"TABLE","desc","Retrieves a list of comment timeline items for a case.",
				"title","CasesTimeline",
				"other:apiPath","/cases/{ID}/timeline/{subresourceID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Cases",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A nested entry under a sub-resource carries both links: ownerTable Cases, the same
			// value CasesTimeline holds, and parentTable CasesTimeline. Its apiPath is the
			// sub-resource path with {subresourceID}, not the plain Cases path, so it follows the
			// entry named by parentTable.
			List<string[]> casesTimelineActions=tables;
			casesTimelineActions.Add(new string[]{
				"VIEW","desc","Reads /actions entries from the CasesTimeline table.",
				"title","CasesTimelineActions",
				"other:apiPath","/cases/{ID}/timeline/{subresourceID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Cases",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CasesTimeline",
				"other:repeatPath","/actions",
				"other:supportLimitOffset","true"});
			// Same links and apiPath as the previous entry, but marked "TABLE" while its three
			// siblings are "VIEW". The kind differs per nested entry even under one parent.
			List<string[]> casesTimelineAttachments=tables;
			casesTimelineAttachments.Add(new string[]{
				"TABLE","desc","Reads /attachments entries from the CasesTimeline table.",
				"title","CasesTimelineAttachments",
				"other:apiPath","/cases/{ID}/timeline/{subresourceID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Cases",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CasesTimeline",
				"other:repeatPath","/attachments",
				"other:supportLimitOffset","true"});
			// Three-segment repeatPath under the sub-resource. parentRepeatPath stays "/",
			// matching CasesTimeline's own repeatPath.
			List<string[]> casesTimelineGuidanceKbArticleCurrentArticleData=tables;
			casesTimelineGuidanceKbArticleCurrentArticleData.Add(new string[]{
				"VIEW","desc","Reads /guidance/kbArticle/currentArticleData entries from the CasesTimeline table.",
				"title","CasesTimelineGuidanceKbArticleCurrentArticleData",
				"other:apiPath","/cases/{ID}/timeline/{subresourceID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Cases",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CasesTimeline",
				"other:repeatPath","/guidance/kbArticle/currentArticleData",
				"other:supportLimitOffset","true"});
			// Its repeatPath ends in the same "questionnaireResponse/questionAnswerPair" tail as
			// the Cases survey entry above. The parent and the leading segments differ, so the two
			// entries point at different data.
			List<string[]> casesTimelineQuestionnaireResponseQuestionAnswerPair=tables;
			casesTimelineQuestionnaireResponseQuestionAnswerPair.Add(new string[]{
				"VIEW","desc","Reads /questionnaireResponse/questionAnswerPair entries from the CasesTimeline table.",
				"title","CasesTimelineQuestionnaireResponseQuestionAnswerPair",
				"other:apiPath","/cases/{ID}/timeline/{subresourceID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Cases",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CasesTimeline",
				"other:repeatPath","/questionnaireResponse/questionAnswerPair",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/helpCase/v3". The title CaseSuggestions follows the Cases
			// group, so entries sharing a prefix are not kept together in the list.
			List<string[]> caseSuggestions=tables;
			caseSuggestions.Add(new string[]{
				"VIEW","desc","Retrieves a list of suggestions based on case type.",
				"title","CaseSuggestions",
				"other:apiPath","/caseSuggestions/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Parent of the single nested entry after it.
			List<string[]> caseTypes=tables;
			caseTypes.Add(new string[]{
				"VIEW","desc","Retrieves a list of case types that a worker has access to.",
				"title","CaseTypes",
				"other:apiPath","/caseTypes/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Only nested entry of CaseTypes. Its apiPath and collectionOnly repeat the parent's
			// values, as nested entries in this file do.
			List<string[]> caseTypesExternalLink=tables;
			caseTypesExternalLink.Add(new string[]{
				"VIEW","desc","Reads /externalLink entries from the CaseTypes table.",
				"title","CaseTypesExternalLink",
				"other:apiPath","/caseTypes/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CaseTypes",
				"other:repeatPath","/externalLink",
				"other:supportLimitOffset","true"});
			// A top-level entry under its own "/oAuthClient/v1" prefix with supportLimitOffset
			// "false". No sub-resources or nested entries are attached.
			List<string[]> clientDetails=tables;
			clientDetails.Add(new string[]{
				"VIEW","desc","Returns a valid OAuth Client Details for OCFR Clients",
				"title","ClientDetails",
				"other:apiPath","/clientDetails/{ID}",
				"other:apiPrefix","/oAuthClient/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Starts a run of value-list entries whose apiPath begins with "/values/". Each is
			// top-level, has collectionOnly "true", an empty desc and no owner or parent keys. Its
			// title joins the two path segments after /values/ and ends in "Values", so
			// "/values/common/audiences" gives CommonAudiencesValues.
			List<string[]> commonAudiencesValues=tables;
			commonAudiencesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonAudiencesValues",
				"other:apiPath","/values/common/audiences",
				"other:apiPrefix","/helpArticle/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// The "/values/common/" segment recurs under several apiPrefix values, helpArticle,
			// projects and recruiting among them, so the path alone does not tell which group a
			// list belongs to.
			List<string[]> commonCompaniesValues=tables;
			commonCompaniesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonCompaniesValues",
				"other:apiPath","/values/common/companies",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// The "/recruiting/v3" prefix also appears on the Interviews entries further on, and
			// its common countries list sits among project lists only because of the ordering by
			// title.
			List<string[]> commonCountriesValues=tables;
			commonCountriesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonCountriesValues",
				"other:apiPath","/values/common/countries",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. Apart from title and apiPath, it is identical to its
			// neighbours in the run.
			List<string[]> commonCurrenciesValues=tables;
			commonCurrenciesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonCurrenciesValues",
				"other:apiPath","/values/common/currencies",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// No entry in this method names any "Values" title as ownerTable or parentTable, so
			// these lists stand alone and can be added or removed without touching other entries.
			List<string[]> commonCustomersValues=tables;
			commonCustomersValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonCustomersValues",
				"other:apiPath","/values/common/customers",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Another "/projects/v1" value list. The last segment of apiPath, groups, gives the
			// middle of the title.
			List<string[]> commonGroupsValues=tables;
			commonGroupsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonGroupsValues",
				"other:apiPath","/values/common/groups",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// CommonHierarchiesValues and CommonOptionalHierarchiesValues below are separate
			// entries with separate paths. The shared word in their titles does not link them.
			List<string[]> commonHierarchiesValues=tables;
			commonHierarchiesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonHierarchiesValues",
				"other:apiPath","/values/common/hierarchies",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list under "/projects/v1". supportLimitOffset is "true" here, as it is for
			// each "/values/" entry in this method.
			List<string[]> commonImportanceRatingsValues=tables;
			commonImportanceRatingsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonImportanceRatingsValues",
				"other:apiPath","/values/common/importanceRatings",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Companion to the hierarchies list above, on its own path
			// "/values/common/optionalHierarchies".
			List<string[]> commonOptionalHierarchiesValues=tables;
			commonOptionalHierarchiesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonOptionalHierarchiesValues",
				"other:apiPath","/values/common/optionalHierarchies",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. Like the rest of the run, it has no {ID} in its apiPath,
			// which goes with collectionOnly "true".
			List<string[]> commonOwnersValues=tables;
			commonOwnersValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonOwnersValues",
				"other:apiPath","/values/common/owners",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Uses the group segment "commonPhone" instead of "common" and the "/person/v4"
			// prefix. The title still joins both segments, giving
			// CommonPhoneCountryPhoneCodesValues.
			List<string[]> commonPhoneCountryPhoneCodesValues=tables;
			commonPhoneCountryPhoneCodesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonPhoneCountryPhoneCodesValues",
				"other:apiPath","/values/commonPhone/countryPhoneCodes",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Second commonPhone list under "/person/v4". The group segment and the prefix are the
			// same as in the entry above.
			List<string[]> commonPhonePhoneDeviceTypesValues=tables;
			commonPhonePhoneDeviceTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonPhonePhoneDeviceTypesValues",
				"other:apiPath","/values/commonPhone/phoneDeviceTypes",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. It keeps the same key order as the others in the run, which
			// the alphabetical arrangement of "other:" keys requires.
			List<string[]> commonPrioritiesValues=tables;
			commonPrioritiesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonPrioritiesValues",
				"other:apiPath","/values/common/priorities",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list with the path segment "projectDependencies". The camel-case segment turns
			// into ProjectDependencies in the title.
			List<string[]> commonProjectDependenciesValues=tables;
			commonProjectDependenciesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonProjectDependenciesValues",
				"other:apiPath","/values/common/projectDependencies",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. Only title and apiPath differ from its neighbours.
			List<string[]> commonProjectStatesValues=tables;
			commonProjectStatesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonProjectStatesValues",
				"other:apiPath","/values/common/projectStates",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. Its title CommonProjectsValues shares a prefix with the two
			// lists above, but the titles are distinct strings, so the lists stay separate.
			List<string[]> commonProjectsValues=tables;
			commonProjectsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonProjectsValues",
				"other:apiPath","/values/common/projects",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list for the "riskLevels" segment.
			List<string[]> commonRiskLevelsValues=tables;
			commonRiskLevelsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonRiskLevelsValues",
				"other:apiPath","/values/common/riskLevels",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list for the "statuses" segment.
			List<string[]> commonStatusesValues=tables;
			commonStatusesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonStatusesValues",
				"other:apiPath","/values/common/statuses",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list for the "successRatings" segment.
			List<string[]> commonSuccessRatingsValues=tables;
			commonSuccessRatingsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonSuccessRatingsValues",
				"other:apiPath","/values/common/successRatings",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A projects value list. Ordering by title places "Worktags" ahead of "WorktagTypes"
			// in the next entry.
			List<string[]> commonWorktagsValues=tables;
			commonWorktagsValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonWorktagsValues",
				"other:apiPath","/values/common/worktags",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Last "/values/common/" list in this run. It ends the projects lists before
			// Configuration.
			List<string[]> commonWorktagTypesValues=tables;
			commonWorktagTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","CommonWorktagTypesValues",
				"other:apiPath","/values/common/worktagTypes",
				"other:apiPrefix","/projects/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/helpCase/v3" with an {ID} path and collectionOnly "false".
			List<string[]> configuration=tables;
			configuration.Add(new string[]{
				"VIEW","desc","Retrieves tenant setup configurations related to Help Case Management.",
				"title","Configuration",
				"other:apiPath","/configuration/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list under "/contractCompliance/v1" with the group segment
			// "contractComplianceGroup", which becomes the start of its title.
			List<string[]> contractComplianceGroupCompaniesOrHierarchiesValues=tables;
			contractComplianceGroupCompaniesOrHierarchiesValues.Add(new string[]{
				"VIEW","desc","",
				"title","ContractComplianceGroupCompaniesOrHierarchiesValues",
				"other:apiPath","/values/contractComplianceGroup/companiesOrHierarchies",
				"other:apiPrefix","/contractCompliance/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Second contractCompliance value list. It has the same prefix and group segment as
			// the entry above.
			List<string[]> contractComplianceGroupContractTypesValues=tables;
			contractComplianceGroupContractTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","ContractComplianceGroupContractTypesValues",
				"other:apiPath","/values/contractComplianceGroup/contractTypes",
				"other:apiPrefix","/contractCompliance/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Parent of the two sub-resources after it. Both end their apiPath without
			// {subresourceID} and so carry collectionOnly "true".
			List<string[]> countries=tables;
			countries.Add(new string[]{
				"VIEW","desc","Retrieves information about a country.",
				"title","Countries",
				"other:apiPath","/countries/{ID}",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A sub-resource that names Countries as ownerTable. The desc is longer than most, but
			// desc is only a value, and its length has no effect on the array layout.
			List<string[]> countriesAddressComponents=tables;
			countriesAddressComponents.Add(new string[]{
				"VIEW","desc","Retrieves the allowed address components and their configuration for the Country and a given Address Configuration Format.",
				"title","CountriesAddressComponents",
				"other:apiPath","/countries/{ID}/addressComponents",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Countries",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Second Countries sub-resource, on the path "/countries/{ID}/nameComponents".
			List<string[]> countriesNameComponents=tables;
			countriesNameComponents.Add(new string[]{
				"VIEW","desc","Retrieves a collection of configuration information about name components.",
				"title","CountriesNameComponents",
				"other:apiPath","/countries/{ID}/nameComponents",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Countries",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list with the group segment "countryComponents" under "/person/v4". Its title
			// joins both segments: CountryComponentsCountryCityValues.
			List<string[]> countryComponentsCountryCityValues=tables;
			countryComponentsCountryCityValues.Add(new string[]{
				"VIEW","desc","",
				"title","CountryComponentsCountryCityValues",
				"other:apiPath","/values/countryComponents/countryCity",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A countryComponents value list for the "countryRegion" segment.
			List<string[]> countryComponentsCountryRegionValues=tables;
			countryComponentsCountryRegionValues.Add(new string[]{
				"VIEW","desc","",
				"title","CountryComponentsCountryRegionValues",
				"other:apiPath","/values/countryComponents/countryRegion",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Third countryComponents list. Its last segment "country" repeats the start of the
			// group segment, so the title is CountryComponentsCountryValues.
			List<string[]> countryComponentsCountryValues=tables;
			countryComponentsCountryValues.Add(new string[]{
				"VIEW","desc","",
				"title","CountryComponentsCountryValues",
				"other:apiPath","/values/countryComponents/country",
				"other:apiPrefix","/person/v4",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Parent of seven nested entries. Three follow directly, and four come after the
			// CourseSections block because that title sorts between them. What ties each child to
			// Courses is its parentTable value, not its position in the list.
			List<string[]> courses=tables;
			courses.Add(new string[]{
				"VIEW","desc","Retrieves a single course instance.",
				"title","Courses",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// parentSliced is "false" here, while the next two Courses children use "true". The
			// flag is set per nested entry.
			List<string[]> coursesAcademicUnits=tables;
			coursesAcademicUnits.Add(new string[]{
				"VIEW","desc","Reads /academicUnits entries from the Courses table.",
				"title","CoursesAcademicUnits",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Courses",
				"other:repeatPath","/academicUnits",
				"other:supportLimitOffset","true"});
			// Nested under Courses with parentSliced "true". repeatPath "/allowedLocations" is
			// read from the parent root given by parentRepeatPath "/".
			List<string[]> coursesAllowedLocations=tables;
			coursesAllowedLocations.Add(new string[]{
				"VIEW","desc","Reads /allowedLocations entries from the Courses table.",
				"title","CoursesAllowedLocations",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/allowedLocations",
				"other:supportLimitOffset","true"});
			// Same repeatPath "/competencies" as CourseSectionsCompetencies below, under a
			// different parentTable, so the two entries stay separate.
			List<string[]> coursesCompetencies=tables;
			coursesCompetencies.Add(new string[]{
				"VIEW","desc","Reads /competencies entries from the Courses table.",
				"title","CoursesCompetencies",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/competencies",
				"other:supportLimitOffset","true"});
			// Parent of seven nested entries. Its title sits between the first and second group of
			// Courses children, which is why the Courses entries are split in two.
			List<string[]> courseSections=tables;
			courseSections.Add(new string[]{
				"VIEW","desc","Retrieves a collection of course sections.",
				"title","CourseSections",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// CourseSections child with parentSliced "false". OfferingAcademicUnits below also
			// uses "false", and the other five children use "true".
			List<string[]> courseSectionsCampusLocations=tables;
			courseSectionsCampusLocations.Add(new string[]{
				"VIEW","desc","Reads /campusLocations entries from the CourseSections table.",
				"title","CourseSectionsCampusLocations",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CourseSections",
				"other:repeatPath","/campusLocations",
				"other:supportLimitOffset","true"});
			// CourseSections child with parentSliced "true". The same apiPath
			// "/courseSections/{ID}" is repeated in each sibling.
			List<string[]> courseSectionsCompetencies=tables;
			courseSectionsCompetencies.Add(new string[]{
				"VIEW","desc","Reads /competencies entries from the CourseSections table.",
				"title","CourseSectionsCompetencies",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","CourseSections",
				"other:repeatPath","/competencies",
				"other:supportLimitOffset","true"});
			// CourseSections child on repeatPath "/components".
			List<string[]> courseSectionsComponents=tables;
			courseSectionsComponents.Add(new string[]{
				"VIEW","desc","Reads /components entries from the CourseSections table.",
				"title","CourseSectionsComponents",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","CourseSections",
				"other:repeatPath","/components",
				"other:supportLimitOffset","true"});
			// The repeatPath segment and the title are written with the same spelling. A change to
			// one has to be matched in the other to keep the joined title consistent.
			List<string[]> courseSectionsInstuctors=tables;
			courseSectionsInstuctors.Add(new string[]{
				"VIEW","desc","Reads /instuctors entries from the CourseSections table.",
				"title","CourseSectionsInstuctors",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","CourseSections",
				"other:repeatPath","/instuctors",
				"other:supportLimitOffset","true"});
			// CourseSections child on "/learningOutcomes". A Courses child with the same segment
			// appears further on.
			List<string[]> courseSectionsLearningOutcomes=tables;
			courseSectionsLearningOutcomes.Add(new string[]{
				"VIEW","desc","Reads /learningOutcomes entries from the CourseSections table.",
				"title","CourseSectionsLearningOutcomes",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","CourseSections",
				"other:repeatPath","/learningOutcomes",
				"other:supportLimitOffset","true"});
			// CourseSections child with parentSliced "false", one of the two exceptions among its
			// siblings.
			List<string[]> courseSectionsOfferingAcademicUnits=tables;
			courseSectionsOfferingAcademicUnits.Add(new string[]{
				"VIEW","desc","Reads /offeringAcademicUnits entries from the CourseSections table.",
				"title","CourseSectionsOfferingAcademicUnits",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CourseSections",
				"other:repeatPath","/offeringAcademicUnits",
				"other:supportLimitOffset","true"});
			// Last CourseSections child. repeatPath "/tags" is also used under ArticleVersions and
			// Courses.
			List<string[]> courseSectionsTags=tables;
			courseSectionsTags.Add(new string[]{
				"VIEW","desc","Reads /tags entries from the CourseSections table.",
				"title","CourseSectionsTags",
				"other:apiPath","/courseSections/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","CourseSections",
				"other:repeatPath","/tags",
				"other:supportLimitOffset","true"});
			// Resumes the Courses children after the CourseSections block. Its parentTable is
			// Courses, not CourseSections, despite its position.
			List<string[]> coursesInstructionalFormats=tables;
			coursesInstructionalFormats.Add(new string[]{
				"VIEW","desc","Reads /instructionalFormats entries from the Courses table.",
				"title","CoursesInstructionalFormats",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/instructionalFormats",
				"other:supportLimitOffset","true"});
			// Courses child on "/learningOutcomes". It is distinguished from
			// CourseSectionsLearningOutcomes only by title and parentTable.
			List<string[]> coursesLearningOutcomes=tables;
			coursesLearningOutcomes.Add(new string[]{
				"VIEW","desc","Reads /learningOutcomes entries from the Courses table.",
				"title","CoursesLearningOutcomes",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/learningOutcomes",
				"other:supportLimitOffset","true"});
			// Courses child on "/tags" with parentSliced "true".
			List<string[]> coursesTags=tables;
			coursesTags.Add(new string[]{
				"VIEW","desc","Reads /tags entries from the Courses table.",
				"title","CoursesTags",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/tags",
				"other:supportLimitOffset","true"});
			// Last Courses child. Counted with the three earlier ones, it brings the Courses
			// nested entries to seven.
			List<string[]> coursesTypicalPeriodsOffered=tables;
			coursesTypicalPeriodsOffered.Add(new string[]{
				"VIEW","desc","Reads /typicalPeriodsOffered entries from the Courses table.",
				"title","CoursesTypicalPeriodsOffered",
				"other:apiPath","/courses/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","Courses",
				"other:repeatPath","/typicalPeriodsOffered",
				"other:supportLimitOffset","true"});
			// Top-level entry with an empty desc. The {ID} in its apiPath goes with collectionOnly
			// "false".
			List<string[]> courseSubjects=tables;
			courseSubjects.Add(new string[]{
				"VIEW","desc","",
				"title","CourseSubjects",
				"other:apiPath","/courseSubjects/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Only nested entry of CourseSubjects. parentSliced is "false".
			List<string[]> courseSubjectsInstitutionalAcademicUnits=tables;
			courseSubjectsInstitutionalAcademicUnits.Add(new string[]{
				"VIEW","desc","Reads /institutionalAcademicUnits entries from the CourseSubjects table.",
				"title","CourseSubjectsInstitutionalAcademicUnits",
				"other:apiPath","/courseSubjects/{ID}",
				"other:apiPrefix","/studentCurriculum/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","CourseSubjects",
				"other:repeatPath","/institutionalAcademicUnits",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/coreAccounting/v1" with supportLimitOffset "false".
			List<string[]> currencies=tables;
			currencies.Add(new string[]{
				"VIEW","desc","Retrieves the details on all currencies in your tenant.",
				"title","Currencies",
				"other:apiPath","/currencies/{ID}",
				"other:apiPrefix","/coreAccounting/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Parent of one sub-resource, CustomersActivities, and one nested entry,
			// CustomersGroups.
			List<string[]> customers=tables;
			customers.Add(new string[]{
				"VIEW","desc","Retrieves a single customer instance.",
				"title","Customers",
				"other:apiPath","/customers/{ID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Sub-resource with ownerTable Customers and an apiPath that extends the customer path
			// with "/activities/{subresourceID}". apiPrefix is its own value and is not taken from
			// the owner.
			List<string[]> customersActivities=tables;
			customersActivities.Add(new string[]{
				"VIEW","desc","Retrieves an activity instance for a specific customer.",
				"title","CustomersActivities",
				"other:apiPath","/customers/{ID}/activities/{subresourceID}",
				"other:apiPrefix","/common/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Customers",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Nested under Customers. It reuses the parent's apiPath and apiPrefix exactly.
			List<string[]> customersGroups=tables;
			customersGroups.Add(new string[]{
				"VIEW","desc","Reads /groups entries from the Customers table.",
				"title","CustomersGroups",
				"other:apiPath","/customers/{ID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Customers",
				"other:repeatPath","/groups",
				"other:supportLimitOffset","true"});
			// Parent in two ways. DataSourcesDataSourceFilters and DataSourcesFields are
			// sub-resources that name it as ownerTable, while OptionalParameters and
			// RequiredParameters nest in it through parentTable.
			List<string[]> dataSources=tables;
			dataSources.Add(new string[]{
				"VIEW","desc","Retrieves a data source and primary business object for the specified {ID} for use in a WQL query.",
				"title","DataSources",
				"other:apiPath","/dataSources/{ID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Sub-resource that is also the parentTable for the two entries after it. Those two
			// therefore carry ownerTable DataSources as well.
			List<string[]> dataSourcesDataSourceFilters=tables;
			dataSourcesDataSourceFilters.Add(new string[]{
				"VIEW","desc","Retrieves the data source filter with the specified {ID} for a specific data source.",
				"title","DataSourcesDataSourceFilters",
				"other:apiPath","/dataSources/{ID}/dataSourceFilters/{subresourceID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","DataSources",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Carries ownerTable DataSources, the same value its parent holds, plus parentTable
			// DataSourcesDataSourceFilters. apiPath is the filter sub-resource path including
			// {subresourceID}.
			List<string[]> dataSourcesDataSourceFiltersOptionalParameters=tables;
			dataSourcesDataSourceFiltersOptionalParameters.Add(new string[]{
				"VIEW","desc","Reads /optionalParameters entries from the DataSourcesDataSourceFilters table.",
				"title","DataSourcesDataSourceFiltersOptionalParameters",
				"other:apiPath","/dataSources/{ID}/dataSourceFilters/{subresourceID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","DataSources",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DataSourcesDataSourceFilters",
				"other:repeatPath","/optionalParameters",
				"other:supportLimitOffset","true"});
			// Same links as the previous entry, on repeatPath "/requiredParameters".
			List<string[]> dataSourcesDataSourceFiltersRequiredParameters=tables;
			dataSourcesDataSourceFiltersRequiredParameters.Add(new string[]{
				"VIEW","desc","Reads /requiredParameters entries from the DataSourcesDataSourceFilters table.",
				"title","DataSourcesDataSourceFiltersRequiredParameters",
				"other:apiPath","/dataSources/{ID}/dataSourceFilters/{subresourceID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","DataSources",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DataSourcesDataSourceFilters",
				"other:repeatPath","/requiredParameters",
				"other:supportLimitOffset","true"});
			// Second DataSources sub-resource, with no nested entries of its own in this method.
			List<string[]> dataSourcesFields=tables;
			dataSourcesFields.Add(new string[]{
				"VIEW","desc","Retrieves the field with a specified {ID} for the specific data source. Also retrieves the related business object of the field. You can only view fields and data sources that you have security access to.",
				"title","DataSourcesFields",
				"other:apiPath","/dataSources/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","DataSources",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Same repeatPath "/optionalParameters" as the filter-level entry above, but under a
			// different parentTable and apiPath, and with parentSliced "true" instead of "false".
			// The titles keep the two apart.
			List<string[]> dataSourcesOptionalParameters=tables;
			dataSourcesOptionalParameters.Add(new string[]{
				"VIEW","desc","Reads /optionalParameters entries from the DataSources table.",
				"title","DataSourcesOptionalParameters",
				"other:apiPath","/dataSources/{ID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","DataSources",
				"other:repeatPath","/optionalParameters",
				"other:supportLimitOffset","true"});
			// Counterpart to the previous entry for "/requiredParameters". It is nested directly
			// in DataSources with parentSliced "true".
			List<string[]> dataSourcesRequiredParameters=tables;
			dataSourcesRequiredParameters.Add(new string[]{
				"VIEW","desc","Reads /requiredParameters entries from the DataSources table.",
				"title","DataSourcesRequiredParameters",
				"other:apiPath","/dataSources/{ID}",
				"other:apiPrefix","/wql/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","DataSources",
				"other:repeatPath","/requiredParameters",
				"other:supportLimitOffset","true"});
			// A "TABLE" with updateMethod "PUT". Each entry that names Definitions as ownerTable,
			// and each entry nested below those, is also a "TABLE" with "PUT".
			List<string[]> definitions=tables;
			definitions.Add(new string[]{
				"TABLE","desc","Retrieves a custom object definition.",
				"title","Definitions",
				"other:apiPath","/definitions/{ID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Sub-resource of Definitions. The updateMethod here repeats the owner's "PUT" rather
			// than being taken from it.
			List<string[]> definitionsConditionRules=tables;
			definitionsConditionRules.Add(new string[]{
				"TABLE","desc","Retrieves a collection of condition rules in a custom object definition.",
				"title","DefinitionsConditionRules",
				"other:apiPath","/definitions/{ID}/conditionRules/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Sub-resource that is the parentTable for the five entries after it. Each of those
			// keeps ownerTable Definitions and the fields apiPath with {subresourceID}.
			List<string[]> definitionsFields=tables;
			definitionsFields.Add(new string[]{
				"TABLE","desc","Retrieves a field in a custom object definition.",
				"title","DefinitionsFields",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Nested entry under a sub-resource. At 13 pairs (27 elements) it carries the largest
			// key set here, with ownerTable, parentTable and updateMethod all present.
			List<string[]> definitionsFieldsAuthorizedUsages=tables;
			definitionsFieldsAuthorizedUsages.Add(new string[]{
				"TABLE","desc","Reads /authorizedUsages entries from the DefinitionsFields table.",
				"title","DefinitionsFieldsAuthorizedUsages",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DefinitionsFields",
				"other:repeatPath","/authorizedUsages",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// DefinitionsFields child on "/categories". Its shape is the same as its four
			// siblings.
			List<string[]> definitionsFieldsCategories=tables;
			definitionsFieldsCategories.Add(new string[]{
				"TABLE","desc","Reads /categories entries from the DefinitionsFields table.",
				"title","DefinitionsFieldsCategories",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DefinitionsFields",
				"other:repeatPath","/categories",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// DefinitionsFields child on "/displayOptions".
			List<string[]> definitionsFieldsDisplayOptions=tables;
			definitionsFieldsDisplayOptions.Add(new string[]{
				"TABLE","desc","Reads /displayOptions entries from the DefinitionsFields table.",
				"title","DefinitionsFieldsDisplayOptions",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DefinitionsFields",
				"other:repeatPath","/displayOptions",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// DefinitionsFields child on "/prompts".
			List<string[]> definitionsFieldsPrompts=tables;
			definitionsFieldsPrompts.Add(new string[]{
				"TABLE","desc","Reads /prompts entries from the DefinitionsFields table.",
				"title","DefinitionsFieldsPrompts",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DefinitionsFields",
				"other:repeatPath","/prompts",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Last DefinitionsFields child. "/validations" is also the last path segment of the
			// DefinitionsValidations sub-resource below, but that one is reached through apiPath,
			// not repeatPath.
			List<string[]> definitionsFieldsValidations=tables;
			definitionsFieldsValidations.Add(new string[]{
				"TABLE","desc","Reads /validations entries from the DefinitionsFields table.",
				"title","DefinitionsFieldsValidations",
				"other:apiPath","/definitions/{ID}/fields/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","DefinitionsFields",
				"other:repeatPath","/validations",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Sub-resource of Definitions on "/definitions/{ID}/validations/{subresourceID}". It
			// is separate from the nested field-level validations above.
			List<string[]> definitionsValidations=tables;
			definitionsValidations.Add(new string[]{
				"TABLE","desc","Retrieves a collection of validations in a custom object definition.",
				"title","DefinitionsValidations",
				"other:apiPath","/definitions/{ID}/validations/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Definitions",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Top-level entry under "/studentAcademicFoundation/v1", the prefix of the Academic
			// entries at the start of this method.
			List<string[]> educationalCredentials=tables;
			educationalCredentials.Add(new string[]{
				"VIEW","desc","Retrieves a collection of educational credentials.",
				"title","EducationalCredentials",
				"other:apiPath","/educationalCredentials/{ID}",
				"other:apiPrefix","/studentAcademicFoundation/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A "TABLE" with supportLimitOffset "false" and no updateMethod. Each of its nine
			// nested children copies "false" and marks parentSliced "true".
			List<string[]> effectiveChanges=tables;
			effectiveChanges.Add(new string[]{
				"TABLE","desc","Generates effective change data for organizations or workers based on request parameters.",
				"title","EffectiveChanges",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// The first of the nine EffectiveChanges children and a "VIEW", while most of its
			// siblings are "TABLE". Eight of the nine repeatPaths start with "/requestCriteria"
			// and one with "/responseData".
			List<string[]> effectiveChangesRequestCriteriaFieldsOnlyInclude=tables;
			effectiveChangesRequestCriteriaFieldsOnlyInclude.Add(new string[]{
				"VIEW","desc","Reads /requestCriteria/fields/onlyInclude entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaFieldsOnlyInclude",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/fields/onlyInclude",
				"other:supportLimitOffset","false"});
			// A two-segment repeatPath under requestCriteria. The title adds both segments:
			// EffectiveChanges + RequestCriteria + Organizations.
			List<string[]> effectiveChangesRequestCriteriaOrganizations=tables;
			effectiveChangesRequestCriteriaOrganizations.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/organizations entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaOrganizations",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/organizations",
				"other:supportLimitOffset","false"});
			// Three-segment repeatPath through requestCriteria/responseFilter. Its title is
			// correspondingly long.
			List<string[]> effectiveChangesRequestCriteriaResponseFilterAdditionalNameTypes=tables;
			effectiveChangesRequestCriteriaResponseFilterAdditionalNameTypes.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/responseFilter/additionalNameTypes entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaResponseFilterAdditionalNameTypes",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/responseFilter/additionalNameTypes",
				"other:supportLimitOffset","false"});
			// Second responseFilter child. It is identical to the previous entry except for desc,
			// title and the last repeatPath segment.
			List<string[]> effectiveChangesRequestCriteriaResponseFilterOrganizationRoles=tables;
			effectiveChangesRequestCriteriaResponseFilterOrganizationRoles.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/responseFilter/organizationRoles entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaResponseFilterOrganizationRoles",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/responseFilter/organizationRoles",
				"other:supportLimitOffset","false"});
			// Third responseFilter child, on "organizationTypes".
			List<string[]> effectiveChangesRequestCriteriaResponseFilterOrganizationTypes=tables;
			effectiveChangesRequestCriteriaResponseFilterOrganizationTypes.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/responseFilter/organizationTypes entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaResponseFilterOrganizationTypes",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/responseFilter/organizationTypes",
				"other:supportLimitOffset","false"});
			// Last responseFilter child, on "paymentElectionRules".
			List<string[]> effectiveChangesRequestCriteriaResponseFilterPaymentElectionRules=tables;
			effectiveChangesRequestCriteriaResponseFilterPaymentElectionRules.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/responseFilter/paymentElectionRules entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaResponseFilterPaymentElectionRules",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/responseFilter/paymentElectionRules",
				"other:supportLimitOffset","false"});
			// requestCriteria child on "/requestCriteria/workerOverrides". It sorts before the
			// workers entry below because the titles are ordered.
			List<string[]> effectiveChangesRequestCriteriaWorkerOverrides=tables;
			effectiveChangesRequestCriteriaWorkerOverrides.Add(new string[]{
				"TABLE","desc","Reads /requestCriteria/workerOverrides entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaWorkerOverrides",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/workerOverrides",
				"other:supportLimitOffset","false"});
			// The second "VIEW" among the EffectiveChanges children. The kind marker does not
			// follow the repeatPath group.
			List<string[]> effectiveChangesRequestCriteriaWorkers=tables;
			effectiveChangesRequestCriteriaWorkers.Add(new string[]{
				"VIEW","desc","Reads /requestCriteria/workers entries from the EffectiveChanges table.",
				"title","EffectiveChangesRequestCriteriaWorkers",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/requestCriteria/workers",
				"other:supportLimitOffset","false"});
			// Only EffectiveChanges child under "/responseData". It keeps the parent's
			// supportLimitOffset "false" like its siblings.
			List<string[]> effectiveChangesResponseDataDocuments=tables;
			effectiveChangesResponseDataDocuments.Add(new string[]{
				"TABLE","desc","Reads /responseData/documents entries from the EffectiveChanges table.",
				"title","EffectiveChangesResponseDataDocuments",
				"other:apiPath","/effectiveChanges/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EffectiveChanges",
				"other:repeatPath","/responseData/documents",
				"other:supportLimitOffset","false"});
			// apiPath without {ID}, so collectionOnly is "true". supportLimitOffset is "false",
			// which shows the two flags are set independently.
			List<string[]> evaluateAccountPostingRules=tables;
			evaluateAccountPostingRules.Add(new string[]{
				"VIEW","desc","Retrieves the ledger account and resulting worktags of a specified account posting rule.",
				"title","EvaluateAccountPostingRules",
				"other:apiPath","/evaluateAccountPostingRules",
				"other:apiPrefix","/coreAccounting/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Nested under a collection-only parent, so it copies collectionOnly "true" along with
			// the parent's apiPath.
			List<string[]> evaluateAccountPostingRulesResultingWorktags=tables;
			evaluateAccountPostingRulesResultingWorktags.Add(new string[]{
				"VIEW","desc","Reads /resultingWorktags entries from the EvaluateAccountPostingRules table.",
				"title","EvaluateAccountPostingRulesResultingWorktags",
				"other:apiPath","/evaluateAccountPostingRules",
				"other:apiPrefix","/coreAccounting/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EvaluateAccountPostingRules",
				"other:repeatPath","/resultingWorktags",
				"other:supportLimitOffset","false"});
			// A "TABLE" with supportLimitOffset "false" and no updateMethod, under
			// "/globalPayroll/v1" like EffectiveChanges.
			List<string[]> eventDrivenIntegrationVendorResponse=tables;
			eventDrivenIntegrationVendorResponse.Add(new string[]{
				"TABLE","desc","Updates a specific vendor response instance of Event-Driven Integration with the specified data after the third-party payroll system completes processing of the worker changes.",
				"title","EventDrivenIntegrationVendorResponse",
				"other:apiPath","/eventDrivenIntegrationVendorResponse/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false"});
			// Two-segment repeatPath "/errorMessageSet/errors" with parentSliced "true". It is the
			// only nested entry of its parent.
			List<string[]> eventDrivenIntegrationVendorResponseErrorMessageSetErrors=tables;
			eventDrivenIntegrationVendorResponseErrorMessageSetErrors.Add(new string[]{
				"TABLE","desc","Reads /errorMessageSet/errors entries from the EventDrivenIntegrationVendorResponse table.",
				"title","EventDrivenIntegrationVendorResponseErrorMessageSetErrors",
				"other:apiPath","/eventDrivenIntegrationVendorResponse/{ID}",
				"other:apiPrefix","/globalPayroll/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","true",
				"other:parentTable","EventDrivenIntegrationVendorResponse",
				"other:repeatPath","/errorMessageSet/errors",
				"other:supportLimitOffset","false"});
			// Parent of four collection-only sub-resources, of nested entries under three of them,
			// and of one entry nested directly, SubBusinessProcesses.
			List<string[]> events=tables;
			events.Add(new string[]{
				"VIEW","desc","Retrieves business process events.",
				"title","Events",
				"other:apiPath","/events/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Sub-resource whose apiPath ends in "/attachments" without {subresourceID}, hence
			// collectionOnly "true".
			List<string[]> eventsAttachments=tables;
			eventsAttachments.Add(new string[]{
				"VIEW","desc","Retrieves attachments for a business process event.",
				"title","EventsAttachments",
				"other:apiPath","/events/{ID}/attachments",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Collection-only sub-resource on "/events/{ID}/comments".
			List<string[]> eventsComments=tables;
			eventsComments.Add(new string[]{
				"VIEW","desc","Retrieves comments for a business process event.",
				"title","EventsComments",
				"other:apiPath","/events/{ID}/comments",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Collection-only sub-resource that is also the parentTable for the two entries after
			// it.
			List<string[]> eventsCompletedSteps=tables;
			eventsCompletedSteps.Add(new string[]{
				"VIEW","desc","Retrieves completed steps for a business process event.",
				"title","EventsCompletedSteps",
				"other:apiPath","/events/{ID}/completedSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A nested entry under a collection-only sub-resource. It copies collectionOnly "true"
			// and the apiPath "/events/{ID}/completedSteps" and keeps ownerTable Events next to
			// parentTable.
			List<string[]> eventsCompletedStepsAwaitingPersons=tables;
			eventsCompletedStepsAwaitingPersons.Add(new string[]{
				"VIEW","desc","Reads /awaitingPersons entries from the EventsCompletedSteps table.",
				"title","EventsCompletedStepsAwaitingPersons",
				"other:apiPath","/events/{ID}/completedSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventsCompletedSteps",
				"other:repeatPath","/awaitingPersons",
				"other:supportLimitOffset","true"});
			// Second EventsCompletedSteps child. repeatPath "/comments" here is part of the step
			// data, separate from the EventsComments sub-resource above.
			List<string[]> eventsCompletedStepsComments=tables;
			eventsCompletedStepsComments.Add(new string[]{
				"VIEW","desc","Reads /comments entries from the EventsCompletedSteps table.",
				"title","EventsCompletedStepsComments",
				"other:apiPath","/events/{ID}/completedSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventsCompletedSteps",
				"other:repeatPath","/comments",
				"other:supportLimitOffset","true"});
			// Collection-only sub-resource that is the parentTable for the single entry after it.
			List<string[]> eventsInProgressSteps=tables;
			eventsInProgressSteps.Add(new string[]{
				"VIEW","desc","Retrieves in progress steps for a business process event.",
				"title","EventsInProgressSteps",
				"other:apiPath","/events/{ID}/inProgressSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Same repeatPath "/awaitingPersons" as the completed-steps child, under a different
			// parentTable and apiPath.
			List<string[]> eventsInProgressStepsAwaitingPersons=tables;
			eventsInProgressStepsAwaitingPersons.Add(new string[]{
				"VIEW","desc","Reads /awaitingPersons entries from the EventsInProgressSteps table.",
				"title","EventsInProgressStepsAwaitingPersons",
				"other:apiPath","/events/{ID}/inProgressSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventsInProgressSteps",
				"other:repeatPath","/awaitingPersons",
				"other:supportLimitOffset","true"});
			// Collection-only sub-resource on "/events/{ID}/remainingSteps" that parents the
			// groups entry after it.
			List<string[]> eventsRemainingSteps=tables;
			eventsRemainingSteps.Add(new string[]{
				"VIEW","desc","Retrieves remaining steps for a business process event.",
				"title","EventsRemainingSteps",
				"other:apiPath","/events/{ID}/remainingSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Nested in EventsRemainingSteps with ownerTable Events. repeatPath "/groups" also
			// appears under Customers.
			List<string[]> eventsRemainingStepsGroups=tables;
			eventsRemainingStepsGroups.Add(new string[]{
				"VIEW","desc","Reads /groups entries from the EventsRemainingSteps table.",
				"title","EventsRemainingStepsGroups",
				"other:apiPath","/events/{ID}/remainingSteps",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:ownerTable","Events",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventsRemainingSteps",
				"other:repeatPath","/groups",
				"other:supportLimitOffset","true"});
			// Nested directly in Events, not in a sub-resource, so it has no ownerTable. It reuses
			// "/events/{ID}", and collectionOnly is "false".
			List<string[]> eventsSubBusinessProcesses=tables;
			eventsSubBusinessProcesses.Add(new string[]{
				"VIEW","desc","Reads /subBusinessProcesses entries from the Events table.",
				"title","EventsSubBusinessProcesses",
				"other:apiPath","/events/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Events",
				"other:repeatPath","/subBusinessProcesses",
				"other:supportLimitOffset","true"});
			// A separate top-level entry on "/eventSteps/{ID}". Its title EventSteps is not linked
			// to the Events entries by any ownerTable or parentTable value.
			List<string[]> eventSteps=tables;
			eventSteps.Add(new string[]{
				"VIEW","desc","Retrieves business process event steps.",
				"title","EventSteps",
				"other:apiPath","/eventSteps/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Shares repeatPath "/awaitingPersons" with two Events step children. parentTable
			// EventSteps and the title keep it distinct.
			List<string[]> eventStepsAwaitingPersons=tables;
			eventStepsAwaitingPersons.Add(new string[]{
				"VIEW","desc","Reads /awaitingPersons entries from the EventSteps table.",
				"title","EventStepsAwaitingPersons",
				"other:apiPath","/eventSteps/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventSteps",
				"other:repeatPath","/awaitingPersons",
				"other:supportLimitOffset","true"});
			// Last EventSteps child on "/comments".
			List<string[]> eventStepsComments=tables;
			eventStepsComments.Add(new string[]{
				"VIEW","desc","Reads /comments entries from the EventSteps table.",
				"title","EventStepsComments",
				"other:apiPath","/eventSteps/{ID}",
				"other:apiPrefix","/businessProcess/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","EventSteps",
				"other:repeatPath","/comments",
				"other:supportLimitOffset","true"});
			// The title ExpenseEntries does not match the apiPath segment "/entries". updateMethod
			// is "PATCH", and the nested entry after it repeats the same value.
			List<string[]> expenseEntries=tables;
			expenseEntries.Add(new string[]{
				"TABLE","desc","Retrieves a single instance of a Quick Expense.",
				"title","ExpenseEntries",
				"other:apiPath","/entries/{ID}",
				"other:apiPrefix","/expense/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// A nested "TABLE" that copies its parent's updateMethod "PATCH" along with apiPath
			// and apiPrefix.
			List<string[]> expenseEntriesAttachments=tables;
			expenseEntriesAttachments.Add(new string[]{
				"TABLE","desc","Reads /attachments entries from the ExpenseEntries table.",
				"title","ExpenseEntriesAttachments",
				"other:apiPath","/entries/{ID}",
				"other:apiPrefix","/expense/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","ExpenseEntries",
				"other:repeatPath","/attachments",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// Top-level "VIEW" under "/expense/v1" with no updateMethod.
			List<string[]> expenseItems=tables;
			expenseItems.Add(new string[]{
				"VIEW","desc","Retrieves a single instance of an expense item.",
				"title","ExpenseItems",
				"other:apiPath","/expenseItems/{ID}",
				"other:apiPrefix","/expense/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A "TABLE" whose apiPath segment "/reports" differs from its title. Unlike
			// ExpenseEntries, it has no updateMethod.
			List<string[]> expenseReports=tables;
			expenseReports.Add(new string[]{
				"TABLE","desc","Retrieves a single instance of an Expense Report.",
				"title","ExpenseReports",
				"other:apiPath","/reports/{ID}",
				"other:apiPrefix","/expense/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A top-level "TABLE" under "/helpCase/v3" with no updateMethod and no related entries
			// here.
			List<string[]> externalCreators=tables;
			externalCreators.Add(new string[]{
				"TABLE","desc","Retrieves contact details for a single external case contact instance.",
				"title","ExternalCreators",
				"other:apiPath","/externalCreators/{ID}",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list under "/helpCase/v3" with the group segment "externalRecords". It follows
			// the naming of the other "/values/" entries.
			List<string[]> externalRecordsSourceValues=tables;
			externalRecordsSourceValues.Add(new string[]{
				"VIEW","desc","",
				"title","ExternalRecordsSourceValues",
				"other:apiPath","/values/externalRecords/source",
				"other:apiPrefix","/helpCase/v3",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/performanceEnablement/v5", the prefix shared by the feedback
			// value lists and GiveRequestedFeedbackEvents.
			List<string[]> feedbackBadges=tables;
			feedbackBadges.Add(new string[]{
				"VIEW","desc","Retrieves a collection of active Feedback Badges.",
				"title","FeedbackBadges",
				"other:apiPath","/feedbackBadges/{ID}",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list whose group and item segments are both "feedbackOnWorker", so the word
			// appears twice in the title.
			List<string[]> feedbackOnWorkerFeedbackOnWorkerValues=tables;
			feedbackOnWorkerFeedbackOnWorkerValues.Add(new string[]{
				"VIEW","desc","",
				"title","FeedbackOnWorkerFeedbackOnWorkerValues",
				"other:apiPath","/values/feedbackOnWorker/feedbackOnWorker",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list with repeated segment "feedbackResponder", built the same way as the
			// previous one.
			List<string[]> feedbackResponderFeedbackResponderValues=tables;
			feedbackResponderFeedbackResponderValues.Add(new string[]{
				"VIEW","desc","",
				"title","FeedbackResponderFeedbackResponderValues",
				"other:apiPath","/values/feedbackResponder/feedbackResponder",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Value list with repeated segment "feedbackTemplate".
			List<string[]> feedbackTemplateFeedbackTemplateValues=tables;
			feedbackTemplateFeedbackTemplateValues.Add(new string[]{
				"VIEW","desc","",
				"title","FeedbackTemplateFeedbackTemplateValues",
				"other:apiPath","/values/feedbackTemplate/feedbackTemplate",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			List<string[]> fieldTypes=tables;
			fieldTypes.Add(new string[]{
				"TABLE","desc","Retrieves a collection of custom field types.",
				"title","FieldTypes",
				"other:apiPath","/fieldTypes/{ID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Two-segment repeatPath "/listInfo/values" inside the FieldTypes data. This is
			// separate from FieldTypesListValues below, which reaches its data through a
			// sub-resource apiPath.
			List<string[]> fieldTypesListInfoValues=tables;
			fieldTypesListInfoValues.Add(new string[]{
				"TABLE","desc","Reads /listInfo/values entries from the FieldTypes table.",
				"title","FieldTypesListInfoValues",
				"other:apiPath","/fieldTypes/{ID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","FieldTypes",
				"other:repeatPath","/listInfo/values",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Sub-resource on "/fieldTypes/{ID}/listValues/{subresourceID}" with ownerTable
			// FieldTypes and updateMethod "PUT".
			List<string[]> fieldTypesListValues=tables;
			fieldTypesListValues.Add(new string[]{
				"TABLE","desc","Retrieves a list value for a custom lists in a custom object definition.",
				"title","FieldTypesListValues",
				"other:apiPath","/fieldTypes/{ID}/listValues/{subresourceID}",
				"other:apiPrefix","/customObjectDefinition/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","FieldTypes",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// A "TABLE" with updateMethod "PATCH". Each of its three nested entries repeats
			// "PATCH".
			List<string[]> giveRequestedFeedbackEvents=tables;
			giveRequestedFeedbackEvents.Add(new string[]{
				"TABLE","desc","Retrieves a collection of feedback given events about the user that responded to the feedback request.",
				"title","GiveRequestedFeedbackEvents",
				"other:apiPath","/giveRequestedFeedbackEvents/{ID}",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// Nested "TABLE" on the two-segment repeatPath
			// "/businessProcessParameters/attachments".
			List<string[]> giveRequestedFeedbackEventsBusinessProcessParametersAttachments=tables;
			giveRequestedFeedbackEventsBusinessProcessParametersAttachments.Add(new string[]{
				"TABLE","desc","Reads /businessProcessParameters/attachments entries from the GiveRequestedFeedbackEvents table.",
				"title","GiveRequestedFeedbackEventsBusinessProcessParametersAttachments",
				"other:apiPath","/giveRequestedFeedbackEvents/{ID}",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","GiveRequestedFeedbackEvents",
				"other:repeatPath","/businessProcessParameters/attachments",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// A "VIEW" that still carries updateMethod "PATCH", copied from its parent like its
			// siblings. updateMethod is not limited to "TABLE" entries.
			List<string[]> giveRequestedFeedbackEventsBusinessProcessParametersComments=tables;
			giveRequestedFeedbackEventsBusinessProcessParametersComments.Add(new string[]{
				"VIEW","desc","Reads /businessProcessParameters/comments entries from the GiveRequestedFeedbackEvents table.",
				"title","GiveRequestedFeedbackEventsBusinessProcessParametersComments",
				"other:apiPath","/giveRequestedFeedbackEvents/{ID}",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","GiveRequestedFeedbackEvents",
				"other:repeatPath","/businessProcessParameters/comments",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// Last GiveRequestedFeedbackEvents child, a "TABLE" on "/feedbackComments".
			List<string[]> giveRequestedFeedbackEventsFeedbackComments=tables;
			giveRequestedFeedbackEventsFeedbackComments.Add(new string[]{
				"TABLE","desc","Reads /feedbackComments entries from the GiveRequestedFeedbackEvents table.",
				"title","GiveRequestedFeedbackEventsFeedbackComments",
				"other:apiPath","/giveRequestedFeedbackEvents/{ID}",
				"other:apiPrefix","/performanceEnablement/v5",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","GiveRequestedFeedbackEvents",
				"other:repeatPath","/feedbackComments",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// Top-level entry under "/studentCore/v1" and parent of the two nested entries after
			// it.
			List<string[]> holds=tables;
			holds.Add(new string[]{
				"VIEW","desc","This resource returns all Student Hold Assignments or a collection of Student Hold Assignments filtered by query parameters.",
				"title","Holds",
				"other:apiPath","/holds/{ID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Two-segment repeatPath "/overrideEvent/holdTypes" with parentSliced "false".
			List<string[]> holdsOverrideEventHoldTypes=tables;
			holdsOverrideEventHoldTypes.Add(new string[]{
				"VIEW","desc","Reads /overrideEvent/holdTypes entries from the Holds table.",
				"title","HoldsOverrideEventHoldTypes",
				"other:apiPath","/holds/{ID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Holds",
				"other:repeatPath","/overrideEvent/holdTypes",
				"other:supportLimitOffset","true"});
			// Holds child on "/typeContexts".
			List<string[]> holdsTypeContexts=tables;
			holdsTypeContexts.Add(new string[]{
				"VIEW","desc","Reads /typeContexts entries from the Holds table.",
				"title","HoldsTypeContexts",
				"other:apiPath","/holds/{ID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Holds",
				"other:repeatPath","/typeContexts",
				"other:supportLimitOffset","true"});
			// apiPath "/holidayEvents" has no {ID}, so collectionOnly is "true". desc is an empty
			// value, and the pair is kept in place for alignment.
			List<string[]> holidayEvents=tables;
			holidayEvents.Add(new string[]{
				"VIEW","desc","",
				"title","HolidayEvents",
				"other:apiPath","/holidayEvents",
				"other:apiPrefix","/holiday/v1",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Its apiPath has {subresourceID}, but it names no ownerTable. It carries
			// changeTableMode "collection" instead, a key that sorts between apiPrefix and
			// collectionOnly. updateMethod is "PUT" here while its four siblings use "PATCH".
			List<string[]> homeContactInformationChangesAddresses=tables;
			homeContactInformationChangesAddresses.Add(new string[]{
				"TABLE","desc","Retrieve all existing addresses staged for update by the parent business process",
				"title","HomeContactInformationChangesAddresses",
				"other:apiPath","/homeContactInformationChanges/{ID}/addresses/{subresourceID}",
				"other:apiPrefix","/person/v4",
				"other:changeTableMode","collection",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Same changeTableMode "collection" and no ownerTable. updateMethod "PATCH" shows that
			// entries in one group can differ in update method.
			List<string[]> homeContactInformationChangesEmailAddresses=tables;
			homeContactInformationChangesEmailAddresses.Add(new string[]{
				"TABLE","desc","Retrieve all existing addresses staged for update by the parent business process",
				"title","HomeContactInformationChangesEmailAddresses",
				"other:apiPath","/homeContactInformationChanges/{ID}/emailAddresses/{subresourceID}",
				"other:apiPrefix","/person/v4",
				"other:changeTableMode","collection",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// changeTableMode "collection" entry on "/instantMessengers/{subresourceID}" with
			// "PATCH".
			List<string[]> homeContactInformationChangesInstantMessengers=tables;
			homeContactInformationChangesInstantMessengers.Add(new string[]{
				"TABLE","desc","An instant messenger as it exists staged for update by the parent business process.",
				"title","HomeContactInformationChangesInstantMessengers",
				"other:apiPath","/homeContactInformationChanges/{ID}/instantMessengers/{subresourceID}",
				"other:apiPrefix","/person/v4",
				"other:changeTableMode","collection",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// changeTableMode "collection" entry on "/phoneNumbers/{subresourceID}" with "PATCH".
			List<string[]> homeContactInformationChangesPhoneNumbers=tables;
			homeContactInformationChangesPhoneNumbers.Add(new string[]{
				"TABLE","desc","Retrieve all existing phone numbers staged for update by the parent business process",
				"title","HomeContactInformationChangesPhoneNumbers",
				"other:apiPath","/homeContactInformationChanges/{ID}/phoneNumbers/{subresourceID}",
				"other:apiPrefix","/person/v4",
				"other:changeTableMode","collection",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// Last of the five changeTableMode "collection" entries, on
			// "/webAddresses/{subresourceID}".
			List<string[]> homeContactInformationChangesWebAddresses=tables;
			homeContactInformationChangesWebAddresses.Add(new string[]{
				"TABLE","desc","Retrieve all existing web addresses staged for update by the parent business process",
				"title","HomeContactInformationChangesWebAddresses",
				"other:apiPath","/homeContactInformationChanges/{ID}/webAddresses/{subresourceID}",
				"other:apiPrefix","/person/v4",
				"other:changeTableMode","collection",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PATCH"});
			// A "VIEW" that owns three sub-resources, two of which are "TABLE" entries with
			// updateMethod "PUT". An owner's kind places no limit on its sub-resources' kind.
			List<string[]> immigrationEvents=tables;
			immigrationEvents.Add(new string[]{
				"VIEW","desc","Retrieves an immigration event.",
				"title","ImmigrationEvents",
				"other:apiPath","/immigrationEvents/{ID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// "TABLE" sub-resource with ownerTable ImmigrationEvents and updateMethod "PUT".
			List<string[]> immigrationEventsDependentImmigrationData=tables;
			immigrationEventsDependentImmigrationData.Add(new string[]{
				"TABLE","desc","Retrieves a dependent immigration data instance for the specified student ID.",
				"title","ImmigrationEventsDependentImmigrationData",
				"other:apiPath","/immigrationEvents/{ID}/dependentImmigrationData/{subresourceID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","ImmigrationEvents",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// Second "TABLE" sub-resource under ImmigrationEvents, with the same keys as the
			// previous entry.
			List<string[]> immigrationEventsImmigrationData=tables;
			immigrationEventsImmigrationData.Add(new string[]{
				"TABLE","desc","Retrieves an immigration data instance for the specified immigration event.",
				"title","ImmigrationEventsImmigrationData",
				"other:apiPath","/immigrationEvents/{ID}/immigrationData/{subresourceID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","ImmigrationEvents",
				"other:repeatPath","/",
				"other:supportLimitOffset","true",
				"other:updateMethod","PUT"});
			// A "VIEW" sub-resource with an empty desc and no updateMethod, unlike its two
			// siblings.
			List<string[]> immigrationEventsImmigrationPages=tables;
			immigrationEventsImmigrationPages.Add(new string[]{
				"VIEW","desc","",
				"title","ImmigrationEventsImmigrationPages",
				"other:apiPath","/immigrationEvents/{ID}/immigrationPages/{subresourceID}",
				"other:apiPrefix","/studentCore/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","ImmigrationEvents",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Top-level "VIEW" with an empty desc. It owns one sub-resource, InterviewsFeedback,
			// and is the parent of five nested entries.
			List<string[]> interviews=tables;
			interviews.Add(new string[]{
				"VIEW","desc","",
				"title","Interviews",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// A "TABLE" sub-resource with an empty desc and no updateMethod, owned by Interviews.
			List<string[]> interviewsFeedback=tables;
			interviewsFeedback.Add(new string[]{
				"TABLE","desc","",
				"title","InterviewsFeedback",
				"other:apiPath","/interviews/{ID}/feedback/{subresourceID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Interviews",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Nested in Interviews on "/interviewers" with parentSliced "false", as for each of
			// its siblings.
			List<string[]> interviewsInterviewers=tables;
			interviewsInterviewers.Add(new string[]{
				"VIEW","desc","Reads /interviewers entries from the Interviews table.",
				"title","InterviewsInterviewers",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Interviews",
				"other:repeatPath","/interviewers",
				"other:supportLimitOffset","true"});
			// Interviews child on "/interviewStatuses".
			List<string[]> interviewsInterviewStatuses=tables;
			interviewsInterviewStatuses.Add(new string[]{
				"VIEW","desc","Reads /interviewStatuses entries from the Interviews table.",
				"title","InterviewsInterviewStatuses",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Interviews",
				"other:repeatPath","/interviewStatuses",
				"other:supportLimitOffset","true"});
			// Two-segment repeatPath "/jobRequisition/primaryRecruiters". The title adds both
			// segments to the parent title.
			List<string[]> interviewsJobRequisitionPrimaryRecruiters=tables;
			interviewsJobRequisitionPrimaryRecruiters.Add(new string[]{
				"VIEW","desc","Reads /jobRequisition/primaryRecruiters entries from the Interviews table.",
				"title","InterviewsJobRequisitionPrimaryRecruiters",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Interviews",
				"other:repeatPath","/jobRequisition/primaryRecruiters",
				"other:supportLimitOffset","true"});
			// Shares the "/jobRequisition" segment with the previous entry and differs only in the
			// final "recruiters".
			List<string[]> interviewsJobRequisitionRecruiters=tables;
			interviewsJobRequisitionRecruiters.Add(new string[]{
				"VIEW","desc","Reads /jobRequisition/recruiters entries from the Interviews table.",
				"title","InterviewsJobRequisitionRecruiters",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Interviews",
				"other:repeatPath","/jobRequisition/recruiters",
				"other:supportLimitOffset","true"});
			// Last Interviews child, on "/workersPendingFeedback".
			List<string[]> interviewsWorkersPendingFeedback=tables;
			interviewsWorkersPendingFeedback.Add(new string[]{
				"VIEW","desc","Reads /workersPendingFeedback entries from the Interviews table.",
				"title","InterviewsWorkersPendingFeedback",
				"other:apiPath","/interviews/{ID}",
				"other:apiPrefix","/recruiting/v3",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Interviews",
				"other:repeatPath","/workersPendingFeedback",
				"other:supportLimitOffset","true"});
			// Parent of one sub-resource, InvoicesPrintRuns, and of two directly nested entries.
			List<string[]> invoices=tables;
			invoices.Add(new string[]{
				"VIEW","desc","Retrieves a single customer invoice or adjustment instance.",
				"title","Invoices",
				"other:apiPath","/invoices/{ID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Nested in Invoices on "/disputeReasons" with parentSliced "false".
			List<string[]> invoicesDisputeReasons=tables;
			invoicesDisputeReasons.Add(new string[]{
				"VIEW","desc","Reads /disputeReasons entries from the Invoices table.",
				"title","InvoicesDisputeReasons",
				"other:apiPath","/invoices/{ID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Invoices",
				"other:repeatPath","/disputeReasons",
				"other:supportLimitOffset","true"});
			// Sub-resource on "/invoices/{ID}/printRuns/{subresourceID}". It is the parentTable
			// for the entry after it.
			List<string[]> invoicesPrintRuns=tables;
			invoicesPrintRuns.Add(new string[]{
				"VIEW","desc","Retrieves a single customer invoice print run.",
				"title","InvoicesPrintRuns",
				"other:apiPath","/invoices/{ID}/printRuns/{subresourceID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Invoices",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Carries ownerTable Invoices together with parentTable InvoicesPrintRuns, and uses
			// the print-run apiPath with {subresourceID}.
			List<string[]> invoicesPrintRunsDeliveryMethod=tables;
			invoicesPrintRunsDeliveryMethod.Add(new string[]{
				"VIEW","desc","Reads /deliveryMethod entries from the InvoicesPrintRuns table.",
				"title","InvoicesPrintRunsDeliveryMethod",
				"other:apiPath","/invoices/{ID}/printRuns/{subresourceID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:ownerTable","Invoices",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","InvoicesPrintRuns",
				"other:repeatPath","/deliveryMethod",
				"other:supportLimitOffset","true"});
			// Nested directly in Invoices on "/relatedAdjustments". It sorts after the print-run
			// entries because of its title.
			List<string[]> invoicesRelatedAdjustments=tables;
			invoicesRelatedAdjustments.Add(new string[]{
				"VIEW","desc","Reads /relatedAdjustments entries from the Invoices table.",
				"title","InvoicesRelatedAdjustments",
				"other:apiPath","/invoices/{ID}",
				"other:apiPrefix","/customerAccounts/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:parentRepeatPath","/",
				"other:parentSliced","false",
				"other:parentTable","Invoices",
				"other:repeatPath","/relatedAdjustments",
				"other:supportLimitOffset","true"});
			// Top-level entry under "/common/v1". No entry here names it as owner or parent.
			List<string[]> jobChangeReasons=tables;
			jobChangeReasons.Add(new string[]{
				"VIEW","desc","Retrieves a collection of job change reasons.",
				"title","JobChangeReasons",
				"other:apiPath","/jobChangeReasons/{ID}",
				"other:apiPrefix","/common/v1",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Its apiPath has {subresourceID} and no ownerTable, like the
			// HomeContactInformationChanges entries, but changeTableMode is "single" rather than
			// "collection". It also has supportLimitOffset "false" and updateMethod "PATCH".
			List<string[]> jobChangesAdministrative=tables;
			jobChangesAdministrative.Add(new string[]{
				"TABLE","desc","Retrieves the administrative options for the specified job change ID.",
				"title","JobChangesAdministrative",
				"other:apiPath","/jobChanges/{ID}/administrative/{subresourceID}",
				"other:apiPrefix","/staffing/v6",
				"other:changeTableMode","single",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false",
				"other:updateMethod","PATCH"});
			// changeTableMode "single" entry on "/businessTitle/{subresourceID}" with the same
			// flags as the previous one.
			List<string[]> jobChangesBusinessTitle=tables;
			jobChangesBusinessTitle.Add(new string[]{
				"TABLE","desc","Retrieves a business title for the specified job change ID.",
				"title","JobChangesBusinessTitle",
				"other:apiPath","/jobChanges/{ID}/businessTitle/{subresourceID}",
				"other:apiPrefix","/staffing/v6",
				"other:changeTableMode","single",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false",
				"other:updateMethod","PATCH"});
			// changeTableMode "single" entry on "/comment/{subresourceID}".
			List<string[]> jobChangesComment=tables;
			jobChangesComment.Add(new string[]{
				"TABLE","desc","Returns the comment information for the specified job change ID.",
				"title","JobChangesComment",
				"other:apiPath","/jobChanges/{ID}/comment/{subresourceID}",
				"other:apiPrefix","/staffing/v6",
				"other:changeTableMode","single",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false",
				"other:updateMethod","PATCH"});
			// Last changeTableMode "single" entry, on "/contract/{subresourceID}".
			List<string[]> jobChangesContract=tables;
			jobChangesContract.Add(new string[]{
				"TABLE","desc","Retrieves the contract options for the specified change job ID.",
				"title","JobChangesContract",
				"other:apiPath","/jobChanges/{ID}/contract/{subresourceID}",
				"other:apiPrefix","/staffing/v6",
				"other:changeTableMode","single",
				"other:collectionOnly","false",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","false",
				"other:updateMethod","PATCH"});
			// Starts a run of value lists under "/staffing/v6" with group segment
			// "jobChangesGroup". Each title begins with JobChangesGroup and ends with Values.
			List<string[]> jobChangesGroupAssignmentTypesValues=tables;
			jobChangesGroupAssignmentTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupAssignmentTypesValues",
				"other:apiPath","/values/jobChangesGroup/assignmentTypes",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "companyInsiderTypes".
			List<string[]> jobChangesGroupCompanyInsiderTypesValues=tables;
			jobChangesGroupCompanyInsiderTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupCompanyInsiderTypesValues",
				"other:apiPath","/values/jobChangesGroup/companyInsiderTypes",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "contingentWorkerTypes".
			List<string[]> jobChangesGroupContingentWorkerTypesValues=tables;
			jobChangesGroupContingentWorkerTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupContingentWorkerTypesValues",
				"other:apiPath","/values/jobChangesGroup/contingentWorkerTypes",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "currencies". It is separate from the
			// CommonCurrenciesValues list under "/projects/v1".
			List<string[]> jobChangesGroupCurrenciesValues=tables;
			jobChangesGroupCurrenciesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupCurrenciesValues",
				"other:apiPath","/values/jobChangesGroup/currencies",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "employeeTypes".
			List<string[]> jobChangesGroupEmployeeTypesValues=tables;
			jobChangesGroupEmployeeTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupEmployeeTypesValues",
				"other:apiPath","/values/jobChangesGroup/employeeTypes",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "frequencies".
			List<string[]> jobChangesGroupFrequenciesValues=tables;
			jobChangesGroupFrequenciesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupFrequenciesValues",
				"other:apiPath","/values/jobChangesGroup/frequencies",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "headcountOptions".
			List<string[]> jobChangesGroupHeadcountOptionsValues=tables;
			jobChangesGroupHeadcountOptionsValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupHeadcountOptionsValues",
				"other:apiPath","/values/jobChangesGroup/headcountOptions",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "jobClassifications".
			List<string[]> jobChangesGroupJobClassificationsValues=tables;
			jobChangesGroupJobClassificationsValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupJobClassificationsValues",
				"other:apiPath","/values/jobChangesGroup/jobClassifications",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "jobProfiles".
			List<string[]> jobChangesGroupJobProfilesValues=tables;
			jobChangesGroupJobProfilesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupJobProfilesValues",
				"other:apiPath","/values/jobChangesGroup/jobProfiles",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "jobRequisitions".
			List<string[]> jobChangesGroupJobRequisitionsValues=tables;
			jobChangesGroupJobRequisitionsValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupJobRequisitionsValues",
				"other:apiPath","/values/jobChangesGroup/jobRequisitions",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "jobs". Ordering by title puts it after the
			// jobRequisitions list.
			List<string[]> jobChangesGroupJobsValues=tables;
			jobChangesGroupJobsValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupJobsValues",
				"other:apiPath","/values/jobChangesGroup/jobs",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "locations".
			List<string[]> jobChangesGroupLocationsValues=tables;
			jobChangesGroupLocationsValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupLocationsValues",
				"other:apiPath","/values/jobChangesGroup/locations",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "payRateTypes".
			List<string[]> jobChangesGroupPayRateTypesValues=tables;
			jobChangesGroupPayRateTypesValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupPayRateTypesValues",
				"other:apiPath","/values/jobChangesGroup/payRateTypes",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list whose last segment "proposedPosition" is singular. The
			// title keeps it as written.
			List<string[]> jobChangesGroupProposedPositionValues=tables;
			jobChangesGroupProposedPositionValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupProposedPositionValues",
				"other:apiPath","/values/jobChangesGroup/proposedPosition",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// jobChangesGroup value list for "reason".
			List<string[]> jobChangesGroupReasonValues=tables;
			jobChangesGroupReasonValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupReasonValues",
				"other:apiPath","/values/jobChangesGroup/reason",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
			// Last row appended. When the method returns, tables holds its original contents
			// followed by every row added above, in source order.
			List<string[]> jobChangesGroupSupervisoryOrganizationValues=tables;
			jobChangesGroupSupervisoryOrganizationValues.Add(new string[]{
				"VIEW","desc","",
				"title","JobChangesGroupSupervisoryOrganizationValues",
				"other:apiPath","/values/jobChangesGroup/supervisoryOrganization",
				"other:apiPrefix","/staffing/v6",
				"other:collectionOnly","true",
				"other:isinternal","true",
				"other:repeatPath","/",
				"other:supportLimitOffset","true"});
		}
	}
}
