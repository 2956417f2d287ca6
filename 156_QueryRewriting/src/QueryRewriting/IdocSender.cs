/*
 * Builds an IDoc from a tree of SchemaSegment objects hung under RootSegment and sends it over the
 * inherited connection, either through IDOC_INBOUND_ASYNCHRONOUS or, with a commit flag, through
 * IDOC_INBOUND_SINGLE. SetIdocType sets up IDOCTYPE_READ_COMPLETE and then has RecordFactory fill
 * Records, the segment definitions that name lookups and GetCurrentName search. Send rejects an
 * empty tree and chooses the path by transferMode. It writes one control row from ControlFields,
 * then one data row per segment in a depth-first walk that numbers the rows and links each child
 * to its parent's row. ResetState clears the tree, the buffers and the control fields, and closes
 * any open output stream.
 */
using System;
using System.IO;
namespace QueryRewriting
{
	/// <summary>
	/// Several members below share names with base members, so only calls written with base. reach
	/// the inherited versions.
	/// </summary>
	class IdocSender : RfcSoapConnection
	{
		/// <summary>
		/// Index into Records of the segment that GetCurrentName reports. ResetState sets it to -1,
		/// which the range check in GetCurrentName turns into an empty name.
		/// </summary>
		protected internal int CurrentIndex;
		/// <summary>
		/// Holds only 0 or 1, set through ExecuteAtIndex. A value of 0 sends through
		/// SendAsynchronous and 1 through SendSingle.
		/// </summary>
		private int transferMode;
		protected internal bool PreserveStartWs;
		protected internal int Position;
		protected internal bool IsFinished;
		protected internal bool HasPendingData;
		protected internal int SubPosition;
		protected internal bool UseSegmentType;
		protected internal bool SegmentTrimEnd;
		protected internal bool FixNonUnicodeChar;
		protected internal SchemaImporter RecordFactory = new SchemaImporter();
		protected internal ControlRecordFields ControlFields = new ControlRecordFields();
		private SchemaBuffers schemaBuffers = new SchemaBuffers();
		/// <summary>
		/// Segment definitions for the current IDoc type. SetIdocType replaces them as a whole,
		/// IndexOfSegment searches them by name, and ResetState leaves them in place.
		/// </summary>
		protected internal IdocDocument Records = new IdocDocument();
		/// <summary>
		/// Parent of the segments to send. Its direct children become level-1 data rows with parent
		/// number 0, and ResetState removes them.
		/// </summary>
		protected internal SchemaSegment RootSegment = new SchemaSegment();
		/// <summary>
		/// Starts as ASCII in the constructor and ResetState never touches it, so a value set
		/// through GetConfigValue survives a reset.
		/// </summary>
		protected internal Segment Encoding = new Segment();
		protected internal TextBuffer ParserState = new TextBuffer();
		protected internal StringHolder FieldBuffer = new StringHolder();
		protected internal StreamAdapter OutputStream = null;
		protected internal TextWriter LogWriter = null;
		public IdocSender(object owner, object context) : base(owner, context)
		{
			this.Encoding.J("ASCII");
			this.RootSegment.SetName("root");
			this.ResetState();
		}
		/// <summary>
		/// Returns the counters and flags to their defaults: UseSegmentType and SegmentTrimEnd on,
		/// the other flags off, CurrentIndex -1. It then empties the buffers, the control fields
		/// and the segment tree. The output stream is closed last, so a close failure still leaves
		/// the rest reset.
		/// </summary>
		private void ResetState()
		{
			this.CurrentIndex = -1;
			this.transferMode = 0;
			this.IsFinished = false;
			this.HasPendingData = false;
			this.UseSegmentType = true;
			this.SegmentTrimEnd = true;
			this.FixNonUnicodeChar = false;
			this.PreserveStartWs = false;
			this.Position = 0;
			this.SubPosition = 0;
			this.ParserState.Clear();
			this.FieldBuffer.Clear();
			this.ControlFields.Reset();
			// Calls this class's own IsProcessLogged, which clears RootSegment's children. It is
			// not the base check used in SetColumnValue.
			this.IsProcessLogged();
			this.schemaBuffers.ClearBuffers();
			// The finally block drops the stream even when flush or close throws, so a later reset
			// does not try to close it again. An IOException surfaces as DataException 841.
			if (this.OutputStream != null)
			{
				try
				{
					this.OutputStream.FlushStream();
					this.OutputStream.CloseStream();
				}
				catch (IOException ex)
				{
					throw new DataException(841, "Error when closing output stream: " + ex.Message);
				}
				finally
				{
					this.OutputStream = null;
				}
			}
		}
		/// <summary>
		/// Does nothing here; a subclass can override it.
		/// </summary>
		public virtual void OnRawData(byte[] data)
		{
		}
		public override int ResetAndDisconnect()
		{
			int result = this.Reset(true);
			return result;
		}
		/// <summary>
		/// Local state is reset before base.Reset. If closing the output stream throws, base.Reset
		/// is not reached.
		/// </summary>
		public override int Reset(bool disconnect)
		{
			this.ResetState();
			int result = base.Reset(disconnect);
			return result;
		}
		public ControlRecordFields GetControlFields()
		{
			ControlRecordFields result = this.ControlFields;
			return result;
		}
		/// <summary>
		/// Accepts only 0 or 1 and stores it as the mode Send reads. Any other value throws
		/// DataException 843 and leaves the stored mode unchanged. On success the method returns 0.
		/// </summary>
		public int ExecuteAtIndex(int mode)
		{
			int result;
			if (mode != 0 && mode != 1)
			{
				throw new DataException(843, "Invalid transfer mode.");
			}
			this.transferMode = mode;
			result = 0;
			return result;
		}
		/// <summary>
		/// Only a range check: returns true when index is a valid position in Records, so the -1
		/// from IndexOfSegment or from a fresh CurrentIndex gives false.
		/// </summary>
		protected internal bool SetTableMode(int index)
		{
			bool result;
			if (index < 0 || index >= this.Records.GetSegmentCount())
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Indexes Records at CurrentIndex without a range check, which is why GetCurrentName calls
		/// SetTableMode first.
		/// </summary>
		protected internal SchemaSegment GetTransactionMode()
		{
			SchemaSegment result = this.Records.GetSegment(this.CurrentIndex);
			return result;
		}
		/// <summary>
		/// Returns the number of direct children of RootSegment, not a table name. Send, both send
		/// paths and GetRootChild use it as the count of top-level segments.
		/// </summary>
		protected internal int GetCurrentTableName()
		{
			int result = this.RootSegment.GetChildCount();
			return result;
		}
		protected internal void SetRoot(SchemaSegment segment)
		{
			this.RootSegment.AttachChild(segment);
		}
		/// <summary>
		/// Clears the segment tree. This hides the base IsProcessLogged, so code in this class must
		/// write base. to reach the inherited check.
		/// </summary>
		protected internal void IsProcessLogged()
		{
			this.RootSegment.ClearChildren();
		}
		protected internal SchemaSegment GetRootChild(int index)
		{
			SchemaSegment result;
			if (index < 0 || index >= this.GetCurrentTableName())
			{
				result = null;
			}
			else
			{
				result = this.RootSegment.GetChild(index);
			}
			return result;
		}
		/// <summary>
		/// Searches each top-level subtree in order and returns the first node whose alias gives 0
		/// from c. It returns null when nothing matches or the root has no children.
		/// </summary>
		protected internal SchemaSegment FindSegment(string alias)
		{
			SchemaSegment segment = null;
			int i = 0;
			SchemaSegment result;
			while (i < this.RootSegment.GetChildCount())
			{
				SchemaSegment child = this.RootSegment.GetChild(i);
				segment = this.FindSegmentInTree(alias, child);
				if (segment != null)
				{
					result = segment;
					return result;
				}
				i++;
			}
			result = null;
			return result;
		}
		/// <summary>
		/// Pre-order recursion: the node itself is tested before its child subtrees. When an alias
		/// repeats, the copy highest and earliest in the tree wins.
		/// </summary>
		private SchemaSegment FindSegmentInTree(string alias, SchemaSegment node)
		{
			SchemaSegment result;
			if (this.c(alias, node.GetAlias()) == 0)
			{
				result = node;
			}
			else
			{
				int i = 0;
				while (i < node.GetChildCount())
				{
					SchemaSegment child = node.GetChild(i);
					SchemaSegment segment = this.FindSegmentInTree(alias, child);
					if (segment != null)
					{
						result = segment;
						return result;
					}
					i++;
				}
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Returns the segment definition of the Records entry at CurrentIndex. It returns an empty
		/// string when CurrentIndex is out of range, as it is right after ResetState.
		/// </summary>
		public string GetCurrentName()
		{
			string result;
			if (this.SetTableMode(this.CurrentIndex))
			{
				SchemaSegment segment = this.GetTransactionMode();
				result = segment.GetSegmentDef();
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Names IDOCTYPE_READ_COMPLETE through SetCharset, passes the type, the extension type and
		/// fixed PI_VERSION and PI_RELEASE values, and calls base.GetTransactionMode. It then
		/// replaces Records with what RecordFactory builds for the pair. Neither argument is stored
		/// in ControlFields.
		/// </summary>
		public void SetIdocType(string idocType, string cimType)
		{
			this.SetCharset("IDOCTYPE_READ_COMPLETE");
			this.GetExportParameters();
			this.SetRequestParameter("PI_IDOCTYP", idocType);
			this.SetRequestParameter("PI_CIMTYP", cimType);
			this.SetRequestParameter("PI_VERSION", "3");
			this.SetRequestParameter("PI_RELEASE", "    ");
			// base. is needed because this class's own GetTransactionMode only returns a Records
			// entry.
			base.GetTransactionMode();
			this.Records = this.RecordFactory.AddSegment(idocType, cimType, this);
		}
		/// <summary>
		/// Both checks run before anything is sent. An empty root throws DataException 847, and so
		/// does any mode other than 0 on a SOAP connection.
		/// </summary>
		public virtual void Send()
		{
			if (this.GetCurrentTableName() == 0)
			{
				throw new DataException(847, "Data record is empty.");
			}
			if (this.IsSoapConnection() && this.transferMode != 0)
			{
				throw new DataException(847, "TransferMode must be set to Sync when using SOAP.");
			}
			if (this.transferMode == 0)
			{
				this.SendAsynchronous();
			}
			else
			{
				this.SendSingle();
			}
		}
		/// <summary>
		/// Path for mode 0. Selects IDOC_CONTROL_REC_40 and fills its single row, then selects
		/// IDOC_DATA_REC_40 and writes every top-level segment with parent number 0 and level 1,
		/// all before the final base.GetTransactionMode.
		/// </summary>
		private void SendAsynchronous()
		{
			this.SetTransactionMode(1);
			this.SetCharset("IDOC_INBOUND_ASYNCHRONOUS");
			this.GetExportParameters();
			// Stops on the first table whose name gives 0 from c. The check after the loop throws
			// when the loop ended on a table that does not match.
			for (int i = 0; i < this.GetTableCount(); i++)
			{
				this.SelectTable(i);
				// base. is required because this class's GetCurrentTableName returns the root
				// child count, not the selected table's name.
				if (this.c(base.GetCurrentTableName(), "IDOC_CONTROL_REC_40") == 0)
				{
					break;
				}
			}
			if (this.c(base.GetCurrentTableName(), "IDOC_CONTROL_REC_40") != 0)
			{
				throw new DataException(847, "Table parameter IDOC_CONTROL_REC_40 not found.");
			}
			this.FillControlRecord();
			int count = this.GetCurrentTableName();
			if (count > 0)
			{
				for (int i = 0; i < this.GetTableCount(); i++)
				{
					this.SelectTable(i);
					if (this.c(base.GetCurrentTableName(), "IDOC_DATA_REC_40") == 0)
					{
						break;
					}
				}
				if (this.c(base.GetCurrentTableName(), "IDOC_DATA_REC_40") != 0)
				{
					throw new DataException(847, "Table parameter IDOC_DATA_REC_40 not found.");
				}
				for (int i = 0; i < this.GetCurrentTableName(); i++)
				{
					// Each top-level segment starts a depth-first walk, so its descendants are
					// written right after it and before the next top-level segment.
					SchemaSegment segment = this.GetRootChild(i);
					this.AddDataRecord(segment, 0, 1);
				}
			}
			base.GetTransactionMode();
		}
		/// <summary>
		/// Path for mode 1. It takes the same steps as SendAsynchronous under the PI_ and PT_
		/// parameter names, with PI_DO_COMMIT set to X.
		/// </summary>
		private void SendSingle()
		{
			this.SetTransactionMode(0);
			this.SetCharset("IDOC_INBOUND_SINGLE");
			this.GetExportParameters();
			this.SetRequestParameter("PI_DO_COMMIT", "X");
			for (int i = 0; i < this.GetTableCount(); i++)
			{
				this.SelectTable(i);
				if (this.c(base.GetCurrentTableName(), "PI_IDOC_CONTROL_REC_40") == 0)
				{
					break;
				}
			}
			if (this.c(base.GetCurrentTableName(), "PI_IDOC_CONTROL_REC_40") != 0)
			{
				throw new DataException(847, "Structure parameter PI_IDOC_CONTROL_REC_40 not found.");
			}
			this.FillControlRecord();
			int count = this.GetCurrentTableName();
			if (count > 0)
			{
				for (int i = 0; i < this.GetTableCount(); i++)
				{
					this.SelectTable(i);
					if (this.c(base.GetCurrentTableName(), "PT_IDOC_DATA_RECORDS_40") == 0)
					{
						break;
					}
				}
				if (this.c(base.GetCurrentTableName(), "PT_IDOC_DATA_RECORDS_40") != 0)
				{
					throw new DataException(847, "Table parameter PT_IDOC_DATA_RECORDS_40 not found.");
				}
				for (int i = 0; i < count; i++)
				{
					SchemaSegment segment = this.GetRootChild(i);
					this.AddDataRecord(segment, 0, 1);
				}
			}
			base.GetTransactionMode();
			// Scans every export parameter. PE_IDOC_NUMBER becomes ControlFields.DocNum, and
			// PE_ERROR_PRIOR_TO_APPLICATION equal to X marks failure. A failure is only reported
			// through OnLogMessage with 847 and is not thrown, so a normal return does not by
			// itself mean the send succeeded.
			bool failed = false;
			for (int i = 0; i < this.ExportParameters.p(); i++)
			{
				RfcTableField parameter = (RfcTableField)this.ExportParameters.U(i);
				if (this.c(parameter.GetName(), "PE_IDOC_NUMBER") == 0)
				{
					this.ControlFields.SetDocNum(parameter.GetText());
				}
				else
				{
					if (this.c(parameter.GetName(), "PE_ERROR_PRIOR_TO_APPLICATION") == 0 && this.c(parameter.GetText(), "X") == 0)
					{
						failed = true;
					}
				}
			}
			if (failed)
			{
				this.OnLogMessage(847, "Sync send IDoc failed.");
			}
		}
		protected internal SchemaSegment FindSegmentPath(string path)
		{
			SchemaSegment result;
			if (this.G(path) < 3)
			{
				result = null;
			}
			else
			{
				SchemaSegment segment = null;
				Segment candidate = new Segment();
				Segment altered = new Segment();
				candidate.J(path);
				segment = this.FindSegmentByName(candidate.R());
				if (segment != null)
				{
					result = segment;
				}
				else
				{
					if (candidate.F() > 3)
					{
						candidate.NV(candidate.F() - 3);
						segment = this.FindSegmentByName(candidate.R());
						if (segment != null)
						{
							result = segment;
							return result;
						}
						candidate.J(path);
					}
					bool isTwo = candidate.NY(1) == '2';
					candidate.m(0, 1);
					altered.J(candidate.R());
					altered.I(isTwo ? "1" : "2");
					candidate.J(path);
					candidate.U(2);
					altered.I(candidate.R());
					candidate.J(altered.R());
					segment = this.FindSegmentByName(candidate.R());
					if (segment != null)
					{
						result = segment;
					}
					else
					{
						if (candidate.F() > 3)
						{
							candidate.m(0, candidate.F() - 3);
							segment = this.FindSegmentByName(candidate.R());
							if (segment != null)
							{
								result = segment;
								return result;
							}
							candidate.m(0, candidate.F() - 1);
						}
						result = segment;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Linear scan for the first Records entry whose name gives 0 from c. It returns -1 when
		/// none does, which SetTableMode rejects.
		/// </summary>
		protected internal int IndexOfSegment(string name)
		{
			int i;
			for (i = 0; i < this.Records.GetSegmentCount(); i++)
			{
				SchemaSegment segment = this.Records.GetSegment(i);
				if (this.c(segment.GetName(), name) == 0)
				{
					int result = i;
					return result;
				}
			}
			i = -1;
			return i;
		}
		/// <summary>
		/// Combines the index lookup with the range check, so a miss returns null rather than
		/// indexing Records at -1.
		/// </summary>
		private SchemaSegment FindSegmentByName(string name)
		{
			int index = this.IndexOfSegment(name);
			SchemaSegment result;
			if (this.SetTableMode(index))
			{
				result = this.Records.GetSegment(index);
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Adds one row at GetCurrentRowCount for this segment, then recurses into each child in
		/// pre-order. Columns are filled by name: SEGNUM gets row + 1, PSGNUM the parent's SEGNUM
		/// (0 at top level), HLEVEL the depth starting at 1, and SDATA the formatted fields.
		/// Suppose rows come back as 0, 1, 2, and the tree is root child A with child B, followed
		/// by root child C. Then SEGNUM/PSGNUM/HLEVEL are 1/0/1 for A, 2/1/2 for B and 3/0/1 for C.
		/// </summary>
		private void AddDataRecord(SchemaSegment segment, int parentNumber, int level)
		{
			Segment data = new Segment();
			int row = this.GetCurrentRowCount();
			base.SetTableMode(row + 1);
			this.SelectRow(row);
			// The byte-length setting is applied before FormatFields builds data, so the
			// formatting already uses it.
			segment.SetByteBasedLength(this.FixNonUnicodeChar);
			segment.FormatFields(data);
			data.J(ByteConverter.TrimRight(data.R()));
			// Columns whose names match none of the checks below are left untouched.
			for (int i = 0; i < this.GetColumns().p(); i++)
			{
				Segment columnName = new Segment();
				RfcParameter column = (RfcParameter)this.GetColumns().U(i);
				columnName.J(column.GetName());
				if (columnName.t("SEGNAM"))
				{
					this.SetColumnValue(i, this.GetSegmentName(segment));
				}
				else
				{
					if (columnName.t("MANDT"))
					{
						this.SetColumnValue(i, this.ControlFields.Mandt());
					}
					else
					{
						if (columnName.t("DOCNUM"))
						{
							this.SetColumnValue(i, this.ControlFields.DocNum());
						}
						else
						{
							if (columnName.t("SEGNUM"))
							{
								Segment segmentNumber = new Segment();
								segmentNumber.O(row + 1);
								this.SetColumnValue(i, segmentNumber.R());
							}
							else
							{
								if (columnName.t("PSGNUM"))
								{
									Segment parentSegmentNumber = new Segment();
									parentSegmentNumber.O(parentNumber);
									this.SetColumnValue(i, parentSegmentNumber.R());
								}
								else
								{
									if (columnName.t("HLEVEL"))
									{
										Segment hierarchyLevel = new Segment();
										hierarchyLevel.O(level);
										this.SetColumnValue(i, hierarchyLevel.R());
									}
									else
									{
										if (columnName.t("SDATA"))
										{
											this.SetColumnValue(i, data.R());
										}
									}
								}
							}
						}
					}
				}
			}
			for (int i = 0; i < segment.GetChildCount(); i++)
			{
				SchemaSegment child = segment.GetChild(i);
				// Children pass row + 1, this row's SEGNUM, as their parent number. That is why
				// the parent row is written before them.
				this.AddDataRecord(child, row + 1, level + 1);
			}
		}
		private void FillControlRecord()
		{
			// Sizes the selected table to one row and fills row 0. Each column whose name matches
			// a control field takes that value from ControlFields, and other columns keep theirs.
			base.SetTableMode(1);
			this.SelectRow(0);
			for (int i = 0; i < this.GetColumns().p(); i++)
			{
				Segment name = new Segment();
				RfcParameter column = (RfcParameter)this.GetColumns().U(i);
				name.J(column.GetName());
				if (name.t("TABNAM"))
				{
					this.SetColumnValue(i, this.ControlFields.TabNam());
				}
				else
				{
					if (name.t("MANDT"))
					{
						this.SetColumnValue(i, this.ControlFields.Mandt());
					}
					else
					{
						if (name.t("DOCNUM"))
						{
							this.SetColumnValue(i, this.ControlFields.DocNum());
						}
						else
						{
							if (name.t("DOCREL"))
							{
								this.SetColumnValue(i, this.ControlFields.DocRel());
							}
							else
							{
								if (name.t("STATUS"))
								{
									this.SetColumnValue(i, this.ControlFields.Status());
								}
								else
								{
									if (name.t("DIRECT"))
									{
										this.SetColumnValue(i, this.ControlFields.Direct());
									}
									else
									{
										if (name.t("OUTMOD"))
										{
											this.SetColumnValue(i, this.ControlFields.OutMod());
										}
										else
										{
											if (name.t(""))
											{
												this.SetColumnValue(i, this.ControlFields.Reserved1());
											}
											else
											{
												if (name.t("TEST"))
												{
													this.SetColumnValue(i, this.ControlFields.Test());
												}
												else
												{
													if (name.t("IDOCTYP"))
													{
														this.SetColumnValue(i, this.ControlFields.IdocType());
													}
													else
													{
														if (name.t("CIMTYP"))
														{
															this.SetColumnValue(i, this.ControlFields.CimType());
														}
														else
														{
															if (name.t("MESTYP"))
															{
																this.SetColumnValue(i, this.ControlFields.MesTyp());
															}
															else
															{
																if (name.t("MESCOD"))
																{
																	this.SetColumnValue(i, this.ControlFields.MesCod());
																}
																else
																{
																	if (name.t("MESFCT"))
																	{
																		this.SetColumnValue(i, this.ControlFields.MesFct());
																	}
																	else
																	{
																		if (name.t("STD"))
																		{
																			this.SetColumnValue(i, this.ControlFields.Std());
																		}
																		else
																		{
																			if (name.t(""))
																			{
																				this.SetColumnValue(i, this.ControlFields.Reserved8());
																			}
																			else
																			{
																				if (name.t("STDMES"))
																				{
																					this.SetColumnValue(i, this.ControlFields.StdMes());
																				}
																				else
																				{
																					if (name.t("SNDPOR"))
																					{
																						this.SetColumnValue(i, this.ControlFields.SndPor());
																					}
																					else
																					{
																						if (name.t(""))
																						{
																							this.SetColumnValue(i, this.ControlFields.Reserved7());
																						}
																						else
																						{
																							if (name.t(""))
																							{
																								this.SetColumnValue(i, this.ControlFields.Reserved5());
																							}
																							else
																							{
																								if (name.t(""))
																								{
																									this.SetColumnValue(i, this.ControlFields.Reserved6());
																								}
																								else
																								{
																									if (name.t("SNDSAD"))
																									{
																										this.SetColumnValue(i, this.ControlFields.SndSad());
																									}
																									else
																									{
																										if (name.t("SNDLAD"))
																										{
																											this.SetColumnValue(i, this.ControlFields.SndLad());
																										}
																										else
																										{
																											if (name.t("RCVPOR"))
																											{
																												this.SetColumnValue(i, this.ControlFields.RcvPor());
																											}
																											else
																											{
																												if (name.t(""))
																												{
																													this.SetColumnValue(i, this.ControlFields.Reserved4());
																												}
																												else
																												{
																													if (name.t(""))
																													{
																														this.SetColumnValue(i, this.ControlFields.Reserved2());
																													}
																													else
																													{
																														if (name.t(""))
																														{
																															this.SetColumnValue(i, this.ControlFields.Reserved3());
																														}
																														else
																														{
																															if (name.t("RCVSAD"))
																															{
																																this.SetColumnValue(i, this.ControlFields.RcvSad());
																															}
																															else
																															{
																																if (name.t("RCVLAD"))
																																{
																																	this.SetColumnValue(i, this.ControlFields.RcvLad());
																																}
																																else
																																{
																																	if (name.t("CREDAT"))
																																	{
																																		this.SetColumnValue(i, this.ControlFields.CreDat());
																																	}
																																	else
																																	{
																																		if (name.t("CRETIM"))
																																		{
																																			this.SetColumnValue(i, this.ControlFields.CreTim());
																																		}
																																		else
																																		{
																																			if (name.t("REFINT"))
																																			{
																																				this.SetColumnValue(i, this.ControlFields.RefInt());
																																			}
																																			else
																																			{
																																				if (name.t("REFGRP"))
																																				{
																																					this.SetColumnValue(i, this.ControlFields.RefGrp());
																																				}
																																				else
																																				{
																																					if (name.t("REFMES"))
																																					{
																																						this.SetColumnValue(i, this.ControlFields.RefMes());
																																					}
																																					else
																																					{
																																						if (name.t("ARCKEY"))
																																						{
																																							this.SetColumnValue(i, this.ControlFields.ArcKey());
																																						}
																																						else
																																						{
																																							if (name.t("SERIAL"))
																																							{
																																								this.SetColumnValue(i, this.ControlFields.Serial());
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Always sets the column's string value, and also sets its text when the base
		/// IsProcessLogged returns true. base. matters here because this class's IsProcessLogged
		/// would clear the segment tree in the middle of a send.
		/// </summary>
		private void SetColumnValue(int index, string value)
		{
			RfcParameter column = (RfcParameter)this.GetColumns().U(index);
			column.SetString(value);
			if (base.IsProcessLogged())
			{
				column.SetText(value);
			}
		}
		/// <summary>
		/// SEGNAM gets the segment definition when UseSegmentType is on and G of the definition is
		/// above 0. Otherwise it gets the segment's name.
		/// </summary>
		protected internal string GetSegmentName(SchemaSegment segment)
		{
			string result;
			if (this.UseSegmentType && this.G(segment.GetSegmentDef()) > 0)
			{
				result = segment.GetSegmentDef();
			}
			else
			{
				result = segment.GetName();
			}
			return result;
		}
		/// <summary>
		/// A bare attribute returns the current value as a string, and one with a value stores it
		/// and returns an empty string. SegmentType is read-only, so a supplied value is ignored.
		/// Unknown names go to the base. ResetState turns the boolean flags back to their defaults,
		/// unlike Encoding.
		/// </summary>
		protected internal override string GetConfigValue(AttributeExpression attribute)
		{
			string result;
			if (attribute.NameEquals("Encoding"))
			{
				if (attribute.IsBare())
				{
					result = this.Encoding.R();
				}
				else
				{
					this.Encoding.J(attribute.GetValue());
					result = "";
				}
			}
			else
			{
				if (attribute.NameEquals("SegmentType"))
				{
					if (attribute.IsBare())
					{
						result = this.GetCurrentName();
					}
					else
					{
						result = "";
					}
				}
				else
				{
					if (attribute.NameEquals("UseSegmentType"))
					{
						if (attribute.IsBare())
						{
							result = Convert.ToString(this.UseSegmentType);
						}
						else
						{
							this.UseSegmentType = attribute.GetBool();
							result = "";
						}
					}
					else
					{
						if (attribute.NameEquals("SegmentTrimEnd"))
						{
							if (attribute.IsBare())
							{
								result = Convert.ToString(this.SegmentTrimEnd);
							}
							else
							{
								this.SegmentTrimEnd = attribute.GetBool();
								result = "";
							}
						}
						else
						{
							if (attribute.NameEquals("FixNonUnicodeChar"))
							{
								if (attribute.IsBare())
								{
									result = Convert.ToString(this.FixNonUnicodeChar);
								}
								else
								{
									this.FixNonUnicodeChar = attribute.GetBool();
									result = "";
								}
							}
							else
							{
								if (attribute.NameEquals("PreserveStartWS"))
								{
									if (attribute.IsBare())
									{
										result = Convert.ToString(this.PreserveStartWs);
									}
									else
									{
										this.PreserveStartWs = attribute.GetBool();
										result = "";
									}
								}
								else
								{
									result = base.GetConfigValue(attribute);
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
