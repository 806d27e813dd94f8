// The game's enums. Several are saved as integers (Weapon.GetSaveData) and set in scenes, so the
// values stay in this order; grade and weapon type names are also language keys.

public enum HIT { MISS, NORMAL, CRITICAL }

public enum ITEM_TYPE { WEAPON, SHIELD, ARMOR }

/// <summary> Shields and armors use NORMAL to HELL; EPIC is for weapons only. </summary>
public enum ITEM_GRADE { NORMAL, RARE, UNIQUE, HELL, EPIC }

public enum WEAPON_TYPE { SWORD, SPEAR, CLAW }

/// <summary> Skill data is indexed by value - 1, so NONE must stay 0. </summary>
public enum SWORD_SKILL { NONE, BUFF, ACTIVE1, ACTIVE2 }

public enum SPEAR_SKILL { NONE, BUFF, ACTIVE1, ACTIVE2 }

public enum CLAW_SKILL { NONE, BUFF, ACTIVE1, ACTIVE2 }

public enum SKILL { DASH, DEFFENSE, ATTACK }

public enum MONEY { SKULL, GOLDSKULL, SOUL }

/// <summary> Floor rolls a passive with Random.Range(1, 4), so the passives are 1 to 3. </summary>
public enum NAMED_PASSIVE_SKILL { NONE, MONSTER_SPEED_UP, MONSTER_HP_UP, MONSTER_LOW_PUSH_DISTANCE }

public enum NAMED_ACTIVE_SKILL { NONE }

public enum INVENTORY_STATE { WEAPON, SHIELD, ARMOR, PET }
