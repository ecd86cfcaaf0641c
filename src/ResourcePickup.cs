/*
 * Grants a fixed amount of nitro or health chosen by pickupType and shows a floating text popup
 * above the player's vehicle describing the gain. It overrides only GiveResourceToPlayer, so
 * eligibility, sound, VFX and cooldown come from PickupBase.
 */
using UnityEngine;
using SGF;
using CodeControl;
using System.Text;

public class ResourcePickup : PickupBase
{
    [TooltipAttribute("The type of resource for this particular pickup")]
    [HeaderAttribute("Resource Pickup")]
    public PickupType pickupType;
    public int amountOfResourceToAdd;
    int amountOfResourceToAdd_online;

    public enum PickupType
    {
        NITRO,
        JUMPJET,
        HEALTH,
        WEAPON_DURABILITY,
    };

    int AmountOfResourceToAdd
    {
        get { return amountOfResourceToAdd; }
        set { amountOfResourceToAdd = value; }
    }
    float multiplierForNonHelmetedPlayers_online;
    const string plusSign = "+";
    const string jumpJetFuelText = " Jumpjet Fuel";
    const string NitroText = " Nitro";
    const string HealthText = " Health";
    
    protected override void GiveResourceToPlayer(RRPlayer player)
    {
        StringBuilder stringBuilder = new StringBuilder();
        var textColor = Color.black;
        switch (pickupType)
        {
            case PickupType.NITRO:
                {
                    // The nitro amount is capped at the player's max nitro, and the cap is written
                    // back into amountOfResourceToAdd, so it remains for later collections of this
                    // pickup. For example, an amount of 150 against a max of 100.7 becomes 100
                    // after the int cast.
                    if (AmountOfResourceToAdd > player.stats.actualMaxNitro )
                    {
                        AmountOfResourceToAdd = (int)player.stats.actualMaxNitro;
                    }

                    player.stats.AddToNitro(AmountOfResourceToAdd);

                    stringBuilder.Append(plusSign);
                    stringBuilder.Append(AmountOfResourceToAdd);
                    stringBuilder.Append(NitroText);
                    textColor = Color.cyan;
                }
                break;
            case PickupType.JUMPJET:
                break;
            case PickupType.HEALTH:
                {
                    // Riders with the NO_HEALTH_GAIN profile get no health but still see a "+0
                    // Health" popup, and the pickup still goes on cooldown.
                    if (player.riderPrefab.playerProfile == RiderAttributes.PlayerProfile.NO_HEALTH_GAIN)
                    {
                        stringBuilder.Append("+0 Health");
                        textColor = Color.red;
                    }
                    else
                    {
                        player.health.AddToCurrentHealth(AmountOfResourceToAdd);

                        stringBuilder.Append(plusSign);
                        stringBuilder.Append(AmountOfResourceToAdd);
                        stringBuilder.Append(HealthText);
                        textColor = Color.red;
                    }
                }
                break;
            // WEAPON_DURABILITY lands here: nothing is granted, but the popup and the cooldown
            // below still run.
            default:
                Debuger.LogError(string.Format("Unimplemented {0}: {1}", pickupType.GetType(), pickupType));
                break;
        }

        // The popup is placed one unit above the vehicle; its text is empty for types that
        // appended nothing.
        PopupNumberCanvas.CreateNewPopup(player.actor.VehicleTransform.position + (Vector3.up), player.actor, stringBuilder.ToString(), textColor, false, 6.0f);

        // Starts the four-second hide and re-enable cycle from PickupBase.
        base.GiveResourceToPlayer(player);
    }
}
