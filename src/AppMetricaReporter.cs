using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events through AppMetrica. The game scene holds one: CPlayerStats
/// reports a death through Instance without a null check.
/// </summary>
public class AppMetricaReporter : MonoBehaviour
{
    public static AppMetricaReporter Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ReportCraft(int itemId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("item_id", itemId);
        AppMetrica.Instance.ReportEvent("craft", parameters);
    }

    public void ZombieKilled()
    {
        AppMetrica.Instance.ReportEvent("zombie_killed");
    }

    public void ReportDeath(int day, int food, int water, bool isNight)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("day", day);
        parameters.Add("food", food);
        parameters.Add("water", water);
        parameters.Add("is_night", isNight);
        AppMetrica.Instance.ReportEvent("death", parameters);
    }
}
