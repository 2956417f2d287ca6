/*
 * Its queries return Car collections of Col, uru or uaS, including the nested Car<Car<uru>>. k has
 * the widest signature: two bools, a Car<Col>, a uav of Car<uNu>, a uNu array and an int.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface urW{
bool hA();Car<Col>Xp(int p0);Car<uru>hO();Car<uru>hn();Car<uru>hD();Car<Car<uru>>hb();int hG();
uQQ hj();Car<uaS>XC(string p0);void Rq(int p0,int p1);utv Rl(Col p0,int p1);uaN CI(bool p0,bool p1,Col p2);
CoN CZ(CoN p0,Col p1,string[] p2);void Rk(int p0,Car<Col>p1);void XE(bool p0);void RW(uaQ<string,uQH>p0,
bool p1);void k(bool p0,bool p1,Car<Col>p2,uav<string,Car<uNu>>p3,uNu[]p4,int p5);void Xt(int p0);int hu();
void XR(int p0);int hI();void Xv(Col p0);bool Xq(Col p0);
void RX(CoN p0,uam p1);uam Xl(CoN p0);void RM(Col p0,string p1);bool Xk(Col p0);void XW(CQa<CQx>p0);
void XX(Car<uaC>p0);
void hZ();}}
