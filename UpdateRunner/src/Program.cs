using System;
using System.Diagnostics;
using CommandLine;
using MILAVEX.CaseDesigner.UpdateRunner;

class Program
{
    static void Main(string[] args)
    {
        Parser.Default.ParseArguments<CommandLineOptions>(args)
            .WithParsed(cmdOptions =>
            {
                // The installer runs to completion first, so the application restarts only after
                // its files are replaced.
                RunSetupFile(cmdOptions.SetupFile);
                // The application is launched even if the installer failed, because that error is
                // caught and only reported.
                LaunchApplicationExecutable(cmdOptions.ChainedExecutable);
            })
            .WithNotParsed(errors =>
            {
                WriteErrorMessage("Invalid command line arguments");
                // Only a parse failure sets a non-zero exit code; launch or install errors leave
                // it at zero.
                Environment.ExitCode = -1;
            });
    }


    /// <summary>
    /// Starts the specified executable in a separate process, displaying any relevant error messages
    /// </summary>
    /// <param name="exeFileName">Path to the executable</param>
    internal static void LaunchApplicationExecutable(string exeFileName)
    {
        try
        {
            WriteInfoMessage($"* Starting '{exeFileName}' ...");
            {
                // Process.Start on a bare path uses shell execution defaults of .NET 8, so the
                // started application is not a child the runner waits for.
                Process.Start(exeFileName);
            }
            WriteInfoMessage($"* Application '{exeFileName}' started.");
        }
        catch (Exception ex)
        {
            WriteErrorMessage("Invalid Start Argument", ex.Message);
        }
    }


    /// <summary>
    /// Runs the update installation and waits for it to complete, displaying any relevant error messages
    /// </summary>
    /// <param name="installer">Path to the installer file to start</param>
    internal static void RunSetupFile(string installer)
    {
        try
        {
            WriteInfoMessage($"* Running installer '{installer}' ...");
            // Process.Start can return null when no new process is started; the null-forgiving
            // operator below then throws, and that lands in the catch as a failed update.
            Process? proc = Process.Start(installer, "/passive");
            WriteInfoMessage($"* Waiting for installer '{installer}' to complete ...");
            proc!.WaitForExit();
            WriteInfoMessage($"* Installer '{installer}' completed.");
        }
        catch (Exception ex)
        {
            WriteErrorMessage("Running Update Failed", ex.Message);
        }
    }


    /// <summary>
    /// Writes an informational message to the console output
    /// </summary>
    /// <param name="message">Message to output</param>
    internal static void WriteInfoMessage(string message)
    {
        // The colour is reset after each message so later console output keeps the terminal's
        // normal colour.
        Console.ForegroundColor = ConsoleColor.Blue;
        Console.WriteLine();
        Console.WriteLine(message);
        Console.ResetColor();
    }


    /// <summary>
    /// Writes an error message to the console output
    /// </summary>
    /// <param name="title">Title of the error message</param>
    /// <param name="message">Contents of the error message</param>
    internal static void WriteErrorMessage(string title, string? message = null)
    {
        Console.ForegroundColor = ConsoleColor.Red;
        Console.WriteLine();
        Console.WriteLine(title);
        if (message != null)
        {
            Console.WriteLine(message);
        }
        Console.ResetColor();
    }
}
