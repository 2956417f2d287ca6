/*
 * Holds static lookup data. There are one-element path arrays pointing at a SOAP Fault's
 * faultstring and faultcode, a one-element name array, and eight string-to-string maps filled once
 * by the static constructor. The maps relate table or response names to reference elements,
 * same-named entries, personal-data element names and comma-joined option lists. The code here
 * only fills the maps; their meaning comes from whatever reads the public fields.
 */
using evdefen.util;
namespace jwo230I
{
	class DlM
	{
		/// <summary>
		/// j and n each hold a single path, to faultstring and to faultcode, beneath
		/// Envelope/Body/Fault.
		/// </summary>
		public static string[] j = new string[]
		{
			"/Envelope/Body/Fault/faultstring"
		};
		public static string[] n = new string[]
		{
			"/Envelope/Body/Fault/faultcode"
		};
		/// <summary>
		/// e holds one service-name string.
		/// </summary>
		public static string[] e = new string[]
		{
			"Workday"
		};
		public static fgH<string, string> o = new fgH<string, string>();
		public static fgH<string, string> I = new fgH<string, string>();
		public static fgH<string, string> T = new fgH<string, string>();
		public static fgH<string, string> r = new fgH<string, string>();
		public static fgH<string, string> A = new fgH<string, string>();
		public static fgH<string, string> x = new fgH<string, string>();
		public static fgH<string, string> H = new fgH<string, string>();
		public static fgH<string, string> v = new fgH<string, string>();
		/// <summary>
		/// Static field initializers run before this constructor body, so all eight maps already
		/// exist when InitializeMaps fills them. Calling it from a field initializer placed above
		/// the map fields would meet null maps.
		/// </summary>
		static DlM()
		{
			InitializeMaps();
		}
		static void InitializeMaps()
		{
			DlM.o.xK("Get_Learning_Digital_Courses_Response/Response_Data/Learning_Digital_Course/Learning_Digital_Course_Reference/ID", "");
			DlM.I.xK("Learning_Digital_Course_Reference", "");
			DlM.o.xK("Get_Learning_Programs_Response/Response_Data/Learning_Program/Learning_Program_Reference/ID", "");
			DlM.I.xK("Learning_Program_Reference", "");
			DlM.o.xK("Get_Learning_Lessons_Response/Response_Data/Learning_Lesson/Learning_Lesson_Reference/ID", "");
			DlM.I.xK("Learning_Lesson_Reference", "");
			// Every T entry pairs a name with an identical string, eleven entries in all.
			DlM.T.xK("ACA1095CFormsData", "ACA1095CFormsData");
			DlM.T.xK("BaseLanguageChange", "BaseLanguageChange");
			DlM.T.xK("CompensationSurveyJobDetails", "CompensationSurveyJobDetails");
			DlM.T.xK("LearningCourseOfferingsAdditionalData", "LearningCourseOfferingsAdditionalData");
			DlM.T.xK("LearningCoursesAdditionalData", "LearningCoursesAdditionalData");
			DlM.T.xK("LearningProgramAdditionalData", "LearningProgramAdditionalData");
			DlM.T.xK("PayrollCANYearEndForms", "PayrollCANYearEndForms");
			DlM.T.xK("PayrollHistoryPayments", "PayrollHistoryPayments");
			DlM.T.xK("PayrollOffcyclePayments", "PayrollOffcyclePayments");
			DlM.T.xK("SubmitPayrollInputs", "SubmitPayrollInputs");
			DlM.T.xK("WithholdingOrderLocalMinimumWageRate", "WithholdingOrderLocalMinimumWageRate");
			// r holds only Payees. A pairs Workers with PayeeType and Payees with Worker_DataType,
			// and x gives each of the two its personal-data element name.
			DlM.r.xK("Payees", "Payee");
			DlM.A.xK("Workers", "PayeeType");
			DlM.A.xK("Payees", "Worker_DataType");
			DlM.x.xK("Workers", "Personal_Data");
			DlM.x.xK("Payees", "Payee_Personal_Data");
			// H pairs a table name with a comma-joined option list. Every list starts with
			// Include_Reference, and some also carry Exclude_ options.
			DlM.H.xK("JobProfiles_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Certification_Qualifications");
			DlM.H.xK("JobProfiles_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Competency_Qualifications");
			DlM.H.xK("JobProfiles_Education_Qualification_Replacement_Data", "Include_Reference,Include_Education_Qualifications");
			DlM.H.xK("JobProfiles_Language_Qualification_Replacement_Data", "Include_Reference,Include_Language_Qualifications");
			DlM.H.xK("JobProfiles_Responsibility_Qualification_Replacement_Data", "Include_Reference,Include_Responsibility_Qualifications");
			DlM.H.xK("JobProfiles_Skill_Qualification_Replacement_Data", "Include_Reference,Include_Skill_Qualifications");
			DlM.H.xK("JobProfiles_Training_Qualification_Replacement_Data", "Include_Reference,Include_Training_Qualifications");
			DlM.H.xK("JobProfiles_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Work_Experience_Qualifications");
			DlM.H.xK("JobProfiles_Workers_Compensation_Code_Replacement_Data", "Include_Reference,Include_Workers_Compensation_Data");
			// Most Payees_ tables share Include_Payee_Personal_Information. The contract, status,
			// qualification, costing, pay, tax and transaction-log tables use their own options.
			DlM.H.xK("Payees", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Additional_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Disability_Status_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Email_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Employee_Contract_Data", "Include_Reference,Include_Payee_Contract_Data");
			DlM.H.xK("Payees_Extended_Employee_Contract_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
			DlM.H.xK("Payees_Instant_Messenger_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Leave_Requests_Corrected_Data", "Include_Reference,Include_Payee_Status_Data");
			DlM.H.xK("Payees_Leave_Status_Data", "Include_Reference,Include_Payee_Status_Data");
			DlM.H.xK("Payees_Education", "Include_Reference,Include_Payee_Qualfication_Information");
			DlM.H.xK("Payees_Job_History", "Include_Reference,Include_Payee_Qualfication_Information");
			DlM.H.xK("Payees_Military_Service_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Payee_Costing_Allocation_Data", "Include_Reference,Include_Costing_Allocation_Data");
			DlM.H.xK("Payees_Payee_Earnings_and_Deductions_Summary_Data", "Include_Reference,Include_Payee_Earnings_and_Deductions_Summary_Data");
			DlM.H.xK("Payees_Payee_Job_Data", "Include_Reference,Include_Payee_Employment_Information,Include_Payee_Compensation_Information,Exclude_Payee_Detailed_Compensation_Information,Include_Payee_Compensation_Prorated_Amount,Include_Payee_Compensation_One_Time_Payment_Rescind_and_Corrects,Include_Payee_Organizations_Information,Include_Management_Chain_Data,Include_Multiple_Managers_in_Management_Chain_Data");
			DlM.H.xK("Payees_Payee_Pay_Group_Earnings_and_Deductions_Data", "Include_Reference,Include_Pay_Component_Compensation_Data,Include_Pay_Component_Benefit_Plan_Data,Include_Pay_Component_Benefit_Group_Coverage_Data,Include_Pay_Component_Time_Off_Data,Include_Pay_Component_Time_Off_Adjustment_Data,Include_Pay_Component_Payroll_Input_Data");
			DlM.H.xK("Payees_Payee_Payment_Election_Data", "Include_Reference,Include_Payment_Election_Data");
			DlM.H.xK("Payees_Payee_Tax_Withholding_Data", "Include_Reference,Include_Payee_Tax_Withholding_Data");
			DlM.H.xK("Payees_Payee_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Transaction_Log_Data");
			DlM.H.xK("Payees_Payee_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
			DlM.H.xK("Payees_Phone_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Related_Person", "Include_Reference,Include_Payee_Related_Persons");
			DlM.H.xK("Payees_Relative_Name_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Secondary_Termination_Reasons_Data", "Include_Reference,Include_Payee_Status_Data");
			DlM.H.xK("Payees_Web_Address_Data", "Include_Reference,Include_Payee_Personal_Information");
			DlM.H.xK("Payees_Work_Experience", "Include_Reference,Include_Payee_Qualfication_Information");
			// All seven Positions_ tables share the same two-option list.
			DlM.H.xK("Positions_Certification_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Competency_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Education_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Language_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Skill_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Training_Data", "Include_Reference,Include_Qualifications");
			DlM.H.xK("Positions_Work_Experience_Qualification_Replacement_Data", "Include_Reference,Include_Qualifications");
			// ProspectiveStudents is the only key outside the job-profile, payee, position and
			// worker groups, and its list has ten options.
			DlM.H.xK("ProspectiveStudents", "Include_Reference,Include_Person_Data,Include_Personal_Portfolio_Data,Include_Personal_Information_Data,Include_School_Data,Include_Recruitment_Data,Include_Application_Data,Include_Education_Test_Data,Include_Transcript_Data,Include_Proxy_Data");
			// Workers keys cover contracts, tax-form data, goals, transaction logs and
			// organizations. The organization list excludes matrix, supervisory and custom
			// organizations.
			DlM.H.xK("Workers", "Include_Reference,Include_Personal_Information");
			DlM.H.xK("Workers_Employee_Contracts_Data", "Include_Reference,Include_Employee_Contract_Data");
			DlM.H.xK("Workers_Extended_Employee_Contracts_Data", "Include_Reference,Include_Extended_Employee_Contract_Details");
			DlM.H.xK("Workers_Contingent_Worker_Tax_Authority_Form_Type_Data", "Include_Reference,Include_Contingent_Worker_Tax_Authority_Form_Information");
			DlM.H.xK("Workers_Goal", "Include_Reference,Include_Goals");
			// The Workers corrected-and-rescinded log asks for subevent options, while its Payees
			// counterpart uses Include_Transaction_Log_Data.
			DlM.H.xK("Workers_Transaction_Log_Corrected_And_Rescinded_Data", "Include_Reference,Include_Subevents_for_Corrected_Transaction,Include_Subevents_for_Rescinded_Transaction");
			DlM.H.xK("Workers_Transaction_Log_Entry", "Include_Reference,Include_Transaction_Log_Data");
			DlM.H.xK("Workers_Transaction_Log_Entry_Data", "Include_Reference,Include_Transaction_Log_Data");
			DlM.H.xK("Workers_Worker_Goal_Data", "Include_Reference,Include_Goals");
			DlM.H.xK("Workers_Worker_Organization_Data", "Include_Reference,Include_Organizations,Exclude_Matrix_Organizations,Exclude_Supervisory_Organizations,Exclude_Custom_Organizations");
			// v holds a single entry, pairing References with Reference_ID_Type.
			DlM.v.xK("References", "Reference_ID_Type");
		}
	}
}
