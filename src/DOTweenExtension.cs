/*
 * Adds DOTween helpers for transforms and NGUI widgets. The *New methods first put the transform
 * at a start value through chainable setters such as SetScale, then tween from there to end, so
 * the result never depends on where the object was left. The Multi region staggers the
 * single-object open and close tweens across a list and returns them as a List<Tweener>, which the
 * list OnStart and OnComplete overloads then attach callbacks to.
 */
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

using BradaNo.Tools;

public static class DOTweenExtension
{
    public static Tweener DOScaleNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetScale(start).DOScale(end, duration);
    }
    public static Tweener DOScaleNew(this Transform trans, Vector3 start, Vector3 end, float duration)
    {
        return trans.SetScale(start).DOScale(end, duration);
    }

    /// <summary>
    /// Each position variant sets only the named vector or axis at start, local or world to match
    /// the DO call it feeds, so other axes keep their values.
    /// </summary>
    public static Tweener DOLocalMoveNew(this Transform trans, Vector3 start, Vector3 end, float duration)
    {
        return trans.SetLocalPos(start).DOLocalMove(end, duration);
    }
    public static Tweener DOLocalMoveXNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetLocalPosX(start).DOLocalMoveX(end, duration);
    }
    public static Tweener DOLocalMoveYNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetLocalPosY(start).DOLocalMoveY(end, duration);
    }
    public static Tweener DOLocalMoveZNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetLocalPosZ(start).DOLocalMoveZ(end, duration);
    }

    public static Tweener DOMoveNew(this Transform trans, Vector3 start, Vector3 end, float duration)
    {
        return trans.SetPos(start).DOMove(end, duration);
    }
    public static Tweener DOMoveXNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetPosX(start).DOMoveX(end, duration);
    }

    public static Tweener DOMoveYNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetPosY(start).DOMoveY(end, duration);
    }
    public static Tweener DOMoveZNew(this Transform trans, float start, float end, float duration)
    {
        return trans.SetPosZ(start).DOMoveZ(end, duration);
    }

    /// <summary>
    /// Loops forever (-1) with Yoyo between origin + offset and origin - offset around the position
    /// read at call time; e.g. origin y 2 and offset 0.5 swing between 2.5 and 1.5. Killing the
    /// tween leaves the object wherever it stopped.
    /// </summary>
    public static Tweener DOOffsetLoop(this Transform trans, Vector3 offset, float duration, bool isLinear = false)
    {
        Vector3 origin = trans.position;
        return trans.SetPos(origin + offset).DOMove(origin - offset, duration).SetLoops(-1, LoopType.Yoyo).SetEase(isLinear ? Ease.Linear : Ease.InOutQuad);
    }
    public static Tweener DOOffsetXLoop(this Transform trans, float offset, float duration, bool isLinear = false)
    {
        float origin = trans.position.x;
        return trans.SetPosX(origin + offset).DOMoveX(origin - offset, duration).SetLoops(-1, LoopType.Yoyo).SetEase(isLinear ? Ease.Linear : Ease.InOutQuad);
    }
    public static Tweener DOOffsetYLoop(this Transform trans, float offset, float duration, bool isLinear = false)
    {
        float origin = trans.position.y;
        return trans.SetPosY(origin + offset).DOMoveY(origin - offset, duration).SetLoops(-1, LoopType.Yoyo).SetEase(isLinear ? Ease.Linear : Ease.InOutQuad);
    }
    public static Tweener DOOffsetZLoop(this Transform trans, float offset, float duration, bool isLinear = false)
    {
        float origin = trans.position.z;
        return trans.SetPosZ(origin + offset).DOMoveZ(origin - offset, duration).SetLoops(-1, LoopType.Yoyo).SetEase(isLinear ? Ease.Linear : Ease.InOutQuad);
    }

    /// <summary>
    /// Grows from 0 to 1 regardless of the current scale; a delay of 0 or less is left unset.
    /// </summary>
    public static Tweener DOScaleOpen(this Transform trans, float duration, float delay = 0, Ease ease = Ease.OutBack)
    {
        Tweener t = trans.DOScaleNew(0, 1, duration).SetEase(ease);
        if (delay > 0)
        {
            t.SetDelay(delay);
        }
        return t;
    }
    public static Tweener DOScaleClose(this Transform trans, float duration, float delay = 0, Ease ease = Ease.InBack)
    {
        // Unlike DOScaleOpen, shrinks from whatever scale the transform has now.
        Tweener t = trans.DOScale(0, duration).SetEase(ease);
        if (delay > 0)
        {
            t.SetDelay(delay);
        }
        return t;
    }
    #region UIWidget 

    /// <summary>
    /// Widget tweens use DOTween.To with getter and setter lambdas and set no target, so the
    /// transform DOKill methods below do not stop them.
    /// </summary>
    public static Tweener DOColor(this UIWidget widget, Color color, float duration)
    {
        return DOTween.To(() => widget.color, x => widget.color = x, color, duration);
    }
    public static Tweener DOColor(this UIWidget widget, Color start, Color end, float duration)
    {
        // The two-value overloads write start first through NGUIExtension so the tween runs from
        // it.
        widget.SetColor(start);
        return DOTween.To(() => widget.color, x => widget.color = x, end, duration);
    }

    public static Tweener DOAlpha(this UIWidget widget, float alpha, float duration)
    {
        return DOTween.To(() => widget.alpha, x => widget.alpha = x, alpha, duration);
    }
    public static Tweener DOAlpha(this UIWidget widget, float start, float end, float duration)
    {
        widget.SetAlpha(start);
        return DOTween.To(() => widget.alpha, x => widget.alpha = x, end, duration);
    }
    /// <summary>
    /// Fades in from 0 up to end, which defaults to 0.7 rather than full opacity.
    /// </summary>
    public static Tweener DOAlphaOpen(this UIWidget widget, float duration, float end = 0.7f)
    {
        widget.SetAlpha(0);
        return DOTween.To(() => widget.alpha, x => widget.alpha = x, end, duration);
    }

    public static Tweener DOAlphaClose(this UIWidget widget, float duration)
    {
        return DOTween.To(() => widget.alpha, x => widget.alpha = x, 0, duration).SetEase(Ease.InQuad);
    }
    public static Tweener DONumber(this UILabel label, int end, float duration)
    {
        // The label must already hold an integer, or int.Parse throws. The tween drives a local
        // copy and rewrites the text each update, e.g. "10" counts linearly to 40.
        int current = int.Parse(label.text);
        return DOTween.To(() => current, x => current = x, end, duration).SetEase(Ease.Linear).OnUpdate(() => { label.SetText(current); });
    }
    public static Tweener DONumber(this UILabel label, int end, float duration, string prefix, int start = 0)
    {
        // Counts from start, not from the label text, and prefixes each value; SetUpdate(true)
        // keeps it running while Time.timeScale is 0.
        return DOTween.To(() => start, x => start = x, end, duration).SetEase(Ease.Linear).OnUpdate(() => { label.SetText(prefix + start); }).SetUpdate( true );
    }
    #endregion
    #region Multi

    /// <summary>
    /// Staggers in list order: item i waits delay * i + baseDelay, e.g. delay 0.1 and baseDelay 0.2
    /// give 0.2, 0.3, 0.4; these also run on unscaled time.
    /// </summary>
    public static List<Tweener> DOScaleOpen<T>(this IList<T> list, float duration, float delay, Ease ease = Ease.OutBack, float baseDelay = 0) where T : Component
    {
        List<Tweener> tweens = new List<Tweener>();
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            tweens.Add(list[i].transform.DOScaleOpen(duration, delay * i + baseDelay, ease).SetUpdate( true ));
        }
        return tweens;
    }
    public static List<Tweener> DOScaleOpen(this IList<GameObject> gos, float duration, float delay, Ease ease = Ease.OutBack)
    {
        List<Tweener> tweens = new List<Tweener>();
        int count = gos.Count;
        for (int i = 0; i < count; i++)
        {
            tweens.Add(gos[i].transform.DOScaleOpen(duration, delay * i, ease));
        }
        return tweens;
    }

    public static List<Tweener> DOScaleClose<T>(this IList<T> list, float duration, float delay, Ease ease = Ease.InBack) where T : Component
    {
        List<Tweener> tweens = new List<Tweener>();
        // count holds the last index, so the stagger is reversed: three items with delay 0.1 get
        // 0.2, 0.1, 0, and the last item closes first.
        int count = list.Count - 1;
        for (int i = 0; i <= count; i++)
        {
            tweens.Add(list[i].transform.DOScaleClose(duration, delay * (count - i), ease));
        }
        return tweens;
    }
    public static List<Tweener> DOScaleClose(this IList<GameObject> gos, float duration, float delay, Ease ease = Ease.InBack)
    {
        List<Tweener> tweens = new List<Tweener>();
        int count = gos.Count - 1;
        for (int i = 0; i <= count; i++)
        {
            tweens.Add(gos[i].transform.DOScaleClose(duration, delay * (count - i), ease));
        }
        return tweens;
    }

    /// <summary>
    /// Picks the end that starts first by comparing only the first and last delays; equal delays
    /// choose the last tweener, and an empty list throws on tweeners[0].
    /// </summary>
    public static List<Tweener> OnStart(this List<Tweener> tweeners, TweenCallback onStart)
    {
        if (tweeners[0].Delay() < tweeners[tweeners.Count - 1].Delay())
        {
            tweeners[0].OnStart(onStart);
        }
        else
        {
            tweeners[tweeners.Count - 1].OnStart(onStart);
        }
        return tweeners;
    }
    /// <summary>
    /// Mirror of OnStart: the callback goes on the end with the larger delay, which finishes last
    /// when durations match, as in the Multi lists; equal delays choose the first.
    /// </summary>
    public static List<Tweener> OnComplete(this List<Tweener> tweeners, TweenCallback onComplete)
    {
        if (tweeners[0].Delay() < tweeners[tweeners.Count - 1].Delay())
        {
            tweeners[tweeners.Count - 1].OnComplete(onComplete);
        }
        else
        {
            tweeners[0].OnComplete(onComplete);
        }
        return tweeners;
    }

    /// <summary>
    /// Kills tweens targeting each item's transform; complete true first jumps them to their end
    /// values.
    /// </summary>
    public static void DOKill<T>(this IList<T> list, bool complete = false) where T : Component
    {
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            list[i].transform.DOKill(complete);
        }
    }
    public static void DOKill(this IList<GameObject> list, bool complete = false)
    {
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            list[i].transform.DOKill(complete);
        }
    }
    #endregion
}
