/*
 * Holds three int-keyed sprite dictionaries as public fields on a component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Data : MonoBehaviour {
	
	public Dictionary<int, Sprite> CurrentSprites;
	public Dictionary<int, Sprite> FloorSprites;
	public Dictionary<int, Sprite> MarkedSprites;
}
