/*
 * Makes the shotgun eject its spent shell only after the cocking delays; the three waits run back
 * to back, 0.4 + 0.2 + 0.2 = 0.8 seconds of scaled game time after the coroutine starts.
 */
using UnityEngine;
using System.Collections;

public class PlayerShotgunCombatController : PlayerRaytraceGunWeaponCombatController 
{
    private const float WaitTimeTilCockShotgun = 0.4f;
    private const float WaitTimeTilPlayCockSound = 0.2f;
    private const float WaitTimeTilEjectShellAfterStartShotgunCockAnimation = 0.2f;
    
    protected override IEnumerator WaitThenEjectSpentShell()
    {
        yield return new WaitForSeconds( WaitTimeTilCockShotgun );
        yield return new WaitForSeconds( WaitTimeTilPlayCockSound );
        yield return new WaitForSeconds( WaitTimeTilEjectShellAfterStartShotgunCockAnimation );
        projectileWeapon.EjectExpendedShell();
    }
}
