using UnityEngine;

public class ScrollTexture : MonoBehaviour {

	Renderer rend;
	public Vector2 Scroll = new Vector2(0.05f, 0.05f);
	Vector2 Offset = new Vector2(0.0f, 0.0f);

    // Use this for initialization
	void Awake () {
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		// The default 0.05 per second shifts the texture one full tile every 20 seconds.
		Offset += Scroll * Time.deltaTime;
		rend.material.SetTextureOffset("_MainTex", Offset);
	}
}
