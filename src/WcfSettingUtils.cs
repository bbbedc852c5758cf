/*
 * Creates WCF channel factories for a contract, either from a named client endpoint in config or
 * from an address whose scheme selects a binding section. An http address gives basicHttpBinding,
 * or wsDualHttpBinding for duplex, and net.tcp gives netTcpBinding. GetBinding reads that section
 * from a given file, web.config or the executable's config and caches named bindings in a static
 * dictionary. Callers may pass an action that adds endpoint behaviors.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace RaldaNo;

public static class WcfSettingUtils
{
  /// <summary>
  /// Shared by all callers and guarded by m_LockObject; a cached Binding instance is handed to
  /// every later factory that asks for the same key.
  /// </summary>
  private static readonly Dictionary<string, Binding> m_BindingCache = new Dictionary<string, Binding>();
  private static readonly object m_LockObject = new object();

  public static void ClearCache()
  {
    lock(m_LockObject)
    {
      m_BindingCache.Clear();
    }
  }

  public static DuplexChannelFactory<T> CreateDuplexChannelFactoryByEndpointName<T>(string endpointName, Type callbackType, string endpointAddressString = null, bool useProtobuf = false, Action<ServiceEndpoint> addBehavoiurAction = null)
  {
    // Without an endpoint name the address is required, and an empty one fails when the
    // EndpointAddress is built.
    if (endpointAddressString == null)
      endpointAddressString = string.Empty;
    // When an endpoint name is given, the binding comes from the named client endpoint, and so
    // does the address unless one is given.
    if (!string.IsNullOrEmpty(endpointName))
      return string.IsNullOrWhiteSpace(endpointAddressString) ? new DuplexChannelFactory<T>(callbackType, endpointName) : new DuplexChannelFactory<T>(callbackType, endpointName, new EndpointAddress(endpointAddressString));

    var endpointAddress = new EndpointAddress(endpointAddressString);
    // A null binding name picks the first configured binding of the scheme's type, and the duplex
    // flag selects WSDualHttpBinding for http; lookups without a name are not cached.
    var binding = GetBinding(endpointAddress, null, null, true);
    var serviceEndpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof (T)), binding, endpointAddress);
    // The behavior action also runs for net.tcp addresses, even when protobuf is not requested.
    if ((useProtobuf || endpointAddress.Uri.Scheme == "net.tcp") && addBehavoiurAction != null)
      addBehavoiurAction(serviceEndpoint);
    return new DuplexChannelFactory<T>(callbackType, serviceEndpoint);
  }

  public static ChannelFactory<T> CreateChannelFactoryByEndpointName<T>(string endpointName, string endpointAddressString = null)
  {
    return string.IsNullOrWhiteSpace(endpointAddressString) ? new ChannelFactory<T>(endpointName) : new ChannelFactory<T>(endpointName, new EndpointAddress(endpointAddressString));
  }

  public static ChannelFactory<T> CreateChannelFactoryByEndpointAddress<T>(string endpointAddressString, string bindingName = null, string configFilePath = null, bool useProtobuf = false, Action<ServiceEndpoint> addBehavoiurAction = null)
  {
    var endpointAddress = new EndpointAddress(endpointAddressString);
    // Non-duplex, so an http address uses the basicHttpBinding section.
    var binding = GetBinding(endpointAddress, bindingName, configFilePath, false);
    var serviceEndpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof (T)), binding, endpointAddress);
    if (useProtobuf && addBehavoiurAction != null)
      addBehavoiurAction(serviceEndpoint);
    return new ChannelFactory<T>(serviceEndpoint);
  }

  /// <summary>
  /// The whole lookup runs under the lock, including opening the config file, so concurrent callers
  /// are served one at a time.
  /// </summary>
  private static Binding GetBinding(EndpointAddress endpointAddress, string bindingName, string configFilePath, bool duplex)
  {
    lock (m_LockObject)
    {
      // For example, binding "secure" over net.tcp, non-duplex and with no path, gives the key
      // "secure|net.tcp|False|".
      var cacheKey = $"{bindingName}|{endpointAddress.Uri.Scheme}|{duplex}|{configFilePath}";
      if (!string.IsNullOrWhiteSpace(bindingName) && m_BindingCache.ContainsKey(cacheKey))
        return m_BindingCache[cacheKey];

      // A non-null AppDomainId means the code runs inside an ASP.NET host, so the web.config at
      // the application root is opened. Otherwise the executable's config is used, unless a file
      // path was given.
      var appDomainIdSet = System.Web.HttpRuntime.AppDomainId != null;
      var configuration = string.IsNullOrWhiteSpace(configFilePath) ? appDomainIdSet ? System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~") : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None) : ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
      {
        ExeConfigFilename = configFilePath
      }, ConfigurationUserLevel.None);

      IBindingConfigurationElement configurationElement = null;
      BindingCollectionElement bindingCollectionElement = null;

      var sectionGroup = ServiceModelSectionGroup.GetSectionGroup(configuration);
      if (sectionGroup != null)
      {
        // Only http and net.tcp are mapped, so https or any other scheme throws.
        switch (endpointAddress.Uri.Scheme)
        {
                case "http":
                    bindingCollectionElement = !duplex ? sectionGroup.Bindings.BasicHttpBinding : sectionGroup.Bindings.WSDualHttpBinding;
                    break;

                case "net.tcp":
                    bindingCollectionElement = sectionGroup.Bindings.NetTcpBinding;
                    break;

                default:
                    throw new ArgumentException($"The protocol \"{endpointAddress.Uri.Scheme}\" is not supported.");
            }

            // A null name takes the first configured binding; any other name must match exactly. A
            // missing service model group or no match leaves the element null, which ends in the
            // exception below.
            configurationElement = bindingCollectionElement.ConfiguredBindings.FirstOrDefault(b => bindingName == null || b.Name == bindingName);
        }

      if (configurationElement == null)
        throw new Exception($"Failed to load the {endpointAddress.Uri.Scheme} binding{(string.IsNullOrWhiteSpace(bindingName) ? "" : $"\"{bindingName}\"")} from the config file{(string.IsNullOrWhiteSpace(configFilePath) ? "" : $"\"{configFilePath}\"")}.");

      // A fresh binding of the collection's type, for example NetTcpBinding, is created and then
      // given the configured values.
      var binding = (Binding) Activator.CreateInstance(bindingCollectionElement.BindingType);
      configurationElement.ApplyConfiguration(binding);

      if (bindingName != null)
      {
        binding.Name = bindingName;
        // Cached under the name, scheme, duplex flag and config path of the request.
        m_BindingCache[cacheKey] = binding;
      }

      return binding;
    }
  }
}
