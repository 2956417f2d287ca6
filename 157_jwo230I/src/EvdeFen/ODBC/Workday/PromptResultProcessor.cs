/*
 * Holds static lookup tables keyed by response, table and element names, filled once by the static
 * constructor. The fault arrays give the faultstring and faultcode locations under a SOAP envelope
 * body, and ServiceNames has a single entry. The maps pair names with reference elements, item and
 * type element names, personal data elements, comma-separated response group lists and an ID type
 * element. All arrays and maps are public static fields, so other code can change them after
 * initialization.
 */
using System.Web;

namespace EvdeFen.ODBC.Workday
{
	class PromptResultProcessor
	{
		/// <summary>
		/// These paths are envelope-relative and carry no namespace prefixes; each array holds a
		/// single path.
		/// </summary>
		public static string[] FaultStringPaths = new string[]{
		"/Envelope/Body/Fault/faultstring"		};

		/// <summary>
		/// Read alongside FaultStringPaths; both arrays have exactly one entry.
		/// </summary>
		public static string[] FaultCodePaths = new string[]{
		"/Envelope/Body/Fault/faultcode"		};

		public static string[] ServiceNames = new string[]{
		"Workday"		};

		/// <summary>
		/// Keys are full response paths that end at an ID element; the second argument is an empty
		/// string for each.
		/// </summary>
		public static xjF<string, string> IdPaths = new xjF<string, string>();
		/// <summary>
		/// Keys are the reference element that forms the second-to-last step of a matching IdPaths
		/// key.
		/// </summary>
		public static xjF<string, string> ReferenceElements = new xjF<string, string>();
		/// <summary>
		/// Each table name is paired with itself.
		/// </summary>
		public static xjF<string, string> AdditionalDataTables = new xjF<string, string>();
		public static xjF<string, string> ItemElements = new xjF<string, string>();
		public static xjF<string, string> TypeElements = new xjF<string, string>();
		public static xjF<string, string> PersonalDataElements = new xjF<string, string>();
		/// <summary>
		/// Keyed by table name; each value is a comma-separated list of group names.
		/// </summary>
		public static xjF<string, string> ResponseGroups = new xjF<string, string>();
		public static xjF<string, string> IdTypeElements = new xjF<string, string>();

		/// <summary>
		/// Static field initializers run before this body, so every map already exists when
		/// InitializeReferenceMap fills it. All of this completes before any static member of the
		/// class is first used.
		/// </summary>
		static PromptResultProcessor()
		{
			InitializeReferenceMap();
		}

