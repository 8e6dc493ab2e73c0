using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands
{
    /// <summary>
    /// Contains global commands for AdditionalComponents module.
    /// </summary>
    public interface IAdditionalComponentsCommands
    {
        /// <summary>
        /// CompositeCommand lets each module register its own handler and have them all run
        /// together.
        /// </summary>
        CompositeCommand AddComponentCommand { get; }
		CompositeCommand BeginAddNewComponentCommand { get; }
	}
}
