/*
 * Holds a serialized deltaTime field; Awake and Update are empty.
 */
using UnityEngine;

public class fpscounter : MonoBehaviour {

	[SerializeField]
	private float deltaTime;

	void Awake()
	{
	}

	void Update()
	{
	}
	
}
