/*
 * Maps a translation key of up to 100 characters to a title of up to 200.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("USer Price table")]
    public class Translation
    {
        /// <summary>
        /// Internal, so other assemblies get an unchecked instance only through
        /// CreateTranslationUnsafe.
        /// </summary>
        internal Translation() { }


        public static Translation CreateTranslationUnsafe()
        {
            return new Translation();
        }

        /// <summary>
        /// Checks key before title, and both must be non-empty. Create("ok", "") therefore throws
        /// ArgumentNullException naming title after Key has already been set.
        /// </summary>
        public Translation(string key, string title)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
			Key = key;
			if (string.IsNullOrEmpty(title))
				throw new ArgumentNullException("title");
			Title = title;
        }

        public static Translation Create(string key, string title)
        {
            return new Translation(key, title);
        }



		[Key()]
		[Description("Unique identifier")]
		[Required()]
		public int Id { get; set; }
		
		/// <summary>
		/// Both length attributes cap the key at 100 characters.
		/// </summary>
		[MaxLength(100)]
		[StringLength(100)]
		[Description("Translation Key")]
		[Required()]
		public string Key { get; set; }
		
		[MaxLength(200)]
		[StringLength(200)]
		[Description("Translated Title")]
		[Required()]
		public string Title { get; set; }
    }
}
