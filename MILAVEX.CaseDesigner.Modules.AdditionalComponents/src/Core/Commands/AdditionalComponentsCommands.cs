/*
 * Holds two Prism composite commands that other code can register child commands with; executing
 * one runs every registered child.
 */
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands
{
    /// <summary>
    /// Implements <see cref="IAdditionalComponentsCommands"/>.   
    /// </summary>
    public class AdditionalComponentsCommands : IAdditionalComponentsCommands
    {
        /// <summary>
        /// Get-only and built once, so every registration lands on the same instance for this
        /// object's lifetime.
        /// </summary>
        public CompositeCommand AddComponentCommand { get; } = new CompositeCommand();
		public CompositeCommand BeginAddNewComponentCommand { get; } = new CompositeCommand();
	}
}