		private static void InitializeReferenceMap()
		{
			// Each learning pair follows one pattern:
			// Get_<Plural>_Response/Response_Data/<Item>/<Item>_Reference/ID goes in IdPaths and
			// <Item>_Reference alone goes in ReferenceElements.
			IdPaths.j("Get_Learning_Digital_Courses_Response/Response_Data/Learning_Digital_Course/Learning_Digital_Course_Reference/ID", "");
			ReferenceElements.j("Learning_Digital_Course_Reference", "");

			// Programs follow the same pattern: Learning_Program_Reference appears both as the
			// fourth path step and as its own key.
			IdPaths.j("Get_Learning_Programs_Response/Response_Data/Learning_Program/Learning_Program_Reference/ID", "");
			ReferenceElements.j("Learning_Program_Reference", "");

			// Lessons follow it too, leaving IdPaths and ReferenceElements with three entries
			// each.
			IdPaths.j("Get_Learning_Lessons_Response/Response_Data/Learning_Lesson/Learning_Lesson_Reference/ID", "");
			ReferenceElements.j("Learning_Lesson_Reference", "");

			// Eleven entries, each with the same string as key and value.
			AdditionalDataTables.j("ACA1095CFormsData", "ACA1095CFormsData");
			AdditionalDataTables.j("BaseLanguageChange", "BaseLanguageChange");
			AdditionalDataTables.j("CompensationSurveyJobDetails", "CompensationSurveyJobDetails");
			AdditionalDataTables.j("LearningCourseOfferingsAdditionalData", "LearningCourseOfferingsAdditionalData");
			AdditionalDataTables.j("LearningCoursesAdditionalData", "LearningCoursesAdditionalData");
			AdditionalDataTables.j("LearningProgramAdditionalData", "LearningProgramAdditionalData");
			AdditionalDataTables.j("PayrollCANYearEndForms", "PayrollCANYearEndForms");
			AdditionalDataTables.j("PayrollHistoryPayments", "PayrollHistoryPayments");
			AdditionalDataTables.j("PayrollOffcyclePayments", "PayrollOffcyclePayments");
			AdditionalDataTables.j("SubmitPayrollInputs", "SubmitPayrollInputs");
			AdditionalDataTables.j("WithholdingOrderLocalMinimumWageRate", "WithholdingOrderLocalMinimumWageRate");

			// Payees is the only key here.
			ItemElements.j("Payees", "Payee");

			// The keys are the same as those of PersonalDataElements below.
			TypeElements.j("Workers", "PayeeType");
			TypeElements.j("Payees", "Worker_DataType");

			// Payees uses Payee_Personal_Data rather than Personal_Data.
			PersonalDataElements.j("Workers", "Personal_Data");
			PersonalDataElements.j("Payees", "Payee_Personal_Data");

			// Fifty-four entries follow, grouped by key prefix: JobProfiles, Payees, Positions,
			// ProspectiveStudents, then Workers. Every list begins with Include_Reference, and
			// splitting any value on commas yields at least two names.
			ResponseGroups.j("JobProfiles_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Certification_Qualifications");
			ResponseGroups.j("JobProfiles_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Competency_Qualifications");
			ResponseGroups.j("JobProfiles_Education_Qualification_Replacement_Data", "Include_Reference,Include_Education_Qualifications");
			ResponseGroups.j("JobProfiles_Language_Qualification_Replacement_Data", "Include_Reference,Include_Language_Qualifications");
			ResponseGroups.j("JobProfiles_Responsibility_Qualification_Replacement_Data", "Include_Reference,Include_Responsibility_Qualifications");
			ResponseGroups.j("JobProfiles_Skill_Qualification_Replacement_Data", "Include_Reference,Include_Skill_Qualifications");
			ResponseGroups.j("JobProfiles_Training_Qualification_Replacement_Data", "Include_Reference,Include_Training_Qualifications");
			ResponseGroups.j("JobProfiles_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Work_Experience_Qualifications");
			ResponseGroups.j("JobProfiles_Workers_Compensation_Code_Replacement_Data", "Include_Reference,Include_Workers_Compensation_Data");
			// Many Payees keys share the list
			// Include_Reference,Include_Payee_Personal_Information.
			ResponseGroups.j("Payees", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Additional_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Disability_Status_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Email_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Employee_Contract_Data", "Include_Reference,Include_Payee_Contract_Data");
			ResponseGroups.j("Payees_Extended_Employee_Contract_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
			ResponseGroups.j("Payees_Instant_Messenger_Data", "Include_Reference,Include_Payee_Personal_Information");
			// The leave and termination keys share Include_Payee_Status_Data.
			ResponseGroups.j("Payees_Leave_Requests_Corrected_Data", "Include_Reference,Include_Payee_Status_Data");
			ResponseGroups.j("Payees_Leave_Status_Data", "Include_Reference,Include_Payee_Status_Data");
			// Education, Job_History and Work_Experience share one qualification group name.
			ResponseGroups.j("Payees_Education", "Include_Reference,Include_Payee_Qualfication_Information");
			ResponseGroups.j("Payees_Job_History", "Include_Reference,Include_Payee_Qualfication_Information");
			ResponseGroups.j("Payees_Military_Service_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Payee_Costing_Allocation_Data", "Include_Reference,Include_Costing_Allocation_Data");
			ResponseGroups.j("Payees_Payee_Earnings_and_Deductions_Summary_Data", "Include_Reference,Include_Payee_Earnings_and_Deductions_Summary_Data");
			// This list mixes Include_ names with one Exclude_ name.
			ResponseGroups.j("Payees_Payee_Job_Data", "Include_Reference,Include_Payee_Employment_Information,Include_Payee_Compensation_Information,Exclude_Payee_Detailed_Compensation_Information,Include_Payee_Compensation_Prorated_Amount,Include_Payee_Compensation_One_Time_Payment_Rescind_and_Corrects,Include_Payee_Organizations_Information,Include_Management_Chain_Data,Include_Multiple_Managers_in_Management_Chain_Data");
			// Seven names: Include_Reference plus six pay component groups.
			ResponseGroups.j("Payees_Payee_Pay_Group_Earnings_and_Deductions_Data", "Include_Reference,Include_Pay_Component_Compensation_Data,Include_Pay_Component_Benefit_Plan_Data,Include_Pay_Component_Benefit_Group_Coverage_Data,Include_Pay_Component_Time_Off_Data,Include_Pay_Component_Time_Off_Adjustment_Data,Include_Pay_Component_Payroll_Input_Data");
			ResponseGroups.j("Payees_Payee_Payment_Election_Data", "Include_Reference,Include_Payment_Election_Data");
			ResponseGroups.j("Payees_Payee_Tax_Withholding_Data", "Include_Reference,Include_Payee_Tax_Withholding_Data");
			ResponseGroups.j("Payees_Payee_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Transaction_Log_Data");
			ResponseGroups.j("Payees_Payee_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
			ResponseGroups.j("Payees_Phone_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Related_Person", "Include_Reference,Include_Payee_Related_Persons");
			ResponseGroups.j("Payees_Relative_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Secondary_Termination_Reasons_Data", "Include_Reference,Include_Payee_Status_Data");
			ResponseGroups.j("Payees_Web_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			ResponseGroups.j("Payees_Work_Experience", "Include_Reference,Include_Payee_Qualfication_Information");
			// All seven Positions keys share Include_Reference,Include_Qualifications.
			ResponseGroups.j("Positions_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Education_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Language_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Skill_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Training_Data", "Include_Reference,Include_Qualifications");
			ResponseGroups.j("Positions_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			// The only key without a JobProfiles, Payees, Positions or Workers prefix; its list
			// has ten names.
			ResponseGroups.j("ProspectiveStudents", "Include_Reference,Include_Person_Data,Include_Personal_Portfolio_Data,Include_Personal_Information_Data,Include_School_Data,Include_Recruitment_Data,Include_Application_Data,Include_Education_Test_Data,Include_Transcript_Data,Include_Proxy_Data");
			ResponseGroups.j("Workers", "Include_Reference,Include_Personal_Information");
			ResponseGroups.j("Workers_Employee_Contracts_Data", "Include_Reference,Include_Employee_Contract_Data");
			// The Workers and Payees extended contract keys share
			// Include_Extended_Employee_Contract_Details.
			ResponseGroups.j("Workers_Extended_Employee_Contracts_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
			ResponseGroups.j("Workers_Contingent_Worker_Tax_Authority_Form_Type_Data", "Include_Reference,Include_Contingent_Worker_Tax_Authority_Form_Information");
			// Both goal keys use Include_Goals.
			ResponseGroups.j("Workers_Goal", "Include_Reference,Include_Goals");
			// Lists two subevent groups instead of the Include_Transaction_Log_Data used by the
			// other transaction log keys.
			ResponseGroups.j("Workers_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Subevents_for_Corrected_Transaction,Include_Subevents_for_Rescinded_Transaction");
			ResponseGroups.j("Workers_Transaction_Log_Entry", "Include_Reference,Include_Transaction_Log_Data");
			ResponseGroups.j("Workers_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
			ResponseGroups.j("Workers_Worker_Goal_Data", "Include_Reference,Include_Goals");
			// Combines Include_Organizations with three Exclude_ names.
			ResponseGroups.j("Workers_Worker_Organization_Data", "Include_Reference,Include_Organizations,Exclude_Matrix_Organizations,Exclude_Supervisory_Organizations,Exclude_Custom_Organizations");

			// A single entry, keyed by References.
			IdTypeElements.j("References", "Reference_ID_Type");
		}
	}
}
