/*
 * Destroys the object it is attached to seven seconds after it starts.
 */
using UnityEngine;

public class FireworkController : MonoBehaviour {

	void Start ()
    {
        Destroy(gameObject, 7f);
	}
}
