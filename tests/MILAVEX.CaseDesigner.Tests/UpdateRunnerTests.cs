/*
 * Tests the UpdateRunner program by launching it under dotnet as a child process. It is handed
 * shell scripts, written to temp folders, that append lines to a log file, and the tests check its
 * exit code, output and that log. One test covers a setup run followed by a chained program; the
 * other covers rejecting an unknown option.
 */
using System.Diagnostics;

namespace MILAVEX.CaseDesigner.Tests;

public class UpdateRunnerTests
{
    /// <summary>
    /// Returns the exit code together with stdout and then stderr, joined into one string.
    /// </summary>
    private static (int ExitCode, string Output) RunRunner(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UpdateRunner.dll"));
        foreach (var arg in args) info.ArgumentList.Add(arg);
        using var process = Process.Start(info)!;
        var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    private static string WriteScript(string folder, string name, string body)
    {
        var path = Path.Combine(folder, name);
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        // Marks the script executable for its owner; File.SetUnixFileMode is not supported on
        // Windows, so these tests need a Unix host.
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return path;
    }

    [Fact]
    public void RunsSetupToCompletionThenStartsChainedProgram()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var log = Path.Combine(folder, "log.txt");
        var setup = WriteScript(folder, "setup.sh", $"sleep 1; echo \"setup $1\" >> '{log}'");
        var chained = WriteScript(folder, "app.sh", $"echo started >> '{log}'");

        var (exitCode, _) = RunRunner("--setupfile", setup, "--chainedexecutable", chained);

        Assert.Equal(0, exitCode);
        // Polls up to 50 times at 100 ms (5 s) until the log has two lines, since the chained
        // script can still be writing after the runner exits.
        for (var i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++) Thread.Sleep(100);
        // The first line shows the runner handed the setup script /passive as its first argument.
        Assert.Equal(["setup /passive", "started"], File.ReadAllLines(log));
    }

    [Fact]
    public void UnknownOptionExitsWithMinusOneAndStartsNothing()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var log = Path.Combine(folder, "log.txt");
        var setup = WriteScript(folder, "setup.sh", $"echo setup >> '{log}'");

        var (exitCode, output) = RunRunner("--setupfile", setup, "--unknown");

        Assert.Equal(255, exitCode); // -1 as a POSIX exit status
        Assert.Contains("Invalid command line arguments", output);
        // No log file means the setup script never ran.
        Assert.False(File.Exists(log));
    }
}
