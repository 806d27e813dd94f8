/*
 * Inspector-editable entry holding a name, a GameObject and a count.
 */
using UnityEngine;

[System.Serializable] public class Pool
{
    public string name;

    public GameObject obj;

    public int count;
}
