using System.Diagnostics;
using System.IO;
using NUnit.Framework;
using Tobii.GameHub.ElevatedExecution;

namespace Tobii.GameHub.Tests
{
    public class ElevatedExecutionTests
    {
        private string _dir;

        [SetUp]
        public void SetUp()
        {
            _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_dir);
        }

        [TearDown]
        public void TearDown() => Directory.Delete(_dir, true);

        /// <summary>
        /// Starts the runner's assembly as its own process under mono, so its exit code is what is
        /// checked. Arguments are joined unquoted, so none may contain a space.
        /// </summary>
        private static int Run(params string[] args)
        {
            var exe = typeof(ElevatedExecutionRunner).Assembly.Location;
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Test]
        public void CopyFilesCopiesEachPairAndCreatesTheTargetFolder()
        {
            var src1 = Path.Combine(_dir, "a.dll");
            var src2 = Path.Combine(_dir, "b.dll");
            File.WriteAllText(src1, "one");
            File.WriteAllText(src2, "two");
            var dst1 = Path.Combine(_dir, "bin", "a.dll");
            // Neither target folder exists yet, and the second is two levels deep.
            var dst2 = Path.Combine(_dir, "plugins", "x", "b.dll");

            // Arguments come in source, target pairs.
            Assert.That(Run("copyfiles", src1, dst1, src2, dst2), Is.EqualTo(0));
            Assert.That(File.ReadAllText(dst1), Is.EqualTo("one"));
            Assert.That(File.ReadAllText(dst2), Is.EqualTo("two"));
        }

        [Test]
        public void AnExistingTargetIsBackedUp()
        {
            var src = Path.Combine(_dir, "a.dll");
            var dst = Path.Combine(_dir, "a2.dll");
            File.WriteAllText(src, "new");
            File.WriteAllText(dst, "old");

            ElevatedExecutionRunner.CopyFileAndCreateFolder(src, dst);

            Assert.That(File.ReadAllText(dst), Is.EqualTo("new"));
            Assert.That(File.ReadAllText(dst + ".bak"), Is.EqualTo("old"));
        }

        [Test]
        public void AFailedCopyOrAnUnknownActionExitsWithOneAndTooFewArgumentsCopyNothing()
        {
            // A missing source makes the copy fail, giving exit code 1.
            Assert.That(Run("copyfiles", Path.Combine(_dir, "missing"), Path.Combine(_dir, "t")), Is.EqualTo(1));
            Assert.That(Run("move", "a", "b"), Is.EqualTo(1));
            // A lone argument forms no pair: nothing is copied, and the exit code is still 0.
            Assert.That(Run("copyfiles", "a"), Is.EqualTo(0));
        }
    }
}
