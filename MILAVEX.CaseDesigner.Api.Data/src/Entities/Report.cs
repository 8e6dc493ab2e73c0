/*
 * Stores a named report layout as raw bytes, with an integer type, keyed by a Guid. Unlike the
 * other entities here, it does not implement IEntity.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;


namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Report table")]
    public class Report
    {
        public Report()
        {
        }

        /// <summary>
        /// Only name is checked: a null or empty name throws ArgumentNullException, while layout
        /// and type are stored as given.
        /// </summary>
        public Report(
          string name
          , byte[] layout
          , int type
        )
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));

            Name = name;
            Layout = layout;
            Type = type;
        }

        public static Report Create(
          string name
          , byte[] layout
          , int type
        )
        {
            return new Report(
            name
            , layout
            , type
        );
        }

        [Key]
        [Required]
        [Description("Unique identifier")]
        public Guid Id { get; set; }

        [Description("Update counter for sync purpose")]
        public long? LastModifiedStamp { get; set; }

        /// <summary>
        /// Byte array column that holds the layout passed to the constructor.
        /// </summary>
        [Required]
        [Description("Report layout")]
        public byte[] Layout { get; set; }

        [Required]
        [Description("Report name")]
        [MaxLength(50)]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [Description("Report type")]
        public int Type { get; set; }
    }
}
