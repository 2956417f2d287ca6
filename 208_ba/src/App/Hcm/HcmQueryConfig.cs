/*
 * Fills in product-specific settings by overriding three hooks of QueryConfigBase: a switch for a
 * minimal mode, a table of expansion paths and a table of nested expansion paths. ApplyMinimalMode
 * reads an option from the context and, only when ListFactory.IsTrue accepts it, sets mode and
 * then runs the base implementation. ConfigureExpansions replaces includeMap with a freshly built
 * table, but only when ProductMatcher.Matches accepts the product name against a fixed literal. In
 * that table each key maps to a comma-separated string that starts with the key itself and
 * continues with dotted paths rooted at it. RegisterNestedIncludes adds entries to
 * NestedIncludeMap whose keys are lowercase paths with the dots removed and whose values are
 * dotted paths that leave out the key's first segment.
 */
using System.Data.Common;

using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Linq.Expressions;

namespace App.Hcm {
	/// <summary>
	/// Declares no fields of its own: its three overrides work only by writing mode, includeMap and
	/// NestedIncludeMap, which it does not declare, so these members' values after the calls come
	/// from here.
	/// </summary>
	internal class HcmQueryConfig : QueryConfigBase {
		/// <summary>
		/// request and parser are used only to pass on to the base version; the choice itself rests
		/// only on the option read from context. When that option is not accepted, the method
		/// neither changes mode nor calls the base logic.
		/// </summary>
		public override void ApplyMinimalMode(HttpRequestInfo request, SqlParser parser, ContextInfo context) {
			// ListFactory.IsTrue reduces whatever context.GetOption() returns to the single yes or
			// no that gates the whole method. The result is held in a local so the branch below
			// tests it once.
			bool i = ListFactory.IsTrue(context.GetOption());
			// The empty branch is the case where the option is not accepted: nothing is assigned
			// and base.ApplyMinimalMode is not reached, so the base behaviour happens only on the
			// other path.
			if (!i) {
			} else {
				// Set before the base call, so mode already holds "minimal" for the whole of
				// base.ApplyMinimalMode and anything it calls. If these two lines were swapped,
				// the base code would run while mode still held its earlier value.
				mode = "minimal";
				// Passes the same three arguments on unchanged. This is the only place in the
				// class where the base version runs.
				base.ApplyMinimalMode(request, parser, context);
			}
		}
		/// <summary>
		/// productName is only compared, never stored. If it does not match, includeMap is not
		/// touched, so whatever an earlier call left there stays. If it matches, includeMap is
		/// replaced, not extended, by the table built below.
		/// </summary>
		public override void ConfigureExpansions(string productName) {
			// c holds the negated match result, so it is true for every name the matcher rejects.
			// The next line negates it again, so the block runs exactly when Matches returns true.
			bool c = !ProductMatcher.Matches(productName, "OracleHCM");
			// Example: for a name the matcher accepts, Matches gives true, c is false, !c is true
			// and the table is rebuilt. For any other name the method reaches its end and has no
			// effect.
			if (!c) {
				// A new IncludeMap is created on every matching call, so entries from an earlier
				// call are dropped rather than added twice. Code that still holds a reference to
				// the old instance keeps seeing the old contents.
				includeMap = new IncludeMap();
				// Every entry has the same shape: the key, then a string whose first
				// comma-separated item is the key itself and whose later items are dotted paths
				// under it. This one has seven items: absences, five direct children, and
				// absenceEntitlements.absenceEntitlementDetails, whose parent absenceEntitlements
				// is listed on its own just before it.
				includeMap.Add("absences", "absences,absences.absenceAttachments,absences.absenceRecordingDFF,absences.absenceRecordingsDDF,absences.absenceEntitlements,absences.absenceEntitlements.absenceEntitlementDetails,absences.absenceMaternity");
				// A self-mapping entry: the value is the key alone, so this root carries no child
				// paths. Every key ending in LOV or Lov further down has this form too, with
				// salaryBasisLov as the one exception.
				includeMap.Add("recruitingOppMktActions", "recruitingOppMktActions");
				// Five items, at most three segments deep. allocatedTasks appears on its own
				// before its three children allocatedChecklistTaskFlex, attachments and documents,
				// so the middle segment is named as a separate item.
				includeMap.Add("allocatedChecklists", "allocatedChecklists,allocatedChecklists.allocatedTasks,allocatedChecklists.allocatedTasks.allocatedChecklistTaskFlex,allocatedChecklists.allocatedTasks.attachments,allocatedChecklists.allocatedTasks.documents");
				// Two items: the root and its single child, completedGigs.
				includeMap.Add("recruitingOppMktApplicationDetails", "recruitingOppMktApplicationDetails,recruitingOppMktApplicationDetails.completedGigs");
				includeMap.Add("areasOfResponsibility", "areasOfResponsibility");
				// Two items; shifts is the only path under availabilityPatterns.
				includeMap.Add("availabilityPatterns", "availabilityPatterns,availabilityPatterns.shifts");
				includeMap.Add("benefitEnrollmentOpportunities", "benefitEnrollmentOpportunities");
				// Four items: the root plus three sibling children, costs, dependents and
				// providers. None of the three has deeper paths listed.
				includeMap.Add("benefitEnrollments", "benefitEnrollments,benefitEnrollments.costs,benefitEnrollments.dependents,benefitEnrollments.providers");
				includeMap.Add("benefitGroups", "benefitGroups");
				// Seven items, at most three segments deep. featureValues comes before
				// featureValues.footnoteReferences, while estimatedCosts, footnotes, highlights
				// and images are leaf children of the root.
				includeMap.Add("benefitPlansComparison", "benefitPlansComparison,benefitPlansComparison.estimatedCosts,benefitPlansComparison.featureValues,benefitPlansComparison.featureValues.footnoteReferences,benefitPlansComparison.footnotes,benefitPlansComparison.highlights,benefitPlansComparison.images");
				includeMap.Add("hcmChannelMessages", "hcmChannelMessages,hcmChannelMessages.messageAttachments");
				// Four items forming one chain, each adding one segment to the item before it. The
				// chain ends four segments deep at
				// questionnaireResponses.questionResponses.responseAttachments.
				includeMap.Add("checkInDocuments", "checkInDocuments,checkInDocuments.questionnaireResponses,checkInDocuments.questionnaireResponses.questionResponses,checkInDocuments.questionnaireResponses.questionResponses.responseAttachments");
				// Four items. documentRecordsDFF and documentRecordsDDF are two separate child
				// segments and both are listed.
				includeMap.Add("documentRecords", "documentRecords,documentRecords.attachments,documentRecords.documentRecordsDFF,documentRecords.documentRecordsDDF");
				includeMap.Add("elementEntries", "elementEntries,elementEntries.elementEntryValues");
				includeMap.Add("eligibilityObjectResults", "eligibilityObjectResults");
				includeMap.Add("eligibilityObjects", "eligibilityObjects,eligibilityObjects.eligibilityObjectProfiles");
				// Twelve items. assignments is followed right away by its own four children; the
				// other six children (directReports through visas) hang directly off emps.
				includeMap.Add("emps", "emps,emps.assignments,emps.assignments.assignmentDFF,emps.assignments.assignmentExtraInformation,emps.assignments.empreps,emps.assignments.peopleGroupKeyFlexfield,emps.directReports,emps.personDFF,emps.personExtraInformation,emps.photo,emps.roles,emps.visas");
				includeMap.Add("flowInstances", "flowInstances,flowInstances.checklists");
				includeMap.Add("flowPatterns", "flowPatterns,flowPatterns.flowParameters");
				includeMap.Add("recruitingOppMktGigDetails", "recruitingOppMktGigDetails,recruitingOppMktGigDetails.gigApplications,recruitingOppMktGigDetails.benefits,recruitingOppMktGigDetails.gigMediaLinks,recruitingOppMktGigDetails.gigSkills,recruitingOppMktGigDetails.teamMembers");
				// Five items. stepRates comes before stepRates.stepRateValues; gradeLadderDFF and
				// grades are leaf children.
				includeMap.Add("gradeLadders", "gradeLadders,gradeLadders.gradeLadderDFF,gradeLadders.grades,gradeLadders.stepRates,gradeLadders.stepRates.stepRateValues");
				includeMap.Add("gradeRates", "gradeRates,gradeRates.rateValues");
				// The literals keep their spelling, including the leading capital in
				// GradeCustomerFlex. Mixed case like this recurs (jobs.JobCustomerFlex,
				// healthSurveys.QuestionnaireResponses), unlike the NestedIncludeMap keys, which
				// are all lowercase.
				includeMap.Add("grades", "grades,grades.GradeCustomerFlex,grades.steps");
				// Children are grouped by parent. Each collection such as addresses,
				// driverLicenses or visasPermits is followed directly by its own DFF sub-path and,
				// where there is one, its DDF sub-path. names and contactsDFF have no sub-paths.
				includeMap.Add("hcmContacts", "hcmContacts,hcmContacts.addresses,hcmContacts.addresses.addressesDFF,hcmContacts.citizenships,hcmContacts.citizenships.citizenshipsDFF,hcmContacts.contactsDFF,hcmContacts.contactRelationships,hcmContacts.contactRelationships.contactRelationshipsDFF,hcmContacts.contactRelationships.contactRelationshipsDDF,hcmContacts.driverLicenses,hcmContacts.driverLicenses.driverLicensesDFF,hcmContacts.driverLicenses.driverLicensesDDF,hcmContacts.emails,hcmContacts.emails.emailsDFF,hcmContacts.ethnicities,hcmContacts.ethnicities.ethnicitiesDFF,hcmContacts.legislativeInfo,hcmContacts.legislativeInfo.legislativeInfoDFF,hcmContacts.legislativeInfo.legislativeInfoDDF,hcmContacts.names,hcmContacts.nationalIdentifiers,hcmContacts.nationalIdentifiers.nationalIdentifiersDFF,hcmContacts.otherCommunicationAccounts,hcmContacts.otherCommunicationAccounts.otherCommunicationAccountsDFF,hcmContacts.passports,hcmContacts.passports.passportsDDF,hcmContacts.phones,hcmContacts.phones.phonesDFF,hcmContacts.religions,hcmContacts.religions.religionsDFF,hcmContacts.visasPermits,hcmContacts.visasPermits.visasPermitsDFF,hcmContacts.visasPermits.visasPermitsDDF");
				// Three-item chain ending at QuestionnaireResponses.Attachments; both segments
				// keep their leading capitals.
				includeMap.Add("healthSurveys", "healthSurveys,healthSurveys.QuestionnaireResponses,healthSurveys.QuestionnaireResponses.Attachments");
				includeMap.Add("incidentKiosks", "incidentKiosks,incidentKiosks.IncidentDetailKiosk");
				includeMap.Add("recruitingOppMktJobDetails", "recruitingOppMktJobDetails,recruitingOppMktJobDetails.contacts,recruitingOppMktJobDetails.secondaryLocations,recruitingOppMktJobDetails.secondaryWorkLocations,recruitingOppMktJobDetails.medias");
				includeMap.Add("jobFamilies", "jobFamilies,jobFamilies.JobFamilyDFF");
				// Eight items, all direct children of the root, so no path goes deeper than two
				// segments.
				includeMap.Add("recruitingCEJobRequisitionDetails", "recruitingCEJobRequisitionDetails,recruitingCEJobRequisitionDetails.requisitionFlexFields,recruitingCEJobRequisitionDetails.media,recruitingCEJobRequisitionDetails.otherWorkLocations,recruitingCEJobRequisitionDetails.primaryLocationCoordinates,recruitingCEJobRequisitionDetails.secondaryLocations,recruitingCEJobRequisitionDetails.skills,recruitingCEJobRequisitionDetails.workLocation");
				includeMap.Add("jobs", "jobs,jobs.JobCustomerFlex,jobs.validGrades");
				// Twelve items. taskTypes and tasks each appear before their own children
				// (taskTypes.properties; tasks.documents, tasks.properties, tasks.notifications).
				// allStepTasks is a separate sibling of tasks, not a child of it.
				includeMap.Add("journeys", "journeys,journeys.contacts,journeys.events,journeys.properties,journeys.taskTypes,journeys.taskTypes.properties,journeys.notes,journeys.allStepTasks,journeys.tasks,journeys.tasks.documents,journeys.tasks.properties,journeys.tasks.notifications");
				includeMap.Add("journeyAllocations", "journeyAllocations,journeyAllocations.workers,journeyAllocations.workerCounts,journeyAllocations.criteria");
				// Three-item chain: facets, then facets.values.
				includeMap.Add("journeyCounts", "journeyCounts,journeyCounts.facets,journeyCounts.facets.values");
				includeMap.Add("journeyTaskLibrary", "journeyTaskLibrary,journeyTaskLibrary.documents,journeyTaskLibrary.properties,journeyTaskLibrary.notifications");
				// The largest entry, with paths up to five segments, e.g.
				// learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.attachments.
				// The same offering sub-structure is spelled out separately under
				// otherSelectedCourseOfferings, primarySelectedCourseOffering and
				// selectedCourseOfferings, both at top level and under completionDetails. Some
				// deeper levels, such as the children of
				// completionDetails.otherSelectedCourseOfferings.completionDetails, are not here
				// and come from RegisterNestedIncludes, so a change to one list may need a
				// matching change in the other.
				includeMap.Add("learnerLearningRecords", "learnerLearningRecords,learnerLearningRecords.activeLearnerComments,learnerLearningRecords.activeLearnerComments.likes,learnerLearningRecords.activeLearnerComments.replies,learnerLearningRecords.activeLearnerComments.replies.likes,learnerLearningRecords.approvalDetails,learnerLearningRecords.assignedToPersonDetails,learnerLearningRecords.assignerPersonDetails,learnerLearningRecords.assignmentDFF,learnerLearningRecords.completionDetails,learnerLearningRecords.completionDetails.activityCompletionPredecessorHint,learnerLearningRecords.completionDetails.activityContentAttempts,learnerLearningRecords.completionDetails.activitySectionCompletionPredecessorHint,learnerLearningRecords.completionDetails.classrooms,learnerLearningRecords.completionDetails.classrooms.attachments,learnerLearningRecords.completionDetails.classrooms.classroomDFFs,learnerLearningRecords.completionDetails.instructors,learnerLearningRecords.completionDetails.instructors.instructorDFF,learnerLearningRecords.completionDetails.learningItemTalentProfileSummary,learnerLearningRecords.completionDetails.offeredLanguages,learnerLearningRecords.completionDetails.offeredLocations,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.assignmentDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.completionDetails,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.learningItemDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.offeringDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.transactionHistory,learnerLearningRecords.completionDetails.primarySelectedCourseOffering,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.assignmentDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.completionDetails,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.learningItemDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.learningItemRatingDetails,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.offeringDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.transactionHistory,learnerLearningRecords.completionDetails.relatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings,learnerLearningRecords.completionDetails.selectedCourseOfferings.activeLearnerComments,learnerLearningRecords.completionDetails.selectedCourseOfferings.approvalDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.assignerPersonDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.assignmentDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.completionDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.enrollmentRelatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemRelatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.attachments,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryInstructor,learnerLearningRecords.completionDetails.selectedCourseOfferings.transactionHistory,learnerLearningRecords.completionDetails.selectedCourseOfferings.userActionHints,learnerLearningRecords.completionDetails.userActionHints,learnerLearningRecords.completionSummary,learnerLearningRecords.courseDFF,learnerLearningRecords.enrollmentRelatedMaterials,learnerLearningRecords.learningItemDFF,learnerLearningRecords.learningItemPublisherPersonDetails,learnerLearningRecords.learningItemRatingDetails,learnerLearningRecords.learningItemRelatedMaterials,learnerLearningRecords.learningOutcomes,learnerLearningRecords.learningPrerequisites,learnerLearningRecords.otherSelectedCourseOfferings,learnerLearningRecords.otherSelectedCourseOfferings.assignmentDFF,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.activityContentAttempts,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.classrooms,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.instructors,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.offeredLanguages,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.offeredLocations,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.relatedMaterials,learnerLearningRecords.otherSelectedCourseOfferings.learningItemDFF,learnerLearningRecords.otherSelectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.otherSelectedCourseOfferings.offeringDFF,learnerLearningRecords.otherSelectedCourseOfferings.transactionHistory,learnerLearningRecords.pastRenewals,learnerLearningRecords.pastRenewals.relatedLearningRecords,learnerLearningRecords.primarySelectedCourseOffering,learnerLearningRecords.primarySelectedCourseOffering.assignmentDFF,learnerLearningRecords.primarySelectedCourseOffering.completionDetails,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.activityContentAttempts,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.classrooms,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.instructors,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.offeredLanguages,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.offeredLocations,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.relatedMaterials,learnerLearningRecords.primarySelectedCourseOffering.learningItemDFF,learnerLearningRecords.primarySelectedCourseOffering.learningItemRatingDetails,learnerLearningRecords.primarySelectedCourseOffering.offeringDFF,learnerLearningRecords.primarySelectedCourseOffering.transactionHistory,learnerLearningRecords.relatedLearningRecords,learnerLearningRecords.selectedCourseOfferings,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.likes,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.replies,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.replies.likes,learnerLearningRecords.selectedCourseOfferings.approvalDetails,learnerLearningRecords.selectedCourseOfferings.assignerPersonDetails,learnerLearningRecords.selectedCourseOfferings.assignmentDFF,learnerLearningRecords.selectedCourseOfferings.completionDetails,learnerLearningRecords.selectedCourseOfferings.completionDetails.activityContentAttempts,learnerLearningRecords.selectedCourseOfferings.completionDetails.classrooms,learnerLearningRecords.selectedCourseOfferings.completionDetails.instructors,learnerLearningRecords.selectedCourseOfferings.completionDetails.offeredLanguages,learnerLearningRecords.selectedCourseOfferings.completionDetails.offeredLocations,learnerLearningRecords.selectedCourseOfferings.completionDetails.relatedMaterials,learnerLearningRecords.selectedCourseOfferings.enrollmentRelatedMaterials,learnerLearningRecords.selectedCourseOfferings.learningItemDFF,learnerLearningRecords.selectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.selectedCourseOfferings.learningItemRelatedMaterials,learnerLearningRecords.selectedCourseOfferings.offeringDFF,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom.attachments,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryInstructor,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryInstructor.instructorDFF,learnerLearningRecords.selectedCourseOfferings.transactionHistory,learnerLearningRecords.selectedCourseOfferings.userActionHints,learnerLearningRecords.specializationDFF,learnerLearningRecords.transactionHistory,learnerLearningRecords.userActionHints");
				includeMap.Add("learningContentItems", "learningContentItems");
				includeMap.Add("locations", "locations,locations.LocationDFF");
				// Seven items. locationsEFFContainer comes before its child locationsEFF;
				// locationLegislativeEFF is a separate direct child of the root.
				includeMap.Add("locationsV2", "locationsV2,locationsV2.addresses,locationsV2.attachments,locationsV2.locationsDFF,locationsV2.locationsEFFContainer,locationsV2.locationsEFFContainer.locationsEFF,locationsV2.locationLegislativeEFF");
				// Three items; both children keep leading capitals (SubmissionScheduledInterviews,
				// UnscheduledInterviewRequests).
				includeMap.Add("recruitingMyJobApplications", "recruitingMyJobApplications,recruitingMyJobApplications.SubmissionScheduledInterviews,recruitingMyJobApplications.UnscheduledInterviewRequests");
				includeMap.Add("recruitingOppMktUserAppliedOpportunities", "recruitingOppMktUserAppliedOpportunities");
				includeMap.Add("recruitingOppMktUserCreatedOpportunities", "recruitingOppMktUserCreatedOpportunities");
				// Three items: two direct children, categoriesFacet and opportunityList, with
				// nothing below them.
				includeMap.Add("recruitingOppMktOpportunities", "recruitingOppMktOpportunities,recruitingOppMktOpportunities.categoriesFacet,recruitingOppMktOpportunities.opportunityList");
				includeMap.Add("organizations", "organizations,organizations.OrganizationDFF,organizations.extraInformation");
				includeMap.Add("payAdvances", "payAdvances");
				// Six items, at most four segments deep. payrollAssignments has the children
				// assignedPayrolls and payrollAssignmentDates, assignedPayrolls has
				// assignedPayrollDates, and payrollRelationshipDates hangs directly off the root.
				includeMap.Add("payrollRelationships", "payrollRelationships,payrollRelationships.payrollAssignments,payrollRelationships.payrollAssignments.assignedPayrolls,payrollRelationships.payrollAssignments.assignedPayrolls.assignedPayrollDates,payrollRelationships.payrollAssignments.payrollAssignmentDates,payrollRelationships.payrollRelationshipDates");
				includeMap.Add("payslips", "payslips,payslips.documents");
				// Four-item chain Roles, Roles.Participants, Roles.Participants.Tasks, with every
				// child segment capitalised.
				includeMap.Add("performanceEvaluations", "performanceEvaluations,performanceEvaluations.Roles,performanceEvaluations.Roles.Participants,performanceEvaluations.Roles.Participants.Tasks");
				includeMap.Add("performanceGoals", "performanceGoals");
				includeMap.Add("personNotes", "personNotes");
				includeMap.Add("personNotesVisibilityOptions", "personNotesVisibilityOptions");
				includeMap.Add("personalPaymentMethods", "personalPaymentMethods");
				includeMap.Add("planBalances", "planBalances,planBalances.planBalanceDetails,planBalances.planBalanceSummary");
				// Five items, all direct children. PositionCustomerFlex keeps its capital, like
				// the CustomerFlex segments under grades and jobs.
				includeMap.Add("positions", "positions,positions.PositionCustomerFlex,positions.extraInformation,positions.legislativeExtraInformation,positions.validGrades");
				// Thirteen items. assignments is followed by its seven children; the remaining
				// four children (messages, otherCommunicationAccounts, phones, photos) attach to
				// the root.
				includeMap.Add("publicWorkers", "publicWorkers,publicWorkers.assignments,publicWorkers.assignments.allReports,publicWorkers.assignments.allReportsDepartments,publicWorkers.assignments.allReportsLocations,publicWorkers.assignments.directReports,publicWorkers.assignments.employmentHistory,publicWorkers.assignments.managers,publicWorkers.assignments.representatives,publicWorkers.messages,publicWorkers.otherCommunicationAccounts,publicWorkers.phones,publicWorkers.photos");
				includeMap.Add("questionnaireParticipants", "questionnaireParticipants,questionnaireParticipants.questionnaireResponses,questionnaireParticipants.questionnaireResponses.questionResponses,questionnaireParticipants.questionnaireResponses.questionResponses.questionResponseAttachments");
				// Five-item chain through sections.questions.answers, plus attachments directly
				// under the root.
				includeMap.Add("questionnaireTemplates", "questionnaireTemplates,questionnaireTemplates.attachments,questionnaireTemplates.sections,questionnaireTemplates.sections.questions,questionnaireTemplates.sections.questions.answers");
				// Like questionnaireTemplates, but questions also has questionAttachments. The
				// next level under sections.questions.answers is not listed here;
				// RegisterNestedIncludes supplies it under the key
				// questionnairessectionsquestionsanswers.
				includeMap.Add("questionnaires", "questionnaires,questionnaires.attachments,questionnaires.sections,questionnaires.sections.questions,questionnaires.sections.questions.answers,questionnaires.sections.questions.questionAttachments");
				// Eight items. answers is followed by answers.attachments, and the four children
				// ending in Contexts are direct children of the root.
				includeMap.Add("questions", "questions,questions.answers,questions.answers.attachments,questions.attachments,questions.jobFamilyContexts,questions.jobFunctionContexts,questions.locationContexts,questions.organizationContexts");
				includeMap.Add("recruitingPartnerCandidateDetails", "recruitingPartnerCandidateDetails,recruitingPartnerCandidateDetails.addressDetails,recruitingPartnerCandidateDetails.addressFormat,recruitingPartnerCandidateDetails.certifications,recruitingPartnerCandidateDetails.educations,recruitingPartnerCandidateDetails.nationalIdentifiers,recruitingPartnerCandidateDetails.previousEmployments");
				includeMap.Add("recruitingBGCheckAccountPackages", "recruitingBGCheckAccountPackages,recruitingBGCheckAccountPackages.packages");
				// Five items. campaignAssets comes before its two children; CampaignAssetChannels
				// starts with a capital and campaignAssetSegments does not, and both are kept as
				// written.
				includeMap.Add("recruitingCampaignDetails", "recruitingCampaignDetails,recruitingCampaignDetails.campaignAssets,recruitingCampaignDetails.campaignAssets.CampaignAssetChannels,recruitingCampaignDetails.campaignAssets.campaignAssetSegments,recruitingCampaignDetails.campaignGoalResponses");
				includeMap.Add("recruitingMessageDesigns", "recruitingMessageDesigns,recruitingMessageDesigns.messageDesignMetadata,recruitingMessageDesigns.messageDesignTypes");
				includeMap.Add("bcCandidateDetails", "bcCandidateDetails");
				includeMap.Add("recruitingCandidateDuplicates", "recruitingCandidateDuplicates");
				includeMap.Add("recruitingCandidateExtraInformation", "recruitingCandidateExtraInformation,recruitingCandidateExtraInformation.jPersonExtraInformation");
				includeMap.Add("recruitingCandidatePIIData", "recruitingCandidatePIIData");
				// Ten items, all direct children of the root.
				includeMap.Add("recruitingCandidates", "recruitingCandidates,recruitingCandidates.attachments,recruitingCandidates.candidateAddress,recruitingCandidates.candidatePhones,recruitingCandidates.education,recruitingCandidates.experience,recruitingCandidates.languages,recruitingCandidates.licensesAndCertificates,recruitingCandidates.skills,recruitingCandidates.workPreferences");
				// Five items: requisitionFlexFields plus the chain sections, sections.pages,
				// sections.pages.blocks. recruitingCESecondaryApplyFlows below has the same shape.
				includeMap.Add("recruitingCEApplyFlows", "recruitingCEApplyFlows,recruitingCEApplyFlows.requisitionFlexFields,recruitingCEApplyFlows.sections,recruitingCEApplyFlows.sections.pages,recruitingCEApplyFlows.sections.pages.blocks");
				includeMap.Add("recruitingCESearchAutoSuggestions", "recruitingCESearchAutoSuggestions");
				includeMap.Add("recruitingCECandidateProfileImports", "recruitingCECandidateProfileImports,recruitingCECandidateProfileImports.attachments,recruitingCECandidateProfileImports.educations,recruitingCECandidateProfileImports.languages,recruitingCECandidateProfileImports.licensesAndCertifications,recruitingCECandidateProfileImports.skills,recruitingCECandidateProfileImports.workExperiences,recruitingCECandidateProfileImports.workPreferences");
				includeMap.Add("recruitingCEDictionaries", "recruitingCEDictionaries");
				includeMap.Add("recruitingCEReferralHits", "recruitingCEReferralHits");
				// Six items: the root and five children that recruitingCEJobRequisitionDetails
				// also has. primaryLocationCoordinates and skills from that entry are not among
				// them.
				includeMap.Add("recruitingCEJobRequisitionDetailsPreviews", "recruitingCEJobRequisitionDetailsPreviews,recruitingCEJobRequisitionDetailsPreviews.requisitionFlexFields,recruitingCEJobRequisitionDetailsPreviews.media,recruitingCEJobRequisitionDetailsPreviews.otherWorkLocations,recruitingCEJobRequisitionDetailsPreviews.secondaryLocations,recruitingCEJobRequisitionDetailsPreviews.workLocation");
				// Facets and lists sit side by side. flexFieldsFacet has a values child,
				// requisitionList has four children of its own, and
				// requisitionLocationsCoordinates has locationCoordinates; every other child is a
				// leaf.
				includeMap.Add("recruitingCEJobRequisitions", "recruitingCEJobRequisitions,recruitingCEJobRequisitions.categoriesFacet,recruitingCEJobRequisitions.flexFieldsFacet,recruitingCEJobRequisitions.flexFieldsFacet.values,recruitingCEJobRequisitions.locationsFacet,recruitingCEJobRequisitions.organizationsFacet,recruitingCEJobRequisitions.postingDatesFacet,recruitingCEJobRequisitions.requisitionList,recruitingCEJobRequisitions.requisitionList.otherWorkLocations,recruitingCEJobRequisitions.requisitionList.primaryLocationCoordinates,recruitingCEJobRequisitions.requisitionList.secondaryLocations,recruitingCEJobRequisitions.requisitionList.workLocation,recruitingCEJobRequisitions.requisitionLocationsCoordinates,recruitingCEJobRequisitions.requisitionLocationsCoordinates.locationCoordinates,recruitingCEJobRequisitions.titlesFacet,recruitingCEJobRequisitions.workLocationsFacet");
				includeMap.Add("recruitingCEProfileImportConfigs", "recruitingCEProfileImportConfigs");
				// Twenty-two items. The segment translations appears at several depths (under the
				// root, cookieConsent, footerLinks, headerLinks, both sublinks levels and
				// talentCommunitySignUp), each time as its own full path. pages has no children
				// here; the pages.sections.components paths are registered in
				// RegisterNestedIncludes instead.
				includeMap.Add("recruitingCESites", "recruitingCESites,recruitingCESites.cookieConsent,recruitingCESites.cookieConsent.translations,recruitingCESites.filters,recruitingCESites.footerLinks,recruitingCESites.footerLinks.translations,recruitingCESites.footerLinks.sublinks,recruitingCESites.footerLinks.sublinks.translations,recruitingCESites.headerLinks,recruitingCESites.headerLinks.translations,recruitingCESites.headerLinks.sublinks,recruitingCESites.headerLinks.sublinks.translations,recruitingCESites.languages,recruitingCESites.pages,recruitingCESites.settings,recruitingCESites.customFonts,recruitingCESites.customFonts.customFontsSettings,recruitingCESites.customFonts.customFontsSettings.customFontsFiles,recruitingCESites.siteFavicon,recruitingCESites.translations,recruitingCESites.talentCommunitySignUp,recruitingCESites.talentCommunitySignUp.translations");
				includeMap.Add("recruitingCESourceTrackings", "recruitingCESourceTrackings");
				// Eight items. footerLinks and headerLinks each have a translations child as in
				// recruitingCESites, but there is no sublinks level here.
				includeMap.Add("recruitingCEThemes", "recruitingCEThemes,recruitingCEThemes.brands,recruitingCEThemes.footerLinks,recruitingCEThemes.footerLinks.translations,recruitingCEThemes.headerLinks,recruitingCEThemes.headerLinks.translations,recruitingCEThemes.styles,recruitingCEThemes.translations");
				includeMap.Add("recruitingCEUserTrackings", "recruitingCEUserTrackings");
				includeMap.Add("recruitingCEVerificationTokens", "recruitingCEVerificationTokens");
				includeMap.Add("recruitingDocumentFormatConverters", "recruitingDocumentFormatConverters");
				includeMap.Add("recruitingHierarchyLocations", "recruitingHierarchyLocations");
				includeMap.Add("recruitingICEJobApplications", "recruitingICEJobApplications");
				// Fifteen items, all one level below the root. BackgroundCheckLinks,
				// ScheduleInterviews and UnscheduledInterviewRequests keep leading capitals.
				includeMap.Add("recruitingJobApplications", "recruitingJobApplications,recruitingJobApplications.assessmentLinks,recruitingJobApplications.attachments,recruitingJobApplications.BackgroundCheckLinks,recruitingJobApplications.questionnaireResponses,recruitingJobApplications.education,recruitingJobApplications.experience,recruitingJobApplications.languages,recruitingJobApplications.licensesAndCertificates,recruitingJobApplications.preferredLocations,recruitingJobApplications.regulatoryResponses,recruitingJobApplications.ScheduleInterviews,recruitingJobApplications.secondarySubmissions,recruitingJobApplications.UnscheduledInterviewRequests,recruitingJobApplications.workPreferences");
				includeMap.Add("recruitingJobFamilies", "recruitingJobFamilies");
				includeMap.Add("recruitingJobOffers", "recruitingJobOffers,recruitingJobOffers.attachments,recruitingJobOffers.collaborators,recruitingJobOffers.offerDFF");
				// Five items. requisitionLanguages comes before
				// requisitionLanguages.secondaryLocations; skills is a leaf.
				includeMap.Add("jobDistributionDetails", "jobDistributionDetails,jobDistributionDetails.requisitionLanguages,jobDistributionDetails.requisitionLanguages.secondaryLocations,jobDistributionDetails.skills");
				includeMap.Add("jobPostingDetails", "jobPostingDetails,jobPostingDetails.jobBoards");
				// Six items with the same five children as
				// recruitingCEJobRequisitionDetailsPreviews.
				includeMap.Add("recruitingCERequisitionTemplateDetailsPreviews", "recruitingCERequisitionTemplateDetailsPreviews,recruitingCERequisitionTemplateDetailsPreviews.requisitionFlexFields,recruitingCERequisitionTemplateDetailsPreviews.media,recruitingCERequisitionTemplateDetailsPreviews.otherWorkLocations,recruitingCERequisitionTemplateDetailsPreviews.secondaryLocations,recruitingCERequisitionTemplateDetailsPreviews.workLocation");
				// Eleven items. mediaLinks is the only child with a path below it,
				// mediaLinks.mediaLanguages.
				includeMap.Add("recruitingJobRequisitions", "recruitingJobRequisitions,recruitingJobRequisitions.attachments,recruitingJobRequisitions.collaborators,recruitingJobRequisitions.languages,recruitingJobRequisitions.mediaLinks,recruitingJobRequisitions.mediaLinks.mediaLanguages,recruitingJobRequisitions.otherLocations,recruitingJobRequisitions.otherWorkLocations,recruitingJobRequisitions.publishedJobs,recruitingJobRequisitions.requisitionDFF,recruitingJobRequisitions.skills");
				includeMap.Add("recruitingSolroLinEventNotifications", "recruitingSolroLinEventNotifications");
				includeMap.Add("recruitingMessageDesignerMailServices", "recruitingMessageDesignerMailServices");
				includeMap.Add("recruitingMyJobReferrals", "recruitingMyJobReferrals");
				// Same five-item shape as recruitingCEApplyFlows: requisitionFlexFields and the
				// sections.pages.blocks chain.
				includeMap.Add("recruitingCESecondaryApplyFlows", "recruitingCESecondaryApplyFlows,recruitingCESecondaryApplyFlows.requisitionFlexFields,recruitingCESecondaryApplyFlows.sections,recruitingCESecondaryApplyFlows.sections.pages,recruitingCESecondaryApplyFlows.sections.pages.blocks");
				// Five items, all direct children. NationalIdentifiers and
				// OtherRequisitionLocations keep their capitals while addressDetails and
				// addressFormat are lower-case.
				includeMap.Add("recruitingTaxCreditsCandidateDetails", "recruitingTaxCreditsCandidateDetails,recruitingTaxCreditsCandidateDetails.addressDetails,recruitingTaxCreditsCandidateDetails.addressFormat,recruitingTaxCreditsCandidateDetails.NationalIdentifiers,recruitingTaxCreditsCandidateDetails.OtherRequisitionLocations");
				includeMap.Add("salaries", "salaries,salaries.salaryComponents,salaries.salaryPayRateComponents,salaries.salarySimpleComponents");
				// Four-item chain. The deepest path,
				// scheduleEvents.scheduleShiftEvents.scheduleShiftAttributes, is four segments
				// long counting the root.
				includeMap.Add("scheduleRequests", "scheduleRequests,scheduleRequests.scheduleEvents,scheduleRequests.scheduleEvents.scheduleShiftEvents,scheduleRequests.scheduleEvents.scheduleShiftEvents.scheduleShiftAttributes");
				includeMap.Add("recruitingOppMktSeekerPreferences", "recruitingOppMktSeekerPreferences");
				includeMap.Add("selfDetails", "selfDetails");
				includeMap.Add("statusChangeRequests", "statusChangeRequests,statusChangeRequests.statusChanges");
				// Each child ending in Sections follows one three-level pattern: xSections,
				// xSections.xItems, xSections.xItems.xItemsDFF. Certification, education and honor
				// items also carry an attachments path. Plain children such as areasOfExpertise or
				// tags sit between them, in alphabetical order by first segment.
				includeMap.Add("talentPersonProfiles", "talentPersonProfiles,talentPersonProfiles.accomplishmentSections,talentPersonProfiles.accomplishmentSections.accomplishmentItems,talentPersonProfiles.accomplishmentSections.accomplishmentItems.accomplishmentItemsDFF,talentPersonProfiles.areasOfExpertise,talentPersonProfiles.areasOfInterest,talentPersonProfiles.attachments,talentPersonProfiles.careerPreferenceSections,talentPersonProfiles.careerPreferenceSections.careerPreferenceItems,talentPersonProfiles.careerPreferenceSections.careerPreferenceItems.careerPreferenceItemsDFF,talentPersonProfiles.careersOfInterest,talentPersonProfiles.certificationSections,talentPersonProfiles.certificationSections.certificationItems,talentPersonProfiles.certificationSections.certificationItems.certificationItemAttachments,talentPersonProfiles.certificationSections.certificationItems.certificationItemsDFF,talentPersonProfiles.competencySections,talentPersonProfiles.competencySections.competencyItems,talentPersonProfiles.competencySections.competencyItems.competencyItemsDFF,talentPersonProfiles.educationSections,talentPersonProfiles.educationSections.educationItems,talentPersonProfiles.educationSections.educationItems.educationItemAttachments,talentPersonProfiles.educationSections.educationItems.educationItemsDFF,talentPersonProfiles.favoriteLinks,talentPersonProfiles.honorSections,talentPersonProfiles.honorSections.honorItems,talentPersonProfiles.honorSections.honorItems.honorItemAttachments,talentPersonProfiles.honorSections.honorItems.honorItemsDFF,talentPersonProfiles.languageSections,talentPersonProfiles.languageSections.languageItems,talentPersonProfiles.languageSections.languageItems.languageItemsDFF,talentPersonProfiles.membershipSections,talentPersonProfiles.membershipSections.membershipItems,talentPersonProfiles.membershipSections.membershipItems.membershipItemsDFF,talentPersonProfiles.publicSkills,talentPersonProfiles.publicSkills.endorsements,talentPersonProfiles.skillSections,talentPersonProfiles.skillSections.skillItems,talentPersonProfiles.skillSections.skillItems.skillItemsDFF,talentPersonProfiles.specialProjectSections,talentPersonProfiles.specialProjectSections.specialProjectItems,talentPersonProfiles.specialProjectSections.specialProjectItems.specialProjectItemsDFF,talentPersonProfiles.tags,talentPersonProfiles.workHistorySections,talentPersonProfiles.workHistorySections.workHistoryItems,talentPersonProfiles.workHistorySections.workHistoryItems.workHistoryItemsDFF,talentPersonProfiles.workPreferenceSections,talentPersonProfiles.workPreferenceSections.workPreferenceItems,talentPersonProfiles.workPreferenceSections.workPreferenceItems.workPreferenceItemsDFF");
				// Thirteen items. careerPotential, performanceRatings, riskOfLosses and
				// talentScores each have one DFF child; userDefinedRatingSections has
				// userDefinedRatings; impactOfLosses and nBoxCellAssignments are leaves.
				includeMap.Add("talentRatings", "talentRatings,talentRatings.careerPotential,talentRatings.careerPotential.careerPotentialsDFF,talentRatings.impactOfLosses,talentRatings.nBoxCellAssignments,talentRatings.performanceRatings,talentRatings.performanceRatings.performanceRatingsDFF,talentRatings.riskOfLosses,talentRatings.riskOfLosses.riskOfLossesDFF,talentRatings.talentScores,talentRatings.talentScores.talentScoresDFF,talentRatings.userDefinedRatingSections,talentRatings.userDefinedRatingSections.userDefinedRatings");
				includeMap.Add("targetDateMigrations", "targetDateMigrations");
				includeMap.Add("tasks", "tasks,tasks.changedAttributes");
				includeMap.Add("timeAttributeValues", "timeAttributeValues");
				// Three-item chain down to dataSourceUsages.dataSourceCriteriaBinds.
				includeMap.Add("timeAttributes", "timeAttributes,timeAttributes.dataSourceUsages,timeAttributes.dataSourceUsages.dataSourceCriteriaBinds");
				includeMap.Add("timeEventRequests", "timeEventRequests,timeEventRequests.timeEvents,timeEventRequests.timeEvents.timeEventAttributes");
				// Five items. webClockLayouts.buttons has two children, timeAttributes and
				// timeCardFields, giving four-segment paths.
				includeMap.Add("timeLayoutSets", "timeLayoutSets,timeLayoutSets.webClockLayouts,timeLayoutSets.webClockLayouts.buttons,timeLayoutSets.webClockLayouts.buttons.timeAttributes,timeLayoutSets.webClockLayouts.buttons.timeCardFields");
				includeMap.Add("timeRecordEventRequests", "timeRecordEventRequests,timeRecordEventRequests.timeRecordEvent,timeRecordEventRequests.timeRecordEvent.timeRecordEventAttribute,timeRecordEventRequests.timeRecordEvent.timeRecordEventMessage");
				// Nineteen items. The segment timeRecordGroups nests inside itself, and each level
				// is written out as a literal path, so the nesting stops at
				// timeRecordGroups.timeRecordGroups.timeRecordGroups, which has no children. At
				// the second level, timeRecords.timeMessages has no timeMessageTokens child here;
				// that path comes from RegisterNestedIncludes.
				includeMap.Add("timeRecordGroups", "timeRecordGroups,timeRecordGroups.timeAttributes,timeRecordGroups.timeMessages,timeRecordGroups.timeMessages.timeMessageTokens,timeRecordGroups.timeRecordGroups,timeRecordGroups.timeRecordGroups.timeAttributes,timeRecordGroups.timeRecordGroups.timeMessages,timeRecordGroups.timeRecordGroups.timeMessages.timeMessageTokens,timeRecordGroups.timeRecordGroups.timeRecordGroups,timeRecordGroups.timeRecordGroups.timeRecords,timeRecordGroups.timeRecordGroups.timeRecords.timeAttributes,timeRecordGroups.timeRecordGroups.timeRecords.timeMessages,timeRecordGroups.timeRecordGroups.timeRecords.timeStatuses,timeRecordGroups.timeRecords,timeRecordGroups.timeRecords.timeAttributes,timeRecordGroups.timeRecords.timeMessages,timeRecordGroups.timeRecords.timeMessages.timeMessageTokens,timeRecordGroups.timeRecords.timeStatuses,timeRecordGroups.timeStatuses");
				// Five items, the same structure as the timeRecords branch directly under
				// timeRecordGroups, but rooted at its own key.
				includeMap.Add("timeRecords", "timeRecords,timeRecords.timeAttributes,timeRecords.timeMessages,timeRecords.timeMessages.timeMessageTokens,timeRecords.timeStatuses");
				includeMap.Add("trackingServices", "trackingServices,trackingServices.authArtifacts");
				includeMap.Add("userAccounts", "userAccounts,userAccounts.userAccountRoles");
				includeMap.Add("webClockEvents", "webClockEvents,webClockEvents.timeCardFields");
				// Six items. questionnaireResponses leads a chain down to
				// questionResponses.questionResponseAttachments, four segments long counting the
				// root.
				includeMap.Add("workerJourneyTasks", "workerJourneyTasks,workerJourneyTasks.tasksDFF,workerJourneyTasks.attachments,workerJourneyTasks.questionnaireResponses,workerJourneyTasks.questionnaireResponses.questionResponses,workerJourneyTasks.questionnaireResponses.questionResponses.questionResponseAttachments");
				// Seventeen items. The tasks branch ends at
				// tasks.questionnaireResponses.questionResponses; RegisterNestedIncludes adds
				// questionResponseAttachments below it under the key
				// workerjourneystasksquestionnaireresponsesquestionresponses.
				includeMap.Add("workerJourneys", "workerJourneys,workerJourneys.allStepTasks,workerJourneys.contacts,workerJourneys.events,workerJourneys.properties,workerJourneys.taskTypes,workerJourneys.taskTypes.properties,workerJourneys.notes,workerJourneys.taskCounts,workerJourneys.tasks,workerJourneys.tasks.attachments,workerJourneys.tasks.documents,workerJourneys.tasks.properties,workerJourneys.tasks.notifications,workerJourneys.tasks.questionnaireResponses,workerJourneys.tasks.questionnaireResponses.questionResponses,workerJourneys.tasks.tasksDFF");
				// The deepest branch is workRelationships.assignments, whose children give
				// four-segment paths such as workers.workRelationships.assignments.allReports. As
				// in hcmContacts, each collection is followed by its own DFF and DDF sub-paths
				// where they exist.
				includeMap.Add("workers", "workers,workers.addresses,workers.addresses.addressesDFF,workers.citizenships,workers.citizenships.citizenshipsDFF,workers.disabilities,workers.disabilities.attachments,workers.disabilities.disabilitiesDDF,workers.driverLicenses,workers.driverLicenses.driverLicensesDFF,workers.driverLicenses.driverLicensesDDF,workers.emails,workers.emails.emailsDFF,workers.ethnicities,workers.ethnicities.ethnicitiesDFF,workers.externalIdentifiers,workers.legislativeInfo,workers.legislativeInfo.legislativeInfoDFF,workers.legislativeInfo.legislativeInfoDDF,workers.messages,workers.names,workers.nationalIdentifiers,workers.nationalIdentifiers.nationalIdentifiersDFF,workers.otherCommunicationAccounts,workers.otherCommunicationAccounts.otherCommunicationAccountsDFF,workers.passports,workers.passports.passportsDDF,workers.phones,workers.phones.phonesDFF,workers.photos,workers.photos.photosDFF,workers.religions,workers.religions.religionsDFF,workers.visasPermits,workers.visasPermits.visasPermitsDFF,workers.visasPermits.visasPermitsDDF,workers.workRelationships,workers.workRelationships.assignments,workers.workRelationships.assignments.allReports,workers.workRelationships.assignments.assignmentsDFF,workers.workRelationships.assignments.assignmentsDDF,workers.workRelationships.assignments.assignmentsEFF,workers.workRelationships.assignments.gradeSteps,workers.workRelationships.assignments.managers,workers.workRelationships.assignments.representatives,workers.workRelationships.assignments.workMeasures,workers.workRelationships.contracts,workers.workRelationships.contracts.contractsDFF,workers.workRelationships.contracts.contractsDDF,workers.workRelationships.workRelationshipsDFF,workers.workRelationships.workRelationshipsDDF,workers.workersDFF,workers.workersEFF");
				// From here, most entries map a key ending in LOV or Lov to itself alone; keys
				// without that suffix, such as talentFeedbackSuggestions, are mixed in among them.
				includeMap.Add("absenceBusinessTitlesLOV", "absenceBusinessTitlesLOV");
				includeMap.Add("absencePlansLOV", "absencePlansLOV");
				includeMap.Add("absenceTypeReasonsLOV", "absenceTypeReasonsLOV");
				includeMap.Add("absenceTypesLOV", "absenceTypesLOV");
				includeMap.Add("actionReasonsLOV", "actionReasonsLOV");
				includeMap.Add("actionsLOV", "actionsLOV");
				includeMap.Add("assignmentStatusTypesLov", "assignmentStatusTypesLov");
				includeMap.Add("bargainingUnitsLov", "bargainingUnitsLov");
				includeMap.Add("benefitGroupsLOV", "benefitGroupsLOV");
				includeMap.Add("benefitOptionsLOV", "benefitOptionsLOV");
				includeMap.Add("benefitPlanTypesLOV", "benefitPlanTypesLOV");
				includeMap.Add("benefitPlansLOV", "benefitPlansLOV");
				includeMap.Add("benefitProgramsLOV", "benefitProgramsLOV");
				includeMap.Add("benefitPlansComparisonLOV", "benefitPlansComparisonLOV");
				includeMap.Add("hcmBusinessUnitsLOV", "hcmBusinessUnitsLOV");
				includeMap.Add("checkInTemplatesLOV", "checkInTemplatesLOV");
				includeMap.Add("collectiveAgreementsLov", "collectiveAgreementsLov");
				includeMap.Add("competitionParticipantsLOV", "competitionParticipantsLOV");
				includeMap.Add("contentItemsLov", "contentItemsLov");
				includeMap.Add("hcmContractsLOV", "hcmContractsLOV");
				includeMap.Add("hcmCostCentersLOV", "hcmCostCentersLOV");
				includeMap.Add("hcmCountriesLov", "hcmCountriesLov");
				includeMap.Add("departmentTreeNodesLOV", "departmentTreeNodesLOV");
				includeMap.Add("departmentsLov", "departmentsLov");
				includeMap.Add("departmentsLovV2", "departmentsLovV2");
				includeMap.Add("disabilityOrganizationsLOV", "disabilityOrganizationsLOV");
				includeMap.Add("hrDocumentTypesLOV", "hrDocumentTypesLOV");
				includeMap.Add("eligibilityProfilesLOV", "eligibilityProfilesLOV");
				includeMap.Add("eligibleContactsLOV", "eligibleContactsLOV");
				includeMap.Add("eligibleOptionsLOV", "eligibleOptionsLOV");
				includeMap.Add("eligiblePlansLOV", "eligiblePlansLOV");
				includeMap.Add("eventConditionsLOV", "eventConditionsLOV");
				includeMap.Add("flowInstancesLOV", "flowInstancesLOV");
				includeMap.Add("flowParameterValuesLOV", "flowParameterValuesLOV");
				includeMap.Add("flowPatternsLOV", "flowPatternsLOV");
				includeMap.Add("geographicHierarchiesLOV", "geographicHierarchiesLOV");
				includeMap.Add("goalPlanSetsLOV", "goalPlanSetsLOV");
				includeMap.Add("goalPlansLOV", "goalPlansLOV");
				includeMap.Add("gradeLaddersLov", "gradeLaddersLov");
				includeMap.Add("gradeStepsLOV", "gradeStepsLOV");
				includeMap.Add("gradesLov", "gradesLov");
				includeMap.Add("hcmGroupsLOV", "hcmGroupsLOV");
				includeMap.Add("hcmTreesLOV", "hcmTreesLOV");
				includeMap.Add("recruitingGridViewCategoriesLOV", "recruitingGridViewCategoriesLOV");
				includeMap.Add("jobFamiliesLov", "jobFamiliesLov");
				includeMap.Add("jobsLov", "jobsLov");
				includeMap.Add("jobsLovV2", "jobsLovV2");
				includeMap.Add("recruitingLabelsLOV", "recruitingLabelsLOV");
				includeMap.Add("legalEmployersLov", "legalEmployersLov");
				includeMap.Add("legislativeDataGroupsLOV", "legislativeDataGroupsLOV");
				includeMap.Add("libraryGoalsLOV", "libraryGoalsLOV");
				includeMap.Add("lifeEventsLOV", "lifeEventsLOV");
				includeMap.Add("locationsLov", "locationsLov");
				includeMap.Add("locationsLovV2", "locationsLovV2");
				includeMap.Add("majorsLOV", "majorsLOV");
				includeMap.Add("organizationPaymentMethodsLOV", "organizationPaymentMethodsLOV");
				includeMap.Add("organizationTreeNodesLOV", "organizationTreeNodesLOV");
				includeMap.Add("payrollBalanceDefinitionsLOV", "payrollBalanceDefinitionsLOV");
				includeMap.Add("payrollDefinitionsLOV", "payrollDefinitionsLOV");
				includeMap.Add("payrollElementDefinitionsLOV", "payrollElementDefinitionsLOV");
				includeMap.Add("payrollInputValuesLOV", "payrollInputValuesLOV");
				includeMap.Add("payrollStatutoryUnitsLOV", "payrollStatutoryUnitsLOV");
				includeMap.Add("payrollTimeDefinitionsLOV", "payrollTimeDefinitionsLOV");
				includeMap.Add("payrollTimePeriodsLOV", "payrollTimePeriodsLOV");
				includeMap.Add("performanceTemplateDocumentNamesLOV", "performanceTemplateDocumentNamesLOV");
				includeMap.Add("performanceTemplateTaskNamesLOV", "performanceTemplateTaskNamesLOV");
				includeMap.Add("personNotesVisibilityOptionsLOV", "personNotesVisibilityOptionsLOV");
				includeMap.Add("personTypesLOV", "personTypesLOV");
				includeMap.Add("positionTreeNodesLOV", "positionTreeNodesLOV");
				includeMap.Add("positionsLov", "positionsLov");
				includeMap.Add("positionsLovV2", "positionsLovV2");
				includeMap.Add("profileTypeSectionsLOV", "profileTypeSectionsLOV");
				includeMap.Add("profilesLov", "profilesLov");
				includeMap.Add("questionAnswersLOV", "questionAnswersLOV");
				includeMap.Add("questionnaireFoldersLOV", "questionnaireFoldersLOV");
				includeMap.Add("questionnaireQuestionsLOV", "questionnaireQuestionsLOV");
				includeMap.Add("questionnaireResponseTypesLOV", "questionnaireResponseTypesLOV");
				includeMap.Add("questionnaireSubscribersLOV", "questionnaireSubscribersLOV");
				includeMap.Add("questionnaireTemplatesLOV", "questionnaireTemplatesLOV");
				includeMap.Add("questionnairesLOV", "questionnairesLOV");
				includeMap.Add("questionsLOV", "questionsLOV");
				includeMap.Add("ratingLevelsLOV", "ratingLevelsLOV");
				includeMap.Add("reasonsLOV", "reasonsLOV");
				includeMap.Add("ratingModelsLOV", "ratingModelsLOV");
				includeMap.Add("recruitingAgencyCandidatesLOV", "recruitingAgencyCandidatesLOV");
				includeMap.Add("recruitingAgentsLOV", "recruitingAgentsLOV");
				includeMap.Add("recruitingBGCAccountPackagesLOV", "recruitingBGCAccountPackagesLOV");
				includeMap.Add("recruitingCandidatePoolsLOV", "recruitingCandidatePoolsLOV");
				includeMap.Add("recruitingCandidateSavedSearchesLOV", "recruitingCandidateSavedSearchesLOV");
				includeMap.Add("recruitingCandidatesLOV", "recruitingCandidatesLOV");
				includeMap.Add("recruitingContentLibraryItemsLOV", "recruitingContentLibraryItemsLOV");
				includeMap.Add("recruitingGeographyHierarchyLocationsLOV", "recruitingGeographyHierarchyLocationsLOV");
				includeMap.Add("recruitingJobApplicationFilterAutoSuggestLOV", "recruitingJobApplicationFilterAutoSuggestLOV");
				includeMap.Add("recruitingGridViewFieldsLOV", "recruitingGridViewFieldsLOV");
				includeMap.Add("recruitingJobRequisitionTemplatesLOV", "recruitingJobRequisitionTemplatesLOV");
				includeMap.Add("recruitingJobRequisitionsLOV", "recruitingJobRequisitionsLOV");
				includeMap.Add("recruitingLocationsLOV", "recruitingLocationsLOV");
				includeMap.Add("recruitingOrganizationsLOV", "recruitingOrganizationsLOV");
				includeMap.Add("recruitingRepresentativesLOV", "recruitingRepresentativesLOV");
				includeMap.Add("recruitingRequisitionQuestionsLOV", "recruitingRequisitionQuestionsLOV");
				includeMap.Add("reportingEstablishmentsLOV", "reportingEstablishmentsLOV");
				includeMap.Add("responsibilityTemplatesLOV", "responsibilityTemplatesLOV");
				includeMap.Add("reviewPeriodsLOV", "reviewPeriodsLOV");
				includeMap.Add("rolesLOV", "rolesLOV");
				// The only key ending in LOV or Lov that has a child path: salaryBasisComponents.
				includeMap.Add("salaryBasisLov", "salaryBasisLov,salaryBasisLov.salaryBasisComponents");
				includeMap.Add("schedulingShiftsLOV", "schedulingShiftsLOV");
				includeMap.Add("hcmSetsLOV", "hcmSetsLOV");
				includeMap.Add("sharedPerformanceGoalsLOV", "sharedPerformanceGoalsLOV");
				includeMap.Add("successionPlansLOV", "successionPlansLOV");
				includeMap.Add("talentExternalCandidatesLOV", "talentExternalCandidatesLOV");
				includeMap.Add("talentPoolsLOV", "talentPoolsLOV");
				includeMap.Add("talentReviewManagersLOV", "talentReviewManagersLOV");
				includeMap.Add("taxReportingUnitsLOV", "taxReportingUnitsLOV");
				includeMap.Add("worklifeTeamMembersLOV", "worklifeTeamMembersLOV");
				includeMap.Add("timeCardFieldValuesLOV", "timeCardFieldValuesLOV");
				includeMap.Add("timeCardsLOV", "timeCardsLOV");
				includeMap.Add("unionsLov", "unionsLov");
				includeMap.Add("userAccountsLOV", "userAccountsLOV");
				includeMap.Add("userRolesLOV", "userRolesLOV");
				includeMap.Add("worklifeTeamsLOV", "worklifeTeamsLOV");
				includeMap.Add("talentFeedbackSuggestions", "talentFeedbackSuggestions");
				includeMap.Add("recruitingJobSiteApplyFlows", "recruitingJobSiteApplyFlows");
				// Four items. approvalAttachments comes before approvalAttachments.attachments;
				// approvalComments is a leaf.
				includeMap.Add("businessProcessApprovalAttachmentsComments", "businessProcessApprovalAttachmentsComments,businessProcessApprovalAttachmentsComments.approvalAttachments,businessProcessApprovalAttachmentsComments.approvalAttachments.attachments,businessProcessApprovalAttachmentsComments.approvalComments");
				includeMap.Add("recruitingUIAssessmentResults", "recruitingUIAssessmentResults,recruitingUIAssessmentResults.AdditionalResultAttributes");
				// Three-item chain triggers, then triggers.packages.
				includeMap.Add("recruitingUIRequisitionAssessmentsConfigs", "recruitingUIRequisitionAssessmentsConfigs,recruitingUIRequisitionAssessmentsConfigs.triggers,recruitingUIRequisitionAssessmentsConfigs.triggers.packages");
				includeMap.Add("devGoalPersonDetails", "devGoalPersonDetails,devGoalPersonDetails.bannerOverrideMessages");
				includeMap.Add("documentDeliveryPreferencesV2", "documentDeliveryPreferencesV2");
				includeMap.Add("recruitingUIQuestionnaires", "recruitingUIQuestionnaires,recruitingUIQuestionnaires.questionnaireResponses");
				includeMap.Add("exploreGoals", "exploreGoals");
				// Four items. ScheduleInterviews comes before
				// ScheduleInterviews.ScheduleInterviewParticipants; every child segment is
				// capitalised.
				includeMap.Add("recruitingICECandidateInterviewRequests", "recruitingICECandidateInterviewRequests,recruitingICECandidateInterviewRequests.ScheduleInterviews,recruitingICECandidateInterviewRequests.ScheduleInterviews.ScheduleInterviewParticipants,recruitingICECandidateInterviewRequests.UnscheduledInterviewRequests");
				includeMap.Add("recruitingJobSiteCandidateDuplicates", "recruitingJobSiteCandidateDuplicates");
				includeMap.Add("emailAddrMigrations", "emailAddrMigrations");
				includeMap.Add("recruitingJobSiteApplicationQuestions", "recruitingJobSiteApplicationQuestions,recruitingJobSiteApplicationQuestions.answers");
				includeMap.Add("givenFeedbacks", "givenFeedbacks");
				includeMap.Add("goalPlanGoalWeights", "goalPlanGoalWeights");
				// Four items, all direct children of the root.
				includeMap.Add("recruitingUIJobApplications", "recruitingUIJobApplications,recruitingUIJobApplications.questionnaireResponses,recruitingUIJobApplications.preferredLocations,recruitingUIJobApplications.regulatoryResponses");
				includeMap.Add("recruitingUIICEOfferPreviews", "recruitingUIICEOfferPreviews,recruitingUIICEOfferPreviews.attachments,recruitingUIICEOfferPreviews.offerDeclineReasons,recruitingUIICEOfferPreviews.contacts,recruitingUIICEOfferPreviews.mediaLinks");
				// Six items. requisitionLanguages has three children (otherWorkLocations, media,
				// secondaryLocations); skills is a leaf.
				includeMap.Add("recruitingJobSitePostedJobs", "recruitingJobSitePostedJobs,recruitingJobSitePostedJobs.requisitionLanguages,recruitingJobSitePostedJobs.requisitionLanguages.otherWorkLocations,recruitingJobSitePostedJobs.requisitionLanguages.media,recruitingJobSitePostedJobs.requisitionLanguages.secondaryLocations,recruitingJobSitePostedJobs.skills");
				includeMap.Add("payrollDocumentRecords", "payrollDocumentRecords,payrollDocumentRecords.attachments");
				includeMap.Add("personalIntents", "personalIntents");
				includeMap.Add("recruitingOppMktSettings", "recruitingOppMktSettings");
				includeMap.Add("questionnaireInstructions", "questionnaireInstructions,questionnaireInstructions.questionnaireInstructionAttachments");
				includeMap.Add("recruitingChatbotSettings", "recruitingChatbotSettings,recruitingChatbotSettings.recruitingChatbotSettingValues");
				includeMap.Add("recruitingUIEsignatures", "recruitingUIEsignatures");
				includeMap.Add("recruitingInterviewSchedulesLOV", "recruitingInterviewSchedulesLOV");
				// Eleven items, all direct children of the root.
				includeMap.Add("recruitingJobSiteCandidates", "recruitingJobSiteCandidates,recruitingJobSiteCandidates.addresses,recruitingJobSiteCandidates.attachments,recruitingJobSiteCandidates.certifications,recruitingJobSiteCandidates.educations,recruitingJobSiteCandidates.languages,recruitingJobSiteCandidates.nationalIdentifiers,recruitingJobSiteCandidates.phones,recruitingJobSiteCandidates.previousEmployments,recruitingJobSiteCandidates.skills,recruitingJobSiteCandidates.workPreferences");
				includeMap.Add("workforceSchedules", "workforceSchedules");
				includeMap.Add("contentTypesLOV", "contentTypesLOV");
				includeMap.Add("hcmExtendedLookupCodesLOV", "hcmExtendedLookupCodesLOV");
				includeMap.Add("externalFieldsLOV", "externalFieldsLOV");
				includeMap.Add("gradeRatesLOV", "gradeRatesLOV");
				includeMap.Add("myBrandSkillsLOV", "myBrandSkillsLOV");
				includeMap.Add("recruitingApplyFlowsLOV", "recruitingApplyFlowsLOV");
				includeMap.Add("recruitingAssessmentAccountPackagesLOV", "recruitingAssessmentAccountPackagesLOV");
				includeMap.Add("recruitingEventParticipantsLOV", "recruitingEventParticipantsLOV");
				includeMap.Add("recruitingEventOwnersLOV", "recruitingEventOwnersLOV");
				includeMap.Add("recruitingEventsLOV", "recruitingEventsLOV");
				includeMap.Add("recruitingFlexSegmentValuesLOV", "recruitingFlexSegmentValuesLOV");
				includeMap.Add("recruitingFlexSegmentsLOV", "recruitingFlexSegmentsLOV");
				includeMap.Add("recruitingRequisitionQuestionnairesLOV", "recruitingRequisitionQuestionnairesLOV");
				includeMap.Add("recruitingTCAccountPackagesLOV", "recruitingTCAccountPackagesLOV");
				includeMap.Add("recruitingSourceMediumsLOV", "recruitingSourceMediumsLOV");
				includeMap.Add("recruitingSourcesLOV", "recruitingSourcesLOV");
				includeMap.Add("recruitingTPPartnersLOV", "recruitingTPPartnersLOV");
				includeMap.Add("recruitingTPAccountsLOV", "recruitingTPAccountsLOV");
				includeMap.Add("recruitingTimezonesLOV", "recruitingTimezonesLOV");
				includeMap.Add("wellnessActivitiesLOV", "wellnessActivitiesLOV");
				// The last entry. Because the whole table is rebuilt on each matching call,
				// removing a line here removes that key from includeMap the next time the method
				// runs.
				includeMap.Add("developmentIntents", "developmentIntents");
			}
		}
		/// <summary>
		/// Unlike ConfigureExpansions, this neither checks the product nor creates a new map; it
		/// calls Add seventeen times on the NestedIncludeMap instance that already exists. Each key
		/// is a full path lower-cased with the dots removed. Each value is a comma-separated list
		/// of dotted paths that starts at the key's second segment, because the root is dropped.
		/// </summary>
		public override void RegisterNestedIncludes() {
			// The key splits as learnerLearningRecords, completionDetails,
			// otherSelectedCourseOfferings, completionDetails. The six values start at
			// completionDetails; with the root put back they become five-segment paths such as
			// learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.completionDetails.classrooms,
			// one level below where the include entry stops.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsotherselectedcourseofferingscompletiondetails", "completionDetails.otherSelectedCourseOfferings.completionDetails.activityContentAttempts,completionDetails.otherSelectedCourseOfferings.completionDetails.classrooms,completionDetails.otherSelectedCourseOfferings.completionDetails.instructors,completionDetails.otherSelectedCourseOfferings.completionDetails.offeredLanguages,completionDetails.otherSelectedCourseOfferings.completionDetails.relatedMaterials,completionDetails.otherSelectedCourseOfferings.completionDetails.offeredLocations");
			// The same six children as the entry above, now under primarySelectedCourseOffering.
			// Only the order differs: offeredLocations comes before relatedMaterials.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsprimaryselectedcourseofferingcompletiondetails", "completionDetails.primarySelectedCourseOffering.completionDetails.activityContentAttempts,completionDetails.primarySelectedCourseOffering.completionDetails.classrooms,completionDetails.primarySelectedCourseOffering.completionDetails.instructors,completionDetails.primarySelectedCourseOffering.completionDetails.offeredLanguages,completionDetails.primarySelectedCourseOffering.completionDetails.offeredLocations,completionDetails.primarySelectedCourseOffering.completionDetails.relatedMaterials");
			// Two paths, likes and replies, one level below
			// completionDetails.selectedCourseOfferings.activeLearnerComments. The
			// learnerLearningRecords include entry lists that path with no children.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsselectedcourseofferingsactivelearnercomments", "completionDetails.selectedCourseOfferings.activeLearnerComments.likes,completionDetails.selectedCourseOfferings.activeLearnerComments.replies");
			// Worked example: questionnaires + sections + questions + answers, lower-cased and
			// joined, gives this key. The value drops questionnaires and adds answerAttachments,
			// so the full path is questionnaires.sections.questions.answers.answerAttachments.
			NestedIncludeMap.Add("questionnairessectionsquestionsanswers", "sections.questions.answers.answerAttachments");
			// Adds instructorDFF under
			// completionDetails.selectedCourseOfferings.offeringPrimaryInstructor. The include
			// entry has instructorDFF under offeringPrimaryInstructor only for the top-level
			// selectedCourseOfferings.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsselectedcourseofferingsofferingprimaryinstructor", "completionDetails.selectedCourseOfferings.offeringPrimaryInstructor.instructorDFF");
			// Both paths, with learnerLearningRecords put in front, already appear in the
			// learnerLearningRecords include entry. Here they are repeated in the nested form.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsselectedcourseofferingsofferingprimaryclassroom", "completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.attachments,completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs");
			// The key splits as learnerLearningRecords, otherSelectedCourseOfferings,
			// completionDetails, classrooms, so it is the top-level branch rather than the one
			// under completionDetails. Its two values match the classroom children registered for
			// primarySelectedCourseOffering and selectedCourseOfferings below.
			NestedIncludeMap.Add("learnerlearningrecordsotherselectedcourseofferingscompletiondetailsclassrooms", "otherSelectedCourseOfferings.completionDetails.classrooms.attachments,otherSelectedCourseOfferings.completionDetails.classrooms.classroomDFFs");
			// The key is workerJourneys + tasks + questionnaireResponses + questionResponses. The
			// value adds questionResponseAttachments, the same child that workerJourneyTasks lists
			// directly in its include entry.
			NestedIncludeMap.Add("workerjourneystasksquestionnaireresponsesquestionresponses", "tasks.questionnaireResponses.questionResponses.questionResponseAttachments");
			// The key path is
			// learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.questionnaireResponses;
			// the single value goes one step further, to questionResponses.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsotherselectedcourseofferingsquestionnaireresponses", "completionDetails.otherSelectedCourseOfferings.questionnaireResponses.questionResponses");
			// Five paths under completionDetails.selectedCourseOfferings.completionDetails:
			// activityContentAttempts, classrooms, instructors, offeredLanguages and
			// relatedMaterials.
			NestedIncludeMap.Add("learnerlearningrecordscompletiondetailsselectedcourseofferingscompletiondetails", "completionDetails.selectedCourseOfferings.completionDetails.activityContentAttempts,completionDetails.selectedCourseOfferings.completionDetails.classrooms,completionDetails.selectedCourseOfferings.completionDetails.instructors,completionDetails.selectedCourseOfferings.completionDetails.offeredLanguages,completionDetails.selectedCourseOfferings.completionDetails.relatedMaterials");
			// One path: instructorDFF beneath the instructors of the top-level
			// otherSelectedCourseOfferings branch.
			NestedIncludeMap.Add("learnerlearningrecordsotherselectedcourseofferingscompletiondetailsinstructors", "otherSelectedCourseOfferings.completionDetails.instructors.instructorDFF");
			// The classroom children, attachments and classroomDFFs, for the top-level
			// primarySelectedCourseOffering branch.
			NestedIncludeMap.Add("learnerlearningrecordsprimaryselectedcourseofferingcompletiondetailsclassrooms", "primarySelectedCourseOffering.completionDetails.classrooms.attachments,primarySelectedCourseOffering.completionDetails.classrooms.classroomDFFs");
			// One path: instructorDFF beneath
			// primarySelectedCourseOffering.completionDetails.instructors.
			NestedIncludeMap.Add("learnerlearningrecordsprimaryselectedcourseofferingcompletiondetailsinstructors", "primarySelectedCourseOffering.completionDetails.instructors.instructorDFF");
			// One path: instructorDFF beneath the instructors of the top-level
			// selectedCourseOfferings branch.
			NestedIncludeMap.Add("learnerlearningrecordsselectedcourseofferingscompletiondetailsinstructors", "selectedCourseOfferings.completionDetails.instructors.instructorDFF");
			// The same two classroom children, for the top-level selectedCourseOfferings branch.
			NestedIncludeMap.Add("learnerlearningrecordsselectedcourseofferingscompletiondetailsclassrooms", "selectedCourseOfferings.completionDetails.classrooms.attachments,selectedCourseOfferings.completionDetails.classrooms.classroomDFFs");
			// The key splits as timeRecordGroups, timeRecordGroups, timeRecords, timeMessages.
			// Dropping the root leaves timeRecordGroups.timeRecords.timeMessages, and the value
			// adds timeMessageTokens, the one child the include entry leaves off at that depth.
			NestedIncludeMap.Add("timerecordgroupstimerecordgroupstimerecordstimemessages", "timeRecordGroups.timeRecords.timeMessages.timeMessageTokens");
			// The key splits as recruitingCESites, pages, sections, components. The two values add
			// componentParams and componentTranslations; the include entry lists pages with
			// nothing below it, so these are five-segment paths counting the root.
			NestedIncludeMap.Add("recruitingcesitespagessectionscomponents", "pages.sections.components.componentParams,pages.sections.components.componentTranslations");
		}
	}
}
