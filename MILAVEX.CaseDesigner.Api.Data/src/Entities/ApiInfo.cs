/*
 * Entity row holding API state: an integer key and the required date and time of the last PIM
 * product sync.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Holds information about the API state")]
    public class ApiInfo : IEntity
    {
        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        [Required]
        [Description("Date of the last PIM product sync")]
        public DateTime LastPimProductSyncDate { get; set; }
    }
}
