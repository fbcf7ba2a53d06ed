/*
 * Stands in for an ITobiiTracker in tests, with fixed property values and methods that do nothing.
 * A test can raise the Disconnected and GazeLost events on demand. Every axis starts with a 0.0 to
 * 1.0 range, and none of the stub's own methods change it.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
  public class TrackerStub :
    ITobiiTracker
  {
    public event EventHandler Disconnected;
    public event EventHandler GazeLost;
    /// <summary>
    /// These three properties are never assigned, so they keep their type's default values.
    /// </summary>
    public Guid ProductGuid { get;  }
    public Guid DeviceGuid { get;  }
    public bool RequiresConfiguration { get; }
    public string Name { get; } = "TrackerStub";
    /// <summary>
    /// Axes stays empty: the named axes below are not added to it.
    /// </summary>
    public List<HidAxis> Axes { get; } = new List<HidAxis>();
    public HidAxis Yaw { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis Pitch { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis Roll { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis X { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis Y { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis Z { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis GazeX { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public HidAxis GazeY { get; } = new HidAxis(new DoubleValueRange(0.0, 1.0));
    public TobiiTrackerDeviceInfo DeviceInfo { get; } = new TobiiTrackerDeviceInfo();
    public void Configure()
    {
    }

    public bool CheckAvailability()
    {
      // Availability is always reported, so callers that check it carry on.
      return true;
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public void Read(double interpolationFactor)
    {
    }

    public void Write(double interpolationFactor)
    {
    }

    public void CenterAllAxis()
    {
    }

    public void SimulateDisconnect()
    {
      // With no subscriber the call is skipped, so a test must subscribe before simulating.
      Disconnected?.Invoke(this, EventArgs.Empty);
    }

    public void SimulateGazeLost()
    {
      GazeLost?.Invoke(this, EventArgs.Empty);
    }
  }
}
