/*
 * Copies a file with administrator rights by having the executable relaunch itself.
 * RunElevatedExecution starts this same assembly with the runas verb, waits for it and reports the
 * exit code. Main then runs in the elevated process, keeps any existing destination as a .bak
 * file, copies the source over it and exits with 0 or 1.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.ElevatedExecution
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    public static class ElevatedExecutionRunner
    {
        public const string Dcs = "dcs";

        public static void Main(string[] args)
        {
            // Any other argument count returns without doing anything, so the process ends with
            // exit code 0.
            if (args.Length == 3)
            {
                try
                {
                    var action = args[0];
                    if (action == Dcs)
                    {
                        var source = args[1];
                        var destination = args[2];

                        if (File.Exists(destination))
                        {
                            var backup = destination + ".bak";
                            // An older backup is deleted first because File.Move fails when its
                            // target already exists.
                            if (File.Exists(backup))
                            {
                                File.Delete(backup);
                            }
                            File.Move(destination, backup);
                        }

                        File.Copy(source, destination, true);
                    }
                    else
                    {
                        Environment.Exit(1);
                    }
                }
                catch (Exception)
                {
                    Environment.Exit(1);
                }

                Environment.Exit(0);
            }
        }

        public static bool RunElevatedExecution(string action, string args)
        {
            var executablePath = Assembly.GetExecutingAssembly().Location;
            // Action and args are joined with one space, so callers must quote paths containing
            // spaces for Main to receive exactly three arguments.
            var startInfo = new ProcessStartInfo
                {
                    Verb = "runas",
                    FileName = executablePath,
                    Arguments = action + " " + args,
                    CreateNoWindow = true,
                    // Hide command prompt
                    WindowStyle = ProcessWindowStyle.Hidden
                };
            using (var exeProcess = Process.Start(startInfo))
            {
                if (exeProcess != null)
                {
                    exeProcess.WaitForExit();
                    // Exit code 1 means an unknown action or a failed copy.
                    if (exeProcess.ExitCode != 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            // Reached when Process.Start returns null because no new process was started.
            return false;
        }
    }
}
