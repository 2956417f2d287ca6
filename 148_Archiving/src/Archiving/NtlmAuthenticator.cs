/*
 * Drives a two-step NTLM exchange through NtlmClient. CreateType1Message builds the first token
 * from user and password and sets state to 1. The caller supplies the reply with
 * SetChallengeToken, and CreateType3Message builds the authenticate token from it and returns
 * state to 0. Outgoing tokens pass through ByteConverter.Yz when encodeToken is set, and an
 * incoming challenge gets V() when decodeToken is set.
 */
namespace Archiving {
internal sealed class NtlmAuthenticator : AuthenticatorBase {
  private NtlmClient client;
  private bool encodeToken = false;
  private bool decodeToken = false;
  private bool usePlatformApi = false;

  /// <summary>
  /// 0 when idle, 1 from CreateType1Message until CreateType3Message or ClearBuffers; while it is
  /// 1, SetPlatformApi throws 101 for a changed value.
  /// </summary>
  private int state = 0;

  private TextBuffer user = new TextBuffer();
  private TextBuffer password = new TextBuffer();
  private TextBuffer authenticateToken = new TextBuffer();
  private TextBuffer challengeToken = new TextBuffer();
  private TextBuffer type1Message = new TextBuffer();
  /// <summary>
  /// All three token getters share this buffer when encodeToken is set, so each such call writes
  /// over the bytes the previous call stored.
  /// </summary>
  private TextBuffer encodedBuffer = new TextBuffer();

  private INtlmHost host;

  public NtlmAuthenticator(object owner, object context) : base(context) {
    if(owner is INtlmHost) {
      this.host = (INtlmHost) owner;
		}

    client = new NtlmClient(false);
    ClearBuffers();

    // These defaults override the false initializers; the SetPlatformApi call below cannot throw,
    // because ClearBuffers has just set state to 0.
    encodeToken = true;
    decodeToken = true;
  	usePlatformApi = false;

  	this.SetPlatformApi(this.usePlatformApi);
	}

  public void SetUsername(string value) {
    user.dRo(value);
	}

  public string GetUsername() {
    return user.y();
	}

  public void SetPassword(string value) {
    password.dRo(value);
	}

  public string GetPassword() {
    return password.y();
	}

  public void SetNtlmFlag(int value) {
    // Only 1 takes the s(false) branch; 0, 2 or any other value takes s(true).
    if(value == 1) {
      client.s(false);
    } else {
      client.s(true);
    }
	}

  public int GetNtlmFlag() {
    return client.q() ? 2 : 1;
	}

  public byte[] GetAuthenticateToken() {
  	if(encodeToken) {
      encodedBuffer.dRp(ByteConverter.Yz(authenticateToken.P(), false));
      return encodedBuffer.P();
	  }
		return authenticateToken.P();
	}

	public void SetChallengeToken(byte[] token) {
  	challengeToken.dRp(token);
    if(decodeToken) {
      challengeToken.V();
		}
	}

  public byte[] GetChallengeToken() {
  	if(encodeToken) {
      encodedBuffer.dRp(ByteConverter.Yz(challengeToken.P(), false));
      return encodedBuffer.P();
	  }
		return challengeToken.P();
	}

	public byte[] GetType1Message() {
  	if(encodeToken) {
      encodedBuffer.dRp(ByteConverter.Yz(type1Message.P(), false));
      return encodedBuffer.P();
	  }
		return type1Message.P();
	}

  public void SetPlatformApi(bool value) {
    if(state != 0 && usePlatformApi != value) {
      throw new EdiException(101, "Component is busy.");
    }

    usePlatformApi = value;

    client.K(usePlatformApi);
	}

  public KeyMaterial GetCredentials() {
    return client.G();
  }

  public void SetCredentials(KeyMaterial credentials) {
    if(credentials != null) {
      client.y(credentials);
      client.b(true);
    }
    else {
      client.b(false);
    }
	}

  public void CreateType1Message() {
    type1Message.dRp(client.D("NTLM", user.y(), "", password.y(), "", AuthenticatorBase.d, null));
    state = 1;
	}

  public void CreateType3Message() {
    if(challengeToken.j() <= 0) {
      throw new EdiException(103, "ChallengeToken must be specified.");
    }

    // Error 102 needs both user and password empty with the platform API off, so a user alone, or
    // the platform API on, passes. The challenge check runs first, so a call with neither gives
    // 103.
    if(user.j() <= 0 && password.j() <= 0 && !usePlatformApi) {
      throw new EdiException(102, "User and password must be specified.");
    }

    authenticateToken.dRp(client.D("NTLM", user.y(), "", password.y(), "", challengeToken.P(), null));
    state = 0;
	}

  public void Reset() {
    ClearBuffers();
	}

  protected internal override string GetParameter(ConfigItem item) {
    string result = "";

    if(item.dCh("UsePlatformNTLMAPI")) {
      if(item.dlz()) {
        result = usePlatformApi ? "True" : "False";
      }
      else {
        // Enabling throws 702 when AuthenticatorBase.b() is false; disabling skips that check but
        // still meets the busy rule in SetPlatformApi.
        if(!AuthenticatorBase.b() && item.dSi()) {
          throw new EdiException(702, "UsePlatformNTLMAPI is not supported on this operating system.");
        }

        this.SetPlatformApi(item.dSi());
      }
    }
    else if(item.dCh("Workstation")) {
      if(item.dlz()) {
        result = client.r();
      }
      else {
        client.V(item.dSd());
      }
    }
    else if(item.dCh("EncodeToken")) {
      if(item.dlz()) {
        result = encodeToken ? "True" : "False";
      }
      else {
        encodeToken = item.dSi();
      }
    }
    else if(item.dCh("DecodeToken")) {
      if(item.dlz()) {
        result = decodeToken ? "True" : "False";
      }
      else {
        decodeToken = item.dSi();
      }
    }
    else if(item.dCh("m_ntlmNoLMResponseNTLMv1")) {
      if(item.dlz()) {
        result = client.U() ? "True" : "False";
      }
      else {
        client.f(item.dSi());
      }
    }
    else if(item.dCh("CurrentNTLMUser") && item.dlz()) {
      result = client == null ? "" : client.O();
    }
    else {
      result = base.GetParameter(item);
    }

    return result;
	}

  /// <summary>
  /// Only the buffers and state are reset; usePlatformApi, encodeToken, decodeToken and the
  /// client's settings carry over.
  /// </summary>
  private void ClearBuffers() {
    user.D();
    password.D();
    type1Message.D();
    challengeToken.D();
    authenticateToken.D();
    encodedBuffer.D();

    state = 0;
	}
}
}
