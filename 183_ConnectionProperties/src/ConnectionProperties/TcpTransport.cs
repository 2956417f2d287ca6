/*
 * Sends DNS query messages over the BaseClient connection and reassembles the length-prefixed
 * replies for a DnsQueryClient. Send adds a two-byte length prefix, connects or reconnects to the
 * client's server, and writes the bytes. Incoming chunks arrive through OnDataReceived and collect
 * per host:port in ProcessResponse until the advertised length is buffered. Errors, names and
 * records are forwarded to the owner only when it is a DnsResultSink.
 */
using System;
using System.Collections;

namespace ConnectionProperties
{
internal sealed class TcpTransport:BaseClient,DnsTransport
	{
	private DnsQueryClient client=null;
	private DnsResultSink sink=null;
	private Hashtable buffers=new Hashtable();
	private bool active=false;

public TcpTransport(object owner,object context,DnsQueryClient queryClient):base(null,context)
		{
		client=queryClient;
		bool skip=!(owner is DnsResultSink);
		if(!skip)
			{
			sink=(DnsResultSink)owner;
			}
		// qv(true) is only called for transport kind 2.
		skip=!(client.GetTransportKind()==2);
		if(!skip)
			{
			qv(true);
			}
		}

public bool IsActive()
		{
		bool result=active;
		return result;
		}

public void SetActive(bool value)
		{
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
		string host=client.tv();
		int port=client.tO();
		// Each message on the stream is framed by its length in two bytes, so length grows by 2
		// for the write below.
		byte[] prefix=StringUtil.Dl(length,2);
		data=StringUtil.DX(prefix,data);
		length+=2;
		Xz(0);
		// When BY() is true, the connection is toggled only if the target host or port changed.
		// Otherwise eG and et are set from the client before connecting.
		flag=!BY();
		if(!flag)
			{
			flag=Bm().Equals(host)&&DT()==port;
			if(!flag)
				{
				ToggleConnection(false);
				eI(host);
				wX(port);
				ToggleConnection(true);
				}
			}
		else
			{
			eG(client.tL());
			et(client.tM());
			eI(host);
			wX(port);
			ToggleConnection(true);
			}
		lq(data,0,length);
		}

/// <summary>
/// XB is set to 60 only for the eA call and then restored to client.Jp().
/// </summary>
private void ToggleConnection(bool connect)
		{
		XB(60);
		eA(connect);
		XB(client.Jp());
		}

private void ProcessResponse(byte[] data,string host,int port)
		{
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
		// The first two buffered bytes give the message length. Until the buffer reaches it, the
		// data stays for the next chunk. After handing over, the prefix and message are removed,
		// so any bytes left over start the next message.
		int messageLength=StringUtil.a(buffer.ToArray(),0,2);
		flag=buffer.GetLength()>=messageLength;
		if(!flag)
			{
			return;
			}
		client.HandleResponse(buffer.SliceFrom(2),host,port);
		buffer.RemoveRange(0,messageLength+2);
		try
				{
				N(false,false);
				}
		catch(PgpException)
				{
				}
		}

public override void OnDataReceived(byte[] data,bool last)
		{
		ProcessResponse(data,Bm(),DT());
		}

public override void OnErrorReceived(int code,string description)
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
			sink.Gm(DH(),DT(),name);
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
		base.Jh();
		}
	}
}
