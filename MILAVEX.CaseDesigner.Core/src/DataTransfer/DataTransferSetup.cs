/*
 * Registers both data-transfer services with the Prism container as implementations of their
 * interfaces, returning the registry for chaining.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.DataTransfer
{
    public static class DataTransferSetup
    {
        public static IContainerRegistry UseDataTransfer(this IContainerRegistry registry)
        {
            return registry
                .Register<IDataTransferService, DataTransferService>()
                .Register<IComponentPropertyTransferService, ComponentPropertyTransferService>();
        }
    }
}
