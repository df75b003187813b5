/*
 * Animates a UI element with DOTween over PlayTime seconds, scaling it to 1.3 and fading its Image
 * to transparent.
 */
using UnityEngine;
using DG.Tweening;
public class Particle_UI : MonoBehaviour {

	public bool IsLoop;
	public float PlayTime;

	// Use this for initialization
	void Start () {
		ChangeSize ();
		ChangeColor ();
	}

	/// <summary>
	/// 粒子大小变化
	/// </summary>
	void ChangeSize(){
		transform.DOScale (Vector3.one * 1.3f, PlayTime)
			.OnComplete (() => {
			// IsLoop is read at completion, so turning it off ends the loop after the current
			// cycle; the scale is reset before restarting.
			if (IsLoop) {
				transform.localScale = Vector3.one ;
				ChangeSize ();
			}
		});
	}
	/// <summary>
	/// 粒子颜色变化
	/// </summary>
	void ChangeColor(){
		transform.GetComponent<UnityEngine.UI.Image> ().DOFade (0f, PlayTime)
			.OnComplete (() => {
				if (IsLoop) {
					transform.GetComponent<UnityEngine.UI.Image> ().color=Color.white;
					ChangeColor ();
				}
			});
	}
}
