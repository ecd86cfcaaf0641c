/*
 * Shows a rider's attack and HP values on the rider info panel and lets the player buy upgrade
 * ranks for them. SetDisplayedRider builds two RiderStat rows by cloning a template widget the
 * first time it runs, then passes the chosen rider to each row. Each row computes its value from
 * the rider's base figure plus the amounts of purchased ranks read from
 * SavedDataManager.playerSave. It shows or hides its upgrade button depending on whether the rank
 * is maxed, and wires the button to spend money, raise the rank, save and refresh. Both rows read
 * the same saved player data.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using QuavaVan;
using BradaNo;
using UnityEngine;
using UnityEngine.UI;

public class GUIRiderInfoPanel : MonoBehaviour
{
    /// <summary>
    /// One stat row: a cloned GUIUpgradableAttribute widget, the function that computes its value
    /// from a rider, and the upgrade track (damage or health) its button buys.
    /// </summary>
    private class RiderStat
    {
        public enum RiderAttributeType
        {
            Damage,Health,
        }
        public readonly string name;
        public readonly Func<RiderAttributes,float> value;
        public readonly GUIUpgradableAttribute statDisplay;

        /// <summary>
        /// Set after the first UpdateDisplay so the widget's name and starting value are written
        /// only once.
        /// </summary>
        private bool isInit;
        private RiderAttributeType riderAttributeType;
        /// <summary>
        /// The rider the button's click handler was last built for; UpdateDisplay compares against
        /// it to decide whether the handler must be rewired.
        /// </summary>
        private RiderAttributes lastRiderAttribute;
        public RiderStat(string name,GUIUpgradableAttribute statTemplate,Func<RiderAttributes,float> value,RiderAttributeType type)
        {
            this.name = name;
            this.value=value;
            // The clone is added under the template's own parent, so it lands in the same grid as
            // the template.
            GameObject statObject = NGUITools.AddChild(statTemplate.transform.parent.gameObject,statTemplate.gameObject);
            statDisplay=statObject.GetComponent<GUIUpgradableAttribute>();
            this.riderAttributeType = type;
        }
        
        public void UpdateDisplay(RiderAttributes riderAttributes)
        {
            float val=this.value.Invoke(riderAttributes);
            if(!isInit)
            {
                this.statDisplay.InitializeAttribute(name,val);
                isInit=true;
            }

            bool isMaxedOut=false;
            SavedDataManager.RiderUpgrade upgradeInfo=null;
            // A rider missing from the saved dictionary is never treated as maxed, and its button
            // is made non-interactive further down.
            if(SavedDataManager.playerSave.riderDictionary.ContainsKey(riderAttributes.Name))
            {
                upgradeInfo=SavedDataManager.playerSave.riderDictionary[riderAttributes.Name];
                switch(riderAttributeType)
                {
                    case RiderAttributeType.Damage:
                        // The stat is maxed when the rank equals the number of upgrade entries;
                        // with three entries, rank 3 shows the max label and hides the button.
                        isMaxedOut=upgradeInfo.damageRank==riderAttributes.riderAdditionalInfo.damageUpgradeInfos.Length;
                        break;
                    case RiderAttributeType.Health:
                        isMaxedOut=upgradeInfo.healthRank==riderAttributes.riderAdditionalInfo.healthUpgradeInfos.Length;
                        break;
                }
            }
            
            this.statDisplay.UpdateDisplay(val,isMaxedOut);

            // When the row is maxed the button was just hidden, so this block is skipped and no
            // handler is rewired.
            if(this.statDisplay.upgradeButton.gameObject.activeInHierarchy)
            {
                // The handler is rebuilt only when a different rider is shown or the button was
                // left non-interactive, so repeated refreshes of the same rider keep the existing
                // closure.
                if((this.lastRiderAttribute!=riderAttributes) || !this.statDisplay.upgradeButton.IsInteractive)
                {
                    this.lastRiderAttribute=riderAttributes;

                    if(SavedDataManager.playerSave.riderDictionary.ContainsKey(riderAttributes.Name))
                    {
                        this.statDisplay.upgradeButton.IsInteractive=true;

                        switch(riderAttributeType)
                        {
                            case RiderAttributeType.Damage:
                                // The closure captures this riderAttributes, so a click upgrades
                                // the rider that was shown when the handler was wired.
                                this.statDisplay.upgradeButton.onClick=()=>
                                {
                                    int rank=SavedDataManager.playerSave.riderDictionary[riderAttributes.Name].damageRank;
                                    int maxRank=riderAttributes.riderAdditionalInfo.damageUpgradeInfos.Length;

                                    // Stops a purchase past the last entry, which would otherwise
                                    // index beyond damageUpgradeInfos.
                                    if(rank>=maxRank)
                                        return;

                                    // The price of the next rank sits at the current rank's index:
                                    // at rank 0 the first entry's price is charged and the rank
                                    // becomes 1.
                                    int reqPrice=riderAttributes.riderAdditionalInfo.damageUpgradeInfos[rank].price;
                                    if(SavedDataManager.playerSave.MoneyAcquired>=reqPrice)
                                    {
                                        SavedDataManager.playerSave.MoneyAcquired-=reqPrice;

                                        int toRank=rank;
                                        // Increments the rank and clamps it to maxRank, so the
                                        // stored rank stays within 0..maxRank.
                                        toRank=Mathf.Clamp(toRank+=1,0,maxRank);
                                        SavedDataManager.playerSave.riderDictionary[riderAttributes.Name].damageRank=toRank;
                                        
                                        SavedDataManager.SavePlayerDataAsync();
                                        // Calling UpdateDisplay again refreshes the shown value
                                        // and, once the last rank is reached, replaces the button
                                        // with the max label.
                                        UpdateDisplay(riderAttributes);
                                        
                                        Manager<ImpactEffectsManager>.Instance.CreateUpgradeEffect(GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.SelectedRiderInstance.transform.position-Vector3.up*1.5f,Quaternion.Euler(-90f,0f,0f));
                                        // The analytics label is the rider name joined with
                                        // toRank+1; for example, reaching rank 2 logs Name_3.
                                        MSingleton<FlurryAnalysis>.Instance.UpgradeRiderAttackEvent(string.Format("{0}_{1}",riderAttributes.Name,toRank+1));
                                        GUIManager.Poptips.ShowTips("-"+reqPrice,this.statDisplay.upgradeButton.transform.position);
                                    }  
                                    else
                                        GUIManager.Poptips.ShowTips("Not enough money!",this.statDisplay.upgradeButton.transform.position);
                                };
                                break;
                            case RiderAttributeType.Health:
                                // Works like the damage handler but reads and writes healthRank
                                // and healthUpgradeInfos and logs the HP event instead.
                                this.statDisplay.upgradeButton.onClick=()=>
                                {
                                    int rank=SavedDataManager.playerSave.riderDictionary[riderAttributes.Name].healthRank;
                                    int maxRank=riderAttributes.riderAdditionalInfo.healthUpgradeInfos.Length;

                                    if(rank>=maxRank)
                                        return;

                                    int reqPrice=riderAttributes.riderAdditionalInfo.healthUpgradeInfos[rank].price;
                                    if(SavedDataManager.playerSave.MoneyAcquired>=reqPrice)
                                    {
                                        SavedDataManager.playerSave.MoneyAcquired-=reqPrice;

                                        int toRank=rank;
                                        toRank=Mathf.Clamp(toRank+=1,0,maxRank);
                                        SavedDataManager.playerSave.riderDictionary[riderAttributes.Name].healthRank=toRank;
                                        
                                        SavedDataManager.SavePlayerDataAsync();
                                        UpdateDisplay(riderAttributes);

                                        Manager<ImpactEffectsManager>.Instance.CreateUpgradeEffect(GUIManager.BikeSelectionMenu.playerRegion.sharedState.selectionWheel.SelectedRiderInstance.transform.position-Vector3.up*1.5f,Quaternion.Euler(-90f,0f,0f));
                                        MSingleton<FlurryAnalysis>.Instance.UpgradeRiderHpEvent(string.Format("{0}_{1}",riderAttributes.Name,toRank+1));
                                        GUIManager.Poptips.ShowTips("-"+reqPrice,this.statDisplay.upgradeButton.transform.position);
                                    }  
                                    else
                                        GUIManager.Poptips.ShowTips("Not enough money!",this.statDisplay.upgradeButton.transform.position);
                                };
                                break;
                        }
                    }
                    else
                        this.statDisplay.upgradeButton.IsInteractive=false;
                }
            }
        }
    }

    [SerializeField]
    private UILabel riderDescriptionLabel;
    [SerializeField]
    private GUIAnimator guiAnimator;
    [SerializeField]
    private GUIUpgradableAttribute statTemplate;
    [SerializeField]
    private UIGrid statGrid;

    private RiderStat[] riderStats;

    private bool isInitialized;


    public GUIAnimator GUIAnimator
    {
        get
        {
            return this.guiAnimator;
        }
    }
    
    
    
    /// <summary>
    /// Hides the description label, builds the rows on first use, then refreshes every row for the
    /// given rider.
    /// </summary>
    public void SetDisplayedRider(RiderAttributes riderAttributes)
    {
        this.riderDescriptionLabel.gameObject.SetActive(false);
        this.Initialize();
        for (int i = 0; i < this.riderStats.Length; i++)
        {
            this.riderStats[i].UpdateDisplay(riderAttributes);
        }
    }

    private void Initialize()
    {
        if (this.isInitialized)
        {
            return;
        }
        this.isInitialized = true;
        List<RiderStat> list = new List<RiderStat>();

        // Attack value: PlayerAttackMultiple plus the amount of each purchased damage entry
        // (indices 0..damageRank-1), divided by 2.8; a base of 2.8 with no upgrades shows 1.0, and
        // one upgrade of 0.56 shows 1.2.
        list.Add(new RiderStat("ATTACK",this.statTemplate, delegate(RiderAttributes riderAttributes)
	    {
	        float total=riderAttributes.PlayerAttackMultiple;
            if(SavedDataManager.playerSave.riderDictionary.ContainsKey(riderAttributes.Name))
            {
                SavedDataManager.RiderUpgrade info=SavedDataManager.playerSave.riderDictionary[riderAttributes.Name];
                if(info.damageRank>=1)
                {
                    for(int i=0;i<info.damageRank;i++)
                    total+=riderAttributes.riderAdditionalInfo.damageUpgradeInfos[i].amount;
                }
            }

	        return total/2.8f;
	    },RiderStat.RiderAttributeType.Damage));
        // HP value: PlayerMaxHP plus the amounts of purchased health entries, divided by 570; a
        // base of 570 with no upgrades shows 1.0.
        list.Add(new RiderStat("HP",this.statTemplate, delegate(RiderAttributes riderAttributes)
	    {
	        float total=riderAttributes.PlayerMaxHP;
            if(SavedDataManager.playerSave.riderDictionary.ContainsKey(riderAttributes.Name))
            {
                SavedDataManager.RiderUpgrade info=SavedDataManager.playerSave.riderDictionary[riderAttributes.Name];
                if(info.healthRank>=1)
                {
                    for(int i=0;i<info.healthRank;i++)
                    total+=riderAttributes.riderAdditionalInfo.healthUpgradeInfos[i].amount;
                }
            }

	        return total/570f;
	    },RiderStat.RiderAttributeType.Health));

        
        this.riderStats = list.ToArray();
        // The template is hidden only after both rows have been cloned from it, and the grid is
        // repositioned last so it lays out the finished set of children.
        this.statTemplate.gameObject.SetActive(false);
        this.statGrid.Reposition();
    }
}
