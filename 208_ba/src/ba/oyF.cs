/*
 * Registers two sets of keyed, dotted child-resource paths for the OracleHCM provider, each
 * through calls of k on members a and r declared in a base type. OM sets dfe to "minimal" and then
 * hands everything else to the base class. JW runs only for a provider that passes the HX.YT check
 * against "OracleHCM". It then puts a fresh wtB in a and registers, per top-level resource key, a
 * comma-separated list that opens with the key and continues with paths rooted at it. Rc registers
 * on r deeper children relative to a root, under lowercase keys that join the root with three path
 * segments.
 */
using EvdeFen.ODBCm.Base.ODBC;
using EvdeFen.ODBCm.Base.Sync;
using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.OracleHCM.Properties;



namespace ba { using dat; using lib; using OC;
	/// <summary>Defines the related child resources that are expanded for each OracleHCM entity.</summary>
	internal class oyF : oyM { 
		/// <summary>
		/// dfe is assigned before base.OM runs, so anything the base method reads from dfe during
		/// this call already sees "minimal"; moving the assignment after the base call would change
		/// what the base method observes. owner, settings and context are passed through unchanged.
		/// </summary>
		public override void OM(Ul owner, rlz settings, oyk context) { dfe = "minimal"; base.OM(owner, settings, context); } 
		/// <summary>
		/// Takes the provider name and, only when the HX.YT check against the literal "OracleHCM"
		/// succeeds, builds a new set of 269 entries on a; every entry is one k call with a key and
		/// a single comma-separated string.
		/// </summary>
		public override void JW(string providerName) { 
			// notMatching holds the negated HX.YT result, so the block runs only when HX.YT
			// returns true. When it returns false nothing is assigned: a keeps whatever object it
			// already referenced and no entry is registered. On a matching call a new wtB replaces
			// the old reference before the first k call, so entries from an earlier matching call
			// do not carry into the new object.
			bool notMatching = !HX.YT(providerName, "OracleHCM"); if (!notMatching) { this.a = new wtB(); 
				// In each entry the value's first item is the key itself, followed by paths that
				// start with the key and a dot. Here there are seven items: absences plus six
				// children, with absenceEntitlementDetails one level deeper under
				// absenceEntitlements, which is listed just before it.
				this.a.k("absences", "absences,absences.absenceAttachments,absences.absenceRecordingDFF,absences.absenceRecordingsDDF,absences.absenceEntitlements,absences.absenceEntitlements.absenceEntitlementDetails,absences.absenceMaternity"); 
				// A value that repeats only the key carries no child path; the entry names the
				// resource and nothing beneath it.
				this.a.k("recruitingOppMktActions", "recruitingOppMktActions"); 
				// Five items: the root, allocatedTasks, and three children of allocatedTasks. The
				// intermediate node is listed on its own before its children, the same order the
				// absences entry uses.
				this.a.k("allocatedChecklists", "allocatedChecklists,allocatedChecklists.allocatedTasks,allocatedChecklists.allocatedTasks.allocatedChecklistTaskFlex,allocatedChecklists.allocatedTasks.attachments,allocatedChecklists.allocatedTasks.documents"); 
				this.a.k("recruitingOppMktApplicationDetails", "recruitingOppMktApplicationDetails,recruitingOppMktApplicationDetails.completedGigs"); 
				this.a.k("areasOfResponsibility", "areasOfResponsibility"); 
				// shifts is the single child, so the value holds two items.
				this.a.k("availabilityPatterns", "availabilityPatterns,availabilityPatterns.shifts"); 
				this.a.k("benefitEnrollmentOpportunities", "benefitEnrollmentOpportunities"); 
				// costs, dependents and providers sit directly under the root; none has a further
				// level in this entry.
				this.a.k("benefitEnrollments", "benefitEnrollments,benefitEnrollments.costs,benefitEnrollments.dependents,benefitEnrollments.providers"); 
				this.a.k("benefitGroups", "benefitGroups"); 
				// Seven items; footnoteReferences is the only grandchild and hangs under
				// featureValues, while footnotes is a sibling directly under the root, so these
				// similar names mark different levels.
				this.a.k("benefitPlansComparison", "benefitPlansComparison,benefitPlansComparison.estimatedCosts,benefitPlansComparison.featureValues,benefitPlansComparison.featureValues.footnoteReferences,benefitPlansComparison.footnotes,benefitPlansComparison.highlights,benefitPlansComparison.images"); 
				this.a.k("recruitingCEBackgroundChecks", "recruitingCEBackgroundChecks"); 
				this.a.k("hcmChannelMessages", "hcmChannelMessages,hcmChannelMessages.messageAttachments"); 
				// Every prefix of the four-segment path ending in responseAttachments is also
				// listed on its own, giving four items that form one chain.
				this.a.k("checkInDocuments", "checkInDocuments,checkInDocuments.questionnaireResponses,checkInDocuments.questionnaireResponses.questionResponses,checkInDocuments.questionnaireResponses.questionResponses.responseAttachments"); 
				// Children with DFF and DDF suffixes are separate path items; documentRecordsDFF
				// and documentRecordsDDF are both listed.
				this.a.k("documentRecords", "documentRecords,documentRecords.attachments,documentRecords.documentRecordsDFF,documentRecords.documentRecordsDDF"); 
				this.a.k("elementEntries", "elementEntries,elementEntries.elementEntryValues"); 
				this.a.k("eligibilityObjectResults", "eligibilityObjectResults"); 
				this.a.k("eligibilityObjects", "eligibilityObjects,eligibilityObjects.eligibilityObjectProfiles"); 
				// Twelve items. Four sit under emps.assignments (assignmentDFF,
				// assignmentExtraInformation, empreps, peopleGroupKeyFlexfield); the rest, such as
				// directReports and photo, are direct children of emps.
				this.a.k("emps", "emps,emps.assignments,emps.assignments.assignmentDFF,emps.assignments.assignmentExtraInformation,emps.assignments.empreps,emps.assignments.peopleGroupKeyFlexfield,emps.directReports,emps.personDFF,emps.personExtraInformation,emps.photo,emps.roles,emps.visas"); 
				this.a.k("flowInstances", "flowInstances,flowInstances.checklists"); 
				this.a.k("flowPatterns", "flowPatterns,flowPatterns.flowParameters"); 
				// benefits, gigSkills, teamMembers and the other children here are all direct
				// children of the root, with no deeper path.
				this.a.k("recruitingOppMktGigDetails", "recruitingOppMktGigDetails,recruitingOppMktGigDetails.gigApplications,recruitingOppMktGigDetails.benefits,recruitingOppMktGigDetails.gigMediaLinks,recruitingOppMktGigDetails.gigSkills,recruitingOppMktGigDetails.teamMembers"); 
				// stepRates.stepRateValues is the only three-segment path; stepRates itself
				// appears before it.
				this.a.k("gradeLadders", "gradeLadders,gradeLadders.gradeLadderDFF,gradeLadders.grades,gradeLadders.stepRates,gradeLadders.stepRates.stepRateValues"); 
				this.a.k("gradeRates", "gradeRates,gradeRates.rateValues"); 
				// Segments keep their own casing, as GradeCustomerFlex next to the lowercase steps
				// shows; the strings are passed exactly as written.
				this.a.k("grades", "grades,grades.GradeCustomerFlex,grades.steps"); 
				// Thirty-three items. Most child collections are followed by their own DFF or DDF
				// child, for example addresses then addresses.addressesDFF; contactRelationships,
				// driverLicenses, legislativeInfo and visasPermits carry both a DFF and a DDF
				// child, passports only a DDF, and names none.
				this.a.k("hcmContacts", "hcmContacts,hcmContacts.addresses,hcmContacts.addresses.addressesDFF,hcmContacts.citizenships,hcmContacts.citizenships.citizenshipsDFF,hcmContacts.contactsDFF,hcmContacts.contactRelationships,hcmContacts.contactRelationships.contactRelationshipsDFF,hcmContacts.contactRelationships.contactRelationshipsDDF,hcmContacts.driverLicenses,hcmContacts.driverLicenses.driverLicensesDFF,hcmContacts.driverLicenses.driverLicensesDDF,hcmContacts.emails,hcmContacts.emails.emailsDFF,hcmContacts.ethnicities,hcmContacts.ethnicities.ethnicitiesDFF,hcmContacts.legislativeInfo,hcmContacts.legislativeInfo.legislativeInfoDFF,hcmContacts.legislativeInfo.legislativeInfoDDF,hcmContacts.names,hcmContacts.nationalIdentifiers,hcmContacts.nationalIdentifiers.nationalIdentifiersDFF,hcmContacts.otherCommunicationAccounts,hcmContacts.otherCommunicationAccounts.otherCommunicationAccountsDFF,hcmContacts.passports,hcmContacts.passports.passportsDDF,hcmContacts.phones,hcmContacts.phones.phonesDFF,hcmContacts.religions,hcmContacts.religions.religionsDFF,hcmContacts.visasPermits,hcmContacts.visasPermits.visasPermitsDFF,hcmContacts.visasPermits.visasPermitsDDF"); 
				// QuestionnaireResponses and Attachments start with capitals here, unlike the
				// lowercase questionnaireResponses in other entries, so the two spellings are
				// distinct strings.
				this.a.k("healthSurveys", "healthSurveys,healthSurveys.QuestionnaireResponses,healthSurveys.QuestionnaireResponses.Attachments"); 
				this.a.k("incidentKiosks", "incidentKiosks,incidentKiosks.IncidentDetailKiosk"); 
				this.a.k("recruitingGridViewFields", "recruitingGridViewFields"); 
				// medias and secondaryWorkLocations are listed apart from secondaryLocations; all
				// three are direct children.
				this.a.k("recruitingOppMktJobDetails", "recruitingOppMktJobDetails,recruitingOppMktJobDetails.contacts,recruitingOppMktJobDetails.secondaryLocations,recruitingOppMktJobDetails.secondaryWorkLocations,recruitingOppMktJobDetails.medias"); 
				this.a.k("jobFamilies", "jobFamilies,jobFamilies.JobFamilyDFF"); 
				// Eight items, all direct children of the root; no path here goes beyond two
				// segments.
				this.a.k("recruitingCEJobRequisitionDetails", "recruitingCEJobRequisitionDetails,recruitingCEJobRequisitionDetails.requisitionFlexFields,recruitingCEJobRequisitionDetails.media,recruitingCEJobRequisitionDetails.otherWorkLocations,recruitingCEJobRequisitionDetails.primaryLocationCoordinates,recruitingCEJobRequisitionDetails.secondaryLocations,recruitingCEJobRequisitionDetails.skills,recruitingCEJobRequisitionDetails.workLocation"); 
				// validGrades appears here and again under positions; each entry carries its own
				// copy rooted at its own key.
				this.a.k("jobs", "jobs,jobs.JobCustomerFlex,jobs.validGrades"); 
				// Child names recur at different depths: properties sits directly under the root,
				// under taskTypes and under tasks, and documents under tasks; each occurrence is a
				// separate full path.
				this.a.k("journeys", "journeys,journeys.contacts,journeys.events,journeys.properties,journeys.taskTypes,journeys.taskTypes.properties,journeys.notes,journeys.allStepTasks,journeys.tasks,journeys.tasks.documents,journeys.tasks.properties,journeys.tasks.notifications"); 
				this.a.k("journeyAllocations", "journeyAllocations,journeyAllocations.workers,journeyAllocations.workerCounts,journeyAllocations.criteria"); 
				// facets.values reaches three segments, with facets listed before it.
				this.a.k("journeyCounts", "journeyCounts,journeyCounts.facets,journeyCounts.facets.values"); 
				this.a.k("journeyTaskLibrary", "journeyTaskLibrary,journeyTaskLibrary.documents,journeyTaskLibrary.properties,journeyTaskLibrary.notifications"); 
				// The longest value. Its deepest paths have five segments, such as
				// learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.replies.likes.
				// The same child names recur under completionDetails,
				// otherSelectedCourseOfferings, primarySelectedCourseOffering and
				// selectedCourseOfferings, each spelled out in full. Several branches stop at four
				// segments here, for example
				// learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.completionDetails,
				// and the Rc entries name the level below such nodes.
				this.a.k("learnerLearningRecords", "learnerLearningRecords,learnerLearningRecords.activeLearnerComments,learnerLearningRecords.activeLearnerComments.likes,learnerLearningRecords.activeLearnerComments.replies,learnerLearningRecords.activeLearnerComments.replies.likes,learnerLearningRecords.approvalDetails,learnerLearningRecords.assignedToPersonDetails,learnerLearningRecords.assignerPersonDetails,learnerLearningRecords.assignmentDFF,learnerLearningRecords.completionDetails,learnerLearningRecords.completionDetails.activityCompletionPredecessorHint,learnerLearningRecords.completionDetails.activityContentAttempts,learnerLearningRecords.completionDetails.activitySectionCompletionPredecessorHint,learnerLearningRecords.completionDetails.classrooms,learnerLearningRecords.completionDetails.classrooms.attachments,learnerLearningRecords.completionDetails.classrooms.classroomDFFs,learnerLearningRecords.completionDetails.instructors,learnerLearningRecords.completionDetails.instructors.instructorDFF,learnerLearningRecords.completionDetails.learningItemTalentProfileSummary,learnerLearningRecords.completionDetails.offeredLanguages,learnerLearningRecords.completionDetails.offeredLocations,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.assignmentDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.completionDetails,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.learningItemDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.offeringDFF,learnerLearningRecords.completionDetails.otherSelectedCourseOfferings.transactionHistory,learnerLearningRecords.completionDetails.primarySelectedCourseOffering,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.assignmentDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.completionDetails,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.learningItemDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.learningItemRatingDetails,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.offeringDFF,learnerLearningRecords.completionDetails.primarySelectedCourseOffering.transactionHistory,learnerLearningRecords.completionDetails.relatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings,learnerLearningRecords.completionDetails.selectedCourseOfferings.activeLearnerComments,learnerLearningRecords.completionDetails.selectedCourseOfferings.approvalDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.assignerPersonDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.assignmentDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.completionDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.enrollmentRelatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.completionDetails.selectedCourseOfferings.learningItemRelatedMaterials,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringDFF,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.attachments,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs,learnerLearningRecords.completionDetails.selectedCourseOfferings.offeringPrimaryInstructor,learnerLearningRecords.completionDetails.selectedCourseOfferings.transactionHistory,learnerLearningRecords.completionDetails.selectedCourseOfferings.userActionHints,learnerLearningRecords.completionDetails.userActionHints,learnerLearningRecords.completionSummary,learnerLearningRecords.courseDFF,learnerLearningRecords.enrollmentRelatedMaterials,learnerLearningRecords.learningItemDFF,learnerLearningRecords.learningItemPublisherPersonDetails,learnerLearningRecords.learningItemRatingDetails,learnerLearningRecords.learningItemRelatedMaterials,learnerLearningRecords.learningOutcomes,learnerLearningRecords.learningPrerequisites,learnerLearningRecords.otherSelectedCourseOfferings,learnerLearningRecords.otherSelectedCourseOfferings.assignmentDFF,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.activityContentAttempts,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.classrooms,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.instructors,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.offeredLanguages,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.offeredLocations,learnerLearningRecords.otherSelectedCourseOfferings.completionDetails.relatedMaterials,learnerLearningRecords.otherSelectedCourseOfferings.learningItemDFF,learnerLearningRecords.otherSelectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.otherSelectedCourseOfferings.offeringDFF,learnerLearningRecords.otherSelectedCourseOfferings.transactionHistory,learnerLearningRecords.pastRenewals,learnerLearningRecords.pastRenewals.relatedLearningRecords,learnerLearningRecords.primarySelectedCourseOffering,learnerLearningRecords.primarySelectedCourseOffering.assignmentDFF,learnerLearningRecords.primarySelectedCourseOffering.completionDetails,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.activityContentAttempts,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.classrooms,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.instructors,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.offeredLanguages,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.offeredLocations,learnerLearningRecords.primarySelectedCourseOffering.completionDetails.relatedMaterials,learnerLearningRecords.primarySelectedCourseOffering.learningItemDFF,learnerLearningRecords.primarySelectedCourseOffering.learningItemRatingDetails,learnerLearningRecords.primarySelectedCourseOffering.offeringDFF,learnerLearningRecords.primarySelectedCourseOffering.transactionHistory,learnerLearningRecords.relatedLearningRecords,learnerLearningRecords.selectedCourseOfferings,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.likes,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.replies,learnerLearningRecords.selectedCourseOfferings.activeLearnerComments.replies.likes,learnerLearningRecords.selectedCourseOfferings.approvalDetails,learnerLearningRecords.selectedCourseOfferings.assignerPersonDetails,learnerLearningRecords.selectedCourseOfferings.assignmentDFF,learnerLearningRecords.selectedCourseOfferings.completionDetails,learnerLearningRecords.selectedCourseOfferings.completionDetails.activityContentAttempts,learnerLearningRecords.selectedCourseOfferings.completionDetails.classrooms,learnerLearningRecords.selectedCourseOfferings.completionDetails.instructors,learnerLearningRecords.selectedCourseOfferings.completionDetails.offeredLanguages,learnerLearningRecords.selectedCourseOfferings.completionDetails.offeredLocations,learnerLearningRecords.selectedCourseOfferings.completionDetails.relatedMaterials,learnerLearningRecords.selectedCourseOfferings.enrollmentRelatedMaterials,learnerLearningRecords.selectedCourseOfferings.learningItemDFF,learnerLearningRecords.selectedCourseOfferings.learningItemRatingDetails,learnerLearningRecords.selectedCourseOfferings.learningItemRelatedMaterials,learnerLearningRecords.selectedCourseOfferings.offeringDFF,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom.attachments,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryInstructor,learnerLearningRecords.selectedCourseOfferings.offeringPrimaryInstructor.instructorDFF,learnerLearningRecords.selectedCourseOfferings.transactionHistory,learnerLearningRecords.selectedCourseOfferings.userActionHints,learnerLearningRecords.specializationDFF,learnerLearningRecords.transactionHistory,learnerLearningRecords.userActionHints"); 
				this.a.k("learningContentItems", "learningContentItems"); 
				// locations keeps only LocationDFF; the longer list belongs to the separate
				// locationsV2 key in the next entry.
				this.a.k("locations", "locations,locations.LocationDFF"); 
				// locationsEFF sits under locationsEFFContainer, one level deeper, while
				// locationLegislativeEFF is a direct child of locationsV2.
				this.a.k("locationsV2", "locationsV2,locationsV2.addresses,locationsV2.attachments,locationsV2.locationsDFF,locationsV2.locationsEFFContainer,locationsV2.locationsEFFContainer.locationsEFF,locationsV2.locationLegislativeEFF"); 
				this.a.k("recruitingMyJobApplications", "recruitingMyJobApplications,recruitingMyJobApplications.SubmissionScheduledInterviews,recruitingMyJobApplications.UnscheduledInterviewRequests"); 
				this.a.k("recruitingOppMktUserAppliedOpportunities", "recruitingOppMktUserAppliedOpportunities"); 
				this.a.k("recruitingOppMktUserCreatedOpportunities", "recruitingOppMktUserCreatedOpportunities"); 
				// categoriesFacet and opportunityList are both direct children; neither has a
				// deeper path here.
				this.a.k("recruitingOppMktOpportunities", "recruitingOppMktOpportunities,recruitingOppMktOpportunities.categoriesFacet,recruitingOppMktOpportunities.opportunityList"); 
				this.a.k("organizations", "organizations,organizations.OrganizationDFF,organizations.extraInformation"); 
				this.a.k("payAdvances", "payAdvances"); 
				// Four segments at most, through
				// payrollAssignments.assignedPayrolls.assignedPayrollDates, each shorter prefix
				// listed first. The Dates children occur at three depths: payrollRelationshipDates
				// under the root, payrollAssignmentDates under payrollAssignments and
				// assignedPayrollDates under assignedPayrolls.
				this.a.k("payrollRelationships", "payrollRelationships,payrollRelationships.payrollAssignments,payrollRelationships.payrollAssignments.assignedPayrolls,payrollRelationships.payrollAssignments.assignedPayrolls.assignedPayrollDates,payrollRelationships.payrollAssignments.payrollAssignmentDates,payrollRelationships.payrollRelationshipDates"); 
				this.a.k("payslips", "payslips,payslips.documents"); 
				// Roles, Participants and Tasks use leading capitals; the chain
				// Roles.Participants.Tasks is listed level by level.
				this.a.k("performanceEvaluations", "performanceEvaluations,performanceEvaluations.Roles,performanceEvaluations.Roles.Participants,performanceEvaluations.Roles.Participants.Tasks"); 
				this.a.k("performanceGoals", "performanceGoals"); 
				this.a.k("personNotes", "personNotes"); 
				// This key and personNotesVisibilityOptionsLOV further down differ only by the LOV
				// suffix, which makes them distinct strings with separate entries.
				this.a.k("personNotesVisibilityOptions", "personNotesVisibilityOptions"); 
				this.a.k("personalPaymentMethods", "personalPaymentMethods"); 
				this.a.k("planBalances", "planBalances,planBalances.planBalanceDetails,planBalances.planBalanceSummary"); 
				// Five items, all direct children of positions.
				this.a.k("positions", "positions,positions.PositionCustomerFlex,positions.extraInformation,positions.legislativeExtraInformation,positions.validGrades"); 
				// Thirteen items; seven of them hang under publicWorkers.assignments, from
				// allReports to representatives, while messages, otherCommunicationAccounts,
				// phones and photos are direct children.
				this.a.k("publicWorkers", "publicWorkers,publicWorkers.assignments,publicWorkers.assignments.allReports,publicWorkers.assignments.allReportsDepartments,publicWorkers.assignments.allReportsLocations,publicWorkers.assignments.directReports,publicWorkers.assignments.employmentHistory,publicWorkers.assignments.managers,publicWorkers.assignments.representatives,publicWorkers.messages,publicWorkers.otherCommunicationAccounts,publicWorkers.phones,publicWorkers.photos"); 
				// Same chain shape as checkInDocuments, but the leaf is
				// questionResponseAttachments instead of responseAttachments; each leaf name is
				// kept as written.
				this.a.k("questionnaireParticipants", "questionnaireParticipants,questionnaireParticipants.questionnaireResponses,questionnaireParticipants.questionnaireResponses.questionResponses,questionnaireParticipants.questionnaireResponses.questionResponses.questionResponseAttachments"); 
				this.a.k("questionnaireTemplates", "questionnaireTemplates,questionnaireTemplates.attachments,questionnaireTemplates.sections,questionnaireTemplates.sections.questions,questionnaireTemplates.sections.questions.answers"); 
				// questionnaireTemplates and questionnaires share sections.questions.answers, and
				// questionnaires adds sections.questions.questionAttachments. Neither lists a
				// child under answers; the questionnaires entry in Rc names answerAttachments
				// beneath that node.
				this.a.k("questionnaires", "questionnaires,questionnaires.attachments,questionnaires.sections,questionnaires.sections.questions,questionnaires.sections.questions.answers,questionnaires.sections.questions.questionAttachments"); 
				// answers.attachments and attachments are both present, one under answers and one
				// directly under the root, among eight items.
				this.a.k("questions", "questions,questions.answers,questions.answers.attachments,questions.attachments,questions.jobFamilyContexts,questions.jobFunctionContexts,questions.locationContexts,questions.organizationContexts"); 

				// addressDetails and addressFormat appear here and again under
				// recruitingTaxCreditsCandidateDetails, each entry holding its own rooted copy.
				this.a.k("recruitingPartnerCandidateDetails", "recruitingPartnerCandidateDetails,recruitingPartnerCandidateDetails.addressDetails,recruitingPartnerCandidateDetails.addressFormat,recruitingPartnerCandidateDetails.certifications,recruitingPartnerCandidateDetails.educations,recruitingPartnerCandidateDetails.nationalIdentifiers,recruitingPartnerCandidateDetails.previousEmployments"); 
				this.a.k("recruitingBGCheckAccountPackages", "recruitingBGCheckAccountPackages,recruitingBGCheckAccountPackages.packages"); 
				// CampaignAssetChannels begins with a capital while its sibling
				// campaignAssetSegments does not; both sit under campaignAssets.
				this.a.k("recruitingCampaignDetails", "recruitingCampaignDetails,recruitingCampaignDetails.campaignAssets,recruitingCampaignDetails.campaignAssets.CampaignAssetChannels,recruitingCampaignDetails.campaignAssets.campaignAssetSegments,recruitingCampaignDetails.campaignGoalResponses"); 
				this.a.k("recruitingMessageDesigns", "recruitingMessageDesigns,recruitingMessageDesigns.messageDesignMetadata,recruitingMessageDesigns.messageDesignTypes"); 
				this.a.k("bcCandidateDetails", "bcCandidateDetails"); 
				this.a.k("recruitingCandidateDuplicates", "recruitingCandidateDuplicates"); 
				this.a.k("recruitingCECandidateExtraInformationMetadata", "recruitingCECandidateExtraInformationMetadata,recruitingCECandidateExtraInformationMetadata.attributeList"); 
				this.a.k("recruitingCandidateExtraInformation", "recruitingCandidateExtraInformation,recruitingCandidateExtraInformation.jPersonExtraInformation"); 
				this.a.k("recruitingCEJobApplicationDrafts", "recruitingCEJobApplicationDrafts,recruitingCEJobApplicationDrafts.attachments"); 
				this.a.k("recruitingCandidatePIIData", "recruitingCandidatePIIData"); 
				this.a.k("recruitingCERegulatoryResponses", "recruitingCERegulatoryResponses"); 
				// Ten items, all direct children; the separate recruitingCECandidates key lists a
				// different set under its own root.
				this.a.k("recruitingCandidates", "recruitingCandidates,recruitingCandidates.attachments,recruitingCandidates.candidateAddress,recruitingCandidates.candidatePhones,recruitingCandidates.education,recruitingCandidates.experience,recruitingCandidates.languages,recruitingCandidates.licensesAndCertificates,recruitingCandidates.skills,recruitingCandidates.workPreferences"); 
				this.a.k("recruitingCEContactInformationMetadata", "recruitingCEContactInformationMetadata"); 
				this.a.k("recruitingCEAddressFormats", "recruitingCEAddressFormats,recruitingCEAddressFormats.addressFormatDetails,recruitingCEAddressFormats.geoHierarchies,recruitingCEAddressFormats.stateProvinces"); 
				// This entry and recruitingCESecondaryApplyFlows list the same child paths, down
				// to sections.pages.blocks, under different roots, five items each.
				this.a.k("recruitingCEApplyFlows", "recruitingCEApplyFlows,recruitingCEApplyFlows.requisitionFlexFields,recruitingCEApplyFlows.sections,recruitingCEApplyFlows.sections.pages,recruitingCEApplyFlows.sections.pages.blocks"); 
				this.a.k("recruitingCESearchAutoSuggestions", "recruitingCESearchAutoSuggestions"); 
				this.a.k("recruitingCECandidateCertificationItems", "recruitingCECandidateCertificationItems"); 
				// CandidatePIIData is capitalised here as a child, while
				// recruitingCandidatePIIData is a separate key with no children.
				this.a.k("recruitingCECandidates", "recruitingCECandidates,recruitingCECandidates.attachments,recruitingCECandidates.candidateExtraInformation,recruitingCECandidates.CandidatePIIData"); 
				this.a.k("recruitingCECandidateEducationItems", "recruitingCECandidateEducationItems"); 
				this.a.k("recruitingCEExtraInformationDictionary", "recruitingCEExtraInformationDictionary,recruitingCEExtraInformationDictionary.listOfValues"); 
				this.a.k("recruitingCEInterviewActions", "recruitingCEInterviewActions"); 
				this.a.k("recruitingCECandidatePreferences", "recruitingCECandidatePreferences"); 
				this.a.k("recruitingCECandidatePreviousExpItems", "recruitingCECandidatePreviousExpItems"); 
				this.a.k("recruitingCECandidateProfileBlocksMetadata", "recruitingCECandidateProfileBlocksMetadata"); 
				this.a.k("recruitingCEQuestionsResponses", "recruitingCEQuestionsResponses"); 
				// Eight items, all direct children of the root.
				this.a.k("recruitingCECandidateProfileImports", "recruitingCECandidateProfileImports,recruitingCECandidateProfileImports.attachments,recruitingCECandidateProfileImports.educations,recruitingCECandidateProfileImports.languages,recruitingCECandidateProfileImports.licensesAndCertifications,recruitingCECandidateProfileImports.skills,recruitingCECandidateProfileImports.workExperiences,recruitingCECandidateProfileImports.workPreferences"); 
				// Three children hang under siteTCPreferences, which is itself listed first; the
				// deepest path has three segments below the key.
				this.a.k("recruitingCECandidateSitePreferences", "recruitingCECandidateSitePreferences,recruitingCECandidateSitePreferences.siteTCPreferences,recruitingCECandidateSitePreferences.siteTCPreferences.preferredJobFamilies,recruitingCECandidateSitePreferences.siteTCPreferences.preferredJobFunctions,recruitingCECandidateSitePreferences.siteTCPreferences.preferredLocations"); 
				this.a.k("recruitingCECandidateWorkPreferences", "recruitingCECandidateWorkPreferences"); 
				this.a.k("recruitingCEDictionaries", "recruitingCEDictionaries"); 
				this.a.k("recruitingCEInterviewScheduleDetails", "recruitingCEInterviewScheduleDetails,recruitingCEInterviewScheduleDetails.Interviews"); 
				// ScheduleInterviewParticipants, like Interviews in the preceding entry, is a
				// capitalised single child.
				this.a.k("recruitingCEInterviewDetails", "recruitingCEInterviewDetails,recruitingCEInterviewDetails.ScheduleInterviewParticipants"); 
				this.a.k("recruitingCEReferralHits", "recruitingCEReferralHits"); 
				this.a.k("recruitingCEReferrals", "recruitingCEReferrals,recruitingCEReferrals.attachments"); 
				// The children here are those of recruitingCEJobRequisitionDetails without
				// primaryLocationCoordinates and skills;
				// recruitingCERequisitionTemplateDetailsPreviews carries the same five.
				this.a.k("recruitingCEJobRequisitionDetailsPreviews", "recruitingCEJobRequisitionDetailsPreviews,recruitingCEJobRequisitionDetailsPreviews.requisitionFlexFields,recruitingCEJobRequisitionDetailsPreviews.media,recruitingCEJobRequisitionDetailsPreviews.otherWorkLocations,recruitingCEJobRequisitionDetailsPreviews.secondaryLocations,recruitingCEJobRequisitionDetailsPreviews.workLocation"); 
				// Sixteen items. Several Facet children sit directly under the root;
				// requisitionList has four children, while flexFieldsFacet and
				// requisitionLocationsCoordinates have one each.
				this.a.k("recruitingCEJobRequisitions", "recruitingCEJobRequisitions,recruitingCEJobRequisitions.categoriesFacet,recruitingCEJobRequisitions.flexFieldsFacet,recruitingCEJobRequisitions.flexFieldsFacet.values,recruitingCEJobRequisitions.locationsFacet,recruitingCEJobRequisitions.organizationsFacet,recruitingCEJobRequisitions.postingDatesFacet,recruitingCEJobRequisitions.requisitionList,recruitingCEJobRequisitions.requisitionList.otherWorkLocations,recruitingCEJobRequisitions.requisitionList.primaryLocationCoordinates,recruitingCEJobRequisitions.requisitionList.secondaryLocations,recruitingCEJobRequisitions.requisitionList.workLocation,recruitingCEJobRequisitions.requisitionLocationsCoordinates,recruitingCEJobRequisitions.requisitionLocationsCoordinates.locationCoordinates,recruitingCEJobRequisitions.titlesFacet,recruitingCEJobRequisitions.workLocationsFacet"); 
				this.a.k("recruitingCECandidateLanguageItems", "recruitingCECandidateLanguageItems"); 
				this.a.k("recruitingCENameStyles", "recruitingCENameStyles"); 
				// Five direct children; assignment here is a child of this root and is unrelated
				// to the assignments paths under emps or workers.
				this.a.k("recruitingCEOfferDetails", "recruitingCEOfferDetails,recruitingCEOfferDetails.attachments,recruitingCEOfferDetails.offerDeclineReasons,recruitingCEOfferDetails.assignment,recruitingCEOfferDetails.offerLetter,recruitingCEOfferDetails.mediaLinks"); 
				this.a.k("recruitingCEOfferResponses", "recruitingCEOfferResponses"); 
				this.a.k("recruitingCEProfileImportAttachments", "recruitingCEProfileImportAttachments"); 
				this.a.k("recruitingCEProfileImportConfigs", "recruitingCEProfileImportConfigs"); 
				this.a.k("recruitingCEProspects", "recruitingCEProspects"); 
				this.a.k("recruitingCEQuestions", "recruitingCEQuestions,recruitingCEQuestions.answers"); 
				this.a.k("recruitingCESecuredRegulatoryConfigs", "recruitingCESecuredRegulatoryConfigs"); 
				// translations occurs seven times, each under a different parent, the root
				// included. The deepest paths have three segments below the key, such as
				// footerLinks.sublinks.translations and
				// customFonts.customFontsSettings.customFontsFiles. pages is listed with no
				// children; the recruitingcesites entry in Rc names children below
				// pages.sections.components.
				this.a.k("recruitingCESites", "recruitingCESites,recruitingCESites.cookieConsent,recruitingCESites.cookieConsent.translations,recruitingCESites.filters,recruitingCESites.footerLinks,recruitingCESites.footerLinks.translations,recruitingCESites.footerLinks.sublinks,recruitingCESites.footerLinks.sublinks.translations,recruitingCESites.headerLinks,recruitingCESites.headerLinks.translations,recruitingCESites.headerLinks.sublinks,recruitingCESites.headerLinks.sublinks.translations,recruitingCESites.languages,recruitingCESites.pages,recruitingCESites.settings,recruitingCESites.customFonts,recruitingCESites.customFonts.customFontsSettings,recruitingCESites.customFonts.customFontsSettings.customFontsFiles,recruitingCESites.siteFavicon,recruitingCESites.translations,recruitingCESites.talentCommunitySignUp,recruitingCESites.talentCommunitySignUp.translations"); 
				this.a.k("recruitingCECandidateSkillItems", "recruitingCECandidateSkillItems"); 
				this.a.k("recruitingCESourceTrackings", "recruitingCESourceTrackings"); 
				this.a.k("recruitingCETaxCredits", "recruitingCETaxCredits"); 
				// Repeats the footerLinks and headerLinks translations pattern of the sites entry,
				// without sublinks.
				this.a.k("recruitingCEThemes", "recruitingCEThemes,recruitingCEThemes.brands,recruitingCEThemes.footerLinks,recruitingCEThemes.footerLinks.translations,recruitingCEThemes.headerLinks,recruitingCEThemes.headerLinks.translations,recruitingCEThemes.styles,recruitingCEThemes.translations"); 
				this.a.k("recruitingCEUserTrackings", "recruitingCEUserTrackings"); 
				this.a.k("recruitingCEVerificationTokens", "recruitingCEVerificationTokens"); 
				this.a.k("recruitingDocumentFormatConverters", "recruitingDocumentFormatConverters"); 
				this.a.k("recruitingHierarchyLocations", "recruitingHierarchyLocations"); 
				this.a.k("recruitingICEJobApplications", "recruitingICEJobApplications"); 
				// Fifteen items, all direct children; capitalised segments such as
				// BackgroundCheckLinks, ScheduleInterviews and UnscheduledInterviewRequests sit
				// among lowercase ones.
				this.a.k("recruitingJobApplications", "recruitingJobApplications,recruitingJobApplications.assessmentLinks,recruitingJobApplications.attachments,recruitingJobApplications.BackgroundCheckLinks,recruitingJobApplications.questionnaireResponses,recruitingJobApplications.education,recruitingJobApplications.experience,recruitingJobApplications.languages,recruitingJobApplications.licensesAndCertificates,recruitingJobApplications.preferredLocations,recruitingJobApplications.regulatoryResponses,recruitingJobApplications.ScheduleInterviews,recruitingJobApplications.secondarySubmissions,recruitingJobApplications.UnscheduledInterviewRequests,recruitingJobApplications.workPreferences"); 
				this.a.k("recruitingJobFamilies", "recruitingJobFamilies"); 
				this.a.k("recruitingJobOffers", "recruitingJobOffers,recruitingJobOffers.attachments,recruitingJobOffers.collaborators,recruitingJobOffers.offerDFF"); 
				// requisitionLanguages.secondaryLocations has two segments below the key; skills
				// hangs directly under the root.
				this.a.k("jobDistributionDetails", "jobDistributionDetails,jobDistributionDetails.requisitionLanguages,jobDistributionDetails.requisitionLanguages.secondaryLocations,jobDistributionDetails.skills"); 
				this.a.k("jobPostingDetails", "jobPostingDetails,jobPostingDetails.jobBoards"); 
				this.a.k("recruitingCERequisitionTemplateDetailsPreviews", "recruitingCERequisitionTemplateDetailsPreviews,recruitingCERequisitionTemplateDetailsPreviews.requisitionFlexFields,recruitingCERequisitionTemplateDetailsPreviews.media,recruitingCERequisitionTemplateDetailsPreviews.otherWorkLocations,recruitingCERequisitionTemplateDetailsPreviews.secondaryLocations,recruitingCERequisitionTemplateDetailsPreviews.workLocation"); 
				// mediaLinks.mediaLanguages is the only path two segments below the key among the
				// eleven items.
				this.a.k("recruitingJobRequisitions", "recruitingJobRequisitions,recruitingJobRequisitions.attachments,recruitingJobRequisitions.collaborators,recruitingJobRequisitions.languages,recruitingJobRequisitions.mediaLinks,recruitingJobRequisitions.mediaLinks.mediaLanguages,recruitingJobRequisitions.otherLocations,recruitingJobRequisitions.otherWorkLocations,recruitingJobRequisitions.publishedJobs,recruitingJobRequisitions.requisitionDFF,recruitingJobRequisitions.skills"); 
				this.a.k("recruitingSolroLinEventNotifications", "recruitingSolroLinEventNotifications"); 
				this.a.k("recruitingMessageDesignerMailServices", "recruitingMessageDesignerMailServices"); 
				this.a.k("recruitingCECandidatePIIMetadata", "recruitingCECandidatePIIMetadata"); 
				this.a.k("recruitingMyJobReferrals", "recruitingMyJobReferrals"); 
				this.a.k("recruitingCESecondaryApplyFlows", "recruitingCESecondaryApplyFlows,recruitingCESecondaryApplyFlows.requisitionFlexFields,recruitingCESecondaryApplyFlows.sections,recruitingCESecondaryApplyFlows.sections.pages,recruitingCESecondaryApplyFlows.sections.pages.blocks"); 
				// NationalIdentifiers and OtherRequisitionLocations are capitalised, unlike
				// nationalIdentifiers under hcmContacts and workers.
				this.a.k("recruitingTaxCreditsCandidateDetails", "recruitingTaxCreditsCandidateDetails,recruitingTaxCreditsCandidateDetails.addressDetails,recruitingTaxCreditsCandidateDetails.addressFormat,recruitingTaxCreditsCandidateDetails.NationalIdentifiers,recruitingTaxCreditsCandidateDetails.OtherRequisitionLocations"); 
				this.a.k("salaries", "salaries,salaries.salaryComponents,salaries.salaryPayRateComponents,salaries.salarySimpleComponents"); 
				// A chain three segments below the key ending in scheduleShiftAttributes, with
				// every level listed.
				this.a.k("scheduleRequests", "scheduleRequests,scheduleRequests.scheduleEvents,scheduleRequests.scheduleEvents.scheduleShiftEvents,scheduleRequests.scheduleEvents.scheduleShiftEvents.scheduleShiftAttributes"); 
				this.a.k("recruitingOppMktSeekerPreferences", "recruitingOppMktSeekerPreferences"); 
				this.a.k("selfDetails", "selfDetails"); 
				this.a.k("statusChangeRequests", "statusChangeRequests,statusChangeRequests.statusChanges"); 
				// Sections share one shape: a ...Sections node, its ...Items child and a DFF under
				// the items. Certification, education and honor items also carry attachments, and
				// publicSkills has endorsements.
				this.a.k("talentPersonProfiles", "talentPersonProfiles,talentPersonProfiles.accomplishmentSections,talentPersonProfiles.accomplishmentSections.accomplishmentItems,talentPersonProfiles.accomplishmentSections.accomplishmentItems.accomplishmentItemsDFF,talentPersonProfiles.areasOfExpertise,talentPersonProfiles.areasOfInterest,talentPersonProfiles.attachments,talentPersonProfiles.careerPreferenceSections,talentPersonProfiles.careerPreferenceSections.careerPreferenceItems,talentPersonProfiles.careerPreferenceSections.careerPreferenceItems.careerPreferenceItemsDFF,talentPersonProfiles.careersOfInterest,talentPersonProfiles.certificationSections,talentPersonProfiles.certificationSections.certificationItems,talentPersonProfiles.certificationSections.certificationItems.certificationItemAttachments,talentPersonProfiles.certificationSections.certificationItems.certificationItemsDFF,talentPersonProfiles.competencySections,talentPersonProfiles.competencySections.competencyItems,talentPersonProfiles.competencySections.competencyItems.competencyItemsDFF,talentPersonProfiles.educationSections,talentPersonProfiles.educationSections.educationItems,talentPersonProfiles.educationSections.educationItems.educationItemAttachments,talentPersonProfiles.educationSections.educationItems.educationItemsDFF,talentPersonProfiles.favoriteLinks,talentPersonProfiles.honorSections,talentPersonProfiles.honorSections.honorItems,talentPersonProfiles.honorSections.honorItems.honorItemAttachments,talentPersonProfiles.honorSections.honorItems.honorItemsDFF,talentPersonProfiles.languageSections,talentPersonProfiles.languageSections.languageItems,talentPersonProfiles.languageSections.languageItems.languageItemsDFF,talentPersonProfiles.membershipSections,talentPersonProfiles.membershipSections.membershipItems,talentPersonProfiles.membershipSections.membershipItems.membershipItemsDFF,talentPersonProfiles.publicSkills,talentPersonProfiles.publicSkills.endorsements,talentPersonProfiles.skillSections,talentPersonProfiles.skillSections.skillItems,talentPersonProfiles.skillSections.skillItems.skillItemsDFF,talentPersonProfiles.specialProjectSections,talentPersonProfiles.specialProjectSections.specialProjectItems,talentPersonProfiles.specialProjectSections.specialProjectItems.specialProjectItemsDFF,talentPersonProfiles.tags,talentPersonProfiles.workHistorySections,talentPersonProfiles.workHistorySections.workHistoryItems,talentPersonProfiles.workHistorySections.workHistoryItems.workHistoryItemsDFF,talentPersonProfiles.workPreferenceSections,talentPersonProfiles.workPreferenceSections.workPreferenceItems,talentPersonProfiles.workPreferenceSections.workPreferenceItems.workPreferenceItemsDFF"); 
				// careerPotential, performanceRatings, riskOfLosses and talentScores each carry a
				// DFF child; userDefinedRatingSections carries userDefinedRatings instead, and
				// impactOfLosses and nBoxCellAssignments have none.
				this.a.k("talentRatings", "talentRatings,talentRatings.careerPotential,talentRatings.careerPotential.careerPotentialsDFF,talentRatings.impactOfLosses,talentRatings.nBoxCellAssignments,talentRatings.performanceRatings,talentRatings.performanceRatings.performanceRatingsDFF,talentRatings.riskOfLosses,talentRatings.riskOfLosses.riskOfLossesDFF,talentRatings.talentScores,talentRatings.talentScores.talentScoresDFF,talentRatings.userDefinedRatingSections,talentRatings.userDefinedRatingSections.userDefinedRatings"); 
				this.a.k("targetDateMigrations", "targetDateMigrations"); 
				this.a.k("tasks", "tasks,tasks.changedAttributes"); 
				this.a.k("timeAttributeValues", "timeAttributeValues"); 
				// dataSourceCriteriaBinds under dataSourceUsages gives the deepest path, two
				// segments below the key.
				this.a.k("timeAttributes", "timeAttributes,timeAttributes.dataSourceUsages,timeAttributes.dataSourceUsages.dataSourceCriteriaBinds"); 
				this.a.k("timeEventRequests", "timeEventRequests,timeEventRequests.timeEvents,timeEventRequests.timeEvents.timeEventAttributes"); 
				// webClockLayouts.buttons has two children, timeAttributes and timeCardFields,
				// three segments below the key.
				this.a.k("timeLayoutSets", "timeLayoutSets,timeLayoutSets.webClockLayouts,timeLayoutSets.webClockLayouts.buttons,timeLayoutSets.webClockLayouts.buttons.timeAttributes,timeLayoutSets.webClockLayouts.buttons.timeCardFields"); 
				// timeRecordEvent is singular here and has two children.
				this.a.k("timeRecordEventRequests", "timeRecordEventRequests,timeRecordEventRequests.timeRecordEvent,timeRecordEventRequests.timeRecordEvent.timeRecordEventAttribute,timeRecordEventRequests.timeRecordEvent.timeRecordEventMessage"); 
				// timeRecordGroups nests inside itself:
				// timeRecordGroups.timeRecordGroups.timeRecordGroups names a third level with no
				// children listed. At the first level, timeRecords.timeMessages carries
				// timeMessageTokens; at the second level it does not, and the Rc timerecordgroups
				// entry names that child.
				this.a.k("timeRecordGroups", "timeRecordGroups,timeRecordGroups.timeAttributes,timeRecordGroups.timeMessages,timeRecordGroups.timeMessages.timeMessageTokens,timeRecordGroups.timeRecordGroups,timeRecordGroups.timeRecordGroups.timeAttributes,timeRecordGroups.timeRecordGroups.timeMessages,timeRecordGroups.timeRecordGroups.timeMessages.timeMessageTokens,timeRecordGroups.timeRecordGroups.timeRecordGroups,timeRecordGroups.timeRecordGroups.timeRecords,timeRecordGroups.timeRecordGroups.timeRecords.timeAttributes,timeRecordGroups.timeRecordGroups.timeRecords.timeMessages,timeRecordGroups.timeRecordGroups.timeRecords.timeStatuses,timeRecordGroups.timeRecords,timeRecordGroups.timeRecords.timeAttributes,timeRecordGroups.timeRecords.timeMessages,timeRecordGroups.timeRecords.timeMessages.timeMessageTokens,timeRecordGroups.timeRecords.timeStatuses,timeRecordGroups.timeStatuses"); 
				// As its own key, timeRecords lists the same children as the timeRecords node
				// inside timeRecordGroups, rooted at timeRecords instead.
				this.a.k("timeRecords", "timeRecords,timeRecords.timeAttributes,timeRecords.timeMessages,timeRecords.timeMessages.timeMessageTokens,timeRecords.timeStatuses"); 
				this.a.k("trackingServices", "trackingServices,trackingServices.authArtifacts"); 
				this.a.k("userAccounts", "userAccounts,userAccounts.userAccountRoles"); 
				this.a.k("webClockEvents", "webClockEvents,webClockEvents.timeCardFields"); 
				this.a.k("workerJourneyTasks", "workerJourneyTasks,workerJourneyTasks.tasksDFF,workerJourneyTasks.attachments,workerJourneyTasks.questionnaireResponses,workerJourneyTasks.questionnaireResponses.questionResponses,workerJourneyTasks.questionnaireResponses.questionResponses.questionResponseAttachments"); 
				// tasks.questionnaireResponses.questionResponses is the deepest path here, with no
				// child beneath it; the Rc workerjourneys entry names questionResponseAttachments
				// there. workerJourneyTasks, the preceding entry, lists that leaf under its own
				// chain.
				this.a.k("workerJourneys", "workerJourneys,workerJourneys.allStepTasks,workerJourneys.contacts,workerJourneys.events,workerJourneys.properties,workerJourneys.taskTypes,workerJourneys.taskTypes.properties,workerJourneys.notes,workerJourneys.taskCounts,workerJourneys.tasks,workerJourneys.tasks.attachments,workerJourneys.tasks.documents,workerJourneys.tasks.properties,workerJourneys.tasks.notifications,workerJourneys.tasks.questionnaireResponses,workerJourneys.tasks.questionnaireResponses.questionResponses,workerJourneys.tasks.tasksDFF"); 
				// Fifty-three items. Many child names and their DFF or DDF pairings match
				// hcmContacts, while disabilities, externalIdentifiers, messages, photos and
				// workRelationships appear only here. workRelationships is the only branch
				// reaching three segments below the key: its assignments child has eight children
				// and contracts has two.
				this.a.k("workers", "workers,workers.addresses,workers.addresses.addressesDFF,workers.citizenships,workers.citizenships.citizenshipsDFF,workers.disabilities,workers.disabilities.attachments,workers.disabilities.disabilitiesDDF,workers.driverLicenses,workers.driverLicenses.driverLicensesDFF,workers.driverLicenses.driverLicensesDDF,workers.emails,workers.emails.emailsDFF,workers.ethnicities,workers.ethnicities.ethnicitiesDFF,workers.externalIdentifiers,workers.legislativeInfo,workers.legislativeInfo.legislativeInfoDFF,workers.legislativeInfo.legislativeInfoDDF,workers.messages,workers.names,workers.nationalIdentifiers,workers.nationalIdentifiers.nationalIdentifiersDFF,workers.otherCommunicationAccounts,workers.otherCommunicationAccounts.otherCommunicationAccountsDFF,workers.passports,workers.passports.passportsDDF,workers.phones,workers.phones.phonesDFF,workers.photos,workers.photos.photosDFF,workers.religions,workers.religions.religionsDFF,workers.visasPermits,workers.visasPermits.visasPermitsDFF,workers.visasPermits.visasPermitsDDF,workers.workRelationships,workers.workRelationships.assignments,workers.workRelationships.assignments.allReports,workers.workRelationships.assignments.assignmentsDFF,workers.workRelationships.assignments.assignmentsDDF,workers.workRelationships.assignments.assignmentsEFF,workers.workRelationships.assignments.gradeSteps,workers.workRelationships.assignments.managers,workers.workRelationships.assignments.representatives,workers.workRelationships.assignments.workMeasures,workers.workRelationships.contracts,workers.workRelationships.contracts.contractsDFF,workers.workRelationships.contracts.contractsDDF,workers.workRelationships.workRelationshipsDFF,workers.workRelationships.workRelationshipsDDF,workers.workersDFF,workers.workersEFF"); 
				// From this entry on, keys end in LOV or Lov and most values are the key alone.
				// Both suffix spellings occur and are passed exactly as written.
				this.a.k("absenceBusinessTitlesLOV", "absenceBusinessTitlesLOV"); 
				this.a.k("absencePlansLOV", "absencePlansLOV"); 
				this.a.k("absenceTypeReasonsLOV", "absenceTypeReasonsLOV"); 
				this.a.k("absenceTypesLOV", "absenceTypesLOV"); 
				this.a.k("actionReasonsLOV", "actionReasonsLOV"); 
				this.a.k("actionsLOV", "actionsLOV"); 
				this.a.k("assignmentStatusTypesLov", "assignmentStatusTypesLov"); 
				this.a.k("bargainingUnitsLov", "bargainingUnitsLov"); 
				this.a.k("benefitGroupsLOV", "benefitGroupsLOV"); 
				this.a.k("benefitOptionsLOV", "benefitOptionsLOV"); 
				this.a.k("benefitPlanTypesLOV", "benefitPlanTypesLOV"); 
				this.a.k("benefitPlansLOV", "benefitPlansLOV"); 
				this.a.k("benefitProgramsLOV", "benefitProgramsLOV"); 
				this.a.k("benefitPlansComparisonLOV", "benefitPlansComparisonLOV"); 
				this.a.k("hcmBusinessUnitsLOV", "hcmBusinessUnitsLOV"); 
				this.a.k("checkInTemplatesLOV", "checkInTemplatesLOV"); 
				this.a.k("collectiveAgreementsLov", "collectiveAgreementsLov"); 
				this.a.k("competitionParticipantsLOV", "competitionParticipantsLOV"); 
				this.a.k("contentItemsLov", "contentItemsLov"); 
				this.a.k("hcmContractsLOV", "hcmContractsLOV"); 
				this.a.k("hcmCostCentersLOV", "hcmCostCentersLOV"); 
				this.a.k("hcmCountriesLov", "hcmCountriesLov"); 
				this.a.k("departmentTreeNodesLOV", "departmentTreeNodesLOV"); 
				this.a.k("departmentsLov", "departmentsLov"); 
				// The V2 suffix makes departmentsLovV2 a separate key from departmentsLov, as it
				// does for jobsLovV2, locationsLovV2 and positionsLovV2.
				this.a.k("departmentsLovV2", "departmentsLovV2"); 
				this.a.k("disabilityOrganizationsLOV", "disabilityOrganizationsLOV"); 
				this.a.k("hrDocumentTypesLOV", "hrDocumentTypesLOV"); 
				this.a.k("eligibilityProfilesLOV", "eligibilityProfilesLOV"); 
				this.a.k("eligibleContactsLOV", "eligibleContactsLOV"); 
				this.a.k("eligibleOptionsLOV", "eligibleOptionsLOV"); 
				this.a.k("eligiblePlansLOV", "eligiblePlansLOV"); 
				this.a.k("eventConditionsLOV", "eventConditionsLOV"); 
				this.a.k("flowInstancesLOV", "flowInstancesLOV"); 
				this.a.k("flowParameterValuesLOV", "flowParameterValuesLOV"); 
				this.a.k("flowPatternsLOV", "flowPatternsLOV"); 
				this.a.k("geographicHierarchiesLOV", "geographicHierarchiesLOV"); 
				this.a.k("goalPlanSetsLOV", "goalPlanSetsLOV"); 
				this.a.k("goalPlansLOV", "goalPlansLOV"); 
				this.a.k("gradeLaddersLov", "gradeLaddersLov"); 
				this.a.k("gradeStepsLOV", "gradeStepsLOV"); 
				this.a.k("gradesLov", "gradesLov"); 
				this.a.k("hcmGroupsLOV", "hcmGroupsLOV"); 
				this.a.k("hcmTreesLOV", "hcmTreesLOV"); 
				this.a.k("recruitingGridViewCategoriesLOV", "recruitingGridViewCategoriesLOV"); 
				this.a.k("jobFamiliesLov", "jobFamiliesLov"); 
				this.a.k("jobsLov", "jobsLov"); 
				this.a.k("jobsLovV2", "jobsLovV2"); 
				this.a.k("recruitingLabelsLOV", "recruitingLabelsLOV"); 
				this.a.k("legalEmployersLov", "legalEmployersLov"); 
				this.a.k("legislativeDataGroupsLOV", "legislativeDataGroupsLOV"); 
				this.a.k("libraryGoalsLOV", "libraryGoalsLOV"); 
				this.a.k("lifeEventsLOV", "lifeEventsLOV"); 
				this.a.k("locationsLov", "locationsLov"); 
				this.a.k("locationsLovV2", "locationsLovV2"); 
				this.a.k("majorsLOV", "majorsLOV"); 
				this.a.k("organizationPaymentMethodsLOV", "organizationPaymentMethodsLOV"); 
				this.a.k("organizationTreeNodesLOV", "organizationTreeNodesLOV"); 
				this.a.k("payrollBalanceDefinitionsLOV", "payrollBalanceDefinitionsLOV"); 
				this.a.k("payrollDefinitionsLOV", "payrollDefinitionsLOV"); 
				this.a.k("payrollElementDefinitionsLOV", "payrollElementDefinitionsLOV"); 
				this.a.k("payrollInputValuesLOV", "payrollInputValuesLOV"); 
				this.a.k("payrollStatutoryUnitsLOV", "payrollStatutoryUnitsLOV"); 
				this.a.k("payrollTimeDefinitionsLOV", "payrollTimeDefinitionsLOV"); 
				this.a.k("payrollTimePeriodsLOV", "payrollTimePeriodsLOV"); 
				this.a.k("performanceTemplateDocumentNamesLOV", "performanceTemplateDocumentNamesLOV"); 
				this.a.k("performanceTemplateTaskNamesLOV", "performanceTemplateTaskNamesLOV"); 
				this.a.k("personNotesVisibilityOptionsLOV", "personNotesVisibilityOptionsLOV"); 
				this.a.k("personTypesLOV", "personTypesLOV"); 
				this.a.k("positionTreeNodesLOV", "positionTreeNodesLOV"); 
				this.a.k("positionsLov", "positionsLov"); 
				this.a.k("positionsLovV2", "positionsLovV2"); 
				this.a.k("profileTypeSectionsLOV", "profileTypeSectionsLOV"); 
				this.a.k("profilesLov", "profilesLov"); 
				this.a.k("questionAnswersLOV", "questionAnswersLOV"); 
				this.a.k("questionnaireFoldersLOV", "questionnaireFoldersLOV"); 
				this.a.k("questionnaireQuestionsLOV", "questionnaireQuestionsLOV"); 
				this.a.k("questionnaireResponseTypesLOV", "questionnaireResponseTypesLOV"); 
				this.a.k("questionnaireSubscribersLOV", "questionnaireSubscribersLOV"); 
				this.a.k("questionnaireTemplatesLOV", "questionnaireTemplatesLOV"); 
				this.a.k("questionnairesLOV", "questionnairesLOV"); 
				this.a.k("questionsLOV", "questionsLOV"); 
				this.a.k("ratingLevelsLOV", "ratingLevelsLOV"); 
				this.a.k("reasonsLOV", "reasonsLOV"); 
				this.a.k("ratingModelsLOV", "ratingModelsLOV"); 
				this.a.k("recruitingAgencyCandidatesLOV", "recruitingAgencyCandidatesLOV"); 
				this.a.k("recruitingAgentsLOV", "recruitingAgentsLOV"); 
				this.a.k("recruitingBGCAccountPackagesLOV", "recruitingBGCAccountPackagesLOV"); 
				this.a.k("recruitingCandidatePoolsLOV", "recruitingCandidatePoolsLOV"); 
				this.a.k("recruitingCandidateSavedSearchesLOV", "recruitingCandidateSavedSearchesLOV"); 
				this.a.k("recruitingCandidatesLOV", "recruitingCandidatesLOV"); 
				this.a.k("recruitingContentLibraryItemsLOV", "recruitingContentLibraryItemsLOV"); 
				this.a.k("recruitingGeographyHierarchyLocationsLOV", "recruitingGeographyHierarchyLocationsLOV"); 
				this.a.k("recruitingJobApplicationFilterAutoSuggestLOV", "recruitingJobApplicationFilterAutoSuggestLOV"); 
				this.a.k("recruitingGridViewFieldsLOV", "recruitingGridViewFieldsLOV"); 
				this.a.k("recruitingJobRequisitionTemplatesLOV", "recruitingJobRequisitionTemplatesLOV"); 
				this.a.k("recruitingJobRequisitionsLOV", "recruitingJobRequisitionsLOV"); 
				this.a.k("recruitingLocationsLOV", "recruitingLocationsLOV"); 
				this.a.k("recruitingOrganizationsLOV", "recruitingOrganizationsLOV"); 
				this.a.k("recruitingRepresentativesLOV", "recruitingRepresentativesLOV"); 
				this.a.k("recruitingRequisitionQuestionsLOV", "recruitingRequisitionQuestionsLOV"); 
				this.a.k("reportingEstablishmentsLOV", "reportingEstablishmentsLOV"); 
				this.a.k("responsibilityTemplatesLOV", "responsibilityTemplatesLOV"); 
				this.a.k("reviewPeriodsLOV", "reviewPeriodsLOV"); 
				this.a.k("rolesLOV", "rolesLOV"); 
				// The one LOV-suffixed key with a child, salaryBasisComponents, so its value holds
				// two items.
				this.a.k("salaryBasisLov", "salaryBasisLov,salaryBasisLov.salaryBasisComponents"); 
				this.a.k("schedulingShiftsLOV", "schedulingShiftsLOV"); 
				this.a.k("hcmSetsLOV", "hcmSetsLOV"); 
				this.a.k("sharedPerformanceGoalsLOV", "sharedPerformanceGoalsLOV"); 
				this.a.k("successionPlansLOV", "successionPlansLOV"); 
				this.a.k("talentExternalCandidatesLOV", "talentExternalCandidatesLOV"); 
				this.a.k("talentPoolsLOV", "talentPoolsLOV"); 
				this.a.k("talentReviewManagersLOV", "talentReviewManagersLOV"); 
				this.a.k("taxReportingUnitsLOV", "taxReportingUnitsLOV"); 
				this.a.k("worklifeTeamMembersLOV", "worklifeTeamMembersLOV"); 
				this.a.k("timeCardFieldValuesLOV", "timeCardFieldValuesLOV"); 
				this.a.k("timeCardsLOV", "timeCardsLOV"); 
				this.a.k("unionsLov", "unionsLov"); 
				this.a.k("userAccountsLOV", "userAccountsLOV"); 
				this.a.k("userRolesLOV", "userRolesLOV"); 
				// Last registration; the brace after it closes the conditional block, so when the
				// HX.YT check fails JW returns without registering anything.
				this.a.k("worklifeTeamsLOV", "worklifeTeamsLOV"); } 
		}
		/// <summary>
		/// r is not assigned in this method and, unlike JW, there is no provider check. Each key is
		/// a lowercase joining, without dots, of a root resource name and three path segments. Each
		/// value lists four-segment paths relative to that root, all starting with those same three
		/// segments. Here the key joins learnerlearningrecords, completiondetails,
		/// otherselectedcourseofferings and completiondetails, and the six paths end in children of
		/// that node.
		/// </summary>
		public override void Rc() { this.r.k("learnerlearningrecordscompletiondetailsotherselectedcourseofferingscompletiondetails", "completionDetails.otherSelectedCourseOfferings.completionDetails.activityContentAttempts,completionDetails.otherSelectedCourseOfferings.completionDetails.classrooms,completionDetails.otherSelectedCourseOfferings.completionDetails.instructors,completionDetails.otherSelectedCourseOfferings.completionDetails.offeredLanguages,completionDetails.otherSelectedCourseOfferings.completionDetails.relatedMaterials,completionDetails.otherSelectedCourseOfferings.completionDetails.offeredLocations"); 
		// Prefixed with learnerLearningRecords, these paths extend
		// learnerLearningRecords.completionDetails.primarySelectedCourseOffering.completionDetails,
		// which the JW list names without any children.
		this.r.k("learnerlearningrecordscompletiondetailsprimaryselectedcourseofferingcompletiondetails", "completionDetails.primarySelectedCourseOffering.completionDetails.activityContentAttempts,completionDetails.primarySelectedCourseOffering.completionDetails.classrooms,completionDetails.primarySelectedCourseOffering.completionDetails.instructors,completionDetails.primarySelectedCourseOffering.completionDetails.offeredLanguages,completionDetails.primarySelectedCourseOffering.completionDetails.offeredLocations,completionDetails.primarySelectedCourseOffering.completionDetails.relatedMaterials"); 
		// Worked example: learnerlearningrecords, completiondetails, selectedcourseofferings and
		// activelearnercomments join into this key. Putting learnerLearningRecords in front of
		// completionDetails.selectedCourseOfferings.activeLearnerComments.likes gives a
		// five-segment path, one level below what JW lists on that branch.
		this.r.k("learnerlearningrecordscompletiondetailsselectedcourseofferingsactivelearnercomments", "completionDetails.selectedCourseOfferings.activeLearnerComments.likes,completionDetails.selectedCourseOfferings.activeLearnerComments.replies"); 
		// The key joins questionnaires, sections, questions and answers, and the value adds
		// answerAttachments under sections.questions.answers, a node JW lists for questionnaires
		// without children.
		this.r.k("questionnairessectionsquestionsanswers", "sections.questions.answers.answerAttachments"); 
		// Adds instructorDFF under
		// completionDetails.selectedCourseOfferings.offeringPrimaryInstructor, which JW lists
		// without children; the selectedCourseOfferings.offeringPrimaryInstructor branch directly
		// under the root already has instructorDFF in JW.
		this.r.k("learnerlearningrecordscompletiondetailsselectedcourseofferingsofferingprimaryinstructor", "completionDetails.selectedCourseOfferings.offeringPrimaryInstructor.instructorDFF"); 
		// Prefixed with learnerLearningRecords, both paths here also appear word for word in the
		// JW list for learnerLearningRecords.
		this.r.k("learnerlearningrecordscompletiondetailsselectedcourseofferingsofferingprimaryclassroom", "completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.attachments,completionDetails.selectedCourseOfferings.offeringPrimaryClassroom.classroomDFFs"); 
		// JW lists recruitingCESites.pages with no children. This value names two children of
		// pages.sections.components, and neither pages.sections nor pages.sections.components
		// appears in the JW list.
		this.r.k("recruitingcesitespagessectionscomponents", "pages.sections.components.componentParams,pages.sections.components.componentTranslations"); 
		// The root here leads into otherSelectedCourseOfferings directly, not through
		// completionDetails. JW lists that completionDetails.classrooms node without the
		// attachments and classroomDFFs named here.
		this.r.k("learnerlearningrecordsotherselectedcourseofferingscompletiondetailsclassrooms", "otherSelectedCourseOfferings.completionDetails.classrooms.attachments,otherSelectedCourseOfferings.completionDetails.classrooms.classroomDFFs"); 
		// The key starts with workerjourneys, so this entry belongs to the workerJourneys root and
		// not to workerJourneyTasks, whose JW list already names questionResponseAttachments.
		this.r.k("workerjourneystasksquestionnaireresponsesquestionresponses", "tasks.questionnaireResponses.questionResponses.questionResponseAttachments"); 
		// Neither questionnaireResponses nor questionResponses appears anywhere in the JW
		// learnerLearningRecords list, so the node this key names is itself absent from JW.
		this.r.k("learnerlearningrecordscompletiondetailsotherselectedcourseofferingsquestionnaireresponses", "completionDetails.otherSelectedCourseOfferings.questionnaireResponses.questionResponses"); 
		// Same shape as the otherSelectedCourseOfferings and primarySelectedCourseOffering entries
		// above, for the selectedCourseOfferings branch under completionDetails; five children are
		// listed.
		this.r.k("learnerlearningrecordscompletiondetailsselectedcourseofferingscompletiondetails", "completionDetails.selectedCourseOfferings.completionDetails.activityContentAttempts,completionDetails.selectedCourseOfferings.completionDetails.classrooms,completionDetails.selectedCourseOfferings.completionDetails.instructors,completionDetails.selectedCourseOfferings.completionDetails.offeredLanguages,completionDetails.selectedCourseOfferings.completionDetails.relatedMaterials"); 
		// This entry and the next four add instructorDFF, or attachments and classroomDFFs, below
		// instructors or classrooms of the three offering branches taken directly from
		// learnerLearningRecords; in each case JW stops at instructors or classrooms.
		this.r.k("learnerlearningrecordsotherselectedcourseofferingscompletiondetailsinstructors", "otherSelectedCourseOfferings.completionDetails.instructors.instructorDFF"); 
		this.r.k("learnerlearningrecordsprimaryselectedcourseofferingcompletiondetailsclassrooms", "primarySelectedCourseOffering.completionDetails.classrooms.attachments,primarySelectedCourseOffering.completionDetails.classrooms.classroomDFFs"); 
		this.r.k("learnerlearningrecordsprimaryselectedcourseofferingcompletiondetailsinstructors", "primarySelectedCourseOffering.completionDetails.instructors.instructorDFF"); 
		this.r.k("learnerlearningrecordsselectedcourseofferingscompletiondetailsinstructors", "selectedCourseOfferings.completionDetails.instructors.instructorDFF"); 
		this.r.k("learnerlearningrecordsselectedcourseofferingscompletiondetailsclassrooms", "selectedCourseOfferings.completionDetails.classrooms.attachments,selectedCourseOfferings.completionDetails.classrooms.classroomDFFs"); 
		// timerecordgroups appears twice in the key because the path runs through the nested node:
		// root timeRecordGroups, then timeRecordGroups.timeRecords.timeMessages, then the leaf
		// timeMessageTokens. With the root prefixed, the full path has five segments, one below
		// the deepest path JW lists on that branch.
		this.r.k("timerecordgroupstimerecordgroupstimerecordstimemessages", "timeRecordGroups.timeRecords.timeMessages.timeMessageTokens"); }

	}
}
