/*
 * Describes the base design of a case model: a name, sort order and admin-only flag. Free-text
 * columns hold the components, parameters, required parameters, change expressions and menu, and
 * an optional thumbnail points to a Binary. The parameterless constructor sets only AdminOnly and
 * Sort; the argument constructor and Create also require a name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Templates are used to describe the base design of a case model")]
    public class Template : IEntity
    {
        public Template()
        {
            AdminOnly = false;
            Sort = 0;
        }

        /// <summary>
        /// A null or empty name throws ArgumentNullException. adminonly and sort default to false
        /// and 0, matching the parameterless constructor.
        /// </summary>
        public Template(
          string name
          , bool adminonly = false
          , int sort = 0
        )
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));

            Name = name;
            AdminOnly = adminonly;
            Sort = sort;
        }

        /// <summary>
        /// Forwards to the constructor with the same defaults, so it validates and throws the same
        /// way.
        /// </summary>
        public static Template Create(
          string name
          , bool adminonly = false
          , int sort = 0
      )
        {
            return new Template(
          name
          , adminonly
          , sort
      );
        }

        [Required]
        [Description("Admin only Template")]
        public bool AdminOnly { get; set; }

        [Description("Template Source for composing the Model")]
        public string Components { get; set; }

        [Description("Describes the template and it usage intent")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Description { get; set; }

        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        [Description("Update counter for sync purpose")]
        public long? LastModifiedStamp { get; set; }

        [Description("Holds the Menu and MenuItems for this Template.")]
        public string Menu { get; set; }

        [Required]
        [Description("Name the case template to easily identify it")]
        [MaxLength(50)]
        [StringLength(50)]
        public string Name { get; set; }

        [Description("Change Expressions")]
        public string ParameterChangeExpressions { get; set; }

        [Description("Template Parameters for composing the Model")]
        public string Parameters { get; set; }

        [Description("Required Template Parameters")]
        public string RequiredParameters { get; set; }

        /// <summary>
        /// A plain int defaulting to 0; neither constructor checks it for range or uniqueness.
        /// </summary>
        [Required]
        [Description("Template sorting")]
        public int Sort { get; set; }

        /// <summary>
        /// Holds the key of the Binary in Thumb; null means the template has no thumbnail.
        /// </summary>
        [Description("Foreign key for Template.Binary --> Binary. ")]
        public int? ThumbId { get; set; }


        // Navigation Properties

        [Description("Template Binary")]
        public virtual Binary Thumb { get; set; }

    }
}
