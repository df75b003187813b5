/*
 * Switches a background sprite and caption between two states as the Slider on this object crosses
 * 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
public class SelectOption : MonoBehaviour {

	public Sprite[] sprite;
	public string[] describe;
	public Image bg;
	public Text text;

	// Use this for initialization
	void Start () {
		Slider slider = transform.GetComponent<Slider> ();
		slider.onValueChanged.AddListener (Option);
	}

	void Option(float value){
		// Values below 0.5 use entry 0 and all others entry 1; 0.5 itself shows entry 1.
		if (value < 0.5f) {
			bg.sprite = sprite [0];
			text.text = describe [0];

		} else {
			bg.sprite = sprite [1];
			text.text = describe [1];
		}
	}
}
