namespace PRILEVIA.Define.Domain.Exceptions;

/// <summary>
/// A stored entity and the values meant for it disagree on a property that may not change.
/// </summary>
public sealed class EntityPropertyMismatchException : Exception
{
    public EntityPropertyMismatchException(object entity, string propertyName, object? oldValue, object? newValue)
        : base(string.Format("Property {0} of {1} is \"{2}\", not \"{3}\"", propertyName, entity.GetType().Name, oldValue, newValue))
    {
    }
}
