/*
 * Serializable base item holding only a type and grade.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public ITEM_TYPE type;
    public ITEM_GRADE grade;
}
