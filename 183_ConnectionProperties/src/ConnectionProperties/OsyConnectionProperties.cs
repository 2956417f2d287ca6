/*
 * Wraps a storage client object, held in edu, behind setters that turn its PgpException failures
 * into ClientException, and forwards status, row and data callbacks to an optional backend. The
 * constructor creates edu around this object or a supplied owner and applies starting values. Each
 * setter then changes one setting, and the ByName variants map upper-cased names to numeric codes
 * before calling the numeric setter. The Report methods do nothing unless a backend was passed in,
 * and Dispose releases edu. LegacyStorageClient is a deprecated subclass with the same behavior.
 */
#pragma warning disable 1591

using System;

namespace ConnectionProperties
{
    #region Connection
    internal class StorageClientFacade : ClientCore, IPublishSink, IB2Session, EventListener, IDisposable
    {
        /// <summary>
        /// Receives every Report call. It is null after the parameterless constructor, which turns
        /// those calls into no-ops.
        /// </summary>
        private IStorageBackend _clientconn;
        public StorageClientFacade() : this(null)
        {
        }

        public StorageClientFacade(IStorageBackend connroot) : this(connroot, null)
        {
        }

        public StorageClientFacade(IStorageBackend connroot, object ownConnection)
        {
            // edu is cleared before creation, so a PgpException from the CredentialProvider2
            // constructor leaves it null.
            edu = null;
            _clientconn = null;
            _clientconn = connroot;
            // A PgpException during these steps is swallowed, so the steps before it stay applied
            // and the rest are skipped.
            try
            {
                // When no owner is given, this object serves as both arguments.
                edu = new CredentialProvider2(this, ownConnection == null ? this : ownConnection);
                edu.P("");
                
                // Starting values go through the same calls the public setters use: T as in
                // SetHostName, x(false) as in SetUseSsl, Iw with the region string as in
                // SetRegion, and XB(60) as in SetTimeout.
                edu.v(0);
                edu.T("");

                ((PathSplitter)edu).g(0);
                
                edu.BI(0);
                edu.s("");
                edu.x(false);
                edu.Iw("us-east-1");

                edu.IQ("");
                edu.rg(0);
                edu.XB(60);
                
            }
            catch (PgpException ce)
            {
            }
        }

        public void Dispose()
        {
		// A second call finds edu null and does nothing; members called after Dispose dereference
		// a null edu.
		bool isObjectNotNull = edu != null;
		if (isObjectNotNull)
		{
		    edu.Dispose();
		    edu = null;
		}
        }

