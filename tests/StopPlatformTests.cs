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
    static bool StopRemovesPidFile(string pidText) {
        Directory.CreateDirectory(Path.GetDirectoryName(PidPath));
        File.WriteAllText(PidPath, pidText);
        using (Process tool = Process.Start(new ProcessStartInfo("mono", Path.Combine(Dir, "StopPlatform.exe")) { UseShellExecute = false })) {
            for (int i = 0; i < 300 && File.Exists(PidPath); i++) Thread.Sleep(100);
            if (!tool.HasExited) tool.Kill();
        }
        return !File.Exists(PidPath);
    }

    [Fact]
    public void StopKillsTheServerAndRemovesThePidFile() {
        using (Process server = Process.Start(new ProcessStartInfo("sleep", "120") { UseShellExecute = false })) {
            Assert.True(StopRemovesPidFile(server.Id.ToString()));
            Assert.True(server.WaitForExit(5000));
        }
    }

    [Theory]
    [InlineData("not a pid")]
    [InlineData("999999999")]
    public void StalePidFileIsRemoved(string pidText) {
        Assert.True(StopRemovesPidFile(pidText));
    }
}
