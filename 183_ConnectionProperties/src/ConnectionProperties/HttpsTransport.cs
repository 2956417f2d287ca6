/*
 * Sends DNS query messages over HTTP for a DnsQueryClient and hands each reply back to it. Errors,
 * names and records are forwarded to the owner when the owner is a DnsResultSink. Send shapes the
 * request by client.GetDohMethod() and runs it through the HttpRequestClient base. It then passes
 * the transferred data to ProcessResponse, which gives the whole reply to client.HandleResponse.
 * SetActive rejects a second activation and resets the per-server reply buffers.
 */
using System.Collections;

namespace ConnectionProperties
{
internal sealed class HttpsTransport:HttpRequestClient,DnsTransport
	{
	private DnsQueryClient client=null;
	private DnsResultSink sink=null;
	private Hashtable buffers=new Hashtable();
	private bool active=false;

public HttpsTransport(object owner,object context,DnsQueryClient queryClient):base(null,context)
		{
		qv(true);
		client=queryClient;
		// When the owner is not a DnsResultSink, sink stays null and all callbacks are dropped.
		bool skip=!(owner is DnsResultSink);
		if(!skip)
			{
			sink=(DnsResultSink)owner;
			}
		}

public bool IsActive()
		{
		bool result=active;
		return result;
		}

public void SetActive(bool value)
		{
		// Only activating twice is rejected; deactivating is always allowed and also clears the
		// buffers.
		bool allowed=!IsActive()||!value;
		if(!allowed)
			{
			throw new PgpException(104,"Control is already Active.");
			}
		XB(client.Jp());
		active=value;
		buffers=new Hashtable();
		}

public void Send(byte[] data)
		{
		bool flag=data!=null&&data.Length!=0;
		if(!flag)
			{
			return;
			}
		int length=data.Length;
		// Method 0 sends the message bytes as post data with the DNS message media type. Method 1
		// puts StringUtil.O of the bytes in the dns parameter, passed through StringUtil.Z with
		// '='. Method 2 asks by name and query type with JSON-style parameters instead of sending
		// the bytes.
		flag=!(client.GetDohMethod()==0);
		string url;
		if(!flag)
			{
			setUrl(client.GetDohUrl());
			setPostDataRange(data,0,length);
			setContentType("application/dns-message");
			setAccept("application/dns-message");
			performActionCore(2);
			}
		else
			{
			flag=!(client.GetDohMethod()==1);
			if(!flag)
				{
				setUrl(StringUtil.Z(client.GetDohUrl()+"?dns="+StringUtil.O(data),new char[]{'='}));
				setAccept("application/dns-message");
				performActionCore(1);
				}
			else
				{
				flag=!(client.GetDohMethod()==2);
				if(!flag)
					{
					url=client.GetDohUrl()+"?name="+client.GetDomainName()+"&ct=application/dns-json&do=false&cd=1&type="+client.GetQueryType();
					setUrl(url);
					performActionCore(1);
					}
				}
			}
		ProcessResponse(getTransferredData(),Bm(),DT());
		}

private void ProcessResponse(byte[] data,string host,int port)
		{
		// Each reply is treated as one whole message: it is appended to its host:port buffer,
		// handed over, and the buffer is then reset. A PgpException from N(false,false) is
		// ignored, so the reset still happens.
		string key=host+":"+port;
		ByteBuffer buffer=null;
		bool flag=!buffers.ContainsKey(key);
		if(!flag)
			{
			buffer=(ByteBuffer)SystemUtil.SyncGet(buffers,key);
			}
		else
			{
			buffer=new ByteBuffer();
			SystemUtil.SyncSet(buffers,key,buffer);
			}
		buffer.Append(data);
		client.HandleResponse(buffer.ToArray(),host,port);
		try
				{
				N(false,false);
				}
		catch(PgpException)
				{
				}
		buffer.Reset();
		}

public override void raiseFailure(int code,string description)
		{
		bool skip=sink==null;
		if(!skip)
			{
			sink.uG(code,description);
			}
		}

public override void OnNameReceived(string name)
		{
		bool skip=sink==null;
		if(!skip)
			{
			sink.Gm(Bm(),DT(),name);
			}
		}

public override void OnRecordReceived(byte[] data,string first,string second,string third,bool[] flags)
		{
		bool skip=sink==null;
		if(!skip)
			{
			sink.u(Bm(),DT(),data,first,second,third,flags);
			}
		}

public void ReleaseBase()
		{
		base.U();
		}

public void ConnectBase()
		{
		base.JI();
		}

public void CloseBase()
		{
		base.processPending();
		}
	}
}
