using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Agilent.CYVOTOR.Explorer.Utility;

namespace CheckForInstall
{
    /// <summary>
    /// Startup helper whose process exit code tells the caller whether a firmware package install
    /// was confirmed.
    /// </summary>
    class CheckForInstall
    {
        //
        // Return code: 
        //  0 - No impact
        //  1 - Installation macro run
        //
        static int Main(string[] args)
        {
            DPrint.EnableSocket(null, 13000);

            // The socket stays open for the whole check so splash-screen status messages reach the
            // listener; CheckFWUpgrade waits for the installer's marker files while it runs.
            bool fwUpgrade = CheckFWUpgrade();
            DPrint.CloseSocket();
            return (fwUpgrade) ? 1 : 0;
        }

        static bool CheckFWUpgrade()
        {
            //
            // Get the full executable path name
            //
            string exePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;

            //
            // Get the directory path name
            //
            string exeDir = Path.GetDirectoryName(exePath);
            // The installer is expected beside this executable; without it nothing is searched and
            // the result is 0.
            string packageInstaller = exeDir + @"\PackageInstaller.exe";
            if (!File.Exists(packageInstaller))
            {
                // ID 1 is not enabled by DPrint's defaults, so this message is dropped unless ID 1
                // is switched on.
                DPrint.Print(1, "FWInstall check skip since file {0} not found\n", packageInstaller);
                return false;
            }

            //
            // Check for firmware upgrade packages from detachable storage....
            //
            string[] searchLocations = { @"\Storage Card", @"\Hard Disk" };
            // Display names shown on the splash screen; index i must line up with searchLocations,
            // numLoops and sleepTimes.
            string[] locationNames = { @"\sD Card", "USB Disk" };

            //
            // Number of times to try and search
            //
            int[] numLoops = { 2, 5 };

            //
            // Delay time between each retry
            //
            int[] sleepTimes = { 100, 500 };
            // Marker files the installer creates to report its state; this method only deletes and
            // polls them.
            string promptedFile = @"\Temp\.fwinstall_prompting";
            string cancelledFile = @"\Temp\.fwinstall_cancelled";
            string proceedFile = @"\Temp\.fwinstall_proceed";

            // Firmware upgrade package file names
            string[] targets = { "N9912A", "N9923A" };

            string target = null;
            FileInfo file = null;
            for (int i = 0; i < searchLocations.Length; i++)
            {
                SplashScreen.StatusMsg = "Checking for Firmware Upgrade Package on " + locationNames[i];

                // The first location is probed up to 2 times at 100 ms intervals, the second up to
                // 5 times at 500 ms, to allow for a card that is still mounting.
                int loops = numLoops[i];
                while (loops != 0)
                {
                    DirectoryInfo di = new DirectoryInfo(searchLocations[i]);
                    if (di.Exists)
                    {
                        // Once the directory exists, forcing loops to 1 makes this the last pass,
                        // so a present but empty card is scanned only once.
                        loops = 1;
                        foreach (string t in targets)
                        {
                            //
                            // Look for target (e.g. N9912A) with specific revision
                            // (e.g. N9912A_A.0.16). If there are several of these,
                            // take the one that sorts highest as a result of a name
                            // sort.
                            //
                            string filematch = t + "_A.*";
                            // Set before the search, so when no file matches at all, target holds
                            // the last name tried; it is only used once a file has been found.
                            target = t;
                            FileInfo[] files = di.GetFiles(filematch);
                            foreach (FileInfo f in files)
                            {
                                // Names ending in .ZIP are excluded; among the rest, ordinal name
                                // order picks the highest, so N9912A_A.0.16 beats N9912A_A.0.15.
                                if (!f.Name.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (file == null || f.Name.CompareTo(file.Name) > 0)
                                    {
                                        file = f;
                                    }
                                }
                            }
                            if (file != null)
                            {
                                break;
                            }

                            //
                            // If there is no target with a specific revision, then
                            // just look for one without - there should only be one
                            // of them.
                            //
                            files = di.GetFiles(t);
                            // A bare name is accepted only when exactly one file matches.
                            if (files.Length == 1)
                            {
                                file = files[0];
                                break;
                            }
                        }
                        if (file != null)
                        {
                            break;
                        }
                    }
                    loops--;
                    if (loops != 0)
                        Thread.Sleep(sleepTimes[i]);
                }
                if (file != null)
                {
                    break;
                }
            }
            if (file == null)
            {
                DPrint.Print(1, "FW Install Package - None Found\n");
                return false;
            }

            SplashScreen.StatusMsg = "Found Firmware Upgrade Package " + file.FullName;
            ProcessStartInfo startInfo = new ProcessStartInfo(packageInstaller);
            startInfo.Arguments = "/SELECTOR " + target + " \"" + file.FullName + "\"";
            startInfo.UseShellExecute = false;
            // Stale markers from an earlier run are cleared before the installer starts, so old
            // state cannot be read as a new answer.
            File.Delete(promptedFile);
            File.Delete(cancelledFile);
            File.Delete(proceedFile);

            Process installer = Process.Start(startInfo);

            // Wait for FW install Prompt, or for an installer that ended before prompting
            while (!File.Exists(promptedFile) && !installer.HasExited)
            {
                Thread.Sleep(1000);
            }

            for (;;)
            {
                // Wait for cancel (e.g. from user) or proceed (e.g. from remote tcl command).
                // Whether the installer has ended is read first, so a marker it wrote as it
                // ended is still seen; an installer that ended without either did not install.
                bool exited = installer.HasExited;
                if (File.Exists(cancelledFile))
                {
                    return false;
                }
                if (File.Exists(proceedFile))
                {
                    return true;
                }
                if (exited)
                {
                    return false;
                }
                Thread.Sleep(1000);
            }
        }
    }
}
