namespace PRILEVIA.Define.Services.Services.Environment;

/// <summary>
/// A running timer; disposing it stops it.
/// </summary>
public interface ITimer : IDisposable
{
}
