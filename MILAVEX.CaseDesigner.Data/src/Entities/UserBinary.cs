/*
 * Stores user-supplied file content as bytes, together with its file extension and an optional
 * description.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

	[Description("User Binary")]
    public class UserBinary
	{
		/// <summary>
		/// Reachable outside this assembly only through CreateUserBinaryUnsafe, which leaves
		/// Content and Extension null.
		/// </summary>
		internal UserBinary() {}


        public static UserBinary CreateUserBinaryUnsafe()
        {
            return new UserBinary();
        }

		/// <summary>
		/// Only extension is checked, and content is stored as passed. Its attributes limit
		/// Extension to 10 characters, so an extension such as ".jpeg" fits while longer suffixes
		/// fail validation.
		/// </summary>
		public UserBinary(byte[] content, string extension) 
		{
			Content = content;
			if (string.IsNullOrEmpty(extension))
				throw new ArgumentNullException("extension");
			Extension = extension;
		}

        public static UserBinary Create(byte[] content, string extension)
        {
            return new UserBinary(content, extension);
        }

		[Description("Content")]
		[Required()]
		[EncryptProperty()]
		public  byte[] Content { get; set; }
		
		[MaxLength(200)]
		[StringLength(200)]
		[Description("Description")]
		public string Description { get; set; }
		
		[MaxLength(10)]
		[StringLength(10)]
		[Description("Extension")]
		[Required()]
		public string Extension { get; set; }
		
		[Key()]
		[Description("Unique identifier")]
		[Required()]
		public int Id { get; set; }
    }
}
