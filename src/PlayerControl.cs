/*
 * Turns a left-button drag into a gesture. Four percentage lines split the screen into a 3×3 grid,
 * and each change of zone while the button is held adds a digit. On release, if
 * usingThisControlSystem is set, InterpretMove matches the digit string against the configured
 * arrays and the first match calls PlayerMovement. Each release also counts as a tap:
 * requiredTapNumber releases, each within timeBetweenEachTaps of the one before, trigger
 * BasicAttack. Only the local player's instance reads input.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class PlayerControl : NetworkBehaviour {

    public bool usingThisControlSystem;

    /// <summary>
    /// Percent of screen height. Positions at or below it form the bottom row, zones 1 to 3.
    /// </summary>
    [Header("Ligne Horizontal Basse in %")]
    public float underLine;

    /// <summary>
    /// Percent of screen height. Positions between underLine and this line form the middle row,
    /// zones 4 to 6; everything higher is the top row, zones 7 to 9.
    /// </summary>
    [Header("Ligne Horizontal Haute in %")]
    public float upperLine;

    /// <summary>
    /// Percent of screen width. An x at or below it gives the left column: zones 1, 4 and 7.
    /// </summary>
    [Header("Ligne Vertical Gauche in %")]
    public float leftLine;

    /// <summary>
    /// Percent of screen width. An x below it but past leftLine gives the middle column; an x at or
    /// past it gives the right column: zones 3, 6 and 9.
    /// </summary>
    [Header("Ligne Vertical Droite in %")]
    public float rightLine;

    /// <summary>
    /// Each array holds the zone strings accepted for a move. InterpretMove checks the arrays in a
    /// fixed order, so a string listed under two moves only triggers the earlier one.
    /// </summary>
    public string[] moveRight;
    public string[] moveLeft;

    public string[] jumpNeutral;
    public string[] jumpRight;
    public string[] jumpLeft;

    public string[] shoryuken;
    public string[] hadouken;
    public string[] dashAttack;

    [Header("Basic Attack")]
    public int requiredTapNumber;
    public float timeBetweenEachTaps;

    private bool reading = false;

    private Vector3 startingPosition;
    private Vector3 endingPosition;

    private string areaChain;

    private List<int> positionArea = new List<int>();

    /// <summary>
    /// Releases counted so far. It is cleared once clickTimeCounter, the seconds since the last
    /// release, exceeds timeBetweenEachTaps.
    /// </summary>
    private int clickCount;
    private float clickTimeCounter;

    void Update()
    {
        if (!isLocalPlayer)
            return;
        clickTimeCounter += Time.deltaTime;

        if(clickTimeCounter > timeBetweenEachTaps)
        {
            clickCount = 0;
        }

        // With requiredTapNumber 3 and a limit of 0.3 s, three releases each within 0.3 s of the
        // one before trigger BasicAttack on the next frame.
        if (clickCount >= requiredTapNumber)
        {
            Debug.Log(clickCount + " Taps");

            clickCount = 0;
            GetComponent<PlayerMovement>().BasicAttack();
        }

        // Runs only on the first held frame and seeds the list with the zone where the press
        // began.
        if (Input.GetMouseButton(0) && !reading)
        {
            positionArea = new List<int>();
            reading = true;
            startingPosition = Input.mousePosition;


            positionArea.Add(GetAreaPosition(startingPosition));
        }
        if (reading)
        {
            int currentArea = GetAreaPosition(Input.mousePosition);

            // Only changes of zone are stored, so frame samples 5,5,6,6,9 become 5,6,9.
            if (positionArea[positionArea.Count - 1] != currentArea)
            {
                positionArea.Add(currentArea);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            reading = false;

            if (usingThisControlSystem)
            {
                endingPosition = Input.mousePosition;




                areaChain = string.Empty;
                for (int i = 0; i < positionArea.Count; i++)
                {
                    areaChain += positionArea[i].ToString();
                }

                Debug.Log(areaChain);
                InterpretMove(areaChain);
            }
            // The tap is counted whether or not usingThisControlSystem is set, so a gesture
            // release also counts toward BasicAttack.
            clickCount++;
            clickTimeCounter = 0;
        }
    }

    /// <summary>
    /// Zones are numbered left to right and bottom to top, like a numeric keypad. On a 1000×600
    /// screen with the lines at 33 and 66, the point (500, 100) lies below 198 and between 330 and
    /// 660, so it is zone 2.
    /// </summary>
    int GetAreaPosition(Vector3 position)
    {
        int o_areaPosition;

        if (position.y <= underLine * Screen.height / 100)
        {
            if (position.x <= leftLine * Screen.width / 100)
            {
                o_areaPosition = 1;
            }
            else if (position.x < rightLine * Screen.width / 100)
            {
                o_areaPosition = 2;
            }
            else
            {
                o_areaPosition = 3;
            }
        }
        else if (position.y < upperLine * Screen.height / 100)
        {
            if (position.x <= leftLine * Screen.width / 100)
            {
                o_areaPosition = 4;
            }
            else if (position.x < rightLine * Screen.width / 100)
            {
                o_areaPosition = 5;
            }
            else
            {
                o_areaPosition = 6;
            }
        }
        else
        {
            if (position.x <= leftLine * Screen.width / 100)
            {
                o_areaPosition = 7;
            }
            else if (position.x < rightLine * Screen.width / 100)
            {
                o_areaPosition = 8;
            }
            else
            {
                o_areaPosition = 9;
            }
        }

        return o_areaPosition;
    }

    /// <summary>
    /// Only exact string matches count. The method returns after the first array that contains the
    /// chain, even if the direction test inside that block matches nothing.
    /// </summary>
    public void InterpretMove(string givenChain)
    {
        if (!isLocalPlayer)
            return;

        for (int i = 0; i < moveLeft.Length; i++)
        {
            if (givenChain == moveLeft[i])
            {
                GetComponent<PlayerMovement>().Dash(-1);
                return;
            }
        }

        for (int i = 0; i < moveRight.Length; i++)
        {
            if (givenChain == moveRight[i])
            {
                GetComponent<PlayerMovement>().Dash(1);
                return;
            }
        }

        for (int i = 0; i < jumpNeutral.Length; i++)
        {
            if (givenChain == jumpNeutral[i])
            {
                GetComponent<PlayerMovement>().Jump(JumpKind.neutral);
                return;
            }
        }

        for (int i = 0; i < jumpLeft.Length; i++)
        {
            if (givenChain == jumpLeft[i])
            {
                GetComponent<PlayerMovement>().Jump(JumpKind.left);
                return;
            }
        }

        for (int i = 0; i < jumpRight.Length; i++)
        {
            if (givenChain == jumpRight[i])
            {
                GetComponent<PlayerMovement>().Jump(JumpKind.right);
                return;
            }
        }

        for (int i = 0; i < shoryuken.Length; i++)
        {
            if (givenChain == shoryuken[i])
            {
                // The last zone sets the direction: ending in 1 gives -1 and ending in 3 gives +1.
                // Any other ending does nothing.
                if (givenChain.EndsWith("1"))
                {
                    GetComponent<PlayerMovement>().Shoryuken(-1);
                }
                else if (givenChain.EndsWith("3"))
                {
                    GetComponent<PlayerMovement>().Shoryuken(1);
                }

                return;
            }
        }

        for (int i = 0; i < hadouken.Length; i++)
        {
            if (givenChain == hadouken[i])
            {
                // The last zone sets the aim: 4 and 6 fire straight left or right, while 7 and 9
                // add an upward part. A listed chain ending in 9 aims at (1,1,0).
                if (givenChain.EndsWith("4"))
                {
                    GetComponent<PlayerMovement>().Hadouken(new Vector3(-1f, 0, 0));
                }
                else if (givenChain.EndsWith("7"))
                {
                    GetComponent<PlayerMovement>().Hadouken(new Vector3(-1f, 1f, 0));
                }
                else if (givenChain.EndsWith("6"))
                {
                    GetComponent<PlayerMovement>().Hadouken(new Vector3(1f, 0, 0));
                }
                else if (givenChain.EndsWith("9"))
                {
                    GetComponent<PlayerMovement>().Hadouken(new Vector3(1f, 1f, 0));
                }

                return;
            }
        }

        for (int i = 0; i < dashAttack.Length; i++)
        {
            if (givenChain == dashAttack[i])
            {
                // This tests whether the digit appears anywhere, not only at the end. A chain
                // containing both 4 and 6 goes left, because 4 is checked first.
                if (givenChain.Contains("4"))
                {
                    GetComponent<PlayerMovement>().DashAttack(-1);
                }
                else if (givenChain.Contains("6"))
                {
                    GetComponent<PlayerMovement>().DashAttack(1);
                }

                return;
            }
        }
    }
}
