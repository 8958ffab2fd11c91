/*
 * Shows an enemy's name and a health bar 200 units wide at full health. Each call cancels the
 * pending hide and restarts it, so the panel hides two seconds after the latest call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CEnemyHealthBar : MonoBehaviour
{
    public RectTransform uiEnemyHealthBar;
    public GameObject HealthUI;
    public Text enemyNameText;

    private float deactivationTime;

    private Vector2 sizer;

    public void ShowEnemy(string nameEnemy, float healthCurrent, float healthMaximum)
    {
        HealthUI.SetActive(true);
        StopAllCoroutines();
        enemyNameText.text = nameEnemy;

        // For example, 30 of 120 health gives a width of 50.
        sizer.x = (200) / healthMaximum * healthCurrent;
        sizer.y = uiEnemyHealthBar.sizeDelta.y;
        uiEnemyHealthBar.sizeDelta = sizer;
        StartCoroutine(ShowEnemyHealth());
    }

    IEnumerator ShowEnemyHealth()
    {
        yield return new WaitForSeconds(2.0f);
        HealthUI.SetActive(false);
    }
}
