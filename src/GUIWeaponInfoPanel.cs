/*
 * Shows a melee weapon's damage, range and attack rate as rows cloned from a template stat widget.
 * The rows are built on the first SetDisplayedWeapon call; later calls only recompute and set each
 * row's value.
 */
using System;
using System.Collections.Generic;
using BradaNo;
using UnityEngine;

public class GUIWeaponInfoPanel : MonoBehaviour
{
	private class WeaponStat
	{
		public readonly string name;

		public readonly Func<SwingableMeleeWeapon,float> value;

		public readonly GUIPlainStat statDisplay;

		private bool isInit;
		
		public WeaponStat(string name,GUIPlainStat statTemplate,Func<SwingableMeleeWeapon,float> value)
		{
			this.name = name;
			this.value=value;
			GameObject statObject = NGUITools.AddChild(statTemplate.transform.parent.gameObject,statTemplate.gameObject);
			statDisplay=statObject.GetComponent<GUIPlainStat>();
		}
		
		public void UpdateDisplay(SwingableMeleeWeapon weaponBase)
		{
			float val=this.value.Invoke(weaponBase);
			// The first call writes both name and value, and later calls update only the value.
			if(!isInit)
			{
				this.statDisplay.Initialize(name,val);
				isInit=true;
			}
			else
				this.statDisplay.SetValue(val);
		}
	}

	[SerializeField]
	private GUIPlainStat statTemplate;

	[SerializeField]
	private UIGrid statGrid;

	[SerializeField]
	private GUIAnimator guiAnimator;

	private WeaponStat[] weaponStats;
	
	private bool isInitialized;

	public GUIAnimator GUIAnimator
	{
	    get
	    {
	        return this.guiAnimator;
	    }
	}

	public void SetDisplayedWeapon(SwingableMeleeWeapon weaponBase)
	{
		this.Initialize();
		for (int i = 0; i < this.weaponStats.Length; i++)
		{
			this.weaponStats[i].UpdateDisplay(weaponBase);
		}
	}

	private void Initialize()
	{
		if (this.isInitialized)
		{
			return;
		}
		this.isInitialized = true;
		List<WeaponStat> list = new List<WeaponStat>();
		// Damage points are divided by 150, so 300 points show 2.0. Range is shown as is, and the
		// rate is 1 for FAST and 0.5 for any other speed.
		list.Add(new WeaponStat("DMG",this.statTemplate, (SwingableMeleeWeapon weaponBase)=>weaponBase.WeaponBaseAttackDamagePts/150f));
		list.Add(new WeaponStat("RANGE",this.statTemplate, (SwingableMeleeWeapon weaponBase)=>weaponBase.weaponRange));
		list.Add(new WeaponStat("RATE",this.statTemplate, (SwingableMeleeWeapon weaponBase)=> weaponBase.playerWpnAttackSpeed==SwingableMeleeWeapon.MeleeWeaponAttackSpeed.FAST?1:0.5f));
		
		this.weaponStats = list.ToArray();
		this.statTemplate.gameObject.SetActive(false);
		this.statGrid.Reposition();
	}
}
