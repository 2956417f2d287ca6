/*
 * Translates EDI input between formats by feeding it, one character at a time, into a segment
 * parser whose control-segment callbacks drive a stream writer. A run starts in GetDepth.
 * ConfigureWriter first picks the reader and writer standards from componentType, inputFormat and
 * outputFormat. The input is then read from inputStream, else inputFile, else inputData. The On*,
 * PushNode and PopNodeState methods track open interchange, group and transaction levels in
 * openState, raise events on the optional handler and hand each segment to the writer. Output goes
 * to outputStream when one is set, otherwise it is collected in outputText through WriteBytes, and
 * GenerateXmlEdi builds a placeholder XML skeleton from the schema registry.
 */
using System;
using System.IO;
using System.Text;

namespace ConnectionProperties {
	/// <summary>
	/// On construction it hands itself to its own parser as an IEdiSink and to the writer. The
	/// public On*, PushNode and PopNodeState methods are the entry points through which parsed
	/// control segments and loops reach the output.
	/// </summary>
	internal class EdiTranslator : X12Options, IEdiComponent, IEdiSettings {
		/// <summary>
		/// Text that is translated only when neither inputStream nor inputFile is set. An empty
		/// string still opens and closes a parse and then goes through VerifyComplete.
		/// </summary>
		private string inputData = "";

		/// <summary>
		/// Read only by CreateOutputStream, and ResetState turns it back off.
		/// </summary>
		private bool overwrite;

		public void SetOverwrite(bool value) {
			overwrite = value;
		}

		/// <summary>
		/// Used only when inputStream is null, and it takes precedence over inputData.
		/// </summary>
		private string inputFile = "";

		public void SetInputFile(string value) {
			inputFile = value;
		}

		/// <summary>
		/// Collects decoded output when there is no outputStream. It is cleared at the start of
		/// every run and by ResetState.
		/// </summary>
		private TextBuilder outputText = new TextBuilder();

		/// <summary>
		/// Returns the text collected in outputText, which holds output only when the last run had
		/// no output stream.
		/// </summary>
		public string GetStandard() {
			string text = outputText.w();
			return text;
		}

		private string outputFile = "";
		/// <summary>
		/// Takes the values 0, 1 or 2. Only with 0 (input in the standard chosen by componentType)
		/// are renames applied and input trailers written; ConfigureWriter switches the reader to
		/// standard 2 or 6 for values 1 and 2.
		/// </summary>
		private int inputFormat;
		/// <summary>
		/// ResetState sets it to 1. ConfigureWriter maps 2 to writer standard 6 and 1 to writer
		/// standard 2 when the input is native.
		/// </summary>
		private int outputFormat;
		private bool includeFooters;
		/// <summary>
		/// Decides whether GetDepth closes a caller-supplied outputStream after a run. A stream
		/// that GetDepth opens from outputFile is closed regardless.
		/// </summary>
		private bool closeStreamAfterTranslate;
		private bool crossFieldValidation;
		private bool fieldDatatypeValidation;
		private bool expandQualifierValues;
		private int lastIndex;
		/// <summary>
		/// Takes the values 0 to 5 and selects the default delimiters and the standard numbers used
		/// by ConfigureWriter. ResetState sets it to 1.
		/// </summary>
		private int componentType;

		public int GetComponentType() {
			int value = componentType;
			return value;
		}

		/// <summary>
		/// Only an actual change drops the cached delimiters. Setting 1 when it is already 1 keeps
		/// custom delimiters, while going from 1 to 0 discards them.
		/// </summary>
		public void SetComponentType(int value) {
			bool unchanged = componentType == value;
			if (!unchanged) {
				componentType = value;
				this.ResetDelimiters();
			}
		}

		/// <summary>
		/// With mapped codes, 2 to 6 select componentType 0 to 4 and native input (inputFormat 0),
		/// 0 gives inputFormat 1, and any other code gives 2. For example, code 4 sets
		/// componentType 2 and inputFormat 0. Without mapping, the value is stored as inputFormat
		/// unchanged.
		/// </summary>
		public void SetFormatCode(int value) {
			bool mapped = formatCodesMapped;
			if (mapped) {
				if (value == 2) {
					SetComponentType(0);
					this.inputFormat = 0;
				}
				else if (value == 3) {
					SetComponentType(1);
					this.inputFormat = 0;
				}
				else if (value == 4) {
					SetComponentType(2);
					this.inputFormat = 0;
				}
				else if (value == 5) {
					SetComponentType(3);
					this.inputFormat = 0;
				}
				else if (value == 6) {
					SetComponentType(4);
					this.inputFormat = 0;
				}
				else if (value == 0) {
					this.inputFormat = 1;
				}
				else {
					this.inputFormat = 2;
				}
			} else {
				this.inputFormat = value;
			}
		}

		/// <summary>
		/// Passed unchanged to writer.SetSegmentSuffix before each run. ResetState sets it to 3.
		/// </summary>
		private int segmentSuffix;
		/// <summary>
		/// Bit flags for open envelopes: 1 is an interchange, 2 a functional group and 4 a
		/// transaction set. Start handlers set a bit, end handlers clear it, and VerifyComplete
		/// fails if any bit is left set.
		/// </summary>
		private int openState;
		/// <summary>
		/// Passed to parser.e before each run. The read path in ReadSetting turns null into an
		/// empty string.
		/// </summary>
		private string isaDelimiter;
		/// <summary>
		/// Set by any delimiter write in ReadSetting and cleared together with the cache. While it
		/// is set, the cached delimiters override the dialect defaults on both the reader and the
		/// writer.
		/// </summary>
		private bool customDelimiters;
		private bool useSchemaId;

		public void SetUseSchemaId(bool value) {
			useSchemaId = value;
		}

		private bool preserveWhitespace;
		private bool allowShortIsa;
		/// <summary>
		/// Decodes stream and file input. Unless outputEncoding is non-empty, it is also the
		/// writer's character encoding.
		/// </summary>
		private string encoding = "ASCII";

		/// <summary>
		/// Returns the input encoding name. base.GetActiveRule is a different member that returns
		/// the active dialect.
		/// </summary>
		public string GetActiveRule() {
			string value = encoding;
			return value;
		}

		public void SetEncodingName(string value) {
			encoding = value;
		}

		/// <summary>
		/// An empty value means the output uses the input encoding.
		/// </summary>
		private string outputEncoding = "";

		public string GetOutputEncoding() {
			string value = outputEncoding;
			return value;
		}

		public void SetOutputEncoding(string value) {
			outputEncoding = value;
		}

		/// <summary>
		/// When set, a functional group is opened around transactions that arrive without one and
		/// closed at interchange end. GenerateXmlEdi also wraps its TransactionSet in a
		/// FunctionalGroup element.
		/// </summary>
		private bool alwaysOutputFunctionalGroup;
		private bool outputDelimitersAttr;
		private bool includeMeta;
		private bool includeNullAttr;
		/// <summary>
		/// True only while GetDepth is running, and EnsureNotBusy rejects a second run started
		/// during that time.
		/// </summary>
		private bool busy;
		private SegmentWriter parser;
		private EdiStreamWriter writer;
		/// <summary>
		/// The last segment seen by any handler. GetFieldValue reads from it, and it keeps its
		/// value after a run until ResetState clears it.
		/// </summary>
		private ControlNode currentSegment;
		private IEdiEventHandler eventHandler;
		/// <summary>
		/// Switches SetFormatCode between mapped codes and raw values. It also makes GetDepth
		/// refuse an input format equal to the output format.
		/// </summary>
		protected internal bool formatCodesMapped;
		private string renamingRulesData = "";

		/// <summary>
		/// A handler that is null or does not implement IEdiEventHandler is ignored, and every
		/// Raise method then does nothing. The parser and writer are created before ResetState
		/// runs, because ResetState calls parser.N and writer.Reset on them.
		/// </summary>
		public EdiTranslator(object handler, object owner) : base(owner) {
			bool skip = handler == null || !(handler is IEdiEventHandler);
			if (!skip) {
				eventHandler = (IEdiEventHandler) handler;
			}
			this.parser = new SegmentWriter(this);
			this.parser.w((IEdiSink) this);
			writer = new EdiStreamWriter(this, new object());
			currentSegment = null;
			// ResetState does not touch these defaults, so later writes to them survive
			// ClearSettings; the exception is xmlNamespace, which ClearSettings restores.
			closeStreamAfterTranslate = true;
			crossFieldValidation = false;
			fieldDatatypeValidation = false;
			includeFooters = true;
			encoding = "ASCII";
			xmlNamespace = "http://www.xmledi.example";
			formatCodesMapped = true;
			outputDelimitersAttr = true;
			includeMeta = true;
			includeNullAttr = true;
			expandQualifierValues = false;
			this.ResetDelimiters();
			ResetState();
		}

