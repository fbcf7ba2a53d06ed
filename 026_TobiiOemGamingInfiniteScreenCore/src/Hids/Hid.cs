/*
 * Base class for an input device that keeps its own list of axes. Subclasses supply identity,
 * availability and activation, and may override Read, Write and the other hooks, which do nothing
 * here. Deactivate centers every axis and then writes once.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
    public abstract class Hid : DisposableBase, IHid
    {
        public abstract Guid ProductGuid { get; }
        public abstract Guid DeviceGuid { get; }
        public abstract string Name { get; }
        public abstract bool RequiresConfiguration { get; }

        protected IEnumerable<IDeadZone> DeadZones { get; set; }

        protected Hid(IEnumerable<HidAxis> axes)
        {
            // The axes are copied into a new list, so later changes to the caller's sequence do
            // not alter Axes.
            Axes = new List<HidAxis>(axes);
        }

        public List<HidAxis> Axes { get; }

        public virtual void Deactivate()
        {
            // Centering comes before Write so that the write sends centered axes.
            Axes.ForEach(axis => axis.Center());
            Write(1);
        }

        public virtual void Configure()
        {
        }

        public virtual void Read(double interpolationFactor)
        {
        }

        public virtual void Write(double interpolationFactor)
        {
        }

        public virtual void SetLinearSmoothingFactor(double linearSmoothingFactor)
        {
        }

        public virtual void CenterAllAxis()
        {
            // Unlike Deactivate, this uses SmoothCenter and writes nothing.
            Axes.ForEach(axis => axis.SmoothCenter());
        }

        public abstract bool CheckAvailability();

        public abstract void Activate();

        public event EventHandler Disconnected;

        protected virtual void OnDisconnected()
        {
            // The null-conditional call skips raising the event when nothing is subscribed.
            Disconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}
