/*
 * Copies files into place with administrator rights by relaunching its own assembly under the
 * "runas" verb and acting on the command line it passed itself. RunElevatedExecution starts that
 * process with an action word plus the caller's argument string, waits for it, and reports success
 * only for exit code zero. Main handles just the copy action, taking one or two source/destination
 * pairs and backing up any existing target first. An unknown action or any exception ends the
 * process with code 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Tobii.GameHub.ElevatedExecution
{
    public static class ElevatedExecutionRunner
    {
        public const string CopyFiles = "copyfiles";

        public static void CopyFileAndCreateFolder(string sourcePath, string destination)
        {
            // An existing target is renamed to the same name plus ".bak", replacing an older
            // backup, so one previous copy survives, e.g. "a.dll" becomes "a.dll.bak".
            if (File.Exists(destination))
            {
                if (File.Exists(destination + ".bak"))
                {
                    File.Delete(destination + ".bak");
                }
                File.Move(destination, destination + ".bak");
            }

            var path = Path.GetDirectoryName(destination);

            // A bare file name or root path gives a null or empty directory, so creation is
            // skipped.
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            File.Copy(sourcePath, destination, true);
        }

        public static void Main(string[] args)
        {
            // With fewer than three arguments Main returns without calling Exit, so the exit code
            // is 0.
            if (args.Length >= 3)
            {
                try
                {
                    if (args[0] == CopyFiles)
                    {
                        if (args.Length >= 3)
                        {
                            string sourcePath = args[1];
                            string destination = args[2];
                            CopyFileAndCreateFolder(sourcePath, destination);
                        }

                        // The second pair is optional; a lone fourth argument is ignored.
                        if (args.Length >= 5)
                        {
                            string sourcePath = args[3];
                            string destination = args[4];
                            CopyFileAndCreateFolder(sourcePath, destination);
                        }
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
            var applicationPath = Assembly.GetExecutingAssembly().Location;
            var processInfo = new ProcessStartInfo
            {
                Verb = "runas",
                FileName = applicationPath,
                Arguments = action + " " + args,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            using (var process = Process.Start(processInfo))
            {
                // Process.Start can return null, which is reported as failure.
                if (process != null)
                {
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }
    }
}
