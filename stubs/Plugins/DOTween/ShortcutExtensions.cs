// Stand-in for DOTween (DG.Tweening): the Transform DO* shortcuts and DOKill.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.y, x => { Vector3 p = target.position; p.y = x; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.position.z, x => { Vector3 p = target.position; p.z = x; target.position = p; }, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localPosition.y, x => { Vector3 p = target.localPosition; p.y = x; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localPosition.z, x => { Vector3 p = target.localPosition; p.z = x; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
		}

		/// <summary>Scales uniformly to endValue on all three axes.</summary>
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
		}

		/// <summary>
		/// Tweens the local Euler angles; each axis turns the short way (at most 180 degrees) from
		/// the angles the transform has when the tween starts.
		/// </summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			// DOTween's own DOLocalRotate also takes an optional RotateMode argument; this stub
			// has no such parameter, so a call that passes one does not compile here.
			TweenerCore<Vector3> tween = new TweenerCore<Vector3>(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, DOTween.LerpVector3, ShortestEulerEnd);
			return DOTween.Add(tween, target);
		}

		/// <summary>Kills every tween started on this transform; returns how many were killed.</summary>
		public static int DOKill(this Transform target, bool complete = false)
		{
			return DOTween.KillTweensOf(target, complete);
		}

		private static Tweener FloatTween(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<float>(getter, setter, endValue, duration, DOTween.LerpFloat), target);
		}

		private static Tweener Vector3Tween(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, DOTween.LerpVector3), target);
		}

		private static Vector3 ShortestEulerEnd(Vector3 start, Vector3 end)
		{
			return new Vector3(start.x + WrapAngle(end.x - start.x), start.y + WrapAngle(end.y - start.y), start.z + WrapAngle(end.z - start.z));
		}

		/// <summary>Brings an angle difference into (-180, 180].</summary>
		private static float WrapAngle(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle <= -180f)
			{
				angle += 360f;
			}
			return angle;
		}
	}
}
