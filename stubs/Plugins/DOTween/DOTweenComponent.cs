// Stand-in for DOTween (DG.Tweening): the hidden MonoBehaviour that advances tweens in the player loop.
using UnityEngine;

namespace DG.Tweening
{
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}
}
