/// <summary> Base damage range of an epic weapon; UIManager.AddEpicWeapon fills it in place. </summary>
[System.Serializable]
public class WeaponData
{
    public WEAPON_TYPE type;
    public float minDamage;
    public float maxDamage;
}
