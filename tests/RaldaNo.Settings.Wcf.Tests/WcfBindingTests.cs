/*
 * Tests the address-based factories. These choose a binding type from the address scheme, either
 * net.tcp or http, and load the binding from the App.config or from a config file passed in.
 * Binding lookups by name are cached until ClearCache. An https address is refused with
 * ArgumentException, and an unknown binding name fails with an Exception whose message names the
 * scheme. A duplex factory can also take an action that receives its endpoint.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using Xunit;

namespace RaldaNo.Tests;

/// <summary>
/// The factories that read bindings through WcfSettingUtils.GetBinding. One class, so that no two
/// tests share the binding cache at once.
/// </summary>
public class WcfBindingTests
{
    [Fact]
    public void CreateChannelFactoryByEndpointAddress_CallsTheServiceWithTheNamedBinding()
    {
        using var host = new EchoHost();
        var factory = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>(host.BaseAddress + "echo", "TcpNoSecurity");
        try
        {
            // The factory's binding carries the name of the configured binding it was built from.
            Assert.Equal("TcpNoSecurity", factory.Endpoint.Binding.Name);
            Assert.Equal("hello", factory.CreateChannel().Echo("hello"));
        }
        finally
        {
            factory.Abort();
        }
    }

    [Fact]
    public void CreateChannelFactoryByEndpointAddress_PicksTheBindingTypeByScheme()
    {
        // Nothing listens on port 1, and none is needed: the factories are built but no channel is
        // opened.
        var tcp = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo");
        var http = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("http://127.0.0.1:1/echo");

        // Without a name, the first configured binding of the type.
        Assert.Equal(SecurityMode.None, Assert.IsType<NetTcpBinding>(tcp.Endpoint.Binding).Security.Mode);
        Assert.IsType<BasicHttpBinding>(http.Endpoint.Binding);
    }

    [Fact]
    public void CreateChannelFactoryByEndpointAddress_ReadsTheBindingFromAGivenFile()
    {
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "<configuration><system.serviceModel><bindings><netTcpBinding><binding name=\"FromFile\" maxReceivedMessageSize=\"2048\" /></netTcpBinding></bindings></system.serviceModel></configuration>");
            var factory = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "FromFile", file);

            // The 2048 limit comes from the file, which shows that the binding was read from it.
            Assert.Equal(2048, Assert.IsType<NetTcpBinding>(factory.Endpoint.Binding).MaxReceivedMessageSize);
            // TcpLarge exists in the App.config but not in the given file, and the lookup fails,
            // so a given file replaces the App.config as the source.
            Assert.Throws<Exception>(() => WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "TcpLarge", file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void NamedBindings_AreCachedUntilClearCache()
    {
        var first = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "TcpLarge").Endpoint.Binding;
        var second = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "TcpLarge").Endpoint.Binding;
        WcfSettingUtils.ClearCache();
        var third = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "TcpLarge").Endpoint.Binding;

        // Two lookups of one name return the same Binding instance. After ClearCache a fresh one
        // is built, still with the configured 1048576-byte limit.
        Assert.Same(first, second);
        Assert.NotSame(first, third);
        Assert.Equal(1048576, Assert.IsType<NetTcpBinding>(third).MaxReceivedMessageSize);
    }

    [Fact]
    public void CreateChannelFactoryByEndpointAddress_RefusesHttpsAndUnknownBindingNames()
    {
        Assert.Throws<ArgumentException>(() => WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("https://127.0.0.1:1/echo"));
        var error = Assert.Throws<Exception>(() => WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IEcho>("net.tcp://127.0.0.1:1/echo", "Unknown"));
        Assert.StartsWith("Failed to load the net.tcp binding", error.Message);
    }

    [Fact]
    public void CreateDuplexChannelFactoryByEndpointAddress_RunsTheBehaviourAndCallsBack()
    {
        using var host = new EchoHost();
        var callback = new EchoCallback();
        ServiceEndpoint configured = null;
        // With a null endpoint name, the binding comes from the address scheme, and
        // addBehavoiurAction receives the factory's own ServiceEndpoint before it is returned.
        var factory = WcfSettingUtils.CreateDuplexChannelFactoryByEndpointName<IDuplexEcho>(null, typeof(EchoCallback), host.BaseAddress + "duplex", addBehavoiurAction: e => configured = e);
        try
        {
            Assert.Same(factory.Endpoint, configured);
            factory.CreateChannel(new InstanceContext(callback)).Send("ping");

            // The send is one-way, so success is known only when the callback sets Received.
            Assert.True(callback.Received.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("ping", callback.Text);
        }
        finally
        {
            factory.Abort();
        }
    }

    [Fact]
    public void CreateDuplexChannelFactoryByEndpointAddress_OverHttpFindsNoDualBinding()
    {
        // A duplex factory for an http address fails while loading its binding, with a plain
        // Exception whose message names the http binding.
        var error = Assert.Throws<Exception>(() => WcfSettingUtils.CreateDuplexChannelFactoryByEndpointName<IDuplexEcho>("", typeof(EchoCallback), "http://127.0.0.1:1/duplex"));

        Assert.StartsWith("Failed to load the http binding", error.Message);
    }
}
