using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно разделения стопки. The slider picks how many items leave the selected stack for a new stack
/// in an empty slot of the same container; at least one stays behind.
/// </summary>
public class BUISplitter : MonoBehaviour
{
    public Slider slider;

    BIItem item;
    BITemContainer container;

    public void Setup(BIItem item, BITemContainer container)
    {
        this.item = item;
        this.container = container;

        slider.wholeNumbers = true;
        slider.maxValue = item.count - 1;
        slider.minValue = 1;
        slider.value = item.count / 2;
    }

    // The confirm button.
    public void Split()
    {
        int amount = Mathf.RoundToInt(slider.value);

        BIItem newStack = new BIItem(item);
        newStack.count = amount;
        container.PutItem(newStack, true);

        // Only what found an empty slot leaves the old stack; with no empty slot nothing changes.
        item.count -= amount - newStack.count;

        container.UpdateUI();
        container.UpdateSelection();

        gameObject.SetActive(false);
    }
}
