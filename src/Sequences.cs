using UnityEngine;
using System.Collections;
using DG.Tweening; // Required when using Sequence

/// <summary>
/// After one second, plays a looping sequence on the cube. It moves +6 on X. Meanwhile it rotates
/// there and back, and it turns yellow over the second half.
/// </summary>
public class Sequences : MonoBehaviour {

	public Transform cube;
	public float duration = 4;

	IEnumerator Start () {
		yield return new WaitForSeconds(1);

		Sequence s = DOTween.Sequence();
		s.Append(cube.DOMoveX(6, duration).SetRelative().SetEase(Ease.InOutQuad));
		// Two yoyo loops of duration/2 make the rotation go there and back within the move's full
		// duration.
		s.Insert(0, cube.DORotate(new Vector3(0, 45, 0), duration/2).SetEase(Ease.InQuad).SetLoops(2, LoopType.Yoyo));
		s.Insert(duration/2, cube.GetComponent<Renderer>().material.DOColor(Color.yellow, duration/2));
		s.SetLoops(-1, LoopType.Yoyo);
	}
}
