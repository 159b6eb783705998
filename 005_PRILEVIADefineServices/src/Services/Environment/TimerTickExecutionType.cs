namespace PRILEVIA.Define.Services.Services.Environment;

public enum TimerTickExecutionType
{
    /// <summary>
    /// Every tick runs at once, so ticks may overlap.
    /// </summary>
    Default,

    /// <summary>
    /// Ticks run one at a time.
    /// </summary>
    Serialized,
}
