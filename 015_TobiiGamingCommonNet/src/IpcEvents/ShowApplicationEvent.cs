/*
 * Named auto-reset event, initially unsignaled, that every process using the same GUID opens in
 * common.
 */
using System;
using System.Threading;

namespace Tobii.Gaming.Common.Net.IpcEvents
{
    public class ShowApplicationEvent : EventWaitHandle
    {
        public ShowApplicationEvent(Guid guid) : base(false, EventResetMode.AutoReset, $"Show_{guid}")
        {
        }
    }
}
