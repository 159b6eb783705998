/*
 * Logger handed out by ILogService.ForContext; Error takes a message, an exception, or both.
 */
namespace PRILEVIA.Define.Services.Services.Logging;

public interface ILogger
{
    void Debug(string message);

    void Error(string message, Exception exception);

    void Error(Exception exception);

    void Error(string message);

    void Warning(string message);

    void Info(string message);
}
