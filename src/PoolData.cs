/*
 * Asset, creatable from the Create menu, holding a list of Pool entries.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu] public class PoolData : ScriptableObject
{
    public List<Pool> listPool = new List<Pool>();
}
