/*
 * Forwards trigger contacts around a rider to melee combat and to nearby cars. A bike of another
 * allegiance that enters is reported to the melee script as in range, and a bike that leaves is
 * reported as out of range. A car with RRCar references has its nearby-actor count raised by one
 * on enter and lowered by one on exit, so enters and exits must pair up to keep that count
 * balanced.
 */
using UnityEngine;

public class MeleeRangeAndCarOnBikeTriggerScript : MonoBehaviour
{
    [SerializeField]
    private MeleeCombatScript meleeCombatScript;

    void OnTriggerEnter(Collider other)
    {
		Bike bikeScriptInTrig = other.transform.gameObject.GetComponent<Bike>();
		if (bikeScriptInTrig != null)
		{
			if(bikeScriptInTrig.AssociatedActor.allegiance !=  meleeCombatScript.AssociatedActor.allegiance)
			{
				meleeCombatScript.MeleeRangeTriggerEnter(other);
			}
		}
		//VEHICLE has responsibility to manage its melee hits, (lifted code from RRCar)
		else if (other.GetComponent<TAGVehicle>() != null)
		{
			RRCarReferences _theRefs = other.GetComponent<RRCarReferences>();
			if (_theRefs != null && _theRefs.RRCar != null)
			{
				_theRefs.RRCar.ModifyNumberOfNearbyActors(1, transform);
			}
		}
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<TAGBike>() != null)
        {
            meleeCombatScript.MeleeRangeTriggerExit(other);
        }
        else if (other.transform.parent != null && other.transform.parent.GetComponent<TAGBike>() != null)
        {
            // A child collider of a bike reports its parent's collider, so the melee script
            // receives the bike's own collider.
            meleeCombatScript.MeleeRangeTriggerExit(other.transform.parent.GetComponent<Collider>());
        }
		else if (other.GetComponent<TAGVehicle>() != null)
		{
			RRCarReferences _theRefs = other.GetComponent<RRCarReferences>();
			if (_theRefs != null && _theRefs.RRCar != null)
			{
				_theRefs.RRCar.ModifyNumberOfNearbyActors(-1, transform);
			}
		}
    }
}
