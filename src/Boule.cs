/*
 * Destroys its own object when its trigger touches any object other than the one held in ID.
 */
using UnityEngine;

public class Boule : MonoBehaviour {


    public Vector3 direction;
    public GameObject ID;

    void Start () {
	}
	
	void Update () {
	}

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject != ID)
            Destroy(gameObject);
    }
}
