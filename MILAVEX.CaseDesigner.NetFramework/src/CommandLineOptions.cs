/*
 * Holds the parsed command line: a hidden -u/--updatesolutiondb switch and an optional first
 * positional argument naming a document to open.
 */
namespace MILAVEX.CaseDesigner.NetFramework;

using System.IO;
using CommandLine;

internal class CommandLineOptions
{
    [Option('u', "updatesolutiondb", Required = false, HelpText = "Specify this flag to update the solution database before a release.", Hidden = true)]
    public bool UpdateSolutionDb { get; set; }

    [Value(0, Required = false, HelpText = "Specify the document you want to open", Hidden = true)]
    public string OpenFileName { get; set; } = string.Empty;

    /// <summary>
    /// False for the empty default, because File.Exists returns false for an empty path.
    /// </summary>
    internal bool HasValidOpenFileName => File.Exists(this.OpenFileName);
}
