namespace PRILEVIA.Define.Domain.Entities;

/// <summary>
/// Identity of a stored entity, unique without a database round trip; its text form is what is
/// stored.
/// </summary>
public readonly record struct EntityId(Guid Value)
{
    public static EntityId New()
    {
        return new EntityId(Guid.NewGuid());
    }

    public static EntityId Parse(string text)
    {
        return new EntityId(Guid.Parse(text));
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
