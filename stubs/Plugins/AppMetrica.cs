// Stand-in for the AppMetrica analytics SDK: reports nowhere.
using System.Collections.Generic;

public struct YandexAppMetricaConfig
{
}

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
    void ReportEvent(string message, IDictionary<string, object> parameters);
}

public static class AppMetrica
{
    public static IYandexAppMetrica Instance { get; } = new NoReporting();

    /// <summary>
    /// Both methods drop the event; the real SDK sends it to AppMetrica.
    /// </summary>
    private sealed class NoReporting : IYandexAppMetrica
    {
        public void ReportEvent(string message)
        {
        }

        public void ReportEvent(string message, IDictionary<string, object> parameters)
        {
        }
    }
}
