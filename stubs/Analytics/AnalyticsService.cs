// Stand-in for the game's analytics service: prints each event that it is handed.
public static class AnalyticsService
{
    public static void LogEvent(string name, string data)
    {
        System.Console.WriteLine("[analytics] " + name + ": " + data);
    }
}
