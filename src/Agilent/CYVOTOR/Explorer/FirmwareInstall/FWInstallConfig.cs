using System;
using System.Collections.Generic;
using System.IO;

namespace Agilent.CYVOTOR.Explorer.FirmwareInstall
{
    /// <summary>
    /// The installer's settings: what the command line sets, and the log folders that keep the
    /// root package file for resuming an install.
    /// </summary>
    public class FWInstallConfig
    {
        public List<string> m_PackageList = new List<string>();
        public string m_Model;
        public string m_rootMedia;
        public string m_rootPackage;
        public string[] m_CleanFolders = new string[0];
        public int m_startMode = -1;
        public int m_exitMode = 0;
        public int m_exitAction = 0;
        // Both end in a backslash, as Program appends file names to them.
        public string m_LogDir = "\\UserData\\FWInstall\\";
        public string m_OldLogDir = "\\Hard Disk\\FWInstall\\";
        public bool m_LogDirVolumeFull = false;

        public FWInstallConfig()
        {
            // Makes the log folder when it is missing.
            Directory.CreateDirectory(m_LogDir);
            // Saving the root package needs 100 KB free on the log folder's volume.
            m_LogDirVolumeFull = new OpenNETCF.IO.DriveInfo(m_LogDir).AvailableFreeSpace < 100 * 1024;
        }
    }
}
