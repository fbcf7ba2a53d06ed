/*
 * Lists running processes as IProcessInfo, either all of them or filtered by name.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Core.Process
{
    public interface IGetRunningProcess
    {
        IEnumerable<IProcessInfo> GetProcesses();

        IEnumerable<IProcessInfo> GetProcessesByName(string processName);
    }
}
