/*
 * Resolves the designer service from Prism's global container and assigns the given designer to it
 * as its model.
 */
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

internal static class ComponentDesignerExtensions
{
    public static void AttachDesignerService(this ComponentDesigner designer)
    {
        var designerService = ContainerLocator.Container.Resolve<IDesignerService>();
        // A null resolution becomes an immediate exception, so the designer is never left without
        // a service.
        if (designerService is null)
        {
            throw new NullReferenceException(
                $"The requested Designer Service Instance could not be resolved as {nameof(IDesignerService)}. Make sure this type has been registered in the DI container.");
        }
        designerService.AssignModel(designer);
    }
}
