/*
 * Keeps a named report layout as raw bytes, keyed by a Guid and with an optional numeric type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("Reports table")]
    public class Report
    {

        /// <summary>
        /// Public, unlike the internal empty constructors of Preset or Translation. It sets
        /// nothing, so Id, Name and Layout all start unset.
        /// </summary>
        public Report() { }

        /// <summary>
        /// Only name is checked, and layout is stored as passed. No constructor sets Id, so the
        /// caller must assign it.
        /// </summary>
        public Report(string name, byte[] layout)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            Name = name;
            Layout = layout;
        }

        public static Report Create(string name, byte[] layout)
        {
            return new Report(name, layout);
        }

        [Key()]
	    [Description("Unique identifier")]
	    [Required()]
	    public System.Guid Id { get; set; }
	
	    [Description("Used for sync")]
	    public long? LastModifiedStamp { get; set; }
	
        [Description("Report Layout")]
        [Required()]
        [EncryptProperty()]
        public byte[] Layout { get; set; }

        [MaxLength(50)]
        [StringLength(50)]
        [Description("Report Name")]
        [Required()]
        [EncryptProperty()]
        public string Name { get; set; }
	
	    [Description("Report Type")]
	    public int? Type { get; set; }
    }
}
