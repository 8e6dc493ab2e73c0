/*
 * Describes a base case design: a name, a sort order and an admin-only flag, together with text
 * columns for components, menu, parameters, required parameters and parameter change expressions,
 * plus an optional thumbnail. Both the empty constructor and the name-checking constructor start
 * AdminOnly at false and Sort at 0 unless given other values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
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
        /// Rejects a null or empty name with ArgumentNullException before setting the flag and the
        /// sort value. Template.Create("Basic") therefore yields AdminOnly false and Sort 0.
        /// </summary>
        public Template(string name, bool adminonly = false, int sort = 0) 
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            Name = name;
            AdminOnly = adminonly;
            Sort = sort;
        }

        public static Template Create(string name, bool adminonly = false, int sort = 0)
        {
            return new Template(name, adminonly, sort);
        }
        
	
        [Description("Admin only Template")]
        [Required()]
        public bool AdminOnly { get; set; }
	
        /// <summary>
        /// Stored as one unbounded string, since no length attribute is applied.
        /// </summary>
        [Description("Template Source for composing the Model")]
        [EncryptProperty()]
        public  string Components { get; set; }
	
        [MaxLength(200)]
        [StringLength(200)]
        [Description("Describes the template and it usage intent")]
        [EncryptProperty()]
        public string Description { get; set; }
	
        [Key()]
        [Description("Unique identifier")]
        [Required()]
        public int Id { get; set; }
	
        [Description("Used for sync")]
        public long? LastModifiedStamp { get; set; }
	
        [Description("Holds the Menu and MenuItems for this Template.")]
        [EncryptProperty()]
        public  string Menu { get; set; }
	
        /// <summary>
        /// Capped at 50 characters, while Description allows 200.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Description("Name the case template to easily identify it")]
        [Required()]
        [EncryptProperty()]
        public string Name { get; set; }
	
        [Description("Change Expressions")]
        [EncryptProperty()]
        public  string ParameterChangeExpressions { get; set; }

        [Description("Template Parameters for composing the Model")]
        [EncryptProperty()]
        public string Parameters { get; set; }
	
        [Description("Required Template Parameters")]
        [EncryptProperty()]
        public  string RequiredParameters { get; set; }
	
        /// <summary>
        /// Plain int sort key that defaults to 0, so templates created without a value all share
        /// the same sort value.
        /// </summary>
        [Description("Template sorting")]
        [Required()]
        [EncryptProperty()]
        public int Sort { get; set; }
	
        /// <summary>
        /// Nullable link to the Binary row for the thumbnail, paired with the virtual Thumb
        /// property.
        /// </summary>
        [Description("Foreign key for Template.Thumb --> Binary. ")]
        public int? ThumbId { get; set; }
		
		[Description("Template Binary")]
		public virtual global::MILAVEX.CaseDesigner.Data.Entities.Binary Thumb { get; set; }
    }
}
