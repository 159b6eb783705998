/*
 * A name paired with an optional string value, stored as entity fields; SettingsStorage uses it as
 * the row type for its settings.
 */
using PRILEVIA.NetExtension.Attributes.Code;

namespace PRILEVIA.Services.DataManagement.Objects;

internal class Property
{
    [Obsolete("Do not use default constructor for explicit entity creation. Use parameterized constructor instead")]
    public Property()
    {
        // do nothing
    }

    public Property(string name, string value)
    {
        Name = name;
        Value = value;
    }

    [EntityField]
    public string Name { get; init; }

    /// <summary>
    /// A null here is how a setting saved with a null value is kept.
    /// </summary>
    [EntityField]
    public string? Value { get; set; }
}
