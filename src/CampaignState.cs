/*
 * Serializable record pairing a level index with an array of player states.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

using System;

[System.Serializable]
public class CampaignState
{
    public int levelIndex;
    public PlayerState[] playerStates;
}
