/*
 * Exposes a serialized list of GameObject references on a component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListObject : MonoBehaviour {
	public List<GameObject> _gameObject=new List<GameObject>();

}
