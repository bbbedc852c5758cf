/*
 * Provides a loopback WCF service for the channel-factory tests. It offers a request-reply echo
 * and a one-way duplex send that answers through the caller's callback channel. EchoHost opens
 * both endpoints on one unsecured net.tcp binding and closes the host on Dispose. EchoCallback
 * stores the echoed text and sets an event that tests wait on, because the duplex reply arrives on
 * another thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;

namespace RaldaNo.Tests;

[ServiceContract]
public interface IEcho
{
    [OperationContract]
    string Echo(string text);
}

public interface IEchoCallback
{
    [OperationContract(IsOneWay = true)]
    void Echoed(string text);
}

[ServiceContract(CallbackContract = typeof(IEchoCallback))]
public interface IDuplexEcho
{
    [OperationContract(IsOneWay = true)]
    void Send(string text);
}

public class EchoService : IEcho, IDuplexEcho
{
    public string Echo(string text) => text;

    /// <summary>
    /// Send is one-way, so the text goes back through the callback channel of the current call's
    /// context instead of as a return value.
    /// </summary>
    public void Send(string text) => OperationContext.Current.GetCallbackChannel<IEchoCallback>().Echoed(text);
}

/// <summary>
/// With UseSynchronizationContext false, the callback runs on a pool thread instead of waiting for
/// a context the test thread may be blocking.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false)]
public class EchoCallback : IEchoCallback
{
    public readonly ManualResetEventSlim Received = new ManualResetEventSlim();
    public string Text { get; private set; }

    public void Echoed(string text)
    {
        Text = text;
        Received.Set();
    }
}

/// <summary>
/// Serves IEcho at BaseAddress + "echo" and IDuplexEcho at BaseAddress + "duplex" over net.tcp on
/// 127.0.0.1, on a port that was free when the host opened.
/// </summary>
public sealed class EchoHost : IDisposable
{
    private readonly ServiceHost m_Host = new ServiceHost(typeof(EchoService));

    public string BaseAddress { get; }

    public EchoHost()
    {
        // Port 0 lets the system choose a free port. The listener is stopped before the host opens
        // so that the service can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        BaseAddress = $"net.tcp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();

        var binding = new NetTcpBinding(SecurityMode.None);
        m_Host.AddServiceEndpoint(typeof(IEcho), binding, BaseAddress + "echo");
        m_Host.AddServiceEndpoint(typeof(IDuplexEcho), binding, BaseAddress + "duplex");
        m_Host.Open();
    }

    public void Dispose() => m_Host.Close();
}
