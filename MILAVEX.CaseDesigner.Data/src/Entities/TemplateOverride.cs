/*
 * Stores a serialized document that overrides one template, which it refers to by template id.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("User Template overrides")]
    public class TemplateOverride
    {
        /// <summary>
        /// Outside this assembly, an unchecked instance comes only from
        /// CreateTemplateOverrideUnsafe, with Document left null.
        /// </summary>
        internal TemplateOverride() { }


        public static TemplateOverride CreateTemplateOverrideUnsafe()
        {
            return new TemplateOverride();
        }

        /// <summary>
        /// The templateid is stored without a check and before the document check, so a null or
        /// empty document throws ArgumentNullException whatever the id.
        /// </summary>
        public TemplateOverride(int templateid, string document)
        {
            TemplateId = templateid;
            if (string.IsNullOrEmpty(document))
                throw new ArgumentNullException("document");
			Document = document;
        }

        public static TemplateOverride Create(int templateid, string document)
        {
            return new TemplateOverride(templateid, document);
        }



		[Description("Serialized Document")]
		[Required()]
		[EncryptProperty()]
		public string Document { get; set; }
		
		[Key()]
		[Description("Unique identifier")]
		[Required()]
		public int Id { get; set; }
		
		/// <summary>
		/// Plain int without a navigation property, so the link to Template is held only by value.
		/// </summary>
		[Description("Base Template Id")]
		[Required()]
		public int TemplateId { get; set; }
    }
}
