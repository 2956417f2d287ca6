/*
 * Describes the columns of a mail table as rows of metadata. execute passes a tuple filled from
 * the input to SystemTableHelper.resolveTable and reads TableName from it afterwards. It then
 * pushes one row for the key column Id and one row for each message column through addColumn. Each
 * row is built by setting named outputs on the shared WorkspaceOps and then calling pushRow, so
 * all setOutput calls for a row must come before its pushRow. m_ops is stored by execute and read
 * by addColumn, so addColumn works only after execute has set it. The column list is fixed, and
 * only TableName differs between tables.
 */
using System;
using System.Text;
using CPL = EvdeFen.Remoting.Rsb;
using MW = MelmeTro.modWork;

namespace EvdeFen.ODBC.Email.Remoting.EmailadoOps 
{
  internal class SystemColumns : CPL.IProcedure 
  {
    public CPL.WorkspaceOps m_ops;

    /// <summary>
    /// Returns a fixed descriptor string: any inputs are accepted, and an id plus arbitrary values
    /// are returned.
    /// </summary>
    public string info() 
    {
      StringBuilder info = new StringBuilder();
      info.Append("<rsb:info                     desc='Returns table columns and datatypes.' >");
      info.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.Append("<output name='id'             desc='Id of the returned entity.' />");
      info.Append("<output name='*'              desc='Entities may be returned with many values.' />");
      info.Append("</rsb:info>");
      string info_result = info.ToString();
      return info_result;
    }

    public void execute(CPL.WorkspaceOps prmOps) 
    {
      m_ops = prmOps;
      CPL.Tuple table = m_ops.newTuple();
      table.addAll(m_ops.getInputTuple());
      SystemTableHelper.resolveTable(m_ops, table);
      string tableName = table.GetValueString("TableName");

      // The Id row is the only one marked IsKey, and it sets no Required output.
      m_ops.setOutput("ColumnName", "Id");
      m_ops.setOutput("TableName", tableName);
      m_ops.setOutput("SystemDataType", "string");
      m_ops.setOutput("IsReadOnly", "true");
      m_ops.setOutput("IsKey", "true");
      m_ops.setOutput("Description", "The primary key of the table.");
      m_ops.pushRow();

      addColumn(tableName, "Mailbox", "string", false, "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
      addColumn(tableName, "Subject", "string", false, "The subject of the current message.");
      // The read-only columns are From, Date, Size, ThreadId, MsgId, the Part columns and Headers;
      // the rest can be written.
      addColumn(tableName, "From", "string", true, "The sender name and email address of the current message.");
      addColumn(tableName, "To", "string", false, "A semicolon-separated list of the names and email addresses of the recipients.");
      addColumn(tableName, "CC", "string", false, "A semicolon-separated list of the names and email addresses of the CCed recipients.");
      addColumn(tableName, "BCC", "string", false, "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
      addColumn(tableName, "Date", "datetime", true, "The date and time the current message was sent.");
      addColumn(tableName, "MessageBody", "string", false, "The message body. This field can only be set if you specify a single Id in SELECT.");
      addColumn(tableName, "Attachments", "string", false, "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
      addColumn(tableName, "AttachmentData", "string", false, "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
      addColumn(tableName, "Size", "string", true, "The size in bytes of the current message.");
      addColumn(tableName, "Flags", "string", false, "The flags set on the current message.");
      addColumn(tableName, "Labels", "string", false, "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
      addColumn(tableName, "ThreadId", "string", true, "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
      addColumn(tableName, "MsgId", "string", true, "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
      addColumn(tableName, "PartIds", "string", true, "The Id of the message part.");
      addColumn(tableName, "PartFilenames", "string", true, "The file name of the message part.");
      addColumn(tableName, "PartContentTypes", "string", true, "The content type of the message part.");
      addColumn(tableName, "PartSizes", "string", true, "The size of the message part.");
      addColumn(tableName, "Headers", "string", true, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
    }

    /// <summary>
    /// Every row added here has Required set to "false" and sets no IsKey output.
    /// </summary>
    private void addColumn(string prmTableName, string prmColumnName, string prmDataType, bool prmReadOnly, string prmDescription)
    {
      m_ops.setOutput("ColumnName", prmColumnName);
      m_ops.setOutput("TableName", prmTableName);
      m_ops.setOutput("SystemDataType", prmDataType);
      // The flag is written as the text "true" or "false", matching the Id row.
      m_ops.setOutput("IsReadOnly", prmReadOnly ? "true" : "false");
      m_ops.setOutput("Required", "false");
      m_ops.setOutput("Description", prmDescription);
      m_ops.pushRow();
    }
  }
}
