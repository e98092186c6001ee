using System;

/// <summary>
/// Holds the level being played and raises the progress that the player earns.
/// </summary>
public static class EventHandler
{
    public static int LevelNum;
    public static event Action<int> ProgressChangeEvent;

    public static void CallProgressChangeEvent(int progress)
    {
        ProgressChangeEvent?.Invoke(progress);
    }
}
