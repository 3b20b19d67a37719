/*
 * Parses the command line of a firmware installer, gathers the package files to install and runs
 * FWInstallForm with the collected settings. Empty marker files under \Temp signal progress:
 * leftover cancelled and proceed markers are deleted at start, a prompting marker is ensured, and
 * a cancelled marker is created on each early exit. The steps run in a fixed order: build
 * FWInstallConfig and stop if its log volume is full, read the arguments, search the drives when
 * no package was named, then show the form. The exit code comes from the config's m_exitAction, or
 * is 0 on argument errors and when no package is found.
 */
using System;
using System.Windows.Forms;
using System.IO;
using OpenNETCF.IO;
using System.Threading;
using Agilent.CYVOTOR.Explorer.FirmwareInstall.Properties ;

namespace Agilent.CYVOTOR.Explorer.FirmwareInstall
{
    /// <summary>
    /// Holds a stage, the state of that stage and a progress count in public fields; both enums
    /// have explicit values from zero, so they convert to and from int unchanged.
    /// </summary>
    public class InstallerReport
    {
        public enum Stage 
        {
            HEADERS=0, 
            REMOVE=1, 
            EXTRACT=2,
            VERIFY=3,
            COMPLETE=4
        };
        public enum State 
        {
            NOT_STARTED=0, 
            INPROGRESS=1, 
            DONE_OK=2, 
            DONE_ERROR=3
        };
        public Stage m_Stage;
        public State m_State;
        public int m_progress;
    }

    static class Program
    {

        /// <summary>
        /// Prints the syntax and leaves the cancelled marker, so every caller that returns 0 after
        /// this also ends with that marker present.
        /// </summary>
        private static void Usage()
        {
            Console.WriteLine("Command Line Args: [/S {0|n|-1} ]" +
						"[/E {0|-1}] [/PKG <dir>] [/SELECTOR <model>] " + 
                        "[<Package File>] [<Package File>] [/CLEAN <folder>] " +
                        "[/CHKSIZE <folder=freeMB> \n");
            // File.Create truncates an existing file, and closing at once leaves an empty marker
            // whose presence is the only signal.
            File.Create("\\Temp\\.fwinstall_cancelled").Close();
        }

