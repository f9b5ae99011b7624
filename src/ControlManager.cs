/*
 * Records which screen zones the pointer passes through while the left button is held, then on
 * release passes them as a digit string to the PlayerControl of every Player-tagged object.
 * ControlZones components fill in currentArea and chain as the pointer enters them. Start hides
 * the nine zone images by setting their alpha to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlManager : MonoBehaviour {

    public bool usingThisControlSystem;
    [HideInInspector]
    public bool reading;
    [HideInInspector]
    public int currentArea;
    [HideInInspector]
    public List<int> chain = new List<int>();

    public GameObject controlSystem;

	// Use this for initialization
	void Start () {

        controlSystem.SetActive(true);

        for (int i = 0; i < 9; i++)
        {
            Color color = controlSystem.transform.GetChild(i).GetComponent<UnityEngine.UI.Image>().color;
            color.a = 0f;
            controlSystem.transform.GetChild(i).GetComponent<UnityEngine.UI.Image>().color = color;
        }
	}
	
	// Update is called once per frame
	void Update () {

        // GetMouseButton is true on every frame the button is held, so the reading flag limits the
        // reset to the first of those frames.
        if (Input.GetMouseButton(0) && !reading)
        {
            // The new list starts with the last zone entered, because ControlZones only adds a
            // zone when the pointer enters it.
            chain = new List<int>();
            chain.Add(currentArea);
            reading = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            reading = false;

            if (usingThisControlSystem)
            {
                // Each zone becomes one digit, so chain 1,2,3 gives the string "123".
                string chainString = string.Empty;
                for (int i = 0; i < chain.Count; i++)
                {
                    chainString += chain[i].ToString();
                }

                Debug.Log(chainString);
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

                for (int i = 0; i < players.Length; i++)
                {
                    players[i].GetComponent<PlayerControl>().InterpretMove(chainString);
                }
            }
        }
	}
}
