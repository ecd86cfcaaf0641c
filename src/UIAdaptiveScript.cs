/*
 * Fits a UIRoot and its full-screen widgets to the device screen on Start, using a 720x1280
 * portrait design size. First the root's manual height is set. Then the screen size is converted
 * into UI units using the root's active height. Finally the full-screen widget, its mask and the
 * background textures are sized from the converted dimensions.
 */
using UnityEngine;

public class UIAdaptiveScript : MonoBehaviour
{
    public UITexture[] backgrounds;
    public UIWidget fullScreenWidget;
    public UISprite fullScreenMask; //大于或等于屏幕分辨率的Texture,用以确保全屏背景不会出现黑边
    /// <summary>
    /// Screen size in UI units, filled by CalculateScreenWidthHeight and zero until then.
    /// </summary>
    private int mRealScreenWidth;
    private int mRealScreenHeight;
    private int cDesignWidth = 720;
    private int cDesignHeight = 1280;
    private int maskMarginWidth = 20;
    private int maskMarginHeight = 20;

    void Start()
    {
        UIAdaptive();
    }

    void UIAdaptive()
    {
        // Later steps read the sizes that CalculateScreenWidthHeight computes, so this order must
        // be kept.
        AdaptiveManualHeight(GetComponent<UIRoot>());
        CalculateScreenWidthHeight();
        AdaptiveFullScreenWidget();
        //设置背景不出现黑边
        if (backgrounds != null)
        {
            AdaptiveBackgroundSprite();
        }
    }

    /// <summary>
    /// 计算实际屏幕宽高
    /// </summary>
    void CalculateScreenWidthHeight()
    {
        // For example, a 1440x2560 screen with active height 1280 gives a scale of 0.5 and a real
        // size of 720x1280. A 1440x3120 screen with active height 1560 gives 720x1560.
        float scaleFactor = ((float)GetComponent<UIRoot>().activeHeight / (float)Screen.height);
        mRealScreenWidth = Mathf.CeilToInt(Screen.width * scaleFactor);
        mRealScreenHeight = Mathf.CeilToInt(Screen.height * scaleFactor);
    }

    void AdaptiveFullScreenWidget()
    {
        if (fullScreenWidget == null)
        {
            return;
        }
        // The mask gets 20 extra units in each direction so it overlaps the screen edges. For
        // example, 720x1280 becomes 740x1300.
        int fullScreenMaskWidth = mRealScreenWidth + maskMarginWidth;
        int fullScreenMaskHeight = mRealScreenHeight + maskMarginHeight;
        if (fullScreenWidget != null)
        {
            fullScreenWidget.SetDimensions(mRealScreenWidth, mRealScreenHeight);
        }
        if (fullScreenMask != null)
        {
            fullScreenMask.SetDimensions(fullScreenMaskWidth, fullScreenMaskHeight);
        }
    }

    //调整ui尺寸随屏幕尺寸变化
    public void AdaptiveManualHeight(UIRoot uiRoot)
    {
        // This is the height-to-width ratio. Screens taller than the design ratio of 1280/720
        // (about 1.78) get a manual height that keeps the UI 720 units wide. For example,
        // 1080x2340 has ratio 2.17 and gets 720/1080*2340 = 1560. Other screens keep 1280.
        float screenScale = System.Convert.ToSingle(Screen.height) / (float)Screen.width;
        float base_height = System.Convert.ToSingle(cDesignHeight);
        float base_width = System.Convert.ToSingle(cDesignWidth);
        if (screenScale > base_height / base_width)
        {
            uiRoot.manualHeight = Mathf.RoundToInt((base_width / (float)Screen.width) * (float)Screen.height);
        }
        else
        {
            uiRoot.manualHeight = cDesignHeight;

        }

    }

    /// <summary>
    /// 背景不出现黑边 按填充模式(Sliced) 
    /// </summary>
    public void AdaptiveBackgroundSprite()
    {
        // These scales are relative to the design size. For example, a real size of 720x1560 gives
        // widthScale 1 and heightScale about 1.22.
        float heightScale = (float)mRealScreenHeight / (float)cDesignHeight;
        float widthScale = (float)mRealScreenWidth / (float)cDesignWidth;
        int fit_w = 0;
        int fit_h = 0;

        //在图片分辨率以内 和 小于图片分辨率的情况
        if (mRealScreenWidth >= cDesignWidth || mRealScreenHeight >= cDesignHeight)
        {
            if (heightScale <= widthScale)
            {
                fit_h = Mathf.RoundToInt(cDesignHeight * widthScale);
                fit_w = Mathf.RoundToInt(cDesignWidth * widthScale);
            }
            else
            {
                fit_h = Mathf.RoundToInt(cDesignHeight * heightScale);
                fit_w = Mathf.RoundToInt(cDesignWidth * heightScale);
            }
        }
        else if (heightScale <= widthScale)
        {
            fit_h = Mathf.RoundToInt(cDesignHeight * heightScale);
            fit_w = Mathf.RoundToInt(cDesignWidth * heightScale);
        }
        else
        {
            fit_h = Mathf.RoundToInt(cDesignHeight * widthScale);
            fit_w = Mathf.RoundToInt(cDesignWidth * widthScale);
        }

        // Every background receives the same size, keeping the 720:1280 aspect.
        for (int i = 0; i < backgrounds.Length; i++)
        {
            backgrounds[i].SetDimensions(fit_w, fit_h);
        }
    }
}
