/*
 * Holds a player's health, which the server fills to totalHealth and which the owning client
 * lowers through a damage command.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerHealth : NetworkBehaviour {

    public int totalHealth;
    [SyncVar]
    public int currentHealth;

	// Use this for initialization
	void Start () {
        if (isServer) {
            currentHealth = totalHealth;
        }
    }
	
    [Command]
    public void CmdHurtPlayer(int damage)
    {
        currentHealth -= damage;
    }
}
