// Stand-in for the vendor's client engine SDK (event objects and logger): a plain stand-in, not the real thing.
namespace EvteTo.Horizon.Client.SDK;

/// <summary>
/// One engine event. It is created with its owning engine object, so it keeps the
/// SynchronizationContext that was current then; Raise posts there (inline when there was none).
/// </summary>
public class HorizonEvent<T>
{
    private readonly SynchronizationContext context = SynchronizationContext.Current;

    public event Action<T> Handler;

    public void Raise(T arg) => Raise(arg, null);

    /// <summary>
    /// Runs <paramref name="first"/> just before the handlers, in the same posted callback.
    /// </summary>
    internal void Raise(T arg, Action first)
    {
        // The handler list is read when the callback runs, not when it is posted.
        void Run()
        {
            first?.Invoke();
            Handler?.Invoke(arg);
        }

        if (context == null)
        {
            Run();
        }
        else
        {
            context.Post(_ => Run(), null);
        }
    }
}

public delegate void HorizonLogCallback(string domain, HorizonLogLevel level, string message);

/// <summary>
/// The engine's logger: sends the stand-in's own log lines to the callback given to Init.
/// </summary>
public class HorizonLogger
{
    private static HorizonLogger current;
    private HorizonLogCallback callback;

    public static HorizonLogger Current() => current ??= new HorizonLogger();

    internal static void Reset() => current = null;

    public HorizonLogLevel Level { get; private set; } = HorizonLogLevel.None;

    public int RotationSize { get; private set; }

    public bool Init(HorizonLogLevel level, int rotationSize, HorizonLogCallback callback)
    {
        Level = level;
        RotationSize = rotationSize;
        this.callback = callback;
        return callback != null;
    }

    public void Exit()
    {
        callback = null;
    }

    internal static void Log(string domain, HorizonLogLevel level, string message)
    {
        var logger = current;
        if (logger?.callback != null && level != HorizonLogLevel.None && level >= logger.Level)
        {
            // Engine lines end with a newline, as the real engine's do.
            logger.callback(domain, level, message + Environment.NewLine);
        }
    }
}