		/// <summary>
		/// Returns per-run inputs, outputs, formats and the component type to their defaults. It
		/// empties the loop path, rename lists, pending schemas and warnings, and resets both
		/// parser and writer. Encoding, validation flags, footers and the meta XML strings keep
		/// their values.
		/// </summary>
		private void ResetState() {
			overwrite = false;
			this.inputFormat = 0;
			outputFormat = 1;
			inputData = "";
			inputFile = "";
			outputText.a();
			outputFile = "";
			inputStream = null;
			outputStream = null;
			lastIndex = -1;
			componentType = 1;
			segmentSuffix = 3;
			openState = 0;
			customDelimiters = false;
			useSchemaId = false;
			preserveWhitespace = false;
			allowShortIsa = false;
			isaDelimiter = "";
			alwaysOutputFunctionalGroup = false;
			busy = false;
			currentSegment = null;
			loopPath.Clear();
			renameFrom.Clear();
			renameTo.Clear();
			this.pendingSchemas.Clear();
			this.parser.N();
			writer.Reset();
			pendingWarnings.Clear();
			logText.a();
		}

		/// <summary>
		/// Maps the standard number to a componentType before delegating: 0→1, 1→0, 3→2, 4→3 and
		/// 5→4. Other numbers, such as 2, 6 and 7, leave componentType unchanged, so
		/// ConfigureWriter can switch the reader to 2 or 6 without losing the type. A real type
		/// change drops the custom delimiters through SetComponentType before they are checked
		/// below.
		/// </summary>
		public override void SetStandard(int standard) {
			int type = componentType;
			switch (standard) {
				case 0:
					type = 1;
					break;
				case 1:
					type = 0;
					break;
				case 3:
					type = 2;
					break;
				case 4:
					type = 3;
					break;
				case 5:
					type = 4;
					break;
			}
			SetComponentType(type);
			base.SetStandard(standard);
			// For dialect id 2, the dialect is cast to GsRule and receives the three meta XML
			// strings, the XML comment setting and the whitespace flag.
			EdiDialect dialect = base.GetActiveRule();
			if (dialect.GetDialectId() == 2) {
				GsRule rule = (GsRule) dialect;
				rule.o(ixMetaXml);
				rule.u(this.gsMetaXml);
				rule.B(txMetaXml);
				rule.F(this.GetUseXmlComments());
				rule.w(preserveWhitespace);
			}
			// Custom delimiters replace the dialect's own delimiters, and the dialect is then
			// handed to the parser.
			if (customDelimiters) {
				dialect.SetDelimiters(GetDelimiterSet());
			}
			this.parser.Q(dialect);
		}

