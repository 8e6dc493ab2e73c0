/*
 * Declares two hidden, optional command-line options whose defaults, built from PathConstants,
 * point at the update installer in shared program data and the application executable in this
 * process's folder.
 */
using System.IO;
using CommandLine;
using MILAVEX.CaseDesigner.UpdateRunner;

internal class CommandLineOptions
{
    [Option("setupfile", Required = false, HelpText = "path to the setup file to run.", Hidden = true)]
    public string SetupFile { get; set; } = Path.Combine(PathConstants.SharedUserDataPath, "CaseDesignerUpdate.exe");

    [Option("chainedexecutable", Required = false, HelpText = "The full path to the executable to run after setup has exited", Hidden = true)]
    public string ChainedExecutable { get; set; } = Path.Combine(PathConstants.LocalApplicationFolderPath, "CaseDesigner.exe");
}
