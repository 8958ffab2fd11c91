using UnityEngine;

public class BITestClass : MonoBehaviour
{
    public BIItem[] items;

    // Use this for initialization
    void Start ()
    {
		foreach(BIItem item in items)
        {
            // Only items with three or more ingredients are logged, so index 1 always exists.
            if(item.craftingIngridients.Length > 2)
            {
                Debug.Log(item.name + " " + item.itemType + " " + item.craftingIngridients[1].count);
            }
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