		/// <summary>
		/// Runs one translation. The format checks come first and throw 1105. Then per-run state is
		/// reset, the standards are configured and the input source is chosen in the order
		/// inputStream, inputFile, inputData. VerifyComplete runs after parsing, so input that
		/// leaves an envelope open fails the run.
		/// </summary>
		public void GetDepth() {
			EnsureNotBusy();
			bool closeOutput;
			// Rejects the pairing 1→2 and 2→1 between the two format fields. For example,
			// inputFormat 1 with outputFormat 2 makes this false and throws, while 0 with 2
			// passes.
			bool supported = (this.inputFormat != 1 || outputFormat != 2) && (this.inputFormat != 2 || !(outputFormat == 1));
			if (!supported) {
				throw new EdiException(1105, "Translation between JSON and XML is not supported.");
			}
			// Only checked when format codes are mapped. In that mode inputFormat 1 with
			// outputFormat 1 is refused, while unmapped raw values may be equal.
			supported = !formatCodesMapped || !(this.inputFormat == outputFormat);
			if (!supported) {
				throw new EdiException(1105, "InputFormat and OutputFormat must be different.");
			}
			this.ResetTranslation();
			ConfigureWriter();
			outputText.a();
			// busy is set after ResetTranslation, because that call clears it.
			busy = true;
			closeOutput = closeStreamAfterTranslate;
			try {
				// A stream opened here from outputFile is always closed at the end, whatever
				// closeStreamAfterTranslate says. A caller's own stream is closed only when that
				// flag is true.
				if (outputStream == null && !EdiStrings.D(outputFile)) {
					closeOutput = true;
					outputStream = CreateOutputStream(outputFile);
				}
				if (inputStream != null) {
					ParseStream(inputStream);
				} else if (!EdiStrings.D(inputFile)) {
					ParseFile(inputFile);
				} else {
					this.ParseString(inputData);
				}
				this.VerifyComplete();
			}
			finally {
				// busy is cleared even when parsing throws, so the component can run again. An
				// IOException raised while closing the output is ignored, and the field is nulled
				// only if ZL returns normally.
				busy = false;
				if (closeOutput && outputStream != null) {
					try {
						outputStream.ZL();
						outputStream = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Meta XML strings that SetStandard pushes into a GsRule input dialect. They are set
		/// through ReadSetting and cleared only by ClearSettings.
		/// </summary>
		private string ixMetaXml = "";
		private string gsMetaXml = "";

		private string txMetaXml = "";

		/// <summary>
		/// Stack of open loop names kept by PushNode and PopNodeState. BuildPath uses it to qualify
		/// segment names.
		/// </summary>
		private NodeList loopPath = new NodeList();
		/// <summary>
		/// Parallel lists: the name at an index in renameFrom is replaced by the entry at the same
		/// index in renameTo. ResetState empties both.
		/// </summary>
		private NodeList renameFrom = new NodeList();
		private NodeList renameTo = new NodeList();

		private NodeList pendingWarnings = new NodeList();

		/// <summary>
		/// Compared with ResetState alone, it also clears the meta XML and restores the namespace.
		/// Encoding, validation and footer flags keep their current values.
		/// </summary>
		public virtual void ClearSettings() {
			ixMetaXml = "";
			this.gsMetaXml = "";
			txMetaXml = "";
			xmlNamespace = "http://www.xmledi.example";
			ResetState();
		}

		private string xmlNamespace = "http://www.xmledi.example";
		private NodeList pendingSchemas = new NodeList();

		/// <summary>
		/// Keeps the writer in step with the base. base.GetDepth is the inherited value, not this
		/// class's GetDepth, which would start a translation.
		/// </summary>
		public override void SaveToString(string value) {
			base.SaveToString(value);
			writer.SetDepth(base.GetDepth());
			writer.SaveToString(value);
		}

		/// <summary>
		/// The same schema goes to the writer, so reading and writing share one registry.
		/// </summary>
		public override void SetSchemaRegistry(EdiSchema schema) {
			base.SetSchemaRegistry(schema);
			writer.SetSchemaRegistry(schema);
		}

		/// <summary>
		/// Unlike SaveToString, the stream itself is not passed to the writer. Only the depth and
		/// the base's current schema registry are copied across.
		/// </summary>
		public override void SaveToStream(ByteStream stream) {
			base.SaveToStream(stream);
			writer.SetDepth(base.GetDepth());
			writer.SetSchemaRegistry(GetSchemaRegistry());
		}

		public bool GetExpandQualifierValues() {
			bool value = expandQualifierValues;
			return value;
		}

		/// <summary>
		/// This setter changes only the local flag. The ReadSetting write path also forwards the
		/// new value to the writer.
		/// </summary>
		public void SetExpandQualifierValues(bool value) {
			expandQualifierValues = value;
		}

		private TextBuilder logText = new TextBuilder();
		/// <summary>
		/// When non-null, it wins over inputFile and inputData. ResetState clears both streams.
		/// </summary>
		private ByteStream inputStream = null;
		/// <summary>
		/// When null, WriteBytes appends decoded text to outputText instead of writing here.
		/// </summary>
		private ByteStream outputStream = null;

		/// <summary>
		/// Each branch is keyed by setting.u on a setting name. When setting.l() holds, the branch
		/// returns the current value as text. Otherwise it stores a value taken from the setting
		/// and falls through to the final return of an empty string. Booleans and numbers are
		/// turned into text with string.Concat, so true comes back as "True".
		/// </summary>
		protected internal override string ReadSetting(ChannelRequest setting) {
			bool skip = !setting.u("Encoding");
			if (!skip) {
				skip = !setting.l();
				if (!skip) {
					return GetActiveRule();
				}
				// After Encoding is stored, control does not return here. It goes on through the
				// later name tests and, when none of them match, ends at base.ReadSetting.
				this.SetEncodingName(setting.i());
			}
			skip = !setting.u("OutputEncoding");
			if (!skip) {
				skip = !setting.l();
				if (!skip) {
					return GetOutputEncoding();
				}
				SetOutputEncoding(setting.i());
			} else {
				skip = !setting.u("CrossFieldValidationEnabled");
				if (!skip) {
					skip = !setting.l();
					if (!skip) {
						return string.Concat(crossFieldValidation);
					}
					crossFieldValidation = setting.G();
				} else {
					skip = !setting.u("FieldDatatypeValidationEnabled");
					if (!skip) {
						skip = !setting.l();
						if (!skip) {
							return string.Concat(fieldDatatypeValidation);
						}
						fieldDatatypeValidation = setting.G();
					} else {
						skip = !setting.u("RenamingRulesData");
						if (!skip) {
							skip = !setting.l();
							if (!skip) {
								return renamingRulesData;
							}
							renamingRulesData = setting.i();
						} else {
							skip = !setting.u("CloseStreamAfterTranslate");
							if (!skip) {
								skip = !setting.l();
								if (!skip) {
									return string.Concat(closeStreamAfterTranslate);
								}
								closeStreamAfterTranslate = setting.G();
							} else {
								skip = !setting.u("ComponentType");
								if (!skip) {
									skip = !setting.l();
									if (!skip) {
										return string.Concat(this.GetComponentType());
									}
									this.SetComponentType(setting.a());
								} else {
									skip = !setting.u("IXMetaXML");
									if (!skip) {
										skip = !setting.l();
										if (!skip) {
											return ixMetaXml;
										}
										ixMetaXml = setting.i();
									} else {
										skip = !setting.u("GSMetaXML");
										if (!skip) {
											skip = !setting.l();
											if (!skip) {
												return this.gsMetaXml;
											}
											this.gsMetaXml = setting.i();
										} else {
											skip = !setting.u("TXMetaXML");
											if (!skip) {
												skip = !setting.l();
												if (!skip) {
													return txMetaXml;
												}
												txMetaXml = setting.i();
											} else {
												// These four names are passed to the writer first
												// and then to the base, and the base's result is
												// returned for reads and writes alike.
												skip = !setting.u("XsdLoopIdentifier") && !setting.u("XsdRootElement") && !setting.u("SchemaDictionaryFile") && !setting.u("UseXMLComments");
												if (!skip) {
													writer.ReadSetting(setting);
													return base.ReadSetting(setting);
												}
												skip = !setting.u("IncludeFooters");
												if (!skip) {
													skip = !setting.l();
													if (!skip) {
														return string.Concat(includeFooters);
													}
													includeFooters = setting.G();
												} else {
													skip = !setting.u("AllowShortISA");
													if (!skip) {
														skip = !setting.l();
														if (!skip) {
															return string.Concat(allowShortIsa);
														}
														allowShortIsa = setting.G();
													} else {
														skip = !setting.u("ISADelimiter");
														if (!skip) {
															skip = !setting.l();
															if (!skip) {
																return isaDelimiter ?? "";
															}
															isaDelimiter = setting.i();
														} else {
															skip = !setting.u("AllowTrailingSeparator");
															if (!skip) {
																skip = !setting.l();
																if (!skip) {
																	return string.Concat(this.parser.p());
																}
																this.parser.V(setting.G());
															} else {
																// EDIStandardVersion can only be read. A write skips
																// this branch and, if no later name matches, reaches
																// base.ReadSetting.
																skip = !setting.l() || !setting.u("EDIStandardVersion");
																if (!skip) {
																	return GetRuleName();
																}
																skip = !setting.u("ElementDelimiter");
																if (!skip) {
																	skip = !setting.l();
																	if (!skip) {
																		return string.Concat(GetDelimiterSet().GetElementSeparator());
																	}
																	// GetDelimiterSet returns the cache or a fresh
																	// default set for the current componentType. Storing
																	// it in delimiters makes later writes edit the same
																	// set, so writing ElementDelimiter and then
																	// SegmentDelimiter keeps both. A later change of
																	// componentType discards them.
																	delimiters = GetDelimiterSet();
																	delimiters.SetElementSeparator(ReadCharProperty(setting));
																	customDelimiters = true;
																} else {
																	skip = !setting.u("SegmentDelimiter");
																	if (!skip) {
																		skip = !setting.l();
																		if (!skip) {
																			return string.Concat(GetDelimiterSet().GetSegmentTerminator());
																		}
																		delimiters = GetDelimiterSet();
																		// Segment and repetition delimiters are read with
																		// ReadCharOrDefault(setting, true). Element,
																		// component and release characters go through
																		// ReadCharProperty.
																		delimiters.SetSegmentTerminator(ReadCharOrDefault(setting, true));
																		customDelimiters = true;
																	} else {
																		skip = !setting.u("ComponentDelimiter");
																		if (!skip) {
																			skip = !setting.l();
																			if (!skip) {
																				return string.Concat(GetDelimiterSet().GetSubElementSeparator());
																			}
																			delimiters = GetDelimiterSet();
																			delimiters.SetSubElementSeparator(ReadCharProperty(setting));
																			customDelimiters = true;
																		} else {
																			skip = !setting.u("ReleaseChar");
																			if (!skip) {
																				skip = !setting.l();
																				if (!skip) {
																					return string.Concat(GetDelimiterSet().GetReleaseCharacter());
																				}
																				delimiters = GetDelimiterSet();
																				delimiters.SetReleaseCharacter(ReadCharProperty(setting));
																				customDelimiters = true;
																			} else {
																				skip = !setting.u("RepetitionChar");
																				if (!skip) {
																					skip = !setting.l();
																					if (!skip) {
																						return string.Concat(GetDelimiterSet().GetRepetitionSeparator());
																					}
																					delimiters = GetDelimiterSet();
																					delimiters.SetRepetitionSeparator(ReadCharOrDefault(setting, true));
																					customDelimiters = true;
																				} else {
																					skip = !setting.u("ExpandQualifierValues");
																					if (!skip) {
																						skip = !setting.l();
																						if (!skip) {
																							return string.Concat(GetExpandQualifierValues());
																						}
																						SetExpandQualifierValues(setting.G());
																						// The new value is pushed to the writer straight
																						// away, so the next run's output uses it.
																						writer.SetExpandQualifierValues(GetExpandQualifierValues());
																					} else {
																						// IncludeUNA and IncludeEmptyElements are held only
																						// by the writer, and both reads and writes return
																						// the writer's result.
																						skip = !setting.u("IncludeUNA") && !setting.u("IncludeEmptyElements");
																						if (!skip) {
																							return writer.ReadSetting(setting);
																						}
																						skip = !setting.u("Namespace");
																						if (!skip) {
																							skip = !setting.l();
																							if (!skip) {
																								return xmlNamespace;
																							}
																							xmlNamespace = setting.i();
																						} else {
																							skip = !setting.u("UseSchemaId");
																							if (!skip) {
																								skip = !setting.l();
																								if (!skip) {
																									return string.Concat(useSchemaId);
																								}
																								useSchemaId = setting.G();
																							} else {
																								skip = !setting.u("PreserveWhitespace");
																								if (!skip) {
																									skip = !setting.l();
																									if (!skip) {
																										return string.Concat(preserveWhitespace);
																									}
																									preserveWhitespace = setting.G();
																								} else {
																									// GenerateXMLEDI can only be read, and each read
																									// rebuilds the skeleton from the current schema
																									// registry.
																									skip = !setting.u("GenerateXMLEDI") || !setting.l();
																									if (!skip) {
																										return GenerateXmlEdi();
																									}
																									skip = !setting.u("GenerateXMLEDIIncludeMeta");
																									if (!skip) {
																										skip = !setting.l();
																										if (!skip) {
																											return string.Concat(includeMeta);
																										}
																										includeMeta = setting.G();
																									} else {
																										skip = !setting.u("GenerateXMLEDIIncludeNullAttr");
																										if (!skip) {
																											skip = !setting.l();
																											if (!skip) {
																												return string.Concat(includeNullAttr);
																											}
																											includeNullAttr = setting.G();
																										} else {
																											// GetFieldValue can only be read. setting.D()
																											// supplies the comma-separated path, and a null
																											// result from an invalid path is returned as is.
																											skip = !setting.u("GetFieldValue") || !setting.l();
																											if (!skip) {
																												return GetFieldValue(setting.D());
																											}
																											skip = !setting.u("AlwaysOutputFunctionalGroup");
																											if (!skip) {
																												skip = !setting.l();
																												if (!skip) {
																													return string.Concat(alwaysOutputFunctionalGroup);
																												}
																												alwaysOutputFunctionalGroup = setting.G();
																											} else {
																												skip = !setting.u("OutputDelimitersAttrInXML");
																												if (!skip) {
																													skip = !setting.l();
																													if (!skip) {
																														return string.Concat(outputDelimitersAttr);
																													}
																													outputDelimitersAttr = setting.G();
																												} else {
																													// The last control numbers come from the parser and
																													// can only be read. A write matches here but changes
																													// nothing and returns the empty string.
																													skip = !setting.u("LastIXControlNumber");
																													if (!skip) {
																														skip = !setting.l();
																														if (!skip) {
																															return this.parser.V() ?? "";
																														}
																													} else {
																														skip = !setting.u("LastTransactionControlNumber");
																														if (!skip) {
																															skip = !setting.l();
																															if (!skip) {
																																return this.parser.e() ?? "";
																															}
																														} else {
																															// Any name not listed above is handled by the base.
																															return base.ReadSetting(setting);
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
			return "";
		}

		/// <summary>
		/// Drops the cache, so the next GetDelimiterSet call builds defaults for the current
		/// componentType.
		/// </summary>
		private void ResetDelimiters() {
			customDelimiters = false;
			delimiters = null;
		}

		private DelimiterSet delimiters = null;

		/// <summary>
		/// Returns the cached set, or else builds a default one without caching it. Types 0 to 4
		/// each have a dialect that fills the new set, while type 5 or any other value leaves it as
		/// constructed. Callers that edit the result must store it in delimiters for the edit to
		/// last.
		/// </summary>
		private DelimiterSet GetDelimiterSet() {
			DelimiterSet created;
			EdifactDialect edifact;
			IsaRule isa;
			RepetitionRule repetition;
			NullRule none;
			Hl7SegmentParser hl7;
			DelimiterSet result;
			bool exists = !(delimiters == null);
			if (!exists) {
				created = new DelimiterSet();
				if (componentType == 0) {
					edifact = new EdifactDialect();
					edifact.ConfigureDelimiters(created);
				} else if (componentType == 1) {
					isa = new IsaRule();
					isa.ConfigureDelimiters(created);
				} else if (componentType == 2) {
					repetition = new RepetitionRule();
					repetition.ConfigureDelimiters(created);
				} else if (componentType == 3) {
					none = new NullRule();
					none.ConfigureDelimiters(created);
				} else if (componentType == 4) {
					hl7 = new Hl7SegmentParser();
					hl7.ConfigureDelimiters(created);
				}
				result = created;
			} else {
				result = delimiters;
			}
			return result;
		}

		/// <summary>
		/// Converts the first field's current text through EdiStrings.o and returns 0 for a segment
		/// with no fields. The group and transaction end events receive this number.
		/// </summary>
		private int GetSegmentCount(ControlNode segment) {
			FieldRepetitions field;
			int count;
			bool hasFields = segment.V() > 0;
			if (!hasFields) {
				count = 0;
			} else {
				field = segment.i(0);
				count = EdiStrings.o(field.CurrentText());
			}
			return count;
		}

		/// <summary>
		/// Throws 1100 while a run is in progress.
		/// </summary>
		private void EnsureNotBusy() {
			bool idle = !busy;
			if (!idle) {
				throw new EdiException(1100, "Component is busy.");
			}
		}

		/// <summary>
		/// Uses the same bracket as the stream and file readers: parser.D before the first
		/// character and parser.F after the last. An empty string still runs both.
		/// </summary>
		private void ParseString(string data) {
			this.parser.D();
			for (int index = 0; index < data.Length; index++) {
				this.parser.B(data[index]);
			}
			this.parser.F();
		}

		/// <summary>
		/// Decodes with Encoding.GetEncoding(encoding), so an unknown encoding name throws there
		/// before any character is parsed. It reads in chunks of 10000 characters and calls nO(0)
		/// after each chunk. An IOException is rethrown as EdiException 303.
		/// </summary>
		private void ParseStream(ByteStream input) {
			StreamReader reader = null;
			try {
				reader = new StreamReader((Stream) input, Encoding.GetEncoding(encoding));
				char[] buffer = new char[10000];
				int read = 0;
				this.parser.D();
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
					for (int index = 0; index < read; index++) {
						this.parser.B(buffer[index]);
					}
					nO(0);
				}
				this.parser.F();
			}
			catch (IOException e) {
				throw new EdiException(e, 303, EdiException.G(e));
			}
		}

		/// <summary>
		/// Opens the file through CollectionUtil.t with the input encoding and reads it in the same
		/// chunk size as ParseStream. The finally block closes the reader whether or not parsing
		/// fails and ignores an IOException on close.
		/// </summary>
		private void ParseFile(string path) {
			TextReader reader = null;
			try {
				reader = CollectionUtil.t(new FileInputSource(path), encoding);
				char[] buffer = new char[10000];
				int read = 0;
				this.parser.D();
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
					for (int index = 0; index < read; index++) {
						this.parser.B(buffer[index]);
					}
				}
				this.parser.F();
			}
			catch (IOException e) {
				throw new EdiException(e, 303, "Could not parse EDI file: " + EdiException.G(e));
			}
			finally {
				if (reader != null) {
					try {
						reader.Close();
						reader = null;
					}
					catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Leftover parser text, after trimming whitespace, fails with 1014. The open bits are
		/// tested innermost first, so input that stops inside a transaction reports the open
		/// transaction rather than its group or interchange.
		/// </summary>
		private void VerifyComplete() {
			string remainder = this.parser.u().Trim();
			bool failed = remainder.Length > 0;
			if (failed) {
				throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
			}
			failed = (openState & 4) != 0;
			if (failed) {
				throw new EdiException(1015, "Invalid input: Document contains an open transaction set.");
			}
			failed = (openState & 2) != 0;
			if (failed) {
				throw new EdiException(1015, "Invalid input: Document contains an open functional group.");
			}
			failed = (openState & 1) != 0;
			if (failed) {
				throw new EdiException(1015, "Invalid input: Document contains an open interchange.");
			}
		}

		/// <summary>
		/// Prepares both sides for a run: writer encoding and checks first, then reader and writer
		/// standards by componentType, then delimiters, suffix and the parser's validation options.
		/// It must run after ResetTranslation, because the standards it sets are the ones used
		/// while parsing.
		/// </summary>
		private void ConfigureWriter() {
			writer.SetCharacterEncoding(outputEncoding.Length > 0 ? GetOutputEncoding() : GetActiveRule());
			writer.SetCheckIsaQualifiers(base.IsCheckingIsaQualifiers());
			writer.SetSixDigitDateAllowed(IsSixDigitDateAllowed());
			// For each type, the reader standard is n when inputFormat is 0, 2 when it is 1 and 6
			// when it is 2, with n being 1, 0, 7, 3, 4 and 5 for types 0, 1, 5, 2, 3 and 4. For
			// example, type 1 with inputFormat 0 and outputFormat 1 reads with standard 0 and
			// writes with 2, passing 0 to the writer's GsRule.
			if (componentType == 0) {
				if (this.inputFormat == 0) {
					// SetStandard(1) maps back to componentType 0, so this call leaves the type as
					// it was. Standards 2, 6 and 7 have no mapping and do not change it either.
					SetStandard(1);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(1);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(1);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(1);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(1);
					writer.SetStandard(1);
				}
			}
			else if (componentType == 1) {
				if (this.inputFormat == 0) {
					SetStandard(0);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(0);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(0);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(0);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(0);
					writer.SetStandard(0);
				}
			}
			else if (componentType == 5) {
				if (this.inputFormat == 0) {
					SetStandard(7);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(7);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(7);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(7);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(7);
					writer.SetStandard(7);
				}
			}
			else if (componentType == 2) {
				if (this.inputFormat == 0) {
					SetStandard(3);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(3);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(3);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(3);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(3);
					writer.SetStandard(3);
				}
			}
			else if (componentType == 3) {
				if (this.inputFormat == 0) {
					SetStandard(4);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(4);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(4);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(4);
					// For types 3 and 4 with inputFormat 1, the reader's GsRule is also given the
					// type's standard number through sp.
					GsRule rule = (GsRule) base.GetActiveRule();
					rule.sp(4);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(4);
					writer.SetStandard(4);
				}
			}
			else if (componentType == 4) {
				if (this.inputFormat == 0) {
					SetStandard(5);
					if (outputFormat == 2) {
						writer.SetStandard(6);
						EdifactStandard edifact = (EdifactStandard) writer.GetActiveRule();
						edifact.j(5);
					}
					else if (outputFormat == 1) {
						writer.SetStandard(2);
						GsRule rule = (GsRule) writer.GetActiveRule();
						rule.sp(5);
						rule.k(xmlNamespace);
						rule.sm(outputDelimitersAttr);
					}
				}
				else if (this.inputFormat == 1) {
					SetStandard(2);
					writer.SetStandard(5);
					GsRule rule = (GsRule) base.GetActiveRule();
					rule.sp(5);
				}
				else if (this.inputFormat == 2) {
					SetStandard(6);
					EdifactStandard edifact = (EdifactStandard) base.GetActiveRule();
					edifact.j(5);
					writer.SetStandard(5);
				}
			}
			// Custom delimiters reach the writer through SetCurrentSegment. Without them, the
			// writer keeps its standard's own delimiters unless BeginInterchange copies the
			// input's delimiters.
			if (customDelimiters) {
				writer.SetCurrentSegment(delimiters);
			}
			writer.SetSegmentSuffix(segmentSuffix);
			writer.ApplyStandardFlag(useSchemaId);
			writer.SetSkipMemoryStream(true);
			// The writer is set to validation level 0, while the parser takes the base's
			// validation level together with the ISA and field validation options.
			writer.SetValidationLevel(0);
			this.parser.H(base.GetValidationLevel());
			this.parser.F(allowShortIsa);
			this.parser.e(isaDelimiter);
			this.parser.j(crossFieldValidation);
			this.parser.i(fieldDatatypeValidation);
		}

		/// <summary>
		/// Clears only per-run state: the parser, the writer, the open bits and the loop path. It
		/// also copies the JSON prefix and comment options from the base to the writer. Inputs,
		/// outputs and currentSegment keep their values.
		/// </summary>
		private void ResetTranslation() {
			this.parser.N();
			writer.Reset();
			writer.SetJsonElementPrefix(GetJsonElementPrefix());
			writer.SetOutputCommentsAsJson(IsOutputCommentsAsJson());
			busy = false;
			openState = 0;
			loopPath.Clear();
		}

		/// <summary>
		/// Only input in format 0 is renamed, and the first match in renameFrom wins. For example,
		/// renameFrom ["N1","N1"] with renameTo ["A","B"] turns N1 into A. Names that do not match,
		/// and all names for other formats, are returned unchanged.
		/// </summary>
		private string RenameElement(string name) {
			if (this.inputFormat == 0) {
				for (int count = renameFrom.Count, index = 0; index < count; index++) {
					if (name.Equals(renameFrom[index])) {
						return (string) renameTo[index];
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Joins the open loop names with "/" in front of the name. For example, loopPath
		/// ["L1","L2"] and name "N1" give "L1/L2/N1", while an empty path gives just "N1".
		/// </summary>
		private string BuildPath(string name) {
			int count = loopPath.Count;
			string path;
			bool empty = count == 0;
			if (empty) {
				return name;
			}
			path = "";
			for (int index = 0; index < count; index++) {
				path = path + (string) loopPath[index] + "/";
			}
			path += name;
			return path;
		}

		/// <summary>
		/// A name for which EdiStrings.D holds is rejected with 1000. When overwrite is off and
		/// EdiStrings.k holds, it is rejected with 304. Any exception from opening the file is also
		/// turned into 304 naming the file.
		/// </summary>
		private ByteStream CreateOutputStream(string fileName) {
			ByteStream stream;
			bool valid;
			valid = !EdiStrings.D(fileName);
			if (!valid) {
				throw new EdiException(1000, "The file name cannot be empty.");
			}
			valid = overwrite || !EdiStrings.k(fileName);
			if (!valid) {
				throw new EdiException(304, "File exists and overwrite is set to false.");
			}
			stream = null;
			try {
				stream = new FileOutputStream(fileName);
			}
			catch (Exception) {
				throw new EdiException(304, "Failed to create output stream for the file '" + fileName + "'.");
			}
			return stream;
		}

		/// <summary>
		/// The UNA branch runs only when both parser.Q() and the writer's IncludeUna hold. In that
		/// case the input dialect's delimiters are copied to the output unless custom delimiters
		/// were set. The header's elements are written only for output dialects that allow repeats.
		/// </summary>
		private void BeginInterchange(ControlNode segment) {
			EdiDialect outputDialect = writer.GetActiveRule();
			EdiDialect inputDialect;
			bool skip;
			skip = !this.parser.Q() || !writer.GetIncludeUna();
			if (!skip) {
				writer.SetIncludeUna(true);
				skip = customDelimiters;
				if (!skip) {
					inputDialect = base.GetActiveRule();
					outputDialect.SetDelimiters(inputDialect.GetDelimiters());
				}
			}
			writer.StartInterchange("");
			skip = !outputDialect.AllowsRepeats();
			if (!skip) {
				WriteElements(segment);
			}
		}

		/// <summary>
		/// When parser.Q() holds, parser.o(false) is called first. The trailer is written when the
		/// input dialect has one, footers are on and the input is format 0. It is also written
		/// whenever the effective dialect (the child dialect if there is one) calls the segment
		/// optional, even with includeFooters false.
		/// </summary>
		private void FinishInterchange(ControlNode segment) {
			EdiDialect dialect, effective;
			bool skip;
			skip = !this.parser.Q();
			if (!skip) {
				this.parser.o(false);
			}
			dialect = base.GetActiveRule();
			effective = dialect.CreateChildDialect() != null ? dialect.CreateChildDialect() : dialect;
			skip = (!dialect.HasTrailer() || !includeFooters || this.inputFormat != 0) && !effective.IsOptionalSegment(segment);
			if (!skip) {
				WriteSegment(segment, true);
			}
			writer.EndInterchange();
			// After the interchange ends, the writer's header flag is cleared.
			writer.SetHeaderWritten(false);
		}

		/// <summary>
		/// The group header's elements are always written, unlike the interchange and transaction
		/// headers.
		/// </summary>
		private void BeginGroup(ControlNode segment) {
			writer.StartFunctionalGroup();
			WriteElements(segment);
		}

		/// <summary>
		/// Applies the same rule as FinishInterchange but without the HasTrailer test, so footers
		/// on and input format 0 are enough to write the trailer.
		/// </summary>
		private void FinishGroup(ControlNode segment) {
			EdiDialect dialect = base.GetActiveRule();
			EdiDialect effective = dialect.CreateChildDialect() != null ? dialect.CreateChildDialect() : dialect;
			bool skip = (!includeFooters || this.inputFormat != 0) && !effective.IsOptionalSegment(segment);
			if (!skip) {
				WriteSegment(segment, true);
			}
			writer.EndFunctionalGroup();
		}

		/// <summary>
		/// The transaction code and current name come from the input dialect. The header's elements
		/// are written only if the output dialect supports a header.
		/// </summary>
		private void BeginTransaction(ControlNode segment) {
			EdiDialect inputDialect = base.GetActiveRule();
			EdiDialect outputDialect = writer.GetActiveRule();
			string code = inputDialect.GetFirstElement(segment);
			outputDialect.SetCurrentName(inputDialect.GetCurrentName());
			writer.StartTransaction(code);
			bool skip = !outputDialect.SupportsHeader();
			if (!skip) {
				WriteElements(segment);
			}
		}

		/// <summary>
		/// No optional-segment override applies here. The trailer is written only when the dialect
		/// checks counts, footers are on and the input is format 0.
		/// </summary>
		private void FinishTransaction(ControlNode segment) {
			EdiDialect dialect = base.GetActiveRule();
			bool skip = !dialect.ChecksCounts() || !includeFooters || this.inputFormat != 0;
			if (!skip) {
				WriteSegment(segment, true);
			}
			writer.EndTransaction();
		}

		private void BeginLoop(string name) {
			writer.StartLoop(name);
		}

		private void FinishLoop() {
			writer.EndLoop();
		}

		private void WriteSegment(ControlNode segment) {
			WriteSegment(segment, false);
		}

		/// <summary>
		/// When k() is null and F() is non-null, the segment's exception from F() is thrown and the
		/// run stops. A non-null renamed name for which V gives zero drops the segment and its
		/// elements. For format 0 input, the path uses the original name, and the renamed and
		/// original names go to the writer only when y returns non-zero. Each written segment is
		/// followed by Flush.
		/// </summary>
		private void WriteSegment(ControlNode segment, bool footer) {
			string name, path;
			bool valid;
			valid = segment.k() != null || segment.F() == null;
			if (!valid) {
				throw segment.F();
			}
			name = RenameElement(segment.a());
			valid = name == null || V(name) != 0;
			if (!valid) {
				return;
			}
			if (this.inputFormat == 0) {
				path = BuildPath(segment.a());
				valid = y(name, segment.a()) != 0;
				if (!valid) {
					writer.AddSegment(path, null, null, footer);
				}
				else {
					writer.AddSegment(path, name, segment.a(), footer);
				}
			}
			else {
				path = BuildPath(name);
				writer.AddSegment(path, null, null, footer);
			}
			WriteElements(segment);
			writer.Flush();
		}

		/// <summary>
		/// Each field's display name goes through RenameElement. A non-null name for which V gives
		/// zero is skipped, while a null name is still passed to the writer.
		/// </summary>
		private void WriteElements(ControlNode segment) {
			FieldRepetitions field;
			int index;
			int count = segment.V();
			for (index = 0; index < count; index++) {
				try {
					field = segment.i(index);
					string name = RenameElement(field.DisplayName());
					bool write = name == null || V(name) != 0;
					if (!write) {
						continue;
					}
					writer.WriteElement(field, name);
				}
				catch (Exception) {
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the attribute only for an optional element whose w() is above zero. Callers test
		/// the returned text only for being non-empty.
		/// </summary>
		private string GetNillableAttribute(Element element) {
			string attribute;
			bool skip = !element.IsOptional() || !(element.w() > 0);
			if (!skip) {
				attribute = "nillable=\"true\"";
			} else {
				attribute = "";
			}
			return attribute;
		}

		/// <summary>
		/// Builds a sample XML document from the last loop in the schema registry and throws 1005
		/// when the registry has none. It nests Interchange, optional Meta and FunctionalGroup, and
		/// TransactionSet elements, indented two spaces per level with CRLF line ends. Envelope
		/// placeholders are then replaced with values from the loop.
		/// </summary>
		private string GenerateXmlEdi() {
			EdiSchema schema = GetSchemaRegistry();
			NodeList loops = schema.G();
			EdiLoop loop;
			EdiDialect dialect;
			SegmentDefinition interchangeHeader, groupHeader;
			StringBuilder builder;
			string indent, newline;
			bool skip;
			skip = loops.Count == 0;
			if (skip) {
				throw new EdiException(1005, "No schema.");
			}
			loop = (EdiLoop) loops[loops.Count - 1];
			dialect = base.GetActiveRule();
			// SetStrict on the active dialect is a side effect that lasts beyond this call.
			dialect.SetStrict(expandQualifierValues);
			interchangeHeader = dialect.GetGroupFor(dialect.GetFirstTag());
			groupHeader = dialect.GetGroupFor(dialect.GetSecondTag());
			builder = new StringBuilder();
			indent = "  ";
			newline = "\r\n";
			builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			builder.Append(newline);
			builder.Append("<Interchange Delimiters=\"Delimiters1\"" + " xmlns=\"" + xmlNamespace + "\"" + " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
			builder.Append(newline);
			// The interchange Meta block needs both includeMeta and an input dialect that allows
			// repeats. The group Meta block below needs only includeMeta.
			if (includeMeta && dialect.AllowsRepeats()) {
				builder.Append(indent);
				builder.Append("<Meta>");
				builder.Append(newline);
				AppendSegment(builder, indent + indent, indent, newline, interchangeHeader, true);
				builder.Append(indent);
				builder.Append("</Meta>");
				builder.Append(newline);
			}
			if (alwaysOutputFunctionalGroup) {
				builder.Append(indent);
				builder.Append("<FunctionalGroup>");
				builder.Append(newline);
				if (includeMeta) {
					builder.Append(indent + indent);
					builder.Append("<Meta>");
					builder.Append(newline);
					AppendSegment(builder, indent + indent + indent, indent, newline, groupHeader, true);
					builder.Append(indent + indent);
					builder.Append("</Meta>");
					builder.Append(newline);
				}
			}
			builder.Append(indent + indent);
			builder.Append("<TransactionSet>");
			builder.Append(newline);
			AppendTransactionSet(builder, indent + indent + indent, indent, newline, loop);
			builder.Append(indent + indent);
			builder.Append("</TransactionSet>");
			builder.Append(newline);
			if (alwaysOutputFunctionalGroup) {
				builder.Append(indent);
				builder.Append("</FunctionalGroup>");
				builder.Append(newline);
			}
			builder.Append("</Interchange>");
			// Each find text matches one BuildPlaceholder output. For example, xxxxXXXXX is what
			// an element with w() of 4 and CountElements() of 9 produces, and it becomes 0001.
			// Placeholders of other lengths stay as generated.
			if (builder.ToString().IndexOf("ST01") > 0) {
				ReplaceAll(builder, "xxx</ST01>", loop.o() + "</ST01>");
				ReplaceAll(builder, "xxxxXXXXX</ST02>", "0001</ST02>");
				ReplaceAll(builder, "xxxxXXXXX</SE02>", "0001</SE02>");
				ReplaceAll(builder, "xxxxx</ISA12>", loop.D() + "</ISA12>");
				ReplaceAll(builder, "xXXXXXXXXXXX</GS08>", loop.D() + "0</GS08>");
			}
			else if (builder.ToString().IndexOf("</_143>") > 0) {
				ReplaceAll(builder, "xxx</_143>", loop.o() + "</_143>");
				ReplaceAll(builder, "xxxxXXXXX</_329>", "0001</_329>");
				ReplaceAll(builder, "xxxxx</ISA12>", loop.D() + "</ISA12>");
				ReplaceAll(builder, "xXXXXXXXXXXX</GS08>", loop.D() + "0</GS08>");
			}
			if (builder.ToString().IndexOf("UNH") > 0) {
				ReplaceAll(builder, "XXXXXXXXXXXXXX</UNH1>", "1</UNH1>");
				ReplaceAll(builder, "XXXXXXXXXXXXXX</UNT2>", "1</UNT2>");
				ReplaceAll(builder, "XXXXXX</UNH2.1>", loop.o() + "</UNH2.1>");
				// The first character of loop.D() goes into UNH2.2, so this branch needs a
				// non-empty loop.D().
				ReplaceAll(builder, "XXX</UNH2.2>", loop.D()[0] + "</UNH2.2>");
				ReplaceAll(builder, "XXX</UNH2.3>", StringUtil.AF(loop.D(), 1) + "</UNH2.3>");
			}
			else if (builder.ToString().IndexOf("</_0062>") > 0) {
				ReplaceAll(builder, "XXXXXXXXXXXXXX</_0062>", "1</_0062>");
				ReplaceAll(builder, "XXXXXX</_0065>", loop.o() + "</_0065>");
				ReplaceAll(builder, "XXX</_0052>", loop.D()[0] + "</_0052>");
				ReplaceAll(builder, "XXX</_0054>", StringUtil.AF(loop.D(), 1) + "</_0054>");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Takes a comma-separated path of up to four indexes, each parsed with StringUtil.kG:
		/// field, repetition, component and subcomponent. For example, "2,0,1" gives component 1 of
		/// the first repetition of field 2. It returns null when there is no current segment, the
		/// path has no parts or more than four, or any index is negative or too large.
		/// </summary>
		private string GetFieldValue(string path) {
			ControlNode segment = currentSegment;
			string[] parts;
			int index;
			FieldRepetitions field;
			SchemaComponent component;
			bool valid = segment != null && segment.V() > 0;
			if (!valid) {
				return null;
			}
			parts = StringUtil.m(path, ",", true);
			valid = parts.Length > 0 && !(parts.Length > 4);
			if (!valid) {
				return null;
			}
			index = StringUtil.kG(parts[0]);
			valid = index >= 0 && index < segment.V();
			if (!valid) {
				return null;
			}
			field = segment.i(index);
			if (parts.Length == 1) {
				return field.CurrentText();
			}
			index = StringUtil.kG(parts[1]);
			// Repetition 0 is always allowed, and higher ones must be below ExtraRepeats(). With
			// ExtraRepeats() of 2, index 1 passes and index 2 fails.
			valid = index >= 0 && (index <= 0 || index < field.ExtraRepeats());
			if (!valid) {
				return null;
			}
			// SetRepeatIndex changes the field's selected repetition, and the change stays after
			// this call returns.
			field.SetRepeatIndex(index);
			if (parts.Length == 2) {
				return field.CurrentText();
			}
			index = StringUtil.kG(parts[2]);
			valid = index >= 0 && index < field.GetItemCount();
			if (!valid) {
				return null;
			}
			component = field.GetItemAt(index);
			if (parts.Length == 3) {
				return component.GetElementValue();
			}
			index = StringUtil.kG(parts[3]);
			valid = index >= 0 && index < component.GetChildCount();
			if (!valid) {
				return null;
			}
			return component.GetValueAt(index);
		}

		/// <summary>
		/// Child 0 of the loop is treated as the header segment and written inside Meta without its
		/// own element. The remaining children are written as loops or segments one step deeper.
		/// </summary>
		private void AppendTransactionSet(StringBuilder builder, string indent, string step, string newline, EdiLoop loop) {
			builder.Append(indent);
			builder.Append("<" + GsRule.su(loop) + " " + TypeAttribute("TransactionSet") + ">");
			builder.Append(newline);
			SegmentDefinition header = (SegmentDefinition) loop.GetChild(0);
			builder.Append(indent + step);
			builder.Append("<Meta>");
			builder.Append(newline);
			AppendSegment(builder, indent + step + step, step, newline, header, true);
			builder.Append(indent + step);
			builder.Append("</Meta>");
			builder.Append(newline);
			for (int index = 1; index < loop.ChildCount(); index++) {
				EdiNode node = loop.GetChild(index);
				// A kind 3 node with children is replaced by its first child. Kind 2 nodes are
				// loops and kind 1 nodes are segments, and any other kind produces nothing.
				bool skip = node.GetKind() != 3 || !(node.ChildCount() > 0);
				if (!skip) {
					node = node.GetChild(0);
				}
				if (node.GetKind() == 2) {
					this.AppendLoop(builder, indent + step, step, newline, (LoopDefinition) node);
				} else if (node.GetKind() == 1) {
					AppendSegment(builder, indent + step, step, newline, (SegmentDefinition) node, false);
				}
			}
			builder.Append(indent);
			builder.Append("</" + GsRule.su(loop) + ">");
			builder.Append(newline);
		}

		/// <summary>
		/// A flagged loop is left out together with all of its children. Each level of recursion
		/// adds one step of indent.
		/// </summary>
		private void AppendLoop(StringBuilder builder, string indent, string step, string newline, LoopDefinition loop) {
			EdiNode node;
			bool skip;
			skip = loop.IsFlagged();
			if (skip) {
				return;
			}
			builder.Append(indent);
			builder.Append("<" + loop.GetName() + " " + TypeAttribute("Loop") + ">");
			builder.Append(newline);
			for (int index = 0; index < loop.ChildCount(); index++) {
				node = loop.GetChild(index);
				skip = node.GetKind() != 3 || !(node.ChildCount() > 0);
				if (!skip) {
					node = node.GetChild(0);
				}
				if (node.GetKind() == 2) {
					this.AppendLoop(builder, indent + step, step, newline, (LoopDefinition) node);
				} else if (node.GetKind() == 1) {
					AppendSegment(builder, indent + step, step, newline, (SegmentDefinition) node, false);
				}
			}
			builder.Append(indent);
			builder.Append("</" + loop.GetName() + ">");
			builder.Append(newline);
		}

		/// <summary>
		/// With footers off, segments for which the dialect's IsFourthTag holds are left out. With
		/// metaOnly, no wrapper element is written and the children keep the given indent instead
		/// of going one step deeper.
		/// </summary>
		private void AppendSegment(StringBuilder builder, string indent, string step, string newline, SegmentDefinition segment, bool metaOnly) {
			string childIndent;
			SchemaNode node;
			bool include;
			include = includeFooters || !base.GetActiveRule().IsFourthTag(segment.GetName());
			if (!include) {
				return;
			}
			childIndent = metaOnly ? indent : indent + step;
			if (!metaOnly) {
				builder.Append(indent);
				builder.Append("<" + segment.Tag() + " " + TypeAttribute("Segment") + ">");
				builder.Append(newline);
			}
			for (int index = 0; index < segment.e(); index++) {
				node = segment.H(index);
				if (node.GetNodeKind() == 1) {
					AppendElement(builder, childIndent, step, newline, (Element) node);
				} else if (node.GetNodeKind() == 2) {
					AppendComposite(builder, childIndent, step, newline, (SchemaSequence) node);
				}
			}
			if (!metaOnly) {
				builder.Append(indent);
				builder.Append("</" + segment.Tag() + ">");
				builder.Append(newline);
			}
		}

		/// <summary>
		/// The name is the default value when useSchemaId is on and V of it is positive, otherwise
		/// the element name. That name is renamed and passed through EdiStrings.l, and an empty
		/// result skips the element. An empty placeholder gives a self-closing tag, and the nil
		/// attribute appears only when includeNullAttr is set and the element is nillable.
		/// </summary>
		private void AppendElement(StringBuilder builder, string indent, string step, string newline, Element element) {
			string name = EdiStrings.l(RenameElement(useSchemaId && V(element.GetDefaultValue()) > 0 ? element.GetDefaultValue() : ((SchemaNode) element).GetElementName()));
			string value;
			bool nilAttribute;
			bool hasName = name.Length > 0;
			if (!hasName) {
				return;
			}
			value = this.BuildPlaceholder(element);
			nilAttribute = includeNullAttr && this.GetNillableAttribute(element).Length > 0;
			if (value.Length > 0) {
				builder.Append(indent);
				builder.Append("<" + name + (this.GetUseXmlComments() == 0 ? " desc=\"\"" : "") + (nilAttribute ? " xsi:nil=\"false\"" : "") + ">");
				builder.Append(value);
				builder.Append("</" + name + ">");
			} else {
				builder.Append(indent);
				builder.Append("<" + name + (this.GetUseXmlComments() == 0 ? " desc=\"\"" : "") + "/>");
			}
			builder.Append(newline);
		}

		/// <summary>
		/// Takes its name the same way as AppendElement and skips the composite when the name is
		/// empty. Nested composites recurse one step deeper.
		/// </summary>
		private void AppendComposite(StringBuilder builder, string indent, string step, string newline, SchemaSequence composite) {
			string name = EdiStrings.l(RenameElement(useSchemaId && V(composite.GetDefaultValue()) > 0 ? composite.GetDefaultValue() : composite.GetElementName()));
			SchemaNode child;
			bool hasName = name.Length > 0;
			if (!hasName) {
				return;
			}
			builder.Append(indent);
			builder.Append("<" + name + " " + TypeAttribute("Composite") + (this.GetUseXmlComments() == 0 ? " desc=\"\"" : "") + ">");
			builder.Append(newline);
			for (int index = 0; index < composite.GetChildCount(); index++) {
				child = composite.GetChild(index);
				if (child.IsComposite()) {
					AppendComposite(builder, indent + step, step, newline, (SchemaSequence) child);
				} else {
					AppendElement(builder, indent + step, step, newline, (Element) child);
				}
			}
			builder.Append(indent);
			builder.Append("</" + name + ">");
			builder.Append(newline);
		}

		private string TypeAttribute(string type) {
			string attribute = "type=\"" + type + "\"";
			return attribute;
		}

		/// <summary>
		/// Writes w() lowercase x characters, then uppercase X characters up to CountElements().
		/// For example, w() 2 and CountElements() 5 give "xxXXX". When the difference is 128 or
		/// more, sixteen X characters, four dots and the count in brackets are written instead, so
		/// w() 1 and 200 give an x followed by "....(199)". Qualifier elements are wrapped in Code
		/// and Value tags when expansion is on.
		/// </summary>
		private string BuildPlaceholder(Element element) {
			StringBuilder text = new StringBuilder();
			for (int index = 0; index < element.w(); index++) {
				text.Append("x");
			}
			bool truncated = element.CountElements() - element.w() >= 128;
			if (!truncated) {
				for (int index = element.w(); index < element.CountElements(); index++) {
					text.Append("X");
				}
			} else {
				text.Append("XXXXXXXXXXXXXXXX....(").Append(element.CountElements() - element.w()).Append(")");
			}
			bool qualified = expandQualifierValues && element.a();
			string result;
			if (!qualified) {
				result = text.ToString();
			}
			else {
				result = "<Code>" + text.ToString() + "</Code><Value/>";
			}
			return result;
		}

		/// <summary>
		/// StringBuilder.Replace changes every occurrence, not just the first.
		/// </summary>
		private static void ReplaceAll(StringBuilder builder, string find, string replacement) {
			builder.Replace(find, replacement);
		}

		/// <summary>
		/// Sets the interchange bit first. When the input dialect is id 1, its version is copied
		/// into a GsRule or EdifactStandard output; when the output is id 1, it is fed from a
		/// GsRule or EdifactStandard input. The event is raised before BeginInterchange writes
		/// anything.
		/// </summary>
		public void OnInterchangeStart(ControlNode segment) {
			currentSegment = segment;
			openState |= 1;
			EdiDialect outputDialect = writer.GetActiveRule();
			EdiDialect inputDialect = base.GetActiveRule();
			EdifactDialect edifact;
			GsRule rule;
			EdifactStandard standard;
			string id;
			if (inputDialect.GetDialectId() == 1) {
				edifact = (EdifactDialect) inputDialect;
				if (outputDialect.GetDialectId() == 2) {
					rule = (GsRule) outputDialect;
					rule.t(edifact.GetVersion());
				}
				else if (outputDialect.GetDialectId() == 6) {
					standard = (EdifactStandard) outputDialect;
					standard.X(edifact.GetVersion());
				}
			} else if (outputDialect.GetDialectId() == 1) {
				edifact = (EdifactDialect) outputDialect;
				if (inputDialect.GetDialectId() == 2) {
					rule = (GsRule) inputDialect;
					edifact.IsFirstTag(rule.H());
				}
				else if (inputDialect.GetDialectId() == 6) {
					standard = (EdifactStandard) inputDialect;
					edifact.IsFirstTag(standard.G());
				}
			}
			id = inputDialect.GetFunctionalId(segment);
			RaiseSegmentError(segment.B(), id, this.parser.u());
			BeginInterchange(segment);
		}

		/// <summary>
		/// If a group was opened implicitly because alwaysOutputFunctionalGroup is set, it is
		/// closed here first, using the dialect's fifth tag and an empty control number. Only then
		/// is the interchange bit cleared and the trailer handled.
		/// </summary>
		public void OnInterchangeEnd(ControlNode segment) {
			EdiDialect dialect = base.GetActiveRule();
			string controlNumber;
			bool skip = !alwaysOutputFunctionalGroup || (openState & 2) == 0;
			if (!skip) {
				openState &= ~2;
				RaiseControlEnd(dialect.GetFifthTag(), "", 0, "");
				writer.WriteFunctionalGroupTag(false);
			}
			currentSegment = segment;
			openState &= ~1;
			controlNumber = "";
			try {
				controlNumber = dialect.GetSegmentTag(segment);
			}
			catch (EdiException) {
				// A missing control number is reported through ValidateAndWrite with code 10 at
				// position V()+1, one past the last field, so a segment with 12 fields reports 13.
				// Processing continues with an empty control number.
				ValidateAndWrite(10, "IX End Control Number is missing.", segment.u(), segment.B(), "000", "8", "1", segment.V() + 1, segment.r(segment.V() + 1), segment.w(segment.V() + 1));
			}
			RaiseTransactionEvent(segment.B(), controlNumber, this.parser.u());
			this.FinishInterchange(segment);
		}

		/// <summary>
		/// Sets the group bit, raises the event with the dialect's secondary id and then writes the
		/// group header.
		/// </summary>
		public void OnFunctionalGroupStart(ControlNode segment) {
			currentSegment = segment;
			openState |= 2;
			EdiDialect dialect = base.GetActiveRule();
			string id = dialect.GetSecondaryId(segment);
			RaiseGroupEvent(segment.B(), id, this.parser.u());
			this.BeginGroup(segment);
		}

		/// <summary>
		/// Clears the group bit, and a missing control number is reported the same way as at
		/// interchange end. The event carries GetSegmentCount of the trailer.
		/// </summary>
		public void OnFunctionalGroupEnd(ControlNode segment) {
			currentSegment = segment;
			openState &= ~2;
			EdiDialect dialect = base.GetActiveRule();
			string controlNumber = "";
			try {
				controlNumber = dialect.GetSegmentTag(segment);
			}
			catch (EdiException) {
				ValidateAndWrite(10, "GS End Control Number is missing.", segment.u(), segment.B(), "000", "8", "1", segment.V() + 1, segment.r(segment.V() + 1), segment.w(segment.V() + 1));
			}
			RaiseControlEnd(segment.B(), controlNumber, GetSegmentCount(segment), this.parser.u());
			FinishGroup(segment);
		}

		/// <summary>
		/// With alwaysOutputFunctionalGroup set and no group open, a group is opened first with the
		/// dialect's second tag and empty values, so the writer always has a group around the
		/// transaction. The transaction bit is set after that.
		/// </summary>
		public void OnTransactionStart(ControlNode segment) {
			EdiDialect dialect = base.GetActiveRule();
			FieldRepetitions field;
			SchemaComponent component;
			string controlNumber, code;
			bool skip;
			skip = !alwaysOutputFunctionalGroup || (openState & 2) != 0;
			if (!skip) {
				openState |= 2;
				RaiseGroupEvent(dialect.GetSecondTag(), "", "");
				writer.WriteFunctionalGroupTag(true);
			}
			currentSegment = segment;
			openState |= 4;
			// For UNH, the controlling agency is reset to empty and then taken from component 3 of
			// field 1 when the segment has at least two fields and that field has at least four
			// components.
			if ("UNH".Equals(segment.B())) {
				writer.SetControllingAgency("");
				if (segment.V() >= 2) {
					field = segment.i(1);
					if (field.GetItemCount() >= 4) {
						component = field.GetItemAt(3);
						writer.SetControllingAgency(component.GetElementValue());
					}
				}
			}
			controlNumber = dialect.GetControlNumber(segment);
			code = dialect.GetFirstElement(segment);
			RaiseMessage(segment.B(), controlNumber, code, this.parser.u());
			this.BeginTransaction(segment);
		}

		/// <summary>
		/// Clears the transaction bit, reports a missing control number the same way as the other
		/// end handlers, and raises the event with the trailer's count before FinishTransaction.
		/// </summary>
		public void OnTransactionEnd(ControlNode segment) {
			currentSegment = segment;
			openState &= ~4;
			EdiDialect dialect = base.GetActiveRule();
			string controlNumber = "";
			try {
				controlNumber = dialect.GetSegmentTag(segment);
			}
			catch (EdiException) {
				ValidateAndWrite(10, "TX End Control Number is missing.", segment.u(), segment.B(), "000", "8", "1", segment.V() + 1, segment.r(segment.V() + 1), segment.w(segment.V() + 1));
			}
			RaiseControlEvent(segment.B(), controlNumber, GetSegmentCount(segment), this.parser.u());
			FinishTransaction(segment);
		}

		/// <summary>
		/// Raises the event, opens the loop in the writer and pushes the name, so segments that
		/// follow get the longer path from BuildPath.
		/// </summary>
		public void PushNode(string name) {
			RaiseNodeStart(name);
			BeginLoop(name);
			loopPath.Add(name);
		}

		/// <summary>
		/// Must pair with an earlier PushNode. On an empty loop path, RemoveAt(-1) throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void PopNodeState() {
			this.RaiseNodeEnd();
			this.FinishLoop();
			loopPath.RemoveAt(loopPath.Count - 1);
		}

		/// <summary>
		/// Records the segment as current and raises RaiseGroupEnd with its tag, segment.a() and
		/// segment.e() before writing it.
		/// </summary>
		public void OnSegment(ControlNode segment) {
			currentSegment = segment;
			RaiseGroupEnd(segment.B(), segment.a(), segment.e(), this.parser.u());
			this.WriteSegment(segment);
		}

		/// <summary>
		/// Text between segments produces no output.
		/// </summary>
		public void OnText(string text) {
		}

		/// <summary>
		/// Empty segments produce no output.
		/// </summary>
		public void OnEmptySegment(ControlNode segment) {
		}

		/// <summary>
		/// When the name is not found, RaiseWarning is raised with the rule name and the lookup is
		/// repeated once. Whatever the second lookup returns, null included, is passed to parser.a.
		/// </summary>
		public void ApplySchema(EdiDialect dialect, string name) {
			EdiLoop loop = FindLoop(name);
			bool found = !(loop == null);
			if (!found) {
				RaiseWarning(name, GetRuleName());
				loop = FindLoop(name);
			}
			this.parser.a(loop);
		}

		/// <summary>
		/// Without an output stream, the bytes are decoded with the writer's character encoding and
		/// appended to outputText. Any failure while writing to the stream becomes EdiException
		/// 1000.
		/// </summary>
		public void WriteBytes(byte[] data) {
			bool toText = outputStream == null;
			if (toText) {
				outputText.G(StringUtil.Au(data, writer.GetCharacterEncoding()));
				return;
			}
			try {
				outputStream.hY(data);
			}
			catch (Exception) {
				throw new EdiException(1000, "Failed to write output data to output stream.");
			}
		}

		/// <summary>
		/// This method and every Raise method below, as well as WriteRecord and RaiseIssue, only
		/// forward to eventHandler and do nothing when there is none.
		/// </summary>
		public override void RaiseError(int code, string message) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.dI(code, message);
			}
		}

		public virtual void RaiseWarning(string name, string value) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.dL(name, value);
			}
		}

		/// <summary>
		/// componentPosition and repetition are not passed on to the handler.
		/// </summary>
		public override void WriteRecord(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string errorCode, string fieldErrorCode, int fieldPosition, int componentPosition, int repetition) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.x(code, message, segmentNumber, segmentTag, technicalErrorCode, errorCode, fieldErrorCode, fieldPosition);
			}
		}

		/// <summary>
		/// Passes "000" as the technical error code in place of a caller-supplied value.
		/// </summary>
		public virtual void RaiseIssue(int code, string message, int segmentNumber, string segmentTag, string errorCode, string fieldErrorCode, int fieldPosition) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.x(code, message, segmentNumber, segmentTag, "000", errorCode, fieldErrorCode, fieldPosition);
			}
		}

		public virtual void RaiseSegmentError(string tag, string id, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.Lb(tag, id, data);
			}
		}

		public virtual void RaiseGroupEvent(string tag, string id, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.LW(tag, id, data);
			}
		}

		public virtual void RaiseMessage(string tag, string controlNumber, string code, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.Md(tag, controlNumber, code, data);
			}
		}

		public virtual void RaiseNodeStart(string name) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.YqP(name);
			}
		}

		public virtual void RaiseNodeEnd() {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.YMJ();
			}
		}

		public virtual void RaiseControlEvent(string tag, string controlNumber, int count, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.Mg(tag, controlNumber, count, data);
			}
		}

		public virtual void RaiseControlEnd(string tag, string controlNumber, int count, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.MU(tag, controlNumber, count, data);
			}
		}

		public virtual void RaiseTransactionEvent(string tag, string controlNumber, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.Lv(tag, controlNumber, data);
			}
		}

		public virtual void RaiseGroupEnd(string tag, string name, string description, string data) {
			bool noHandler = eventHandler == null;
			if (!noHandler) {
				eventHandler.MA(tag, name, description, data);
			}
		}
	}
}
