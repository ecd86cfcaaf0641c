/*
 * Keeps a pool of floating text labels: Start turns the serialized label plus three clones into a
 * free list of four hidden labels. ShowTips takes one, places it at a world position, drifts it
 * upward and fades it out, then puts it back. While all four are in use, further tips are dropped.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class PopupTips : MonoBehaviour {

    [SerializeField]
    private UILabel tipsLabel;

    private List<UILabel> freeLabels;

    // Use this for initialization
    public void Start () {
        freeLabels = new List<UILabel>();
        freeLabels.Add(tipsLabel);
        tipsLabel.gameObject.SetActive(false);

        for (int i = 0; i < 3; i++) {
            // Clones are parented to this transform and hidden until ShowTips takes them.
            var newLabel = Instantiate(tipsLabel) as UILabel;
            newLabel.transform.parent = transform;
            newLabel.gameObject.SetActive(false);
            freeLabels.Add(newLabel);
        }
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Space)) {
            tipsLabel.enabled = true;
        } else if (Input.GetKeyDown(KeyCode.B)) {
            tipsLabel.enabled = false;
        }
    }

    public void ShowTips(string strToShow, Vector3 startPosition) {
        // An empty pool means every label is already showing a tip, and the tip is skipped.
        if (freeLabels.Count < 1) {
            return;
        }

        var textLabel = freeLabels[0];
        freeLabels.RemoveAt(0);
        textLabel.gameObject.SetActive(true);
        textLabel.text = strToShow;

        textLabel.transform.parent = transform;
        textLabel.transform.localScale = Vector3.one;
        textLabel.transform.position = startPosition;

        // The label rises 250 local units over 2 seconds; the fade starts at 1.5 seconds and lasts
        // 0.5, so both end together at 2 seconds.
        textLabel.transform.DOLocalMoveY(textLabel.transform.localPosition.y + 250, 2.0f);
        textLabel.DOAlpha(0.0f, 0.5f).SetDelay(1.5f).OnComplete(() => {
            textLabel.gameObject.SetActive(false);
            // Alpha is reset to 1 before the label returns to the pool, so its next use starts
            // fully opaque.
            textLabel.alpha = 1;
            freeLabels.Add(textLabel);
        });
    }

}
