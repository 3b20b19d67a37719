// Stand-in for the device's OpenNETCF library, which no registry serves: only the DriveInfo
// members FWInstallConfig calls, handing on to the framework's System.IO.DriveInfo.
using System.IO;

namespace OpenNETCF.IO
{
    public class DriveInfo
    {
        System.IO.DriveInfo m_drive;

        public DriveInfo(string path)
        {
            m_drive = new System.IO.DriveInfo(Path.GetFullPath(path));
        }

        public long AvailableFreeSpace
        {
            get { return m_drive.AvailableFreeSpace; }
        }
    }
}
