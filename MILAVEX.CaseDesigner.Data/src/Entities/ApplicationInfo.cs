/*
 * Entity holding application state: the stored database version, an update-in-progress flag and an
 * optional price file counter.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Data.Entities;

[Description("Holds information about current application state and version iformation")]
public class ApplicationInfo
{
    public ApplicationInfo()
    {
        Updating = false;
    }

    public ApplicationInfo(int databaseversion, bool updating = false)
    {
        DatabaseVersion = databaseversion; 
        Updating = updating;
    }


    /// <summary>
    /// Forwards to the two-argument constructor, so Updating stays false unless the caller passes
    /// true.
    /// </summary>
    public static ApplicationInfo Create(int databaseversion, bool updating = false)
    {
        return new(databaseversion: databaseversion, updating: updating);
    }

    [Required]
    [Key]
    [Description("Unique identifier")]
    public int Id { get; set; }

    [Required]
    [Description("This is 1 or true when update is in progress")]
    public bool Updating { get; set; }

    [Required]
    [Description("Database Version")]
    public int DatabaseVersion { get; set; }

    /// <summary>
    /// Nullable, and neither constructor sets it, so new rows leave it null.
    /// </summary>
    [Description("Current Price file date")]
    public long? PriceFileCounter { get; set; }
}
