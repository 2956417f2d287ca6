/*
 * Builds LDAP requests from a request view and runs them. LdapOperationBase2.Execute picks an
 * operation object from the Operation parameter and tags trace categories for password and move
 * operations. It then copies connection properties into a settings list through
 * ConnectionStringMapper and passes the operation, the settings and itself to request.UK.
 * LdapSearchEntriesOperation.Execute configures a session from request parameters, binds,
 * searches, repeats the search for pending ranged attributes, then flushes results and unbinds.
 * GetAttributesOperation overrides two hooks: one forces a base-object search on a single DN, the
 * other rewrites the returned settings into name/value rows.
 */
using QueryRewriting;

namespace QueryRewriting {
	internal class LdapSearchEntriesOperation : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string description = "";
			return description;
		}

		/// <summary>
		/// H and Session are assigned before ConfigureSession and Bind run, and the session is
		/// constructed with this operation as its ILdapHost.
		/// </summary>
		public void Execute(IFileSystemView request) {
			this.H = request;
			this.Session = new LdapClient((ILdapHost)this);
            OperationName = "search";
            this.ConfigureSession(OperationName); Bind();

			// When the uu test on dn is false, the dn goes to Session.Y; otherwise the else branch
			// decides whether the missing value is an error.
			bool flag = StringUtil.uu(request.Xa("dn"));
			if (!flag) {
				this.Session.Y(request.Xa("dn"));
			} else {
				// In this branch the uu test on dn is already true, so the first operand is always
				// false and the result depends only on the noUserFilter test; when that is false,
				// the BaseDN error is thrown.
				flag = !StringUtil.uu(request.Xa("dn")) || StringUtil.uu(request.Xa("noUserFilter"));
				if (!flag) {
					throw LdapErrorMessages.CreateConnectionError("Property ' {0} ' must be specified in connection string.",
						new object[1] { "BaseDN" });
				}
			}

			// This reads DN through H.aS() rather than through request.Xa, and when the uu test on
			// it is false, the request's dn parameter is overwritten with an empty string.
			flag = StringUtil.uu(this.H.aS().Hg("DN"));
			if (!flag) {
				request.lg("dn", "");
			}

			// The value is lowercased before na supplies "BASEOBJECT", and only lowercase
			// "singlelevel" and "wholesubtree" are matched. For example, "WholeSubtree" becomes
			// "wholesubtree" and reaches KpX(2), while "BASEOBJECT" or "onelevel" falls through to
			// KpX(0).
			string scope = StringUtil.na(request.Xa("scope").ToLower(), "BASEOBJECT");
			flag = !scope.Equals("singlelevel");
			if (!flag) {
				this.Session.KpX(1);
			} else {
				flag = !scope.Equals("wholesubtree");
				if (!flag) {
					this.Session.KpX(2);
				} else {
					this.Session.KpX(0);
				}
			}

			// Both lists must have equal counts, so 2 formats with 3 columns throws; each column
			// name is lowercased and paired with the format at the same index.
			flag = request.Xm("pushDataFormat") <= 0;
			if (!flag) {
				flag = request.Xm("pushDataFormat") == request.Xm("pushDataFormatCol");
				if (!flag) {
					throw ExceptionFactory.r(LdapErrorMessages.CreateError("pushDataFormat and pushDataFormatCol must be the same length.", new object[0]).k());
				}

				// AttributeModes is only replaced when at least one pushDataFormat entry exists;
				// with zero entries the field keeps whatever it held before.
				this.AttributeModes = new ColumnEncodings();
				int formatIndex = 0;
				while (formatIndex < request.Xm("pushDataFormat")) {
					this.AttributeModes.u(request.ln("pushDataFormatCol", formatIndex).ToLower(), request.ln("pushDataFormat", formatIndex));
					formatIndex++;
				}

			}

			// The same pairing rule as pushDataFormat applies here, filling Base64Attributes from
			// encodingCol and encodingType by index.
			flag = request.Xm("encodingType") <= 0;
			if (!flag) {
				flag = request.Xm("encodingType") == request.Xm("encodingCol");
				if (!flag) {
					throw ExceptionFactory.r(LdapErrorMessages.CreateError("encodingType and encodingCol must be the same length.", new object[0]).k());
				}

				this.Base64Attributes = new ColumnEncodings();
				int encodingIndex = 0;
				while (encodingIndex < request.Xm("encodingType")) {
					this.Base64Attributes.u(request.ln("encodingCol", encodingIndex).ToLower(), request.ln("encodingType", encodingIndex));
					encodingIndex++;
				}

			}

			// timeLimit, pagesize and sizeLimit go through StringUtil.nJ with 0, 250 and 0 as
			// second arguments; the sizeLimit result lands in MaxPages, which the trace below logs
			// as SearchSize.
			int timeLimit = StringUtil.nJ(request.Xa("timeLimit"), 0);
            int pageSize = StringUtil.nJ(request.Xa("pagesize"), 250);
            this.MaxPages = StringUtil.nJ(request.Xa("sizeLimit"), 0);
			string sortAttributes = StringUtil.na(request.Xa("sortAttributes"), "");
			string filter = StringUtil.na(request.Xa("filter"), "objectClass=*");
			this.Session.sY(sortAttributes);
			this.Session.sE(timeLimit);
			this.Session.ss(pageSize);
			this.Session.sb(StringUtil.nw(request.Xa("returnValues"), true));

			// This runs after the earlier dn handling, so when it fires, its empty string is the
			// later of the Session.Y calls.
			flag = !StringUtil.nO(request.Xa("emptyDn"), false);
			if (!flag) {
				this.Session.Y("");
			}

			// Traces the limitAttributes list as one tab-separated line while each entry is handed
			// to Session.o; the empty trace call after the loop ends that line.
			this.Trace("LDAP Search: LimitAttributes: ", 3, true, false, true);
			int attributeIndex;
			attributeIndex = 0;
			while (attributeIndex < request.Xm("limitAttributes")) {
				this.Session.o(request.ln("limitAttributes", attributeIndex));
				this.Trace(request.ln("limitAttributes", attributeIndex) + "\t", 3, false, false, false);
				attributeIndex++;
			}

			this.Trace("", 3, true, false, false);
			this.Trace("LDAP Search: Filter='" + filter + "' Sort='" + sortAttributes + "' PageSize='" + pageSize + "' SearchSize='" + this.MaxPages + "' TimeLimit='" + timeLimit + "'", 3, true, false, true);
			// Only WebRequestException is passed to ExceptionScope.LogAndRethrow; other exception
			// types propagate unchanged.
			try {
				this.Session.sz(filter);
			} catch (WebRequestException ex) {
				ExceptionScope.LogAndRethrow(ex);
			}

			// PushResult runs after the first search and before any range follow-up searches.
			this.PushResult();
			// Each pass takes the last PendingRanges entry, advances it, points Session.Y at its
			// Label, calls j, requests its range string through o and reruns the same filter. The
			// loop continues while PendingRanges.lK() is above zero.
			flag = HasPendingRange;
			if (flag) {
				this.IsRangeContinuation = true;
				while (PendingRanges.lK() > 0) {
                    RangedAttribute range = PendingRanges.RX(PendingRanges.lK() - 1);
					range.Advance();
					this.Session.Y(range.Label);
					this.Session.j();
					this.Session.o(range.ToRangeString());
					try {
						this.Session.sz(filter);
					} catch (WebRequestException ex) {
						ExceptionScope.LogAndRethrow(ex);
					}
				}

			}

			this.FlushResults();
			this.HandleServerResult();
			// IsReferral is set only when HB() returns exactly 0; the session is unbound in either
			// case.
			flag = this.Session.HB() == 0;
			if (flag) {
				this.IsReferral = true;
			}

			this.Unbind();
		}
	}
	internal class ConnectionStringMapper {
		/// <summary>
		/// Copies connection local properties into settings and renames several keys on the way:
		/// user becomes authdn, BaseDN becomes basedn and UseSSL becomes SSLMode. A missing server
		/// or an unsupported integrated-security setup throws.
		/// </summary>
		public static void MapConnectionSettings(IFileSystemView request, IStringList settings) {
			DataConnection connection = (DataConnection)request.HV("connection");
			DataTypeConverter.C(settings, connection);
			bool integratedSecurity = StringUtil.nw(connection.GetLocalProperty("IntegratedSecurity"), false);
			bool useDefaultDC = StringUtil.nw(connection.GetLocalProperty("UseDefaultDC"), false);

			// UseDefaultDC is written only when it is true, and string.Concat on the bool yields
			// "True".
			bool flag = !useDefaultDC;
			if (!flag) {
				settings.QU("UseDefaultDC", string.Concat(useDefaultDC));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("user"));
			if (!flag) {
				settings.QU("authdn", connection.GetLocalProperty("user"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("password"));
			if (!flag) {
				settings.QU("password", connection.GetLocalProperty("password"));
			}

			// A missing server is allowed only when UseDefaultDC is on; otherwise the connection
			// error names "server".
			flag = StringUtil.uu(connection.GetLocalProperty("server"));
			if (!flag) {
				settings.QU("server", connection.GetLocalProperty("server"));
			} else {
				flag = useDefaultDC;
				if (!flag) {
					throw LdapErrorMessages.CreateConnectionError("Property ' {0} ' must be specified in connection string.",
						new object[1] { "server" });
				}
			}

			flag = StringUtil.uu(connection.GetLocalProperty("port"));
			if (!flag) {
				settings.QU("port", connection.GetLocalProperty("port"));
			}

			// Version wins over LDAPVersion, and LDAPVersion is read only when Version fails the
			// uu test.
			flag = StringUtil.uu(connection.GetLocalProperty("Version"));
			if (!flag) {
				settings.QU("version", connection.GetLocalProperty("Version"));
			} else {
				flag = StringUtil.uu(connection.GetLocalProperty("LDAPVersion"));
				if (!flag) {
					settings.QU("version", connection.GetLocalProperty("LDAPVersion"));
				}
			}

			// Without a BaseDN and with UseDefaultDC on, a base DN is built from the
			// DomainController value. Each part from FQ is prefixed with DC= and joined by commas,
			// so parts {"a","b","c"} give "DC=a,DC=b,DC=c". Without either, basedn is left unset.
			flag = StringUtil.uu(connection.GetLocalProperty("BaseDN"));
			if (!flag) {
				settings.QU("basedn", connection.GetLocalProperty("BaseDN"));
			} else {
				flag = !useDefaultDC;
				if (!flag) {
					LdapClient client = new LdapClient();
					client.sp("UseDefaultDC=true");
					client.sp("UseNTLMv2=true");
					string[] parts = StringUtil.FQ(client.sp("DomainController"), ".");
					System.Text.StringBuilder builder = new System.Text.StringBuilder();
					int index = 0;
					while (index < parts.Length) {
						builder.Append(index == 0 ? "DC=" + parts[index] : ",DC=" + parts[index]);
						index++;
					}

					settings.QU("basedn", builder.ToString());
				}
			}

			flag = StringUtil.uu(connection.GetLocalProperty("schema"));
			if (!flag) {
				settings.QU("schema", connection.GetLocalProperty("schema"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("PageSize"));
			if (!flag) {
				settings.QU("pagesize", connection.GetLocalProperty("PageSize"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("Scope"));
			if (!flag) {
				settings.QU("Scope", connection.GetLocalProperty("Scope"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("DNAttributeFilter"));
			if (!flag) {
				settings.QU("DNAttributeFilter", connection.GetLocalProperty("DNAttributeFilter"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("FollowReferrals"));
			if (!flag) {
				settings.QU("followreferrals", connection.GetLocalProperty("FollowReferrals"));
			}

			// The value is read again through nw and written back as the uppercased GR form of
			// that bool, not as the raw string.
			flag = StringUtil.uu(connection.GetLocalProperty("UseInternalSecurityAPI"));
			if (!flag) {
				bool useInternalSecurityApi = StringUtil.nw(connection.GetLocalProperty("UseInternalSecurityAPI"), false);
				settings.QU("UseInternalSecurityAPI", StringUtil.GR(useInternalSecurityApi).ToUpper());
			}

			flag = StringUtil.uu(connection.GetLocalProperty("AuthMechanism"));
			if (!flag) {
				settings.QU("authmechanism", connection.GetLocalProperty("AuthMechanism"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("connectionobject"));
			if (!flag) {
				settings.QU("connectionobject", connection.GetLocalProperty("connectionobject"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("FriendlyGUID"));
			if (!flag) {
				settings.QU("FriendlyGUID", connection.GetLocalProperty("FriendlyGUID"));
			}

			flag = StringUtil.uu(connection.GetLocalProperty("FriendlySID"));
			if (!flag) {
				settings.QU("FriendlySID", connection.GetLocalProperty("FriendlySID"));
			}

			// SSLMode is set to EXPLICIT only when UseSSL fails the uu test and nw on it yields
			// true; other SSL modes are never written here.
			flag = StringUtil.uu(connection.GetLocalProperty("UseSSL")) || !StringUtil.nw(connection.GetLocalProperty("UseSSL"), false);
			if (!flag) {
				settings.QU("SSLMode", "EXPLICIT");
			}

			flag = StringUtil.uu(connection.GetLocalProperty("SSLEnabledProtocols"));
			if (!flag) {
				settings.QU("SSLEnabledProtocols", connection.GetLocalProperty("SSLEnabledProtocols"));
			}

			// This runs last, so when integrated security is on it blanks the authdn and password
			// copied above. A mechanism other than NEGOTIATE (SIMPLE when unset) throws first.
			flag = !integratedSecurity;
			if (!flag) {
				string mechanism = StringUtil.na(settings.Hg("AuthMechanism"), "SIMPLE");
				flag = StringUtil.nk(mechanism, "NEGOTIATE");
				if (!flag) {
					throw LdapErrorMessages.CreateConnectionError("Integrated Authentication only supported when AuthMechanism is set to NEGOTITATE.", new object[0]);
				}

				settings.QU("authdn", "");
				settings.QU("password", "");
			}

		}
	}
	/// <summary>
	/// Dispatches a named LDAP operation and prepares its settings; the two virtual hooks let
	/// subclasses adjust settings before dispatch and rewrite them in PostProcess.
	/// </summary>
	internal class LdapOperationBase2 : IPathProvider, IOperationHandler {
		protected internal IFileSystemView Request;
		protected internal string OperationName;
		protected internal IPathProvider Operation;
		protected internal bool FriendlyGuidEnabled;
		protected internal bool FriendlySidEnabled;
		public string GetDescription() {
			string description = "";
			return description;
		}

		public void Execute(IFileSystemView request) {
			this.OperationName = "";
			this.Request = request;
			DataConnection connection = (DataConnection)request.HV("connection");
			// Settings start from request.aa(), then He merges request.af() into them, before
			// connection properties are mapped.
			IStringList settings = request.aa();
			settings.He(request.af());
			this.OperationName = request.Xa("Operation");
			// Nine operation names are mapped, and any other name throws a server error before
			// connection settings are read.
			bool flag = !StringSlice.F(this.OperationName, "ldapAuthenticate");
			if (!flag) {
				this.Operation = new LdapAuthenticateOperation();
			} else {
				flag = !StringSlice.F(OperationName, "ldapChangePassword");
				if (!flag) {
					this.Operation = new ChangePasswordCommand();
				} else {
					flag = !StringSlice.F(OperationName, "ldapSearchEntries");
					if (!flag) {
						this.Operation = new LdapSearchEntriesOperation();
					} else {
						flag = !StringSlice.F(OperationName, "ldapResetPassword");
						if (!flag) {
							this.Operation = new SetPasswordCommand();
						} else {
							flag = !StringSlice.F(OperationName, "ldapMove");
							if (!flag) {
								this.Operation = new MoveCommand();
							} else {
								flag = !StringSlice.F(OperationName, "ldapDynamicColumnMetadata");
								if (!flag) {
									this.Operation = new DynamicColumnMetadataCommand();
								} else {
									flag = !StringSlice.F(OperationName, "ldapDynamicTableMetadata");
									if (!flag) {
										this.Operation = new DynamicMetadataQuery();
									} else {
										flag = !StringSlice.F(OperationName, "ldapAddMembersToGroup");
										if (!flag) {
											this.Operation = new LdapAddMembersFromGroupOperation();
										} else {
											flag = !StringSlice.F(OperationName, "ldapRemoveMembersFromGroup");
											if (!flag) {
												this.Operation = new RemoveGroupMembersCommand();
											} else {
												throw LdapErrorMessages.CreateServerError("The operation {0} has not been mapped.", new object[1] { OperationName });
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Password operations tag FlagFour with their own label, and MoveCommand is tagged
			// with the update and delete categories joined by a comma.
			flag = !(this.Operation is ChangePasswordCommand);
			if (!flag) {
				connection.Y(TraceOptions.FlagFour, "ChangePassword");
			} else {
				flag = !(this.Operation is SetPasswordCommand);
				if (!flag) {
					connection.Y(TraceOptions.FlagFour, "ResetPassword");
				} else {
					flag = !(this.Operation is MoveCommand);
					if (!flag) {
						connection.D(TraceOptions.UpdateCategory + "," + TraceOptions.DeleteCategory, "MoveToDN");
					}
				}
			}
			ConnectionStringMapper.MapConnectionSettings(request, settings);
			// AdminUser is tested but adminuser is read, and the value is copied to admindn; a
			// settings user value is copied to dn.
			flag = StringUtil.uu(settings.Hg("AdminUser"));
			if (!flag) {
				settings.QU("admindn", settings.Hg("adminuser"));
			}

			flag = StringUtil.uu(settings.Hg("user"));
			if (!flag) {
				settings.QU("dn", settings.Hg("user"));
			}

			// These flags read FriendlyGUID and FriendlySID values that the mapper may have copied
			// from the connection, so they must be read after MapConnectionSettings.
			FriendlyGuidEnabled = StringUtil.nw(settings.Hg("friendlyguid"), false);
			FriendlySidEnabled = StringUtil.nw(settings.Hg("friendlysid"), false);
			this.ApplyDefaults(settings);
			request.UK(this.Operation, settings, (IOperationHandler)this);
		}

		/// <summary>
		/// BuildAttributes always runs first; ac() is then called on the request only when _op does
		/// not match ldapadoGetAttributes under nk.
		/// </summary>
		public void PostProcess(IStringList settings) {
			this.BuildAttributes(settings);
			bool flag = StringUtil.nk(this.Request.aS().Hg("_op"), "ldapadoGetAttributes");
			if (!flag) {
				Request.ac();
			}

		}
		/// <summary>
		/// Empty by default; called after all settings are mapped and just before request.UK.
		/// </summary>
		protected internal virtual void ApplyDefaults(IStringList settings) {
		}

		protected internal virtual void BuildAttributes(IStringList settings) {
		}

	}
	internal class GetAttributesOperation : LdapOperationBase2 {
		/// <summary>
		/// The dn falls back to BaseDN when dn fails the uu test, and both paths strip the server
		/// prefix. Scope is then forced to BASEOBJECT whatever was set, so only one entry is read.
		/// </summary>
		protected internal override void ApplyDefaults(IStringList settings) {
			bool flag = !StringUtil.uu(settings.Hg("dn"));
			if (!flag) {
				string dn = StringUtil.na(settings.Hg("BaseDN"), "");
                dn = DnHelper.StripServerPrefix(dn, settings.Hg("Server"));
				settings.QU("dn", dn);
			} else {
				string dn = StringUtil.na(settings.Hg("dn"), "");
                dn = DnHelper.StripServerPrefix(dn, settings.Hg("Server"));
				settings.QU("dn", dn);
			}

			flag = !StringUtil.uu(settings.Hg("filter"));
			if (!flag) {
				settings.QU("filter", "objectClass=*");
			}

			settings.QU("Scope", "BASEOBJECT");
		}

		protected internal override void BuildAttributes(IStringList settings) {
			// All names and values are copied out of settings first, then HQ("*") runs on the
			// request's aS() list, and rows are written from the copy.
			string[] names = settings.Hl("*");
			ValueList<ValueList<string>> values = new ValueList<ValueList<string>>();
			int nameIndex = 0;
			while (nameIndex < names.Length) {
				ValueList<string> nameValues = new ValueList<string>();
				int valueIndex = 0;
				while (valueIndex < settings.Hy(names[nameIndex])) {
					nameValues.Add(settings.QO(names[nameIndex], valueIndex));
					valueIndex++;
				}

				values.Add(nameValues);
				nameIndex++;
			}

			this.Request.aS().HQ("*");
			nameIndex = 0;
			while (nameIndex < names.Length) {
				int valueIndex = 0;
				while (valueIndex < values.RX(nameIndex).lK()) {
					string name = names[nameIndex];
					string value = values.RX(nameIndex).RX(valueIndex);
					// Names operation and _op, names that pass the uu test, and dn entries whose
					// value passes it are skipped and produce no row.
					bool flag = !StringUtil.nk(name, "operation") && !StringUtil.nk(name, "_op") && !StringUtil.uu(name) && (!StringUtil.nk(name, "dn") || !StringUtil.uu(value));
					if (flag) {
						// uf is applied to ObjectSID only when FriendlySidEnabled is false, and to
						// ObjectGUID only when FriendlyGuidEnabled is false.
						flag = (!StringUtil.nk(name, "ObjectSID") || this.FriendlySidEnabled) && (!StringUtil.nk(name, "ObjectGUID") || FriendlyGuidEnabled);
						if (!flag) {
							value = StringUtil.uf(value);
						}

						flag = !StringUtil.nk(name, "WhenCreated") && !StringUtil.nk(name, "WhenChanged");
						if (!flag) {
							value = DateTimeParameterValue.u(value, "").np("");
						}

						// For these four attributes, a value of "0" becomes null and any other
						// value goes through the same date conversion as WhenCreated.
						flag = !StringUtil.nk(name, "lastlogontimestamp") && !StringUtil.nk(name, "pwdlastset") && !StringUtil.nk(name, "lastlogon") && !StringUtil.nk(name, "badpasswordtime");
						if (!flag) {
							flag = StringUtil.nk(value, "0");
							if (!flag) {
								value = DateTimeParameterValue.u(value, "").np("");
							} else {
								value = null;
							}
						}

						// Each value makes one row, so an attribute with three values yields three
						// rows with the same AttributeName#.
						this.Request.lg("AttributeName#", name);
						this.Request.lg("AttributeValue#", value);
						this.Request.ac();
					}

					valueIndex++;
				}

				nameIndex++;
			}

		}

	}
 }
