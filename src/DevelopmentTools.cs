using UnityEngine;


public class DevelopmentTools : MonoBehaviour {


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Places a named cube with its collider removed, so it does not take part in physics or
	/// raycasts.
	/// </summary>
	public static void CreateBox (Vector3 position, string n) {
		GameObject box = GameObject.CreatePrimitive (PrimitiveType.Cube);
		box.transform.position = position;
		box.name = n;
		Destroy (box.GetComponent<Collider> ());
	}

}