        /// <summary>
        /// Scans three volumes in fixed order and returns the candidate whose name sorts highest by
        /// string CompareTo across all of them, or null. For example, with "M_A.001" on \Hard Disk
        /// and "M_A.002" on \Storage Card, the second is returned.
        /// </summary>
        public static FileInfo SearchForPackages(FWInstallConfig installArgs)
        {
            string[] searchPathList = new string[]{
                @"\Hard Disk2",
                @"\Hard Disk",
                @"\Storage Card\"               
                };
            // A null m_Model concatenates as empty, giving the pattern "_A.*".
            string filename = installArgs.m_Model + "_A.*";

            FileInfo fi = null;
            foreach(string searchPath in searchPathList){
                DirectoryInfo dirinfo = new DirectoryInfo(searchPath);
                if(dirinfo.Exists){
                    FileInfo [] searchResults = dirinfo.GetFiles(filename);
                    foreach(FileInfo searchResult in searchResults){
                        // Files ending in .ZIP, in any case, are never candidates even when they
                        // match the pattern.
                        if(!searchResult.Name.EndsWith(".ZIP", StringComparison.InvariantCultureIgnoreCase)){
                            // The comparison is strict, so a file with the same name on a later
                            // drive does not replace the one already found.
                            if(fi == null || 
                                (searchResult.Name.CompareTo(fi.Name)>0))
                            {
                                fi = searchResult;
                            }
                        }
                    }
                    // A file named exactly as the model is accepted only when a model was given, no
                    // "_A" package was found and the exact-name lookup returns a single match. Once fi
                    // is set, later drives still add "_A" candidates but skip this fallback.
                    if(fi == null && installArgs.m_Model != null){
                        searchResults = dirinfo.GetFiles(installArgs.m_Model);
                        if(searchResults.Length == 1){
                            fi = searchResults[0];
                        }
                    }

                }
            }

            return fi;
        }



        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        public static int Main(string[] Args)
        {
            // Clears markers left by an earlier run before any exit path can create them again.
            File.Delete("\\Temp\\.fwinstall_cancelled");
            File.Delete("\\Temp\\.fwinstall_proceed");
            if(!File.Exists("\\Temp\\.fwinstall_prompting"))
            {
                File.Create("\\Temp\\.fwinstall_prompting").Close();
            }

            // The constructor has to set up the log directories and the volume-full flag, because
            // both are used before any argument is read.
            FWInstallConfig installArgs = new FWInstallConfig();

            if (installArgs.m_LogDirVolumeFull == true)
            {
                Console.WriteLine("*****************************************************************");
                Console.WriteLine("   FIRMWARE INSTALL operation has been CANCELLED                *");
                Console.WriteLine("*  Firmware Install requires  100KB of free space on UserData   *");
                Console.WriteLine("*  Please delete some files and try again                       *");
                Console.WriteLine("*****************************************************************");
                // Keeps the message on screen for 30 seconds before the process exits.
                Thread.Sleep(30 * 1000);
                File.Create("\\Temp\\.fwinstall_cancelled").Close();
                return installArgs.m_exitAction;
                
            }

            // Each branch advances i itself: options with a value consume two entries, and a
            // missing value prints usage and returns 0. Options are matched case-insensitively by
            // upper-casing the argument.
            for (int i = 0; i != Args.Length; )
            {

                if (Args[i].ToUpper().CompareTo("/PKG") == 0)
                {
                    i++;
                    if (i == Args.Length)
                    {
                        Console.WriteLine("Not enough command line args");
                        Usage();
                        return 0;
                    }
                    DirectoryInfo dir = new DirectoryInfo(Args[i]);
                    if (dir.Exists)
                    {
                        // Every .PKG file in the directory is added, in the order GetFiles returns
                        // them.
                        FileInfo[] packages = dir.GetFiles("*.PKG");
                        foreach (FileInfo package in packages)
                        {
                            installArgs.m_PackageList.Add(package.FullName);
                        }
                        // Add the package info file in case we have to look at it again
                        try
                        {
                            string infoFile = "ROOTPACKAGEINFO.TXT";
                            // Copies the info file from the old log directory when only that copy
                            // exists; if neither exists the reader throws, the outer catch
                            // swallows it, and the packages found above are still used.
                            if (!File.Exists(installArgs.m_LogDir + infoFile))
                            {
                                if (File.Exists(installArgs.m_OldLogDir + infoFile))
                                {
                                    File.Copy(installArgs.m_OldLogDir + infoFile, installArgs.m_LogDir + infoFile);
                                }
                            }
                            StreamReader sr = new StreamReader(installArgs.m_LogDir + infoFile);

                            installArgs.m_rootMedia = sr.ReadLine();
                            installArgs.m_rootPackage = sr.ReadLine();

                            try
                            {
                                // ReadLine returns null at end of file, so a two-line info file
                                // sets m_Model to null, and any /SELECTOR value read earlier is
                                // replaced either way.
                                installArgs.m_Model = sr.ReadLine();
                            }
                            catch
                            {
                            }
                            sr.Close();
                        }
                        catch (System.Exception )
                        {

                        }
                    }
                    // Skips the directory argument even when the directory does not exist.
                    i++;
                }
                else if (Args[i].ToUpper().CompareTo("/S") == 0)
                {
                    i++;
                    if (i == Args.Length)
                    {
                        Console.WriteLine("Not enough command line args");
                        Usage();
                        return 0;
                    }
                    // The value must parse as an integer; the usage text lists 0, n or -1.
                    installArgs.m_startMode = int.Parse(Args[i]);
                    i++;
                }
                else if (Args[i].ToUpper().CompareTo("/E") == 0)
                {
                    i++;
                    if (i == Args.Length)
                    {
                        Console.WriteLine("Not enough command line args");
                        Usage();
                        return 0;
                    }
                    installArgs.m_exitMode = int.Parse(Args[i]);
                    i++;
                }
				else if (Args[i].ToUpper().CompareTo("/SELECTOR") == 0)
				{
					i++;
					if (i == Args.Length)
					{
						Console.WriteLine("Not enough command line args");
						Usage();
						return 0;
					}
					installArgs.m_Model = Args[i];
					i++;
				}
                else if (Args[i].ToUpper().CompareTo("/CLEAN") == 0)
                {
                    i++;
                    if (i == Args.Length)
                    {
                        Console.WriteLine("Not enough command line args");
                        Usage();
                        return 0;
                    }
                    // Split on commas with no trimming, so "A,B" gives "A" and "B", and "A, B"
                    // keeps the leading space on " B".
                    installArgs.m_CleanFolders = Args[i].Split(new char[] { ',' });
                    i++;
                }
                else if (Args[i].ToUpper().CompareTo("/CHKSIZE") == 0)
                {
                    // Taken with its value, so neither is read as a package file; the free space
                    // it names is not checked here.
                    i++;
                    if (i == Args.Length)
                    {
                        Console.WriteLine("Not enough command line args");
                        Usage();
                        return 0;
                    }
                    i++;
                }
                else // Passed a package file, add it to the list
                {
                    // Each positional argument deletes and rewrites the info file with only its
                    // own path, so with several package files only the last is recorded.
                    installArgs.m_PackageList.Add(Args[i]);
                    // Store the top level package so we may restore 
                    // the install if power fails. We are assuming that
                    // any package file command line arg means the user
                    // is not using auto detect with /PKG <dir>
                    File.Delete(installArgs.m_LogDir + "ROOTPACKAGEINFO.TXT");
                    StreamWriter sw = new StreamWriter(installArgs.m_LogDir + "ROOTPACKAGEINFO.TXT");
                    try
                    {
                        sw.WriteLine(Args[i]);
                    }
                    finally
                    {
                        if (sw != null) sw.Dispose();
                    }
                    i++;
                }
            }

            // The drive search runs only when neither /PKG nor a positional argument supplied a
            // package.
            if (installArgs.m_PackageList.Count ==0 )
            {
                FileInfo fi = SearchForPackages(installArgs);
                if(fi!=null)
                {
                    // Clears the root package that a /PKG info file may have set, because the list
                    // now holds only the package found on disk.
                    installArgs.m_rootPackage = null;
                    installArgs.m_PackageList.Add(fi.FullName);
                }
            }
            // With no package, start mode -1 is the only case that still opens the form, with an
            // empty list.
            if (installArgs.m_PackageList.Count == 0 && installArgs.m_startMode != -1)
            {
                File.Create("\\Temp\\.fwinstall_cancelled").Close();
                return 0;
            }
            Application.Run(new FWInstallForm(installArgs));
            // After the form closes, a non-negative exit action also leaves the cancelled marker;
            // a negative one returns without it.
            if(installArgs.m_exitAction>=0)
            {
                File.Create("\\Temp\\.fwinstall_cancelled").Close();
            }
            return installArgs.m_exitAction;
        }
    }

}
