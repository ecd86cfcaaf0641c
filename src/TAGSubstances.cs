/*
 * Declares a tree of member-less MonoBehaviour types whose only difference is their inheritance.
 * Abstract bases group the concrete types into melee weapon, projectile, vehicle-related and road
 * families, so a type check against a base matches all its subclasses; for example,
 * TAGSubstanceDirtyRoad is a TAGSubstanceRoad.
 */
using UnityEngine;

public abstract class TAGSubstance :  MonoBehaviour 
{
}


public abstract class TAGSubstanceAbstractMeleeWpn : TAGSubstance
{
}

public abstract class TAGSubstanceAbstractProjectile : TAGSubstance
{
}

public abstract class TAGSubstanceAbstractVehicleRelated : TAGSubstance
{
}

public class TAGSubstanceBullet : TAGSubstanceAbstractProjectile
{
}

public class TAGSubstanceDirtyRoad : TAGSubstanceRoad
{
}

public class TAGSubstanceFence : TAGSubstance
{
}

public class TAGSubstanceHelmet : TAGSubstance
{
}

public class TAGSubstanceMetalBlunt : TAGSubstanceAbstractMeleeWpn
{
}

public class TAGSubstanceMetalHelmet : TAGSubstance
{
}


public class TAGSubstanceMetalSharp : TAGSubstanceAbstractMeleeWpn
{
}

public class TAGSubstanceMetalVehicle : TAGSubstanceAbstractVehicleRelated
{
}

public abstract class TAGSubstanceRoad : TAGSubstance
{
}

public class TAGSubstanceSharpAndHeavy : TAGSubstanceAbstractMeleeWpn
{
}

public class TAGSubstanceSkull : TAGSubstance
{
}
