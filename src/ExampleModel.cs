/*
 * Declares a BaseModel subclass that adds no fields or behavior.
 */
using UnityEngine;

public class ExampleModel : BaseModel {
	public ExampleModel () {
	}
	
}
