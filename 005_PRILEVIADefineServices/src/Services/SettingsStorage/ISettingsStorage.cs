namespace PRILEVIA.Define.Services.Services.SettingsStorage;

/// <summary>
/// Named settings that outlive the process.
/// </summary>
public interface ISettingsStorage : ISingletonResolvableObject
{
    void SetValue(string propertyName, object? value);

    /// <summary>
    /// False when no setting has the name, or its value cannot be read as the type.
    /// </summary>
    bool GetValue(string propertyName, Type type, out object? result);
}
