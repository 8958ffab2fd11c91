using UnityEngine;

/// <summary>
/// The "new" badge on a UI button: shown when something unseen is added, hidden when all is seen.
/// </summary>
public class CButtonUnseenUpdateManager : MonoBehaviour
{
    public GameObject unseenBadge;

    public void UnseenAdded()
    {
        unseenBadge.SetActive(true);
    }

    public void SeenAll()
    {
        unseenBadge.SetActive(false);
    }
}
