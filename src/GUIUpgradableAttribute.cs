/*
 * Extends a plain stat row with an upgrade button and a max label, and always shows exactly one of
 * the two depending on whether the stat is maxed.
 */
using BradaNo;
using UnityEngine;

public class GUIUpgradableAttribute : GUIPlainStat
{
    public GUIInteractable upgradeButton;
    [SerializeField]
    private UILabel maxLabel;
    

    public void InitializeAttribute(string name,float value)
    {
        this.Initialize(name,value);
        this.upgradeButton.Initialize();
    }
    
    public void UpdateDisplay(float value,bool showMaxLabel)
    {
        this.SetValue(value);
        if(showMaxLabel)
        {
            this.maxLabel.gameObject.SetActive(true);
            this.upgradeButton.gameObject.SetActive(false);
        }

        else
        {
            this.maxLabel.gameObject.SetActive(false);
            this.upgradeButton.gameObject.SetActive(true);
        }
    }
}
