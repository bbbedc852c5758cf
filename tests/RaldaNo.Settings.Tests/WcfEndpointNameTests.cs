/*
 * Builds channel factories from named client endpoints in the test App.config and calls the local
 * EchoHost through them. A non-blank address overrides the configured one, while a blank or
 * whitespace address keeps it. The duplex factory takes the callback type, and its channel is
 * created with an InstanceContext that wraps an EchoCallback. Each factory is aborted in finally,
 * so no channel outlives its test.
 */
using System;
using System.ServiceModel;
using Xunit;

namespace RaldaNo.Tests;

/// <summary>
/// The endpoint-name factories take the client endpoints of the App.config. Nothing here may reach
/// WcfSettingUtils.GetBinding (see the Wcf test project).
/// </summary>
public class WcfEndpointNameTests
{
    [Fact]
    public void CreateChannelFactoryByEndpointName_CallsTheServiceAtTheGivenAddress()
    {
        using var host = new EchoHost();
        var factory = WcfSettingUtils.CreateChannelFactoryByEndpointName<IEcho>("Echo", host.BaseAddress + "echo");
        try
        {
            Assert.Equal("hello", factory.CreateChannel().Echo("hello"));
        }
        finally
        {
            factory.Abort();
        }
    }

    [Fact]
    public void CreateChannelFactoryByEndpointName_WithoutAddressUsesTheConfiguredEndpoint()
    {
        // Whitespace counts as no address, so the configured address and its unsecured net.tcp
        // binding are used.
        var factory = WcfSettingUtils.CreateChannelFactoryByEndpointName<IEcho>("Echo", " ");

        Assert.Equal(new Uri("net.tcp://127.0.0.1:8523/echo"), factory.Endpoint.Address.Uri);
        Assert.Equal(SecurityMode.None, Assert.IsType<NetTcpBinding>(factory.Endpoint.Binding).Security.Mode);
    }

    [Fact]
    public void CreateDuplexChannelFactoryByEndpointName_CallsBackTheClient()
    {
        using var host = new EchoHost();
        var callback = new EchoCallback();
        var factory = WcfSettingUtils.CreateDuplexChannelFactoryByEndpointName<IDuplexEcho>("DuplexEcho", typeof(EchoCallback), host.BaseAddress + "duplex");
        try
        {
            // Send is one-way and returns before the callback arrives, hence the wait on Received.
            factory.CreateChannel(new InstanceContext(callback)).Send("ping");

            Assert.True(callback.Received.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("ping", callback.Text);
            // Omitting the address gives the configured duplex endpoint's address.
            Assert.Equal(new Uri("net.tcp://127.0.0.1:8523/duplex"), WcfSettingUtils.CreateDuplexChannelFactoryByEndpointName<IDuplexEcho>("DuplexEcho", typeof(EchoCallback)).Endpoint.Address.Uri);
        }
        finally
        {
            factory.Abort();
        }
    }
}
