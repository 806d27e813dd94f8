/*
 * Weapon subtype adding a skill field separate from Weapon.swordSkill.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Sword : Weapon
{
    public SWORD_SKILL skill;
}
