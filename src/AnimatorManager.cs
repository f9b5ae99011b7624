using UnityEngine;
using UnityEngine.Networking;

public class AnimatorManager : NetworkBehaviour
{
    /// <summary>
    /// Set once in Start and read by every Rpc method below.
    /// </summary>
    private Animator myAnimator;

    void Start() {
        // The Animator is taken from the second child (index 1), so the prefab needs at least two
        // children with the Animator on that one, and reordering children breaks the lookup.
        myAnimator = transform.GetChild(1).gameObject.GetComponent<Animator>();
    }

    #region Animation Commands

    /// <summary>
    /// Each Cmd method runs on the server when a client with authority over this object calls it,
    /// and only forwards to its Rpc, so the animation reaches every client, not just the caller.
    /// </summary>
    [Command]
    public void CmdIdle() {
        RpcIdle();
    }

    [Command]
    public void CmdDashFwd() {
        RpcDashFwd();
    }

    [Command]
    public void CmdDashBwd() {
        RpcDashBwd();
    }

    [Command]
    public void CmdJumpN() {
        RpcJumpN();
    }

    [Command]
    public void CmdJumpFwd() {
        RpcJumpFwd();
    }

    [Command]
    public void CmdJumpBwd() {
        RpcJumpBwd();
    }

    [Command]
    public void CmdShoryu() {
        RpcShoryu();
    }

    [Command]
    public void CmdDashAtk() {
        RpcDashAtk();
    }

    [Command]
    public void CmdHurt() {
        RpcHurt();
    }

    [Command]
    public void CmdFall() {
        RpcFall();
    }

    [Command]
    public void CmdHadouken() {
        RpcHadouken();
    }

    [Command]
    public void CmdBasicAttack() {
        RpcBasicAttack();
    }

    #endregion

    #region RPC

    /// <summary>
    /// Each Rpc runs on every client and jumps straight to the named state with Animator.Play; the
    /// string must match a state name in the Animator controller.
    /// </summary>
    [ClientRpc]
    private void RpcIdle() {
        myAnimator.Play("Idle");
    }

    [ClientRpc]
    private void RpcDashFwd() {
        myAnimator.Play("DashForward");
    }

    [ClientRpc]
    private void RpcDashBwd() {
        myAnimator.Play("DashBackward");
    }

    [ClientRpc]
    private void RpcJumpN() {
        myAnimator.Play("JumpN");
    }

    [ClientRpc]
    private void RpcJumpFwd() {
        myAnimator.Play("JumpF");
    }

    [ClientRpc]
    private void RpcJumpBwd() {
        myAnimator.Play("JumpB");
    }

    [ClientRpc]
    private void RpcShoryu() {
        // The method name and the state name differ here: Shoryu plays the state called Dragon.
        myAnimator.Play("Dragon");
    }

    [ClientRpc]
    private void RpcDashAtk() {
        myAnimator.Play("DashAttack");
    }

    [ClientRpc]
    private void RpcHurt() {
        myAnimator.Play("Hurt");
    }

    [ClientRpc]
    private void RpcFall() {
        myAnimator.Play("Fall");
    }

    [ClientRpc]
    private void RpcHadouken() {
        myAnimator.Play("Hadouken");
    }

    [ClientRpc]
    private void RpcBasicAttack() {
        myAnimator.Play("BasicAttack");
    }

    #endregion
}
