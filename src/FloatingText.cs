/*
 * Shows a label whose game object is destroyed when its first animation clip ends, and lets
 * callers set the label's text and color, white by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour {

    public Animator animator;
    Text damageText;
    
    // Use this for initialization
    void Start () {
        AnimatorClipInfo[] curClip = animator.GetCurrentAnimatorClipInfo(0);
        // Needs a clip on layer 0 at Start; its length sets the object's lifetime.
        Destroy(gameObject, curClip[0].clip.length);

        damageText = animator.GetComponent<Text>();

    }
    
    public void SetText(string text) {
        SetText(text, Color.white);
    }

    public void SetText(string text, Color col) {
        // Reads the Text on each call, so it works even before Start runs.
        Text curText = animator.GetComponent<Text>();
        curText.text = text;
        curText.color = col;
    }
}
