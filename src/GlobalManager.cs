//unet

using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Runs the two-player match on the server: it places both players, counts rounds, writes the
/// health-bar sizes and sets which way each player faces. Every instance rescales the bars from the
/// synced values.
/// </summary>
public class GlobalManager : NetworkBehaviour {
    /// <summary>
    /// Fraction of player[0]'s health remaining, where 1 means full. The server writes it each
    /// frame and it syncs to clients.
    /// </summary>
    [SyncVar]
    public float barSize01 = 1;
    [SyncVar]
    public float barSize02 = 1;

    public Color SwapColor;
    public GameObject healthBar01;
    public GameObject healthBar02;
    public GameObject Star01;
    public GameObject Star02;
    /// <summary>
    /// Stays false until either player sets rdy. The server then calls Restart once, and a second
    /// lost round sets it back to false.
    /// </summary>
    private bool matchIsUp = false;
    /// <summary>
    /// Counts the rounds in which player[0] dropped to zero health; wonRoundP2 does the same for
    /// player[1].
    /// </summary>
    private int wonRoundP1;
    private int wonRoundP2;

    public GameObject startPositionLeft;
    public GameObject startPositionRight;
    public Vector3 cameraPosition01;
    public Vector3 cameraPosition02;
    /// <summary>
    /// The order returned by FindGameObjectsWithTag decides the roles: index 0 gets the left start
    /// and camera 01, index 1 gets the right start and camera 02.
    /// </summary>
    private GameObject[] player = new GameObject[2];
    public GameObject networkManager;

    /// <summary>
    /// One-shot flag, so placement and the colour swap run only once after the second player
    /// connects.
    /// </summary>
    private bool startUp = true;

    void Update()
    {
        // None of the server logic runs until exactly two players are connected.
        if (NetworkManager.singleton.numPlayers==2)
        {
            if (isServer)
            {                
                if (startUp)
                {
                    startUp = false;

                    player = GameObject.FindGameObjectsWithTag("Player");
                    player[0].GetComponent<PlayerMovement>().RpcReStart(startPositionLeft.transform.position);
                    player[0].GetComponent<PlayerMovement>().RpcCameraSet(cameraPosition01);

                    player[1].GetComponent<PlayerMovement>().RpcReStart(startPositionRight.transform.position);
                    player[1].GetComponent<PlayerMovement>().RpcCameraSet(cameraPosition02);

                    // Sets the colour on the server's copy, and RpcSwapColor repeats it so the
                    // colour shows on every client.
                    player[1].transform.GetChild(1).GetComponent<SpriteRenderer>().color = SwapColor;
                    RpcSwapColor(player[1]);
                }

                if (!matchIsUp)
                {
                    if (player[0].GetComponent<PlayerMovement>().rdy || player[1].GetComponent<PlayerMovement>().rdy)
                    {
                        Restart();
                        matchIsUp = true;
                    }
                }

                // The casts prevent integer division: 30 out of 100 health gives 0.3, which would
                // be 0 with ints.
                barSize01 = (float)player[0].GetComponent<PlayerHealth>().currentHealth / (float)player[0].GetComponent<PlayerHealth>().totalHealth;
                barSize02 = (float)player[1].GetComponent<PlayerHealth>().currentHealth / (float)player[1].GetComponent<PlayerHealth>().totalHealth;

                // On a first loss the counter becomes 1 and star 2 turns on. On a second loss both
                // counters and stars reset and matchIsUp drops, so the next rdy starts a new
                // match. Restart refills health, so this check fails on the next frame.
                if (player[0].GetComponent<PlayerHealth>().currentHealth <= 0)
                {
                    wonRoundP1++;
                    if (wonRoundP1 == 1)
                    {
                        RpcActivateStar(2, true);
                    }
                    else
                    {
                        wonRoundP1 = 0;
                        wonRoundP2 = 0;
                        RpcActivateStar(1, false);
                        RpcActivateStar(2, false);
                        matchIsUp = false;
                    }
                    Restart();                                                                       
                }

                // Same as the block above with the roles swapped. If both players reach zero in
                // the same frame, both blocks run.
                if (player[1].GetComponent<PlayerHealth>().currentHealth <= 0)
                {
                    wonRoundP2++;
                    if (wonRoundP2 == 1)
                    {
                        RpcActivateStar(1, true);
                    }
                    else
                    {
                        wonRoundP1 = 0;
                        wonRoundP2 = 0;
                        RpcActivateStar(1, false);
                        RpcActivateStar(2, false);
                        matchIsUp = false;
                    }
                    Restart();
                   
                }

                // The player further left faces +1 and the other faces -1. Equal x values take the
                // else branch.
                if (player[0].transform.position.x < player[1].transform.position.x)
                {
                    player[0].GetComponent<PlayerMovement>().facing = 1;
                    player[1].GetComponent<PlayerMovement>().facing = -1;
                }
                else
                {
                    player[0].GetComponent<PlayerMovement>().facing = -1;
                    player[1].GetComponent<PlayerMovement>().facing = 1;
                }
            }
        }

        // Runs on every instance each frame, so the HUD stays hidden and the bars follow the
        // synced sizes on clients too.
        networkManager.GetComponent<NetworkManagerHUD>().enabled = false;
        healthBar01.transform.localScale = new Vector3(barSize01, 1, 1);
        healthBar02.transform.localScale = new Vector3(barSize02, 1, 1);
    }

    /// <summary>
    /// Ids other than 1 or 2 are ignored.
    /// </summary>
    [ClientRpc] 
    public void RpcActivateStar(int id, bool status)
    {
        if(id == 1)
        {
            Star01.SetActive(status);
        }
        else if (id == 2)
        {
            Star02.SetActive(status);
        }
    }

    /// <summary>
    /// Health is set directly on the server and reaches clients through the SyncVar. Positions are
    /// sent through PlayerMovement's RPC.
    /// </summary>
    public void Restart()
    {
        player[0].GetComponent<PlayerHealth>().currentHealth = player[0].GetComponent<PlayerHealth>().totalHealth;
        player[1].GetComponent<PlayerHealth>().currentHealth = player[1].GetComponent<PlayerHealth>().totalHealth;

        player[0].GetComponent<PlayerMovement>().RpcReStart(startPositionLeft.transform.position);
        player[1].GetComponent<PlayerMovement>().RpcReStart(startPositionRight.transform.position);
    }

    /// <summary>
    /// Expects the sprite to be the second child of the player object.
    /// </summary>
    [ClientRpc]
    private void RpcSwapColor(GameObject playerID)
    {
        playerID.transform.GetChild(1).GetComponent<SpriteRenderer>().color = SwapColor;
    }
}
