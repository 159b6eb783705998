namespace PRILEVIA.NetExtension.Helpers;

public static class TypeHelper
{
    /// <summary>
    /// Finds a type by its assembly-qualified name, or by its full name in the loaded assemblies;
    /// null when none has it.
    /// </summary>
    public static Type? GetTypeFromName(string typeName)
    {
        return Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies()
            .Select(x => x.GetType(typeName))
            .FirstOrDefault(x => x != null);
    }
}
