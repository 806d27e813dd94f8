/// <summary>
/// The boss of towers 1 and 2. It fights like the tower 3 boss; its prefab sets bossNum and chestNum.
/// </summary>
public class Boss : Boss_T3 { }
