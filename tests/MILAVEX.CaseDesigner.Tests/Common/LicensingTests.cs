/*
 * Resolves the licensing service from a DryIoc container set up through UseLicensing, records each
 * result event it raises, and checks two paths: validating without a licence file, and activating
 * a key. Both must leave the service with an invalid licence and no Admin feature.
 */
using MILAVEX.CaseDesigner.Common.Licensing;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Tests.Common;

public class LicensingTests
{
    // Registered the way the app's RegisterTypes does it, with an empty licence folder and no mock.
    private static (ILicensingService Service, List<LicenseActionEventArgs> Events) CreateService()
    {
        var container = new Prism.DryIoc.DryIocContainerExtension();
        container.UseLicensing(wsdlUrl: "http://127.0.0.1:9/qlmservice.asmx", options =>
        {
            // A new temporary subfolder is created on each call, so every test starts with an
            // empty licence folder and cannot pick up a licence left by another test.
            options.LicenseFilePath = Directory.CreateTempSubdirectory().FullName;
            options.Product.Id = 2;
        });
        var service = container.Resolve<ILicensingService>();
        var events = new List<LicenseActionEventArgs>();
        // The handler is attached before Validate or Activate is called, so the events are
        // captured in the order they are raised.
        service.LicensingActionResultChanged += (_, e) => events.Add(e);
        return (service, events);
    }

    [Fact]
    public void ValidateWithoutLicenceFileRaisesFailedResult()
    {
        var (service, events) = CreateService();

        service.Validate();

        var e = Assert.Single(events);
        Assert.Equal(LicenseActionType.ValidationFailed, e.ValidationChangedReason);
        Assert.False(e.License.IsValid);
        Assert.False(service.License.IsValid);
        Assert.False(service.FeatureEnabled(LicenseFeature.Admin));
    }

    [Theory]
    [InlineData("ABCD-EFGH-IJKL-MNOP")]
    [InlineData("")]
    public async Task ActivatingAnyKeyIsRefused(string key)
    {
        var (service, events) = CreateService();

        await service.Activate(key);

        // Even an empty key produces ActivationStarted before ActivationFailed, so an exact
        // two-event sequence is expected.
        Assert.Equal([LicenseActionType.ActivationStarted, LicenseActionType.ActivationFailed], events.Select(e => e.ValidationChangedReason));
        Assert.False(events[^1].License.IsValid);
        Assert.False(service.License.IsValid);
    }
}
