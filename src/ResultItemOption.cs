/*
 * Sets a result item's label and picks its icon by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultItemOption : MonoBehaviour {

	public Sprite[] sprite;
	public Image image;
	public Text text;

	public void Option(int index,string name){
		text.text = name;
		// index must lie within the sprite array.
		image.sprite = sprite [index];

	}
}