        public void SetHostName(string _server)
        {
            try
            {
                // Each setter follows this pattern: one call on edu or one of its sub-objects,
                // with any PgpException rethrown inside a ClientException.
                edu.T(_server);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        /// <summary>
        /// The int is passed straight to the proxy object; SetProxyTypeByName supplies 0, 1, 2, 3
        /// or 10.
        /// </summary>
        public void SetProxyType(int _port)
        {
            try
            {
                // Proxy settings are applied through the object edu.Da() returns.
                edu.Da().M(_port);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProxyTypeByName(string _firewalltype)
        {
            
             try
            {
                  
                // A null name raises PgpException, which the catch below wraps in ClientException
                // just as it does for an unknown name.
                bool isObjectNotNull = _firewalltype != null;
                if (!isObjectNotNull)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }
                // Matching is case-insensitive because the name is upper-cased first. Example:
                // 'socks4a' becomes 'SOCKS4A' and calls SetProxyType(10); the codes jump from 3 to
                // 10.
                string _val = _firewalltype.ToUpper();
                switch(_val)
		    {
		        case "NONE":
                      SetProxyType(0);
		            break;
		        case "TUNNEL":
                      SetProxyType(1);
		            break;
		        case "SOCKS4":
                      SetProxyType(2);
		            break;
		        case "SOCKS5":
                      SetProxyType(3);
		            break;
		        case "SOCKS4A":
                      SetProxyType(10);
		            break;
		        default:
			        throw new PgpException("The Enum string value '"+_firewalltype+"' is invalid.");
		    };
		
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProxyHost(string _firewallserver)
        {
            try
            {
                edu.Da().D(_firewallserver);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProxyUserName(string _firewallpassword)
        {
            try
            {
                edu.Da().y(_firewallpassword);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProxyPort(int _firewallport)
        {
            try
            {
                edu.Da().L(_firewallport);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProxyPassword(string _firewalluser)
        {
            try
            {
                edu.Da().s(_firewalluser);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public byte[] GetRawData()
        {
            // Unlike the setters, this call has no try block, so a PgpException from edu.M()
            // reaches the caller unwrapped.
            byte[] val = edu.M();
            return val;
        }

        public void SetRawData(byte[] _val)
        {
            try
            {
                edu.g(_val);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetUseSsl(bool _verifyserver)
        {
            try
            {
                edu.x(_verifyserver);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetAuthType(int _authscheme)
        {
            try
            {
                // Authentication and the next several settings go through the object edu.ty()
                // returns.
                edu.ty().R(_authscheme);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        
        public void SetAuthTypeByName(string _authscheme)
        {
            
             try
            {
                  
                bool isObjectNotNull = _authscheme != null;
                if (!isObjectNotNull)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }
                // Names map to codes 0 through 5 in the order listed; anything else, including an
                // empty string, throws.
                string _val = _authscheme.ToUpper();
                switch(_val)
		    {
		        case "BASIC":
                      this.SetAuthType(0);
		            break;
		        case "DIGEST":
                      this.SetAuthType(1);
		            break;
		        case "PROPRIETARY":
                      this.SetAuthType(2);
		            break;
		        case "NONE":
                      this.SetAuthType(3);
		            break;
		        case "NTLM":
                      this.SetAuthType(4);
		            break;
		        case "NEGOTIATE":
                      this.SetAuthType(5);
		            break;
		        default:
			        throw new PgpException("The Enum string value '"+_authscheme+"' is invalid.");
		    };
		
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }
        public void SetAllowRedirects(bool _useofflinemode)
        {
            try
            {
                edu.ty().j(_useofflinemode);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetCustomHeader(string _certstore)
        {
            try
            {
                edu.ty().F(_certstore);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetRetryCount(int _certstoretype)
        {
            try
            {
                edu.ty().s(_certstoretype);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetUserAgent(string _certstorepassword)
        {
            try
            {
                edu.ty().L(_certstorepassword);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetCacheMode(int _sslservercert)
        {
            try
            {
                edu.ty().v(_sslservercert);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        
        public void SetCacheModeByName(string _sslservercert)
        {
            
             try
            {
                  
                bool isObjectNotNull = _sslservercert != null;
                if (!isObjectNotNull)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }
                // Four names map to codes 0 through 3 in the order listed.
                string _val = _sslservercert.ToUpper();
                switch(_val)
		    {
		        case "AUTOMATIC":
                      SetCacheMode(0);
		            break;
		        case "ALWAYS":
                      SetCacheMode(1);
		            break;
		        case "NEVER":
                      SetCacheMode(2);
		            break;
		        case "TUNNEL":
                      SetCacheMode(3);
		            break;
		        default:
			        throw new PgpException("The Enum string value '"+_sslservercert+"' is invalid.");
		    };
		
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetStorageEndpoint(string _trustedcerts)
        {
            try
            {
                edu.ty().K(_trustedcerts);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        /// <summary>
        /// Replaces the region string the constructor set through the same Iw call.
        /// </summary>
        public void SetRegion(string _sspiservice)
        {
            try
            {
                edu.Iw(_sspiservice);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetProviderType(int _servicetype)
        {
            try
            {
                edu.ST(_servicetype);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        
        public void SetProviderTypeByName(string _servicetype)
        {
            
             try
            {
                  
                bool isObjectNotNull = _servicetype != null;
                if (!isObjectNotNull)
                {
                    throw new PgpException("The Enum string value can't be null.");
                }
                // The thirteen named providers map to 0 through 12 in the order listed, and CUSTOM
                // maps to 255.
                string _val = _servicetype.ToUpper();
                switch(_val)
		    {
		        case "AMAZON_S3":
                      SetProviderType(0);
		            break;
		        case "DIGITAL_OCEAN":
                      SetProviderType(1);
		            break;
		        case "GOOGLE_STORAGE":
                      SetProviderType(2);
		            break;
		        case "WASABI":
                      SetProviderType(3);
		            break;
		        case "BACKBLAZE_B2":
                      SetProviderType(4);
		            break;
		        case "HUAWEI":
                      SetProviderType(5);
		            break;
		        case "ALIBABA":
                      SetProviderType(6);
		            break;
		        case "IBM":
                      SetProviderType(7);
		            break;
		        case "ORACLE":
                      SetProviderType(8);
		            break;
		        case "LINODE":
                      SetProviderType(9);
		            break;
		        case "CLOUDFLARE_R2":
                      SetProviderType(10);
		            break;
		        case "SEAGATE_LYVE_CLOUD":
                      SetProviderType(11);
		            break;
		        case "OORT_DSS":
                      SetProviderType(12);
		            break;
		        case "CUSTOM":
                      SetProviderType(255);
		            break;
		        default:
			        throw new PgpException("The Enum string value '"+_servicetype+"' is invalid.");
		    };
		
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void AddQueryFilter(string _servicesettings)
        {
            try
            {
                // The string is wrapped in a Certificate before it is passed to edu.ef.
                edu.ef(new Certificate(_servicesettings));
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }
        public void AddQueryFilterDetailed(int _servicetype, string _accesskeyid, string _secretaccesskey, string _bucket)
        {
            try
            {
                // Builds the Certificate from a provider code, key id, secret and bucket instead
                // of from one string.
                edu.ef(new Certificate(_servicetype, _accesskeyid, _secretaccesskey, _bucket));
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetTimeout(int _timeout)
        {
            try
            {
                // This is the same call the constructor uses to apply its starting value of 60.
                edu.XB(_timeout);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public  string GetProperty(string _schema)
        {
            try
            {
                // Returns edu.XX's result for the given name, with failures wrapped as in the
                // setters.
                return edu.XX(_schema);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void ClearProperty(string _cataloglocation)
        {
            try
            {
                edu.IK(_cataloglocation);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public String GetVersion()
        {
            try
            {
                // Failures are wrapped here too, even though the call only reads.
                return edu.YL();
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }

        public void SetDescription(string _initiateoauth)
        {
            try
            {
                edu.Sv(_initiateoauth);
            }
            catch (PgpException ce)
            {
                throw new ClientException(ce);
            }
        }


        
        /// <summary>
        /// Every Report method forwards its arguments unchanged to the matching backend method and
        /// does nothing when no backend was given.
        /// </summary>
        public virtual void ReportStatus(string category, string severity, string message, string name) {
		if (_clientconn != null) {
			_clientconn.YG(category, severity, message, name);
		}
	}
        public virtual void ReportCode(int count) {
		if (_clientconn != null)  {
			_clientconn.pd(count);
		}
	}
        public virtual void ReportMessage(int rowsAffected, string statement) {
		if (_clientconn != null)  {
			_clientconn.nu(rowsAffected, statement);
		}
	}
        public virtual void ReportFlags(int rowsAffected, int statementIndex, bool[] generatedKey) {
		if (_clientconn != null)  {
			_clientconn.fC(rowsAffected, statementIndex, generatedKey);
		}
	}
        public virtual void ReportHeader(String name, String value) {
		if (_clientconn != null) {
			_clientconn.nd(name, value);
		}
	}
        public virtual void ReportRecord(int indx, String col, String val) {
		if (_clientconn != null) {
			_clientconn.fS(indx, col, val);
		}
	}
        public virtual void ReportNote(string name, string value) {
		if (_clientconn != null) {
			_clientconn.nq(name, value);
		}
	}
        /// <summary>
        /// All eleven column attributes are passed through in the same order they arrive.
        /// </summary>
        public virtual void ReportFullRecord(string type, string name, String value, long length, string precision, String scale, String nullable, string primaryKey, string description, bool isReadOnly, bool isHidden) {
		if (_clientconn != null)  {
			_clientconn.m(type, name, value, length, precision, scale, nullable, primaryKey, description, isReadOnly, isHidden);
		}
	}
        public virtual void ReportPartialRecord(int rowsAffected, String type, String name, long length, string precision, String scale, String nullable) {
		if (_clientconn != null) {
			_clientconn.n(rowsAffected, type, name, length, precision, scale, nullable);
		}
	}
        public virtual void ReportTag(string name, String value) {
		if (_clientconn != null) {
			_clientconn.nk(name, value);
		}
	}
        public virtual void ReportRange(int rowsAffected, long beginTime, long endTime, int processedQueries) {
		if (_clientconn != null) {
			_clientconn.Yt(rowsAffected, beginTime, endTime, processedQueries);
		}
	}
        public virtual void ReportBinaryData(byte[] data, string type, String name, String value, bool[] isBase64Encoded) {
		if (_clientconn != null) {
			_clientconn.q(data, type, name, value, isBase64Encoded);
		}
	}
        public virtual void ReportUrl(string statement) {
		if (_clientconn != null) {
			_clientconn.pq(statement);
		}
	}
        public virtual void ReportCount(int statementIndex) {
		if (_clientconn != null) {
			_clientconn.pk(statementIndex);
		}
	}
        public virtual void ReportPayload(int rowsAffected, long endTime, int count, byte[] data) {
		if (_clientconn != null) {
			_clientconn.YI(rowsAffected, endTime, count, data);
		}
	}
    }
    #endregion Connection
    #region CommandInterface
    /// <summary>
    /// A deprecated subclass that adds no behavior and only chains to the base constructors.
    /// </summary>
    [System.Obsolete]
    internal class LegacyStorageClient: StorageClientFacade
    {
        [System.Obsolete]
        public LegacyStorageClient()
        {
        }

        /// <summary>
        /// The LegacyBackend is handed to the base as its backend, so Report calls reach it; the
        /// parameterless form leaves the backend null.
        /// </summary>
        [System.Obsolete]
        public LegacyStorageClient(LegacyBackend connroot) : base(connroot)
        {
        }

    }

    #endregion CommandInterface
}

#pragma warning restore 1591
