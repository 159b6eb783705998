namespace PRILEVIA.NetExtension.Helpers;

public static class ThreadHelper
{
    /// <summary>
    /// Creates, but does not start, a thread whose body cannot end the process: an exception it
    /// throws is written through LogHelper.
    /// </summary>
    public static Thread CreateWithSafeRun(Action action, string name, bool isBackground)
    {
        return new Thread(() =>
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                LogHelper.WriteError(string.Format("Thread \"{0}\" failed", name), exception);
            }
        })
        {
            Name = name,
            IsBackground = isBackground,
        };
    }
}
