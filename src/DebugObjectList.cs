/*
 * Holds three inspector-editable lists of scene objects, with no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugObjectList : MonoBehaviour {

    public List<GameObject> CurrentlyUsing = new List<GameObject>();
    public List<GameObject> List2 = new List<GameObject>();
    public List<GameObject> List3 = new List<GameObject>();

}
