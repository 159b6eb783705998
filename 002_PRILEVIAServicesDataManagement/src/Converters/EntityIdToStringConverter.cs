using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Services.DataManagement.Converters;

/// <summary>
/// Stores an EntityId as its text.
/// </summary>
internal sealed class EntityIdToStringConverter : ValueConverter<EntityId, string>
{
    public EntityIdToStringConverter()
        : base(id => id.ToString(), text => EntityId.Parse(text))
    {
    }
}
