using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Core.Process;

namespace Tobii.GameHub.Infrastructure.Process
{
    public class GetRunningProcess : IGetRunningProcess
    {
        public IEnumerable<IProcessInfo> GetProcesses()
        {
            // ToList takes the snapshot now, so enumerating the result later does not query the
            // system again.
            return System.Diagnostics.Process.GetProcesses().Select(p => new ProcessInfo(p.Id, p.ProcessName)).ToList();
        }

        public IEnumerable<IProcessInfo> GetProcessesByName(string processName)
        {
            return System.Diagnostics.Process.GetProcessesByName(processName).Select(p => new ProcessInfo(p.Id, p.ProcessName)).ToList();
        }
    }
}
