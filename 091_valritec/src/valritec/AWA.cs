/*
 * Signs in to the CRM service and writes the resulting session values to one output row. fT checks
 * the URL, user and password, stores the organization URL in p, and calls LogOn. LogOn fills H
 * before Authenticate sends the sign-in envelope through AFB and copies the client's results into
 * L, i and F.
 */
using System;
using System.Data.SqlTypes;
using rsbagent;
using evdefen.util;
namespace valritec
{
internal class AWA : AWB, VV
{
private void Authenticate(string user,string password)
{
AFB client=new AFB();
// The request needs H and p, which LogOn and fT set beforehand.
string request=client.A(user,password,DiscoveryUrl(this.p),H,false);
string envelope=AeV.k(cgq,null,H,request);
client.a(envelope,false);
L=client.X;
i=client.c;
this.F=client.d;
}
public void fT(Amj item)
{
((AeV)this).F(item);
string url=item.Vf(AFi.r);
bool skip=!Any.Rx(url);
if(!skip)
{throw AWp.a("CoreException","The URL attribute is null or empty.");}
// AWB.l reconciles the organization from AFi.O with the URL, and AWB.k then joins it to the URL's
// scheme and host.
this.p=AWB.k(AWB.l(item.Vf(AFi.r),item.Vf(AFi.O)),url);
string user=item.Vf(AFi.J);
string password=item.Vf(AFi.E);
skip=!Any.Rx(user);
if(!skip)
{throw AWp.a("CoreException","The user attribute is null or empty");}
skip=!Any.Rx(password);
if(!skip)
{throw AWp.a("CoreException","The password attribute is null or empty");}
string[] values=AeV.U();
cie=values[1];
LogOn(cgq,user,password);
item.Mu(AFi.Yf,y);
item.Mu(AFi.YJ,i);
item.Mu(AFi.Yc,cie);
item.Mu(AFi.Yr,L);
item.Mu(AFi.YE,this.F);
item.Nb();
}
private string DiscoveryUrl(string url)
{
// Known online hosts map to fixed discovery endpoints, and any other URL gets the discovery
// service path appended. A host containing crm4.dynamics.com fails the first test because '4'
// precedes the dot.
bool skip=url.ToLower().IndexOf("crm.dynamics.com")==-1;
if(!skip)
{return "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";}
skip=url.ToLower().IndexOf("crm4.dynamics.com")==-1;
if(!skip)
{return "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";}
skip=url.ToLower().IndexOf("crm5.dynamics.com")==-1;
if(!skip)
{return "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";}
return(url+"/XRMServices/2011/Discovery.svc");
}
private void LogOn(Ayy settings,string user,string password)
{
H=settings.GetAttr(AFi.c);
bool skip=!Any.Rx(H);
if(!skip)
{H=AeT.Q(settings,AeT.k(this.p));}
Authenticate(user,password);
}
}}
