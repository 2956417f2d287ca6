/*
 * Implements the MQTT pieces of a client owned by a VJd object. MqttConnection is a uKG subclass
 * that passes its callbacks and received data on to that owner, and it can drop incoming data
 * while a silent processing pass runs. MqttPendingEvent holds one deferred event and later
 * delivers it to the owner while locking the owner's J object. MqttPacket parses or builds the
 * fixed header and its variable-length remaining-length field. MqttPublishPacket adds the topic,
 * packet id, optional properties and payload on top of that.
 */
using System;

namespace frp240r{ 
/// <summary>
/// Wraps uKG for one owner. Its base gets the owner's J object, the same object MqttPendingEvent
/// locks.
/// </summary>
sealed class MqttConnection:uKG{    private VJd owner=null;
    private Boolean suppressing=false;
    /// <summary>
    /// The owner must also be a YHP, or the cast throws. Configure runs only after the base
    /// constructor has finished.
    /// </summary>
    public MqttConnection(VJd client):base(null,((YHP)client).J){        this.owner=client;
        Configure();    }
    /// <summary>
    /// The flag makes Jy drop data for the length of base.Zm(). The finally block clears it again
    /// even if Zm throws.
    /// </summary>
    public void ProcessSilently(){        suppressing=true;
        try{            base.Zm();        }finally{            suppressing=false;        }    }
    public override void bm(int code,String message){        this.owner.bm(code,message);    }
    /// <summary>
    /// Unlike the other overrides, bS runs the base handling first and only then notifies the
    /// owner.
    /// </summary>
    public override void bS(int code,String message){        base.bS(code,message);
        this.owner.bS(code,message);    }
    public override void y(int code,String message){        this.owner.y(code,message);    }
    public override void Zp(){        this.owner.Zp();    }
    public override void i(String message){        this.owner.i(message);    }
    /// <summary>
    /// The connection and extra arguments are ignored. Only data and the end-of-message flag reach
    /// owner.bU, and nothing is sent while ProcessSilently is running.
    /// </summary>
    protected internal override void Jy(int connection,byte[] data,Boolean endOfMessage,Boolean extra){        if(!suppressing)this.owner.bU(data,endOfMessage);    }
    public override void lQ(String name,int number,String first,String second){        this.owner.lQ(name,number,first,second);    }
    public override void K(byte[] data,String subject,String issuer,String status,bool[] accept){        this.owner.K(data,subject,issuer,status,accept);    }
    private void Configure(){        rll("mqtt");
        rlG(2);
        x(false);    }
}
/// <summary>
/// A single slot for one event. Each Set method overwrites kind, so only the last event set before
/// Dispatch is delivered. Fields left over from an earlier kind are never cleared.
/// </summary>
sealed class MqttPendingEvent{    private VJd owner;
    private Object syncRoot;
    private int kind;
    private int id;
    private int code;
    private int detail;
    internal String topic;
    internal int qos;
    internal byte[] payload;
    internal Boolean retained;
    internal Boolean duplicate;
    internal String filter;
    internal int filterQos;
    internal int status;
    internal String text;
    internal MqttPendingEvent(VJd client){        owner=client;
        this.syncRoot=((YHP)client).J;    }
    internal void SetStatus(int eventId,int eventCode,int eventDetail,int eventStatus){        kind=1;
        id=eventId;
        code=eventCode;
        detail=eventDetail;
        this.status=eventStatus;    }
    internal void SetMessage(int eventId,String messageTopic,int messageQos,byte[] messagePayload,Boolean messageRetained,Boolean messageDuplicate){        kind=2;
        id=eventId;
        topic=messageTopic;
        this.qos=messageQos;
        payload=messagePayload;
        retained=messageRetained;
        this.duplicate=messageDuplicate;    }
    /// <summary>
    /// Leaves id untouched, because the kind-3 dispatch does not use it.
    /// </summary>
    internal void SetSubscription(String subscriptionFilter,int subscriptionQos,int eventStatus){        kind=3;
        filter=subscriptionFilter;
        this.filterQos=subscriptionQos;
        this.status=eventStatus;    }
    internal void SetText(String eventText,int eventStatus){        kind=4;
        text=eventText;
        this.status=eventStatus;    }
    internal void SetDeliveredMessage(int eventId,String messageTopic,int messageQos,byte[] messagePayload,Boolean messageRetained,Boolean messageDuplicate){        kind=5;
        id=eventId;
        topic=messageTopic;
        this.qos=messageQos;
        payload=messagePayload;
        retained=messageRetained;
        this.duplicate=messageDuplicate;    }
    /// <summary>
    /// kind is read and reset to 0 inside the lock before the owner is called, so IsEmpty is
    /// already true during and after delivery. VXE.rbU runs on every call, even when the slot was
    /// empty.
    /// </summary>
    internal void Dispatch(){        lock(this.syncRoot){            int current=kind;
            kind=0;
            switch(current){
                case 1:                    owner.f(id,code,detail,this.status);
                    break;
                case 2:                    owner.j(id,topic,this.qos,payload,retained,this.duplicate);
                    break;
                case 3:                    owner.f(filter,this.filterQos,this.status);
                    break;
                case 4:                    owner.wv(text,this.status);
                    break;
                case 5:                    owner.u(id,topic,this.qos,payload,retained,this.duplicate);
                    break;
            }
            VXE.rbU(this.syncRoot);        }    }
    internal Boolean IsEmpty(){        return kind==0;    }
}
/// <summary>
/// A packet is either parsed from bytes, which fixes remainingLength, or built from a type. A built
/// packet keeps remainingLength at -1 until ToBytes encodes it.
/// </summary>
class MqttPacket:Yrr{    private YzX buffer=null;
    private int packetType=0;
    private int flags=0;
    private int remainingLength=-1;
    private int lengthBytes=0;
    private int packetId=-1;
    public MqttPacket(byte[] data){        buffer=new YzX(data);
        // The high nibble is the type and the low nibble the flags. For example, 0x32 gives type 3
        // (PUBLISH) and flags 2, which is QoS 1.
        this.packetType=(data[0]&240)>>4;
        this.flags=data[0]&15;
        // A one-element array serves as an out parameter for the number of length bytes.
        int[] count=new int[1];
        remainingLength=DecodeRemainingLength(data,count);
        lengthBytes=count[0];
        ResetPosition();
        // PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK and UNSUBACK begin their variable header with
        // the packet id. The position is reset afterwards so that later reads start at the
        // variable header again.
        if(this.packetType==4||this.packetType==5||this.packetType==6||this.packetType==7||this.packetType==9||this.packetType==11){            packetId=this.ReadShort();
            ResetPosition();        }    }
    public MqttPacket(int type){        this.packetType=type;
        this.flags=0;
        remainingLength=-1;
        lengthBytes=0;
        buffer=new YzX();
        buffer.ba((this.packetType<<4|this.flags)&255);    }
    public int GetPacketType(){        return this.packetType;    }
    public Boolean IsDuplicate(){        return (this.flags&8)!=0;    }
    public Boolean IsRetain(){        return (this.flags&1)!=0;    }
    public int GetQos(){        return (this.flags&6)>>1;    }
    public int GetRemainingLength(){        return remainingLength;    }
    public int GetPacketId(){        return packetId;    }
    /// <summary>
    /// -9 is ~8, which clears the DUP bit. Every flag setter rewrites byte 0 so the buffer stays in
    /// step with the fields.
    /// </summary>
    public void SetDuplicate(Boolean value){        if(value)this.flags|=8;else this.flags&=-9;
        buffer.L(0,(byte)((this.packetType<<4|this.flags)&255));    }
    public void SetRetain(Boolean value){        if(value)this.flags|=1;else this.flags&=-2;
        buffer.L(0,(byte)((this.packetType<<4|this.flags)&255));    }
    /// <summary>
    /// -7 clears bits 1–2 before the new QoS is shifted in. For example, QoS 2 sets flags bit value
    /// 4.
    /// </summary>
    public void SetQos(int qos){        this.flags&=-7;
        if(qos>0)this.flags|=qos<<1;
        buffer.L(0,(byte)((this.packetType<<4|this.flags)&255));    }
    public void SetPacketId(int id){        packetId=id;    }
    public void WriteBytes(byte[] data){        buffer.f(data);    }
    /// <summary>
    /// Writes a two-byte length prefix followed by the bytes from VXc.Mk.
    /// </summary>
    public void WriteString(String value){        byte[] bytes=VXc.Mk(value);
        buffer.bI(bytes.Length);
        buffer.f(bytes);    }
    public void WriteByte(int value){        buffer.ba(value);    }
    public void WriteShort(int value){        buffer.bI(value);    }
    /// <summary>
    /// The length is encoded only while remainingLength is negative. After the first call it is
    /// fixed, and parsed packets are returned unchanged.
    /// </summary>
    public virtual byte[] ToBytes(){        if(remainingLength<0)EncodeRemainingLength();
        return buffer.n();    }
    public void ResetPosition(){        buffer.j(lengthBytes+1);    }
    public byte ReadByte(){        return buffer.t();    }
    public String ReadString(){        int length=buffer.h();
        byte[] bytes=buffer.ma(length);
        return VXc.Ms(bytes);    }
    /// <summary>
    /// Masks the result to an unsigned 16-bit value.
    /// </summary>
    public int ReadShort(){        return buffer.h()&65535;    }
    public byte[] ReadBytes(int count){        return buffer.ma(count);    }
    public int GetPosition(){        return buffer.D;    }
    public int ReadVariableInt(){        return DecodeVariableInt(buffer,null);    }
    /// <summary>
    /// Reads seven bits per byte, lowest group first, and stops after four bytes even if the
    /// continuation bit is still set. For example, bytes C1 02 give 65 + 2×128 = 321.
    /// </summary>
    public static int DecodeVariableInt(YzX reader,int[] count){        byte current;
        int value=0;
        int read=0;
        int multiplier=1;
        do{            current=reader.t();
            read++;
            value+=(current&127)*multiplier;
            multiplier*=128;
        }while((current&128)!=0&&read<4);
        if(count!=null)count[0]=read;
        return value;    }
    /// <summary>
    /// Valid types are 1 to 14. Types 0 and 15 give "UNKNOWN".
    /// </summary>
    public static String GetPacketTypeName(int type){        if(type>=1&&type<=14)return PacketTypeNames[type];
        return "UNKNOWN";    }
    /// <summary>
    /// Returns null, without building a packet, when fewer than two bytes are buffered, when the
    /// length field is incomplete, or when the whole packet has not yet arrived.
    /// </summary>
    public static MqttPacket Parse(VXi input){        if(input.a()<2)return null;
        // Five bytes is enough header: one type byte plus at most four length bytes.
        byte[] header=input.a()>5?input.h(0,5):input.k();
        int[] count=new int[1];
        int length=DecodeRemainingLength(header,count);
        if(length==-1)return null;
        // The total is the type byte plus the length bytes plus the body. For example, 30 0A gives
        // 1 + 1 + 10 = 12.
        int total=1+count[0]+length;
        if(total>input.a())return null;
        MqttPacket packet;
        // A type of 3 yields a MqttPublishPacket, so the topic and packet id are parsed.
        if(header[0]>>4==3)packet=new MqttPublishPacket(input.h(0,total));else packet=new MqttPacket(input.h(0,total));
        input.k(0,total);
        return packet;    }
    /// <summary>
    /// Starts after the type byte and returns -1 if the data ends while a continuation bit is still
    /// set. Unlike DecodeVariableInt, it has no four-byte cap.
    /// </summary>
    private static int DecodeRemainingLength(byte[] data,int[] count){        byte current;
        int value=0;
        int multiplier=1;
        int index=1;
        do{            if(index>=data.Length)return -1;
            current=data[index];
            index++;
            value+=(current&127)*multiplier;
            multiplier*=128;
        }while((current&128)!=0);
        if(count!=null)count[0]=index-1;
        return value;    }
    /// <summary>
    /// Rebuilds the buffer as the first byte, then the encoded length, then the body.
    /// remainingLength is taken as buffer.u() minus the type byte.
    /// </summary>
    protected internal void EncodeRemainingLength(){        remainingLength=buffer.u()-1;
        byte first=buffer.g(0);
        byte[] body=buffer.W(1,remainingLength);
        lengthBytes=0;
        long rest=remainingLength;
        byte[] encoded=new byte[4];
        // For 321, the loop gives digit 65 with 2 left, so 65|128 = 0xC1. The next pass gives
        // 0x02, and lengthBytes ends at 2.
        do{            byte digit=(byte)(rest%128L);
            rest/=128L;
            if(rest>0L)digit|=128;
            encoded[lengthBytes++]=digit;
        }while(rest>0L&&lengthBytes<4);
        buffer.rGZ();
        buffer.bg(first);
        buffer.q(encoded,0,lengthBytes);
        buffer.f(body);    }
    /// <summary>
    /// Indexed by packet type number. Slot 0 is unused.
    /// </summary>
    private static String[] PacketTypeNames=new String[]{        "","CONNECT","CONNACK","PUBLISH","PUBACK",        "PUBREC","PUBREL","PUBCOMP","SUBSCRIBE","SUBACK",        "UNSUBSCRIBE","UNSUBACK","PINGREQ","PINGRESP","DISCONNECT",    };
}
sealed class MqttPublishPacket:MqttPacket{    private String topic;
    private int state;
    private long stateTime;
    private byte[] payload=YHP.i;
    private Boolean propertiesEnabled=false;
    private VXP propertyNames=new VXP();
    private VXP propertyValues=new VXP();
    /// <summary>
    /// The base constructor does not read the id for type 3, so it is read here, after the topic
    /// and only when QoS is above 0. state becomes 6 for QoS 2 and 5 otherwise.
    /// </summary>
    public MqttPublishPacket(byte[] data):base(data){        topic=this.ReadString();
        if(base.GetQos()>0)this.SetPacketId(this.ReadShort());
        state=base.GetQos()==2?6:5;    }
    /// <summary>
    /// DUP is forced off for QoS 0. The payload is held back rather than written, so that ToBytes
    /// can insert properties ahead of it.
    /// </summary>
    public MqttPublishPacket(Boolean duplicate,int qos,Boolean retain,String topic,int packetId,byte[] payload):base(3){        SetDuplicate(qos==0?false:duplicate);
        base.SetQos(qos);
        this.SetRetain(retain);
        WriteString(topic);
        if(qos>0)WriteShort(packetId);
        this.payload=payload;
        this.SetPacketId(packetId);
        this.topic=topic;
        state=-1;    }
    public String GetTopic(){        return topic;    }
    public int GetState(){        return state;    }
    public Boolean HasDuplicateFlag(){        return base.IsDuplicate();    }
    public Boolean HasRetainFlag(){        return base.IsRetain();    }
    public long GetStateTime(){        return this.stateTime;    }
    /// <summary>
    /// Clears both target lists first. Each "UserProperty" value such as "k:v" is split into name k
    /// and value v, and a missing part becomes "".
    /// </summary>
    public void GetUserProperties(VXP names,VXP values){        names.d();
        values.d();
        for(int index=0;index<propertyNames.O();index++){            if(VXc.cc(propertyNames.R(index),"UserProperty")){                String[] parts=VXc.g(propertyValues.R(index),":",true,false);
                names.Y(parts.Length>0?parts[0]:"");
                values.Y(parts.Length>1?parts[1]:"");            }        }    }
    /// <summary>
    /// Walks the variable header using the remaining length and returns YHP.i whenever a field
    /// would overrun it. For example, remaining 20 with a 5-byte topic leaves 13, QoS 1 leaves 11,
    /// and 11 payload bytes are returned.
    /// </summary>
    public byte[] GetPayload(){        ResetPosition();
        int remaining=base.GetRemainingLength();
        if(remaining<2)return YHP.i;
        int topicLength=this.ReadShort();
        if(topicLength>remaining-2)return YHP.i;
        ReadBytes(topicLength);
        remaining-=topicLength+2;
        if(base.GetQos()>0){            if(remaining<2)return YHP.i;
            this.ReadShort();
            remaining-=2;        }
        // Properties are skipped only when enabled, so this flag must match how the packet was
        // encoded.
        if(this.propertiesEnabled){            if(remaining<1)return YHP.i;
            int start=this.GetPosition();
            int propertiesLength=this.ReadVariableInt();
            remaining-=this.GetPosition()-start;
            if(propertiesLength<0||propertiesLength>remaining)return YHP.i;
            ReadBytes(propertiesLength);
            remaining-=propertiesLength;        }
        if(remaining<0)return YHP.i;
        return ReadBytes(remaining);    }
    /// <summary>
    /// Records the time of each state change through VXF.t().
    /// </summary>
    public void SetState(int value){        state=value;
        this.stateTime=VXF.t();    }
    public void SetPropertiesEnabled(Boolean value){        this.propertiesEnabled=value;    }
    /// <summary>
    /// Pairs are copied by index up to names.O(), so values needs at least that many entries. A
    /// null argument leaves both lists empty.
    /// </summary>
    public void SetProperties(VXP names,VXP values){        propertyNames.d();
        propertyValues.d();
        if(names!=null&&values!=null){            for(int index=0;index<names.O();index++){                propertyNames.Y(names.R(index));
                propertyValues.Y(values.R(index));            }        }    }
    /// <summary>
    /// Walks backwards so that removing an entry does not shift indices not yet checked. New pairs
    /// are then stored as "name:value".
    /// </summary>
    public void SetUserProperties(VXP names,VXP values){        for(int index=propertyNames.O()-1;index>=0;index--){            if(VXc.cc(propertyNames.R(index),"UserProperty")){                propertyNames.d(index);
                propertyValues.d(index);            }        }
        for(int index=0;index<names.O();index++){            propertyNames.Y("UserProperty");
            propertyValues.Y(names.R(index)+":"+values.R(index));        }    }
    /// <summary>
    /// Properties and payload are appended only on the first encode. Later calls skip this step, so
    /// the payload is never written twice.
    /// </summary>
    public override byte[] ToBytes(){        if(base.GetRemainingLength()<0){            if(this.propertiesEnabled){                YzX properties=new YzX();
                VJd.L(properties,propertyNames,propertyValues);
                WriteBytes(properties.n());            }
            WriteBytes(this.payload);        }
        return base.ToBytes();    }
}}
