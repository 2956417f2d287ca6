/*
 * Registers the payroll and project data sets by appending one string array per entry to a list
 * the caller passes in. Each array starts with a kind, "TABLE" or "VIEW", and then alternates keys
 * and values: "desc" and "title" always, plus optional "other:" keys that control slicing. A
 * slicing entry names a column and may give a template query that selects that column's values
 * from another entry, such as Employees, PayRuns or Projects. The two methods share no state and
 * only append, so calling both on one list gives two "Tenants" entries. Pairs are not in a fixed
 * order, so look them up by key rather than by position.
 */
namespace ProviderSettings {
internal partial class OrganisationSchema {
/// <summary>
/// Appends 27 payroll entries in alphabetical title order. Each entry is a new array, so later
/// changes to the list do not touch earlier entries.
/// </summary>
private static void AddPayrollTables (System.Collections.Generic.List<string[]> tables) {
tables.Add(new string[] { "VIEW", "desc", "Query the bank accounts for an Employee in a Xero organisation.", "title", "EmployeeBankAccounts", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the pay template deduction lines for an Employee in a Xero organisation.", "title", "EmployeePayTemplateDeductions", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the pay template earnings lines for an Employee in a Xero organisation.", "title", "EmployeePayTemplateEarnings", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the pay template leave lines for an Employee in a Xero organisation.", "title", "EmployeePayTemplateLeave", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the pay template reimbursement lines for an Employee in a Xero organisation.", "title", "EmployeePayTemplateReimbursements", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the pay template super lines for an Employee in a Xero organisation.", "title", "EmployeePayTemplateSupers", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
// Employees uses the key "other:autoSlice" rather than "other:alwaysSlice". Its template selects
// EmployeeID from Employees itself, not from a parent entry.
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update employees for a Xero organisation.", "title", "Employees", "other:autoSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
// Entries with only "desc" and "title" are five-element arrays with no slice keys. This applies to
// LeaveApplications, the PayItems tables, PayrollCalendars, PayRuns, SuperFunds, Tenants and
// Timesheets.
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update Leave Applications for a Xero organisation.", "title", "LeaveApplications" });
// LeaveBalances is sliced per employee in the same way as the employee-detail views above.
tables.Add(new string[] { "VIEW", "desc", "Query the Leave Balance for an Employee in a Xero organisation.", "title", "LeaveBalances", "other:alwaysSlice", "true", "other:sliceColumn", "EmployeeID", "other:sliceTemplate", "SELECT EmployeeID FROM Employees AS [@slicetemplate]" });
// The four PayItems entries share the same description text and differ only by title.
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update PayItems for a Xero organisation.", "title", "PayItemsDeductions" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update PayItems for a Xero organisation.", "title", "PayItemsEarnings" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update PayItems for a Xero organisation.", "title", "PayItemsLeave" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update PayItems for a Xero organisation.", "title", "PayItemsReimbursements" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update Payroll Calendars for a Xero organisation.", "title", "PayrollCalendars" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update payruns for a Xero organisation.", "title", "PayRuns" });
// The payslip line-item entries nest two levels. They take PayslipID from PaySlips, limited to
// PayRunIDs returned by a second query on PayRuns, and both queries use the same
// "[@slicetemplate]" alias. In these entries "other:alwaysSlice" comes last.
tables.Add(new string[] { "TABLE", "desc", "Query payslip deduction line-items for a Xero organisation.", "title", "PaySlipDeductions", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip earning line-items for a Xero organisation.", "title", "PaySlipEarnings", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip leave accrual line-items for a Xero organisation.", "title", "PaySlipLeaveAccrual", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
// PaySlipLeaveEarnings is a VIEW, while the other payslip line-item entries are TABLEs. Its
// slicing keys are the same as theirs.
tables.Add(new string[] { "VIEW", "desc", "Query payslip leave earnings line-items for a Xero organisation.", "title", "PaySlipLeaveEarnings", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip reimbursements line-items for a Xero organisation.", "title", "PaySlipReimbursements", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
// PaySlips is the parent that the line-item entries query. It slices on PayRunID taken directly
// from PayRuns. This is the only entry that puts "title" before "desc".
tables.Add(new string[] { "VIEW", "title", "PaySlips", "desc", "Query payslips for a Xero organisation.", "other:sliceColumn", "PayRunID", "other:sliceTemplate", "SELECT PayRunID FROM PayRuns AS [@slicetemplate]", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip superannuation line-items for a Xero organisation.", "title", "PaySlipSuperannuations", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip tax line-items for a Xero organisation.", "title", "PaySlipTaxes", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query payslip timesheet-earnings line-items for a Xero organisation.", "title", "PaySlipTimesheetEarnings", "other:sliceColumn", "PayslipID", "other:sliceTemplate", "SELECT PayslipID FROM PaySlips AS [@slicetemplate] WHERE PayRunID IN (SELECT PayRunID FROM PayRuns AS [@slicetemplate])", "other:alwaysSlice", "true" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update add and update Payroll Super Funds in a Xero organisation.", "title", "SuperFunds" });
// This Tenants entry uses the spelling "organisations". The one added by AddProjectTables says
// "organizations".
tables.Add(new string[] { "VIEW", "desc", "Query the list of organisations connected to your Xero account.", "title", "Tenants" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update Timesheets for a Xero organisation.", "title", "Timesheets" });
}
/// <summary>
/// Appends five project entries. It adds its own Tenants view even if AddPayrollTables has already
/// added one to the same list.
/// </summary>
private static void AddProjectTables (System.Collections.Generic.List<string[]> tables) {
// Projects names ProjectId as its slice column but gives no template and no "other:alwaysSlice"
// key.
tables.Add(new string[] { "TABLE", "desc", "Query, insert and update projects for a Xero organisation.", "title", "Projects", "other:sliceColumn", "ProjectId" });
// Tasks and Time both slice on ProjectId, taken from Projects through the same template.
tables.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete tasks for a Xero project.", "title", "Tasks", "other:alwaysSlice", "true", "other:sliceColumn", "ProjectId", "other:sliceTemplate", "SELECT ProjectId FROM Projects AS [@slicetemplate]" });
tables.Add(new string[] { "VIEW", "desc", "Query the list of organizations connected to your Xero account.", "title", "Tenants" });
tables.Add(new string[] { "TABLE", "desc", "Query, insert, update and delete time entries for a Xero project.", "title", "Time", "other:alwaysSlice", "true", "other:sliceColumn", "ProjectId", "other:sliceTemplate", "SELECT ProjectId FROM Projects AS [@slicetemplate]" });
// Users names UserId as its slice column with no template, in the same way as Projects.
tables.Add(new string[] { "VIEW", "desc", "Query project users for a Xero organisation.", "title", "Users", "other:sliceColumn", "UserId" });
}
}
}
