/*
 * Entity for a stored binary: an integer key, an optional description, a required extension, the
 * raw content bytes and an optional counter used when syncing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Binary table")]
    public class Binary : IEntity
    {
        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        [Description("Binary Description")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Description { get; set; }

        /// <summary>
        /// MaxLength and StringLength both cap the extension at 10 characters: the first shapes the
        /// column, the second is checked by validation.
        /// </summary>
        [Required]
        [Description("Binary Extension type")]
        [MaxLength(10)]
        [StringLength(10)]
        public string Extension { get; set; }

        [Required]
        [Description("Binary content")]
        public byte[] Content { get; set; }

        [Description("Update counter for sync purpose")]
        public long? LastModifiedStamp { get; set; }
    }
}
