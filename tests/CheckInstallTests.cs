/*
 * Runs the built CheckInstall program as a separate dotnet process, with XDG_DATA_HOME pointed at
 * a new temp directory for each test instance, and then inspects the editor files it leaves
 * behind. Each test first sets up that directory with nothing, with an old editor, or with an old
 * editor plus a ".dead" marker, and then checks whether the editor was installed, replaced or
 * kept.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CheckInstall.Tests
{
    public class CheckInstallTests : IDisposable
    {
        private readonly string _dataHome = Directory.CreateTempSubdirectory("CheckInstall").FullName;

        private string AppDir => Path.Combine(_dataHome, "RalbeTiaEditor");

        private string AppPath => Path.Combine(AppDir, "RalbeTia.exe");

        private string DeadPath => Path.Combine(AppDir, ".dead");

        public void Dispose()
        {
            // The delete is recursive, so it also removes anything the program created.
            Directory.Delete(_dataHome, true);
        }

        private void RunCheckInstall()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "CheckInstall.dll"));
            // The file assertions only hold if the program places its editor folder under this
            // variable, matching AppDir.
            startInfo.Environment["XDG_DATA_HOME"] = _dataHome;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                // A nonzero exit fails the test before any file check runs.
                Assert.Equal(0, process.ExitCode);
            }
        }

        private void InstallOldEditor()
        {
            Directory.CreateDirectory(AppDir);
            File.WriteAllText(AppPath, "old editor");
        }

        [Fact]
        public void MissingEditorIsInstalled()
        {
            RunCheckInstall();

            Assert.True(File.Exists(AppPath));
        }

        [Fact]
        public void DeadEditorIsReinstalled()
        {
            InstallOldEditor();
            File.WriteAllText(DeadPath, "");

            RunCheckInstall();

            // The reinstalled editor is expected to be empty, which shows that the "old editor"
            // content was overwritten.
            Assert.Equal("", File.ReadAllText(AppPath));
            Assert.False(File.Exists(DeadPath));
        }

        [Fact]
        public void AliveEditorIsLeftAlone()
        {
            InstallOldEditor();

            RunCheckInstall();

            Assert.Equal("old editor", File.ReadAllText(AppPath));
        }
    }
}
