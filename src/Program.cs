/*
 * Stops a server process whose pid is stored in logs\server.pid, after first asking matching
 * browser windows to close. Main reads and parses the pid file, kills that process, waits up to
 * five seconds, deletes the file, and reports the result in a message box. A pid file that can't
 * be parsed, or whose process is gone, is deleted and reported as not running. Any other failure
 * leaves the file in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

static class Program {
    /// <summary>
    /// The pid file is found relative to the executable's folder, not the current working
    /// directory.
    /// </summary>
    static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

    [STAThread]
    static int Main() {
        // 先关 App 窗口
        CloseAppWindow();

        string pidPath = Path.Combine(BaseDir, "logs\\server.pid");
        if (!File.Exists(pidPath)) {
            MessageBox.Show("平台当前未运行。", "提示",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 0;
        }
        int pid;
        if (!int.TryParse(File.ReadAllText(pidPath).Trim(), out pid)) {
            TryDelete(pidPath);
            MessageBox.Show("未找到运行中的服务进程。", "提示",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 0;
        }
        try {
            // GetProcessById throws ArgumentException when no process has this id, so a stale pid
            // file counts as not running; so does a process started after the pid file was written,
            // which only reuses the pid (a second allows for coarse clocks).
            Process p = Process.GetProcessById(pid);
            if (p.StartTime > File.GetLastWriteTime(pidPath).AddSeconds(1))
                throw new ArgumentException("pid reused");
            p.Kill();
            // This waits at most 5000 ms; if the process is still alive by then, the pid file is
            // still deleted and success is reported.
            p.WaitForExit(5000);
            TryDelete(pidPath);
            MessageBox.Show("平台已停止，浏览器窗口已关闭。", "提示",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        } catch (ArgumentException) {
            TryDelete(pidPath);
            MessageBox.Show("平台当前未运行。", "提示",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        } catch (Exception ex) {
            // Other failures, such as access denied on Kill, show the error and leave the pid file
            // in place.
            MessageBox.Show("停止失败：" + ex.Message, "提示",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        return 0;
    }

    static void TryDelete(string path) {
        // Delete errors are swallowed, so the caller's message is shown either way.
        try { if (File.Exists(path)) File.Delete(path); } catch { }
    }

    static void CloseAppWindow() {
        string[] browsers = { "msedge", "chrome" };
        foreach (string b in browsers) {
            Process[] procs;
            // If listing one browser's processes fails, that browser is skipped.
            try { procs = Process.GetProcessesByName(b); } catch { continue; }
            foreach (Process px in procs) {
                try {
                    // Only windows whose title contains the marker text get a close request;
                    // CloseMainWindow asks the window to close and does not kill the process.
                    if (!string.IsNullOrEmpty(px.MainWindowTitle) &&
                        px.MainWindowTitle.Contains("特征污染物")) {
                        px.CloseMainWindow();
                    }
                } catch { }
            }
        }
        // The half-second pause gives browsers time to handle the close request before Main goes
        // on to the server.
        System.Threading.Thread.Sleep(500);
    }
}
