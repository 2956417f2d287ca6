/*
 * Many members come in pairs, one keyed by a string and one by a Wl: AD, qM, EA, pk, qS, En and qO
 * each exist in both forms, while the remaining members take only strings or nothing.
 */
using System;using System.IO;using System.Runtime.InteropServices;using IL4374;namespace ljo230d
    {internal interface uWB{
ICF nR();ICF nv();ICF nq();int AS(string p0);string AA(string p0);string qk(string p0,int p1);
void qW(string p0,string p1);void ES(string p0,string p1,int p2);void AO(string p0);ICF nl();void nk();
void qX(string p0,string p1);string An(string p0);void AD(string p0);void qM(string p0,ICF p1);
/// <summary>
/// EA, pk and j share their leading arguments, and each adds one more ICF to the previous one; EO,
/// pW and u grow in the same way.
/// </summary>
void EA(string p0,ICF p1,CCr p2);void pk(string p0,ICF p1,CCr p2,ICF p3);void j(string p0,ICF p1,CCr p2,ICF p3,ICF
p4);void Ab(string p0);
void qh(string p0,ICF p1);void EO(string p0,ICF p1,CCr p2);void pW(string p0,ICF p1,CCr p2,ICF p3);void u(string p0,ICF p1,CCr p2,ICF p3,ICF p4);
ICF[]qS(string p0,ICF p1);ICF[]En(string p0,ICF p1,ICF p2);object AG(string p0);void AD(Wl p0);
void qM(Wl p0,ICF p1);void EA(Wl p0,ICF p1,CCr p2);void pk(Wl p0,ICF p1,CCr p2,ICF p3);ICF[]qS(Wl p0,ICF p1);
ICF[]En(Wl p0,ICF p1,ICF p2);object Aj(string p0);void qA(string p0,object p1);ICv qO(Wl p0,ICF p1);
ICv qO(string p0,ICF p1);}}
