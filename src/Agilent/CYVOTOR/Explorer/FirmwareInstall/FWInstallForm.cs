/*
 * Shows a firmware install and runs it on the UI thread. When there are packages, the constructor
 * starts a one-second timer whose ticks, plus one on Shown, count m_countdown down or call Install
 * once it reaches zero or the proceed marker exists. Install stops the timer, writes the marker,
 * then goes through headers, remove, extract and verify, each announced by Report, which updates
 * m_report, the status text and the progress bar. Success sets m_config.m_exitAction to -1, and
 * the exit mode then decides whether the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Agilent.CYVOTOR.Explorer.FirmwareInstall.Properties;

namespace Agilent.CYVOTOR.Explorer.FirmwareInstall
{
    /// <summary>
    /// The installer's window. It shows the model and the packages, starts the install on
    /// Install, on the proceed marker or as the start mode says, and shows each stage of it.
    /// </summary>
    public class FWInstallForm : Form
    {
        // Written when the install starts, or by a remote command to start it.
        private const string ProceedFile = "\\Temp\\.fwinstall_proceed";

        public FWInstallConfig m_config;
        public InstallerReport m_report = new InstallerReport();
        // Seconds left before the install starts; -1 waits for Install or the proceed marker.
        public int m_countdown;

        private Label m_statusLabel = new Label();
        private ProgressBar m_progressBar = new ProgressBar();
        private Button m_installButton = new Button();
        private Button m_cancelButton = new Button();
        private Timer m_timer = new Timer();

        public FWInstallForm(FWInstallConfig config)
        {
            m_config = config;
            // Start mode -1 leaves the countdown off, 0 installs on the first tick and n counts n
            // seconds: with 3, Shown shows 3, the next ticks show 2 and 1, and the third timer
            // tick installs.
            m_countdown = config.m_startMode;

            Text = Resources.Title;
            ClientSize = new Size(320, 240);
            Label modelLabel = new Label();
            modelLabel.Bounds = new Rectangle(8, 8, 304, 20);
            modelLabel.Text = String.Format(Resources.Model, config.m_Model);
            ListBox packageBox = new ListBox();
            packageBox.Bounds = new Rectangle(8, 32, 304, 80);
            foreach (string package in config.m_PackageList)
            {
                packageBox.Items.Add(package);
            }
            m_statusLabel.Bounds = new Rectangle(8, 120, 304, 40);
            m_progressBar.Bounds = new Rectangle(8, 164, 304, 20);
            m_installButton.Bounds = new Rectangle(8, 200, 100, 28);
            m_installButton.Text = Resources.Install;
            m_installButton.Click += new EventHandler(InstallClick);
            m_cancelButton.Bounds = new Rectangle(212, 200, 100, 28);
            m_cancelButton.Text = Resources.Cancel;
            m_cancelButton.Click += new EventHandler(CancelClick);
            Controls.AddRange(new Control[] { modelLabel, packageBox, m_statusLabel, m_progressBar, m_installButton, m_cancelButton });

            // With no packages the timer is never started, so neither the countdown nor the
            // proceed marker can start an install.
            if (config.m_PackageList.Count == 0)
            {
                m_installButton.Enabled = false;
                m_statusLabel.Text = Resources.NoPackage;
                return;
            }
            m_statusLabel.Text = Resources.Waiting;
            m_timer.Interval = 1000;
            m_timer.Tick += new EventHandler(TimerTick);
            m_timer.Enabled = true;
            // Running a tick on Shown checks the marker and a zero countdown at once instead of a
            // second later.
            Shown += new EventHandler(TimerTick);
        }

        // Install stops the timer, so this runs only while the install waits to start.
        private void TimerTick(object sender, EventArgs e)
        {
            // The marker is checked in every mode, so with a countdown of -1 it is the only way
            // besides Install to start.
            if (m_countdown == 0 || File.Exists(ProceedFile))
            {
                Install();
            }
            else if (m_countdown > 0)
            {
                m_statusLabel.Text = String.Format(Resources.Countdown, m_countdown);
                m_countdown--;
            }
        }

        private void InstallClick(object sender, EventArgs e)
        {
            Install();
        }

        // Before an install starts m_exitAction is still 0, which Program reports as cancelled.
        private void CancelClick(object sender, EventArgs e)
        {
            Close();
        }

        // A package entry's path is a path from the device's root.
        private static string DevicePath(ZipArchiveEntry entry)
        {
            // Example: the entry "Hard Disk/App/a.txt" becomes "\Hard Disk\App\a.txt" where the
            // separator is a backslash, and "/Hard Disk/App/a.txt" where it is a slash.
            return Path.DirectorySeparatorChar + entry.FullName.Replace('/', Path.DirectorySeparatorChar);
        }

        private void Report(InstallerReport.Stage stage)
        {
            m_report.m_Stage = stage;
            m_report.m_State = (stage == InstallerReport.Stage.COMPLETE) ? InstallerReport.State.DONE_OK : InstallerReport.State.INPROGRESS;
            // Progress is the stage's numeric value times 25, so a stage whose value is 2 shows
            // 50.
            m_report.m_progress = (int)stage * 25;
            m_statusLabel.Text = String.Format(Resources.Status, m_report.m_Stage, m_report.m_State);
            m_progressBar.Value = m_report.m_progress;
            // Install blocks the UI thread, so the window is repainted here or no stage would
            // appear until the install ends.
            Refresh();
        }

        private void Install()
        {
            // Stopping the timer first keeps a later tick from starting a second install while the
            // window stays open after one.
            m_timer.Enabled = false;
            m_installButton.Enabled = false;
            m_cancelButton.Enabled = false;
            // CheckForInstall waits for this marker to learn that the install goes ahead.
            File.Create(ProceedFile).Close();
            List<ZipArchive> archives = new List<ZipArchive>();
            try
            {
                Report(InstallerReport.Stage.HEADERS);
                // Every package is opened before any folder is removed or file written, so one
                // that is not an archive fails here and leaves the device as it was.
                foreach (string package in m_config.m_PackageList)
                {
                    archives.Add(new ZipArchive(File.OpenRead(package)));
                }

                Report(InstallerReport.Stage.REMOVE);
                foreach (string folder in m_config.m_CleanFolders)
                {
                    if (Directory.Exists(folder))
                    {
                        Directory.Delete(folder, true);
                    }
                }

                Report(InstallerReport.Stage.EXTRACT);
                foreach (ZipArchive archive in archives)
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string path = DevicePath(entry);
                        // An entry without a name is a folder.
                        if (entry.Name.Length == 0)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        // Parent folders are made here since archives need not hold folder
                        // entries; File.Create then overwrites any file already there.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (Stream source = entry.Open(), target = File.Create(path))
                        {
                            source.CopyTo(target);
                        }
                    }
                }

                Report(InstallerReport.Stage.VERIFY);
                foreach (ZipArchive archive in archives)
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Only lengths are compared: each installed file must be as long as its
                        // entry's uncompressed length, and folder entries are skipped.
                        if (entry.Name.Length != 0 && new FileInfo(DevicePath(entry)).Length != entry.Length)
                        {
                            throw new IOException(String.Format(Resources.LengthDiffers, DevicePath(entry)));
                        }
                    }
                }

                Report(InstallerReport.Stage.COMPLETE);
                m_config.m_exitAction = -1;
            }
            catch (Exception e)
            {
                // m_Stage stays at the stage that failed, so the status names it with the error,
                // and m_exitAction is not set to -1.
                m_report.m_State = InstallerReport.State.DONE_ERROR;
                m_statusLabel.Text = String.Format(Resources.Status, m_report.m_Stage, m_report.m_State) + " " + e.Message;
            }
            finally
            {
                // Archives opened before a failure are disposed too.
                foreach (ZipArchive archive in archives)
                {
                    archive.Dispose();
                }
            }

            // Exit mode 0 closes the window right after the install, whether it succeeded or
            // failed; any other mode leaves the result shown and turns Cancel into Close.
            if (m_config.m_exitMode == 0)
            {
                Close();
            }
            else
            {
                m_cancelButton.Text = Resources.Close;
                m_cancelButton.Enabled = true;
            }
        }
    }
}
