/*
 * Chainable setters for NGUI labels and widgets: each writes one property and returns the same
 * object, so calls can be strung together and DOTweenExtension can set a start value before
 * tweening.
 */
using UnityEngine;

public static class NGUIExtension
{
    public static UILabel SetText(this UILabel label, object text)
    {
        // A null text throws here, since ToString is called on it.
        label.text = text.ToString();
        return label;
    }

    public static UIWidget SetColor(this UIWidget widget, Color color)
    {
        widget.color = color;
        return widget;
    }
    public static UIWidget ToRed(this UIWidget widget)
    {
        widget.color = Color.red;
        return widget;
    }

    public static UIWidget ToGreen(this UIWidget widget)
    {
        widget.color = Color.green;
        return widget;
    }
    public static UIWidget ToGray(this UIWidget widget)
    {
        widget.color = Color.gray;
        return widget;
    }

    public static UIWidget ToWhite(this UIWidget widget)
    {
        widget.color = Color.white;
        return widget;
    }

    public static UIWidget SetAlpha(this UIWidget widget, float alpha)
    {
        widget.alpha = alpha;
        return widget;
    }

    public static UIWidget ToTransparent(this UIWidget widget)
    {
        // Half alpha, not zero, so the widget stays visible.
        widget.alpha = 0.5f;
        return widget;
    }
}
