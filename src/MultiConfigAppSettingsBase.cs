/*
 * Reads each setting from the assigned Configuration collection when it holds the key, converting
 * through the TypeDescriptor-based ChangeType, where an empty value there returns defaultValue. It
 * falls back to the base appSettings reader when the collection is null, lacks the key or
 * conversion throws.
 */
using System.Configuration;

namespace RaldaNo;

public abstract class MultiConfigAppSettingsBase : AppSettingsBase
{
    #region Properties
    public KeyValueConfigurationCollection Configuration { get; set; }
    #endregion

    #region Methods
    public override T ReadValue<T>(string name, T defaultValue)
    {
        try
        {
            return Configuration?[name] == null
                ? base.ReadValue(name, defaultValue)
                : (Configuration[name] != null && !string.IsNullOrEmpty(Configuration[name].Value)
                    ? ChangeType<T>(Configuration[name].Value)
                    : defaultValue);
        }
        catch
        {
            return base.ReadValue(name, defaultValue);
        }
    }
    #endregion
}
