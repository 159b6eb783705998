namespace PRILEVIA.NetExtension.Helpers;

public static class FileHelper
{
    /// <summary>
    /// Creates the folder that the file is to be written in, with its parents.
    /// </summary>
    public static void EnsureFileDirectoryExists(string filePath)
    {
        string? directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
    }
}
