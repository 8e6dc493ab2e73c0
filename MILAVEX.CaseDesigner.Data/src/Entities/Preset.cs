/*
 * Holds a user preset that ties a title, a display context and a component list to a template id.
 * It also has optional parameters and a record of altered template components.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("User Presets")]
    public class Preset
    {
        /// <summary>
        /// Reachable from outside this assembly only through CreatePresetUnsafe, which returns an
        /// instance whose required strings are all null.
        /// </summary>
        internal Preset() { }


        public static Preset CreatePresetUnsafe()
        {
            return new Preset();
        }

        /// <summary>
        /// Checks title, displaycontext and presetcomponents in that order, each with
        /// string.IsNullOrEmpty, so the first missing one is named in the ArgumentNullException.
        /// The templateid is stored without any check.
        /// </summary>
        public Preset(string title, string displaycontext, string presetcomponents, int templateid)
        {
            if (string.IsNullOrEmpty(title))
                throw new ArgumentNullException("title");
			Title = title;
			if (string.IsNullOrEmpty(displaycontext))
				throw new ArgumentNullException("displaycontext");
			DisplayContext = displaycontext;
			if (string.IsNullOrEmpty(presetcomponents))
				throw new ArgumentNullException("presetcomponents");
			PresetComponents = presetcomponents;
			TemplateId = templateid;
        }

        public static Preset Create(string title, string displaycontext, string presetcomponents, int templateid)
        {
            return new Preset(title, displaycontext, presetcomponents, templateid);
        }



		[Description("Removed Template component codes")]
		[EncryptProperty()]
		public  string AlteredTemplateComponents { get; set; }
		
		[MaxLength(200)]
		[StringLength(200)]
		[Description("DisplayContext")]
		[Required()]
		public string DisplayContext { get; set; }
		
		[Key()]
		[Description("Unique identifier")]
		[Required()]
		public int Id { get; set; }
		
		[Description("Parameters")]
		[EncryptProperty()]
		public  string Parameters { get; set; }
		
		/// <summary>
		/// Has no length attributes, unlike Title and DisplayContext, so its length is not capped
		/// here.
		/// </summary>
		[Description("Preset Components")]
		[Required()]
		[EncryptProperty()]
		public string PresetComponents { get; set; }
		
		[Description("Template v")]
		[Required()]
		public int TemplateId { get; set; }
		
		[MaxLength(200)]
		[StringLength(200)]
		[Description("Title")]
		[Required()]
		public string Title { get; set; }
    }
}
