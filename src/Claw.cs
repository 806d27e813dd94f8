/*
 * Weapon subtype that adds nothing beyond an empty constructor.
 */
using UnityEngine;

public class Claw : Weapon
{
    public Claw()
    {

    }
}
