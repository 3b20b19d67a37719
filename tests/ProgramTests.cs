/*
 * Runs PackageInstaller.exe and CheckForInstall.exe from the test output folder as child processes
 * and checks the files and exit codes they leave. DeviceTest gives each test empty drive folders
 * at the filesystem root, clearing them before and after; its helpers build ZIP packages and run a
 * program to its end. The tests pass device paths with backslashes and check results through the
 * same folders, and marker files in /Temp show whether an install was cancelled, prompted for or
 * allowed to go ahead. Finding the installer's process reads /proc, which needs Linux.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the programs from bin/ as processes on the device's drives, which each test makes
    /// empty and removes after.
    /// </summary>
    public class DeviceTest : IDisposable
    {
        /// <summary>
        /// Each folder stands for a device drive; the root package test uses /Hard Disk for the old
        /// log folder and /UserData for the new one.
        /// </summary>
        static readonly string[] Drives = { "/Temp", "/Storage Card", "/Hard Disk", "/UserData" };
        protected const string Cancelled = "/Temp/.fwinstall_cancelled";
        protected const string Proceed = "/Temp/.fwinstall_proceed";
        protected const string Prompting = "/Temp/.fwinstall_prompting";

        public DeviceTest()
        {
            // Clearing first removes drives left by a run that ended before Dispose.
            Dispose();
            foreach (string drive in Drives)
                Directory.CreateDirectory(drive);
        }

        public void Dispose()
        {
            foreach (string drive in Drives)
                if (Directory.Exists(drive))
                    Directory.Delete(drive, true);
        }

        // A package: a ZIP archive whose entries are paths from the device's root.
        protected static void Package(string path, params string[] entriesAndTexts)
        {
            // Arguments come in pairs, entry name then text: Package(p, "Hard Disk/a.txt", "a")
            // makes one entry, and an odd count throws at the missing text.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
                for (int i = 0; i < entriesAndTexts.Length; i += 2)
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entriesAndTexts[i]).Open()))
                        writer.Write(entriesAndTexts[i + 1]);
        }

        protected static Process Start(string exe, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        protected static int Run(string exe, string args, StringBuilder output = null)
        {
            using (Process process = Start(exe, args))
            {
                // Output is read to the end before waiting, so a child that fills the pipe cannot
                // block; a run longer than 60 seconds fails the test.
                string text = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), exe + " did not end");
                if (output != null)
                    output.Append(text);
                // Tests expect 255 after an install and 0 after a cancel.
                return process.ExitCode;
            }
        }
    }

    public class PackageInstallerTests : DeviceTest
    {
        [Fact]
        public void InstallsPackageAndCleansFolder()
        {
            Package("/Storage Card/N9912A_A.01", "Hard Disk/App/a.txt", "app", "UserData/Cfg/b.txt", "cfg");
            Directory.CreateDirectory("/Hard Disk/Old");
            File.WriteAllText("/Hard Disk/Old/x.txt", "old");

            // A successful install ends with 255: packages are extracted to root paths, /CLEAN
            // removes its folder, the proceed marker stays and the package path is saved in
            // ROOTPACKAGEINFO.TXT.
            Assert.Equal(255, Run("PackageInstaller.exe", "/S 0 /CLEAN \"\\Hard Disk\\Old\" \"\\Storage Card\\N9912A_A.01\" /CHKSIZE \\UserData=1"));

            Assert.Equal("app", File.ReadAllText("/Hard Disk/App/a.txt"));
            Assert.Equal("cfg", File.ReadAllText("/UserData/Cfg/b.txt"));
            Assert.False(Directory.Exists("/Hard Disk/Old"));
            Assert.True(File.Exists(Proceed));
            Assert.False(File.Exists(Cancelled));
            Assert.Equal("\\Storage Card\\N9912A_A.01", File.ReadAllText("/UserData/FWInstall/ROOTPACKAGEINFO.TXT").Trim());
        }

        [Fact]
        public void CancelsWithoutPackageOrSwitchValue()
        {
            // Three runs each cancel with exit 0 and the cancelled marker: a selector that finds
            // no package, no package at all, and /SELECTOR without a value, which also prints the
            // usage.
            Assert.Equal(0, Run("PackageInstaller.exe", "/S 0 /SELECTOR N9912A"));
            Assert.True(File.Exists(Cancelled));

            File.Delete(Cancelled);
            Assert.Equal(0, Run("PackageInstaller.exe", "/S 0"));
            Assert.True(File.Exists(Cancelled));

            File.Delete(Cancelled);
            StringBuilder output = new StringBuilder();
            Assert.Equal(0, Run("PackageInstaller.exe", "/S 0 /SELECTOR", output));
            Assert.Contains("Command Line Args", output.ToString());
            Assert.True(File.Exists(Cancelled));
        }

        [Fact]
        public void PackageThatIsNotAnArchiveStopsBeforeAnythingIsWritten()
        {
            Package("/Storage Card/good", "Hard Disk/App/a.txt", "app");
            File.WriteAllText("/Storage Card/bad", "not an archive");

            // The good package comes first, yet nothing of it is written, since every package is
            // opened before extraction.
            Assert.Equal(0, Run("PackageInstaller.exe", "/S 0 \"\\Storage Card\\good\" \"\\Storage Card\\bad\""));

            Assert.True(File.Exists(Cancelled));
            Assert.False(Directory.Exists("/Hard Disk/App"));
        }

        [Fact]
        public void SelectorFindsHighestPackageThatIsNotZip()
        {
            Package("/Hard Disk/N9912A_A.01", "Hard Disk/version.txt", "A.01");
            Package("/Storage Card/N9912A_A.02", "Hard Disk/version.txt", "A.02");
            Package("/Hard Disk/N9912A_A.03.ZIP", "Hard Disk/version.txt", "A.03");

            // A.02 wins over A.01 across drives, while A.03 is passed over because its name ends
            // in .ZIP.
            Assert.Equal(255, Run("PackageInstaller.exe", "/S 0 /SELECTOR N9912A"));

            Assert.Equal("A.02", File.ReadAllText("/Hard Disk/version.txt"));
        }

        [Fact]
        public void PkgFolderInstallsEveryPackageAndCopiesRootPackageInfo()
        {
            Package("/Storage Card/pkgs/a.PKG", "Hard Disk/a.txt", "a");
            Package("/Storage Card/pkgs/b.PKG", "Hard Disk/b.txt", "b");
            Directory.CreateDirectory("/Hard Disk/FWInstall");
            // The root package info in the old log folder is copied unchanged into the new one.
            File.WriteAllText("/Hard Disk/FWInstall/ROOTPACKAGEINFO.TXT", "\\Storage Card\n\\Storage Card\\N9912A_A.01\nN9912A\n");

            Assert.Equal(255, Run("PackageInstaller.exe", "/S 0 /PKG \"\\Storage Card\\pkgs\""));

            Assert.Equal("a", File.ReadAllText("/Hard Disk/a.txt"));
            Assert.Equal("b", File.ReadAllText("/Hard Disk/b.txt"));
            Assert.Equal("\\Storage Card\n\\Storage Card\\N9912A_A.01\nN9912A\n", File.ReadAllText("/UserData/FWInstall/ROOTPACKAGEINFO.TXT"));
        }
    }

    public class CheckForInstallTests : DeviceTest
    {
        static int InstallerPid()
        {
            foreach (string process in Directory.GetDirectories("/proc"))
            {
                try
                {
                    // Processes may end while listed or lack a cmdline, so read errors are
                    // skipped; 0 means no installer is running.
                    if (File.ReadAllText(process + "/cmdline").Contains("PackageInstaller.exe"))
                        return int.Parse(Path.GetFileName(process));
                }
                catch (IOException) { }
            }
            return 0;
        }

        [Fact]
        public void ProceedMarkerAfterPromptReturnsOneAndInstalls()
        {
            Package("/Storage Card/N9912A_A.01", "Hard Disk/App/a.txt", "app");
            TcpListener listener = new TcpListener(IPAddress.Loopback, 13000);
            listener.Start();
            try
            {
                using (Process check = Start("CheckForInstall.exe", ""))
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader splash = new StreamReader(client.GetStream()))
                {
                    Assert.Equal("<PMSG=ON,Checking for Firmware Upgrade Package on \\sD Card/>", splash.ReadLine());
                    Assert.StartsWith("<PMSG=ON,Found Firmware Upgrade Package ", splash.ReadLine());
                    // Waits up to 300 times 100 ms, 30 seconds, for the prompt marker before
                    // allowing the install with the proceed marker.
                    for (int i = 0; i < 300 && !File.Exists(Prompting); i++)
                        Thread.Sleep(100);
                    File.Create(Proceed).Close();

                    Assert.True(check.WaitForExit(60000));
                    Assert.Equal(1, check.ExitCode);
                }
                // Waits for the installer to end before checking the installed file.
                for (int i = 0; i < 300 && InstallerPid() != 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(0, InstallerPid());
                Assert.Equal("app", File.ReadAllText("/Hard Disk/App/a.txt"));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void InstallerEndingWithoutMarkerReturnsZero()
        {
            Package("/Storage Card/N9912A_A.01", "Hard Disk/App/a.txt", "app");
            using (Process check = Start("CheckForInstall.exe", ""))
            {
                for (int i = 0; i < 300 && !File.Exists(Prompting); i++)
                    Thread.Sleep(100);
                // Killing the installer while it prompts means the proceed marker is never
                // written, so CheckForInstall returns 0.
                Process.GetProcessById(InstallerPid()).Kill();

                Assert.True(check.WaitForExit(60000));
                Assert.Equal(0, check.ExitCode);
            }
        }

        [Fact]
        public void NoPackageReturnsZeroWithoutInstaller()
        {
            // No prompt marker shows the installer was never started.
            Assert.Equal(0, Run("CheckForInstall.exe", ""));
            Assert.False(File.Exists(Prompting));
        }
    }
}
