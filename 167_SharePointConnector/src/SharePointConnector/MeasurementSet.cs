/*
 * Groups nine ValueBuffer readings and a sample count into one object. Each GetX method returns
 * the string its buffer's J gives, ResetAll calls f on every buffer and sets the count back to
 * zero, and Clone copies the whole set in one step.
 */
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Resources;
namespace SharePointConnector
{
  internal sealed class MeasurementSet : System.ICloneable
  {
    private int sampleCount;
    private ValueBuffer temperature=new ValueBuffer();
    private ValueBuffer pressure=new ValueBuffer();
    private ValueBuffer humidity=new ValueBuffer();
    private ValueBuffer voltage=new ValueBuffer();
    private ValueBuffer current=new ValueBuffer();
    private ValueBuffer speed=new ValueBuffer();
    private ValueBuffer torque=new ValueBuffer();
    private ValueBuffer distance=new ValueBuffer();
    private ValueBuffer weight=new ValueBuffer();
    /// <summary>
    /// Covers all nine buffers plus the count, so a new buffer field must be added here too or it
    /// will be missed by a reset.
    /// </summary>
    public void ResetAll()
    {
      temperature.f();
      pressure.f();
      humidity.f();
      this.voltage.f();
      this.sampleCount=0;
      current.f();
      speed.f();
      this.torque.f();
      distance.f();
      weight.f();
    }

    public string GetTemperature()
    {
      string  a=temperature.J();
      return  a;
    }

    public string GetPressure()
    {
      string  a=pressure.J();
      return  a;
    }

    public string GetHumidity()
    {
      string  a=humidity.J();
      return  a;
    }

    public string GetVoltage()
    {
      string  a=this.voltage.J();
      return  a;
    }

    public int GetSampleCount()
    {
      int     a=this.sampleCount;
      return  a;
    }

    public string GetCurrent()
    {
      string  a=current.J();
      return  a;
    }

    public string GetSpeed()
    {
      string  a=speed.J();
      return  a;
    }

    public string GetTorque()
    {
      string  a=this.torque.J();
      return  a;
    }

    public string GetDistance()
    {
      string  a=distance.J();
      return  a;
    }

    public string GetWeight()
    {
      string  a=weight.J();
      return  a;
    }

    /// <summary>
    /// MemberwiseClone copies each field as it stands, so if ValueBuffer is a class the copy and
    /// the original share the same nine buffers, and calling ResetAll on one affects the other.
    /// </summary>
    public object Clone()
    {
      object  a=MemberwiseClone();
      return  a;
    }
  }
}
