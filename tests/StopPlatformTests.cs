using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class StopPlatformTests {
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string PidPath = Path.Combine(Dir, "logs", "server.pid");

    // Runs the built exe as a user does and says whether it removed the pid file; the message box
    // waits for a click, so its process is ended once the file is gone or the wait runs out.
    static bool StopRemovesPidFile(string pidText, int pidFileAgeMinutes = 0) {
        Directory.CreateDirectory(Path.GetDirectoryName(PidPath));
        File.WriteAllText(PidPath, pidText);
        File.SetLastWriteTime(PidPath, DateTime.Now.AddMinutes(-pidFileAgeMinutes));
        using (Process tool = Process.Start(new ProcessStartInfo("mono", Path.Combine(Dir, "StopPlatform.exe")) { UseShellExecute = false })) {
            for (int i = 0; i < 300 && File.Exists(PidPath); i++) Thread.Sleep(100);
            if (!tool.HasExited) tool.Kill();
        }
        return !File.Exists(PidPath);
    }

    // A pid file written before its process started: another process reused the pid and is left running.
    [Theory]
    [InlineData(0, true)]
    [InlineData(60, false)]
    public void StopKillsTheServerAndRemovesThePidFile(int pidFileAgeMinutes, bool killed) {
        using (Process server = Process.Start(new ProcessStartInfo("sleep", "120") { UseShellExecute = false })) {
            Assert.True(StopRemovesPidFile(server.Id.ToString(), pidFileAgeMinutes));
            Assert.Equal(killed, server.WaitForExit(killed ? 5000 : 500));
            if (!killed) server.Kill();
        }
    }

    [Theory]
    [InlineData("not a pid")]
    [InlineData("999999999")]
    public void StalePidFileIsRemoved(string pidText) {
        Assert.True(StopRemovesPidFile(pidText));
    }
}
