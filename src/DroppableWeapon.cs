/*
 * Adds fuse timing, fuse effects and a drop cooldown to WeaponBase. The component refuses to run
 * when no game mode is active.
 */
using UnityEngine;
using SGF;

public class DroppableWeapon : WeaponBase
{
    [Tooltip("The text mesh that will show the player how much time is left on the fuse")]
    public ExplosiveCountdownText fuseTextCanvas;

    [Tooltip("How long the player can hold this weapon's physical object until it explodes" +
             " (or does whatever it does)")]
    public float FuseTime = 2f;

    [Tooltip("The little spark that will represent the burning fuse. Leave this blank if the" +
              " weapon doesn't have a fuse.")]
    public GameObject fuseBurnEffect;

    [Tooltip("The sound that will play when our droppable fuse is burning / clock is ticking")]
    public AudioSource fuseAudio;

    [Tooltip("The time between when we drop a copy of our weapon (ex: a pipe bomb), and when a" +
              " new one appears in the rider's hand")]
    public float MinTimeBetweenDrops = 1.5f;

    protected override void Start()
    {
        // With no current game mode, the component disables itself and WeaponBase's Start never
        // runs, so none of the base setup happens. For example, a weapon left loose in a scene
        // does nothing.
        if (GameMode.Current == null)
        {
            Debuger.LogWarning("Setup-Our weapon was left in our scene as a standalone! Don't do this! Disabling now");
            this.enabled = false;
        }
        else
        {
            // Base setup runs only when a game mode exists.
            base.Start();
        }
    }
}
