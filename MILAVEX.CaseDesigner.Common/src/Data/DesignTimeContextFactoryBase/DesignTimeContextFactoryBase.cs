/*
 * Builds an EF Core context for design-time tools such as migrations. CreateDbContext fixes the
 * data project folder, asks the subclass to register providers, and picks one from a required
 * provider=<name> argument. It then builds options through SetProviderOptions and
 * GetConnectionString, which read migrationSettings JSON files, and passes them to the subclass's
 * abstract CreateDbContext. Results and errors print as colored console banners, and any failure
 * ends the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using System.IO;

namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

public abstract class DesignTimeContextFactoryBase<TContext> : IDesignTimeDbContextFactory<TContext>
    where TContext : DbContext
{
    private IConfiguration? _configuration;
    /// <summary>
    /// Refilled by the subclass on every CreateDbContext call; lookup takes the first provider
    /// whose name matches, ignoring case.
    /// </summary>
    private readonly List<ProviderOptions> _providers = new();

    /// <summary>
    /// Setup the providers you want to register
    /// </summary>
    /// <param name="providers">The list of supported providers for the database context</param>
    protected abstract void SetSupportedProviders(List<ProviderOptions> providers);
    /// <summary>
    /// Assigned first in CreateDbContext and substituted for {ProjectDir} in SQLite connection
    /// strings, so it must be set before options are built.
    /// </summary>
    private string? _dataProjectFolder;

    /// <summary>
    /// Creates the context for the specified provider
    /// </summary>
    /// <returns></returns>
    public TContext CreateDbContext(string[] args)
    {
        try
        {
            _dataProjectFolder = Environment.GetEnvironmentVariable("DataProjectFolder");

            if (string.IsNullOrEmpty(_dataProjectFolder))
            {
                DisplayMessage("To run migrations the easy way, use the Migrate.bat helper script from the <SolutionRoot>\\BuildTools folder", MessageType.Warn);
                var s = Environment.CurrentDirectory;
                // Keeps what precedes the first "src" in the lower-cased path:
                // C:\Work\Src\Data\Shop gives c:\work\, and the next line yields c:\work\Src\Data\
                // plus the subclass's assembly name; a path without "src" is kept whole.
                var solutionRoot = s.ToLower().Split("src")[0];

                _dataProjectFolder = Path.Combine(solutionRoot, "Src", "Data", MyProjectName);
                DisplayMessage($"Assuming data location @: {_dataProjectFolder}", MessageType.Info);
            }

            //Set the supported providers for the class
            SetSupportedProviders(_providers);

            var parsedArgs = ParseRequiredArguments(args);

            // Dictionary keys compare case-sensitively, so the argument must be spelled
            // provider=<name>; the value itself is matched to provider names ignoring case.
            if (!parsedArgs.TryGetValue("provider", out var providerName))
            {
                throw new ArgumentException($"Missing required argument 'Provider'");
            }

            //Find the specified provider
            var provider = _providers.FirstOrDefault(x => x.Name.Equals(providerName, StringComparison.OrdinalIgnoreCase))
                           ?? throw new ArgumentException($"The provider {providerName} is not supported on {typeof(TContext).Name}");

            try
            {
                //Create the context with the specified provider
                var options = CreateDbContextOptions(provider);
                var result = CreateDbContext(options);
                DisplayMessage($"Using provider: {provider.Type} - {provider.Name}", MessageType.Ok);

                return result;
            }
            catch (KeyNotFoundException)
            {
                // Only a provider with IsDevelopmentName set is skipped with exit code 0; for any
                // other provider the missing connection string reaches the outer catch and exits
                // with 1.
                if (!provider.IsDevelopmentName)
                {
                    throw;
                }


                DisplayMessage($"Provider {provider.Name} will be skipped, because there is no valid connection string for it", MessageType.Info);

                //Exit without an error so that EF doesn't tell us the migrations failed.
                Environment.Exit(0);
                return null!;
            }


        }
        catch (Exception ex)
        {
            // Argument errors, unsupported providers and rethrown lookups all end here, printing
            // only the exception message.
            DisplayMessage(ex.Message, MessageType.Error);
            Environment.Exit(1);
            return null!;
        }
    }

    /// <summary>
    /// MessageType.None leaves the current console colors. Output is a three-line banner 130
    /// characters wide, e.g. "ERROR: " padded with '=' above and below "ERROR: &lt;message&gt;";
    /// PadRight never truncates, so longer messages overflow the width.
    /// </summary>
    private static void DisplayMessage(string message, MessageType messageType = MessageType.None)
    {
        switch (messageType)
        {
            case MessageType.Error:
                Console.BackgroundColor = ConsoleColor.Red;
                Console.ForegroundColor = ConsoleColor.White;
                break;
            case MessageType.Warn:
                Console.BackgroundColor = ConsoleColor.Yellow;
                Console.ForegroundColor = ConsoleColor.Black;
                break;
            case MessageType.Info:
                Console.BackgroundColor = ConsoleColor.Cyan;
                Console.ForegroundColor = ConsoleColor.Black;
                break;
            case MessageType.Ok:
                Console.BackgroundColor = ConsoleColor.Green;
                Console.ForegroundColor = ConsoleColor.Black;
                break;
        }
        Console.WriteLine();
        Console.WriteLine($"{messageType.ToString().ToUpper()}: ".PadRight(130, '='));
        Console.WriteLine($"{messageType.ToString().ToUpper()}: {message}".PadRight(130));
        Console.WriteLine($"{messageType.ToString().ToUpper()}: ".PadRight(130, '='));
        Console.ResetColor();
        Console.WriteLine();
    }

    private string MyProjectName => GetType().Assembly.GetName().Name ?? "";

    protected abstract TContext CreateDbContext(DbContextOptions<TContext> options);

    protected virtual void SetProviderOptions(DbContextOptionsBuilder<TContext> optionsBuilder, ProviderOptions provider)
    {
        try
        {
            var connectionString = GetConnectionString(provider.Name);
            // Guards overrides of GetConnectionString that return empty instead of throwing, so
            // the caller still gets a KeyNotFoundException it can skip on.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new KeyNotFoundException("Could not find connection string in configuration file.");
            }

            switch (provider.Type)
            {
                case DatabaseType.SqlServer:
                    _ = optionsBuilder.UseSqlServer(connectionString, x => x.MigrationsAssembly(provider.MigrationsAssemblyName));
                    break;
                case DatabaseType.Sqlite:
                    // For example Data Source={ProjectDir}\app.db becomes Data Source=<data
                    // project folder>\app.db; the token match ignores case.
                    connectionString = connectionString.Replace("{ProjectDir}", _dataProjectFolder, StringComparison.OrdinalIgnoreCase);
                    _ = optionsBuilder.UseSqlite(connectionString, x => x.MigrationsAssembly(provider.MigrationsAssemblyName));
                    break;
                default:
                    // This throws InvalidOperationException, not KeyNotFoundException, so even a
                    // development provider ends with exit code 1.
                    throw new InvalidOperationException($"Invalid provider name: {provider}");
            }
        }
        catch (KeyNotFoundException)
        {
            throw;
        }
    }

    protected virtual string GetConnectionString(string connectionStringName)
    {
        //Get the connection string for this particular provider
        var result = Configuration.GetConnectionString(connectionStringName);

        if (!string.IsNullOrEmpty(result))
        {
            return result;
        }

        throw new KeyNotFoundException($"Could not find connection string in configuration file with the name `{connectionStringName}`.");
    }

    /// <summary>
    /// Built once per factory instance. migrationSettings.json is required, the Development file is
    /// optional and its keys override the base file; neither reloads on change.
    /// </summary>
    private IConfiguration Configuration => _configuration
        ??= new ConfigurationBuilder()
            .AddJsonFile("migrationSettings.json", false, false)
            .AddJsonFile("migrationSettings.Development.json", true, false)
            .Build();

    private static Dictionary<string, string> ParseRequiredArguments(string[] args)
    {
        if (args is not { Length: > 0 })
        {
            throw new ArgumentNullException(nameof(args), "Update-Database command expects an argument that indicates what provider to use. E.G. '-Args provider=<providerName>' ");
        }

        // Only items with exactly one '=' survive: provider=Sqlite gives key provider and value
        // Sqlite, while a=b=c or bare flags are dropped; a repeated key makes ToDictionary throw.
        var parsedArgs = args.Select(arg => arg.Split("=")).Where(kv => kv.Length == 2).ToDictionary(key => key[0].Trim(), elem => elem[1].Trim());

        return parsedArgs.Count == 0 ? throw new ArgumentException($"Missing required arguments", nameof(args)) : parsedArgs;
    }

    private DbContextOptions<TContext> CreateDbContextOptions(ProviderOptions provider)
    {
        var builder = new DbContextOptionsBuilder<TContext>();
        SetProviderOptions(builder, provider);

        // Sensitive data logging and detailed errors are turned on for every context this factory
        // creates.
        return builder.
            EnableSensitiveDataLogging(true).
            EnableDetailedErrors(true).
            Options;
    }
}
