/*
 * A networked fighter controller that moves the local player's Rigidbody and switches ground, air
 * and attack state enums. The owning client's Update does ground detection, gravity and dash
 * friction, and public input methods start moves and animations. Each attack asks the server,
 * through Commands, to enable a hitbox child: child 0 for shoryuken, 2 for dash attack, 4 for
 * basic attack. A server Invoke later ends it, and a ClientRpc hides it everywhere and returns the
 * local player to idle or falling. Hit callbacks apply knockback, set the synced Invincibility
 * flag, request damage from PlayerHealth and shake cameras on every client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


/// <summary>
/// Sets how often, in seconds, this behaviour's synced state is sent: 0.03 gives about 33 updates
/// per second.
/// </summary>
[NetworkSettings (sendInterval = 0.03f)]
public class PlayerMovement : NetworkBehaviour
{
	public LayerMask layerGround;
	public PlayerGroundStates groundState;
	public PlayerAirStates airState;
	public PlayerAttackStates attackState;
	/// <summary>
	/// Restored into airState by RpcEndBasicAttack when a basic attack ends while airborne.
	/// </summary>
	private PlayerAirStates bufferAirState;

	//BASIC MOVEMENTS
	public float dashFriction;
	/// <summary>
	/// A dash ends once the absolute x velocity falls below this value.
	/// </summary>
	public float dashToIdleTreshold;
	/// <summary>
	/// Downward acceleration per second, added by hand in Update only while airborne.
	/// </summary>
	public float gravity;
	public float dashPower;
	public float jumpPower;
	
	//SHORYUKEN
	public float shoryukenPowerGrounded;
	public float shoryukenPowerAirborn;
	public float shoryukenDuration;
	public float shoryukenKnockback;
	public int shoryukenDamage;
	
	//DASH ATTACK
	public float dashAttackPower;
	public float dashAttackDuration;
	public float dashAttackKnockback;
	public int dashAttackDamage;

	//HADOUKEN
	public float hadoukenSpeed;
	public float hadoukenDuration;
	public int hadoukenDamage;
	public float hadoukenKnockback;
	public GameObject hadouPosition;
	public GameObject hadouPrefab;
	public float hadouPopDelay;
	
	//BASIC ATTACK
	public int basicAtkDamage;
	public float basicAtkHitBoxDuration;
	public float basicAtkGlobalDuration;
	public float basicAtkKnockback;
	public float basicAtkHitBoxDelay;
	
	//KNOCKBACK
	public float RaycastLength = 1.05f;
	/// <summary>
	/// Launch directions: x is mirrored by facing and the vector is scaled by a power. With
	/// hadouCourb (0.5,1,0), facing 1 and knockback 10, the victim gets (-5,10,0).
	/// </summary>
	public Vector3 jumpCourb = new Vector3 (0.5f,1f,0f);
	public Vector3 shoryuCourb = new Vector3 (0.5f,1f,0f);
	public Vector3 dashAtkCourb = new Vector3 (0.5f,1f,0f);
	public Vector3 hadouCourb = new Vector3 (0.5f,1f,0f);
	public Vector3 basicAtkCourb = new Vector3 (0.5f,1f,0f);
	/// <summary>
	/// Holds 1 or -1; Update maps -1 to a 0° yaw and 1 to 180°.
	/// </summary>
	[SyncVar]public int facing = 1;
	/// <summary>
	/// Velocity forced every frame while a dash attack runs.
	/// </summary>
	private Vector3 bufferDashAttack = Vector3.zero;
	public float screenShakeDuration;
	public float screenShakeMagnitude;
	

	/// <summary>
	/// Set when hit, and blocks all further hits until cleared on the server by
	/// CmdLoseInvincibility.
	/// </summary>
	[SyncVar]private bool Invincibility;
	public float hitTime;
	/// <summary>
	/// Allows one shoryuken per airtime; cleared on landing.
	/// </summary>
	private bool didShoryuken;

	//READY
	[HideInInspector]public bool rdy;

	#pragma warning disable
	private Rigidbody myRigidbody;
	private AnimatorManager animationIsDumb;
	#pragma warning restore

	/// <summary>
	/// Hadouken angle and direction kept for StartHadoukenPop, because Invoke cannot pass
	/// arguments.
	/// </summary>
	private float veryBufferRotation;
	private Vector3 veryBufferDirection;

	void Start ()
	{
		myRigidbody = GetComponent<Rigidbody> ();
		animationIsDumb = GetComponent<AnimatorManager> ();
	}

	void Update ()
	{
		// Only the owning client runs the movement state machine.
		if (!isLocalPlayer) {
			return;
		}
				
		if (!rdy) {
			if (Input.GetKeyDown (KeyCode.F3)) {
				rdy = true;
			}
		}
		
		if (Physics.Raycast(transform.position, Vector3.down,RaycastLength,layerGround)) {
			if (groundState == PlayerGroundStates.airborn) {
				// Landing waits until vertical velocity is not positive, so a jump starting inside
				// ray range is not snapped back to idle on its first frames.
				if (myRigidbody.velocity.y <= 0f) {
					myRigidbody.velocity = Vector3.zero;
					groundState = PlayerGroundStates.idle;
					airState = PlayerAirStates.canJump;
					didShoryuken = false;
					// Landing also clears invincibility, which is the only way it ends for a
					// player hit while airborne by a hadouken, dash attack or basic attack.
					CmdLoseInvincibility ();
					animationIsDumb.CmdIdle ();
				}
			}
			else if (groundState == PlayerGroundStates.idle || groundState == PlayerGroundStates.dash) {
				// The body turns toward facing only while idle or dashing on the ground, never in
				// the middle of an attack.
				if (facing == -1) {
					transform.localRotation = Quaternion.Euler (0f,0f,0f);
				}else if (facing == 1) {
					transform.localRotation = Quaternion.Euler (0f,180f,0f);
				}
			}else if (groundState == PlayerGroundStates.attacking && attackState == PlayerAttackStates.dashAttack) {
				// Re-applying the stored velocity keeps the dash attack at full speed despite
				// friction or contacts.
				myRigidbody.velocity = bufferDashAttack;
			}
		}else if (groundState != PlayerGroundStates.airborn) {
			groundState = PlayerGroundStates.airborn;
		}
		if (groundState == PlayerGroundStates.airborn) {
			// Gravity is skipped during an airborne dash attack, so it travels in a straight line.
			if (airState == PlayerAirStates.attacking && attackState == PlayerAttackStates.dashAttack) {
				myRigidbody.velocity = bufferDashAttack;
			}else {
				myRigidbody.velocity += Vector3.down * gravity *Time.deltaTime;
			}
		}else if (groundState == PlayerGroundStates.dash) {
			// Friction is proportional to x velocity. With dashFriction 5, deltaTime 0.02 and vx
			// 10: 10 - 5*0.02*10 = 9.
			myRigidbody.velocity -= Vector3.right * dashFriction *Time.deltaTime * myRigidbody.velocity.x;
			if (myRigidbody.velocity.x > -dashToIdleTreshold && myRigidbody.velocity.x < dashToIdleTreshold) {
				myRigidbody.velocity = Vector3.zero;
				groundState = PlayerGroundStates.idle;
				animationIsDumb.CmdIdle ();
			}
		}else if (groundState == PlayerGroundStates.idle) {
			// Idle pins the body in place each frame.
			myRigidbody.velocity = Vector3.zero;
		}
	}

	
	void OnTriggerEnter (Collider collider)
	{

		
		// Only the server takes hadouken hits, and the Boule ID check skips the shooter's own
		// projectile.
		if (collider.tag == "Hadouken" && isServer && !(Invincibility) && (!(collider.gameObject.GetComponent<Boule>().ID == gameObject))) {
			// A grounded victim enters hurt and gets a timed recovery; an airborne one recovers on
			// landing.
			if (groundState != PlayerGroundStates.airborn) {
				Invoke ("LoseInvincibility", hitTime);
				groundState = PlayerGroundStates.hurt;
			}
			airState = PlayerAirStates.hurt;
			// Knockback pushes opposite to the victim's facing.
			myRigidbody.velocity = new Vector3 (hadouCourb.x * facing * -1f, hadouCourb.y, 0f) * hadoukenKnockback;
			Invincibility = true;

			GetComponent<PlayerHealth> ().CmdHurtPlayer (hadoukenDamage);
			animationIsDumb.CmdHurt ();
			RpcShake();
		}
	}

	void OnCollisionEnter (Collision collision)
	{
		if (!Invincibility) {
			// Each hitbox tag is ignored when it is this player's own hitbox child, found by
			// index.
			if (collision.collider.tag == "Shoryuken" && collision.gameObject != transform.GetChild(0).gameObject) {
				myRigidbody.velocity = new Vector3 (shoryuCourb.x * facing * -1f, shoryuCourb.y, 0f) * shoryukenKnockback;
				// A shoryuken hit always launches the victim, and recovery is always timed.
				groundState = PlayerGroundStates.airborn;
				airState = PlayerAirStates.hurt;
				Invincibility = true;
				GetComponent<PlayerHealth> ().CmdHurtPlayer (shoryukenDamage);
				animationIsDumb.CmdHurt ();
				Invoke ("LoseInvincibility", hitTime);
				
				RpcShake();
			}else if (collision.collider.tag == "DashAttack" && collision.gameObject != transform.GetChild(2).gameObject) {
				if (groundState != PlayerGroundStates.airborn) {
					Invoke ("LoseInvincibility", hitTime);
					groundState = PlayerGroundStates.hurt;
				}
				airState = PlayerAirStates.hurt;
				myRigidbody.velocity = new Vector3 (dashAtkCourb.x * facing * -1f, dashAtkCourb.y, 0f) * dashAttackKnockback;
				Invincibility = true;
				GetComponent<PlayerHealth> ().CmdHurtPlayer (dashAttackDamage);
				animationIsDumb.CmdHurt ();
				
				RpcShake();
			}else if (collision.collider.tag == "BasicAttack" && collision.gameObject != transform.GetChild(4).gameObject) {
				if (groundState != PlayerGroundStates.airborn) {
					Invoke ("LoseInvincibility", hitTime);
					groundState = PlayerGroundStates.hurt;
				}
				airState = PlayerAirStates.hurt;
				myRigidbody.velocity = new Vector3 (basicAtkCourb.x * facing * -1f, basicAtkCourb.y, 0f) * basicAtkKnockback;
				Invincibility = true;
				GetComponent<PlayerHealth> ().CmdHurtPlayer (basicAtkDamage);
				animationIsDumb.CmdHurt ();
				

				RpcShake();
			}
		}
		
		
		// Two grounded players stop on contact.
		if (collision.collider.tag == "Player") {
			if (groundState != PlayerGroundStates.airborn) {
				myRigidbody.velocity = Vector3.zero;
			}
		}
	}


/// <summary>
/// Runs on every client, so the shake plays on every screen.
/// </summary>
[ClientRpc]
	void RpcShake() {
	 StartCoroutine(Shake());
	}
	/// <summary>
	/// Runs by Invoke where the hit was handled, and starts a round trip: Rpc to clients, then the
	/// owner sends CmdLoseInvincibility.
	/// </summary>
	public void LoseInvincibility() {
		
		RpcLoseInvincibility ();
	}
	[ClientRpc]
	public void RpcLoseInvincibility () {

		
		// Only the owner resets its animation and asks the server to clear the flag.
		if (isLocalPlayer) {
			if (groundState == PlayerGroundStates.airborn) {
				animationIsDumb.CmdFall ();
			}else {
				animationIsDumb.CmdIdle ();
			}
			CmdLoseInvincibility ();
		}
	}
	[Command]
	void CmdLoseInvincibility () {

		
		Invincibility = false;
	}
			
	/// <summary>
	/// The sign of speed sets the dash direction; matching facing plays the forward dash animation.
	/// Velocity is set outright and then decays in Update.
	/// </summary>
	public void Dash (float speed) {
		if (groundState == PlayerGroundStates.idle || groundState == PlayerGroundStates.dash) {
			groundState = PlayerGroundStates.dash;
			if (facing * speed > 0f) {
				animationIsDumb.CmdDashFwd ();
			}else if (facing * speed < 0f) {
				animationIsDumb.CmdDashBwd ();
			}
			myRigidbody.velocity = new Vector3 (dashPower * speed, 0f, 0f);
		}
	}
			
	public void Jump (JumpKind jumpKind) {
		// A jump from the ground keeps airState canJump, and a jump in the air sets noJump, so the
		// player gets exactly one extra jump.
		if (groundState != PlayerGroundStates.attacking && groundState != PlayerGroundStates.hurt && airState == PlayerAirStates.canJump) {
			if (groundState != PlayerGroundStates.airborn) {
				groundState = PlayerGroundStates.airborn;
			}else if (airState == PlayerAirStates.canJump) {
				airState = PlayerAirStates.noJump;
			}

			if (jumpKind == JumpKind.neutral) {
				myRigidbody.velocity = Vector3.up * jumpPower;
				animationIsDumb.CmdJumpN ();
			}else if (jumpKind == JumpKind.left) {
				// A left jump mirrors x, which counts as backward when facing is 1.
				myRigidbody.velocity = new Vector3 (- jumpCourb.x, jumpCourb.y,0f) * jumpPower;
				if (facing > 0) {
					animationIsDumb.CmdJumpBwd ();
				}else if (facing < 0) {
					
					animationIsDumb.CmdJumpFwd ();
				}
			}else if (jumpKind == JumpKind.right) {
				myRigidbody.velocity = jumpCourb * jumpPower;
				if (facing > 0) {
					animationIsDumb.CmdJumpFwd ();
				}else if (facing < 0) {
					animationIsDumb.CmdJumpBwd ();
				}
			}
		}
	}
	
	public void DashAttack (int direction) {
		// Needs canJump, so an air dash attack is possible only before the second jump.
		if (groundState != PlayerGroundStates.attacking && groundState != PlayerGroundStates.hurt && airState == PlayerAirStates.canJump) {
			if (groundState != PlayerGroundStates.airborn) {
				groundState = PlayerGroundStates.attacking;
			}else {
				airState = PlayerAirStates.attacking;
			}
			attackState = PlayerAttackStates.dashAttack;
			// direction is expected to be ±1; for example, -1 with power 20 gives (-20,0,0).
			bufferDashAttack = (Vector3.right) * (float)direction * dashAttackPower;

			// An attack against facing swaps the yaw to the other of the two orientations Update
			// uses.
			if (direction * facing < 0) {
				if (facing == 1) {
					transform.localRotation = Quaternion.Euler (0f,0f,0f);
				}else if (facing == -1) {
					transform.localRotation = Quaternion.Euler (0f,180f,0f);
				}
			}
			
			animationIsDumb.CmdDashAtk ();
			CmdShowDashAtkHitBox ();CmdDashAttack (direction);
		}
	}
	
	[Command]
	void CmdShowDashAtkHitBox () {
		transform.GetChild (2).gameObject.SetActive (true);
		RpcShowDashAtkHitBox ();
	}
	
	[ClientRpc]
	void RpcShowDashAtkHitBox () {
		transform.GetChild (2).gameObject.SetActive (true);
	}
	
	/// <summary>
	/// The collider is enabled on the server copy, where collisions apply damage, and the server
	/// schedules the end.
	/// </summary>
	[Command]
	void CmdDashAttack (int direction) {
		transform.GetChild (2).gameObject.GetComponent<SphereCollider> ().enabled = true;
		Invoke ("EndDashAttack", dashAttackDuration);
	}
	
	void EndDashAttack () {
		transform.GetChild (2).gameObject.SetActive (false);
		RpcEndDashAttack ();
	}
	
	[ClientRpc]
	void RpcEndDashAttack () {
		transform.GetChild (2).gameObject.SetActive (false);
		
		// Ending a dash attack in the air sets noJump, which blocks another jump or dash attack
		// until landing.
		if (isLocalPlayer) {
			if (groundState == PlayerGroundStates.airborn) {
				airState = PlayerAirStates.noJump;
			}else {
				groundState = PlayerGroundStates.idle;
				animationIsDumb.CmdIdle ();
			}
		}
	}
	
	public void Shoryuken (int direction) {
		// Allowed from the ground or the air unless already attacking or hurt, once per airtime.
		if (groundState != PlayerGroundStates.attacking && groundState != PlayerGroundStates.hurt && airState != PlayerAirStates.attacking && airState != PlayerAirStates.hurt && !(didShoryuken)) {
			didShoryuken = true;

			if (groundState == PlayerGroundStates.airborn) {
				myRigidbody.velocity = Vector3.up * shoryukenPowerAirborn;
			}else {
				myRigidbody.velocity = Vector3.up * shoryukenPowerGrounded;
			}
			// Update keeps applying gravity here because attackState is not dashAttack.
			groundState = PlayerGroundStates.airborn;
			airState = PlayerAirStates.attacking;
			attackState = PlayerAttackStates.shoryuken;

			if (direction * facing < 0) {
				if (facing == 1) {
					transform.localRotation = Quaternion.Euler (0f,0f,0f);
				}else if (facing == -1) {
					transform.localRotation = Quaternion.Euler (0f,180f,0f);
				}
			}
			
			animationIsDumb.CmdShoryu ();
			CmdShowShoryuHitBox ();
			CmdShoryuken (direction);
		}
	}

	[Command]
	void CmdShowShoryuHitBox () {
		transform.GetChild (0).gameObject.SetActive (true);
		RpcShowShoryuHitBox ();
	}
	
	[ClientRpc]
	void RpcShowShoryuHitBox () {
		transform.GetChild (0).gameObject.SetActive (true);
	}
	
	[Command]
	void CmdShoryuken (int direction) {
		transform.GetChild (0).gameObject.GetComponent<CapsuleCollider> ().enabled = true;
		Invoke ("EndShoryuken", shoryukenDuration);
	}

	void EndShoryuken () {
		transform.GetChild (0).gameObject.SetActive (false);
		RpcEndShoryuken ();
	}
	
	[ClientRpc]
	void RpcEndShoryuken () {
		transform.GetChild (0).gameObject.SetActive (false);
		// Grounded players need no reset here, because the landing code in Update already restored
		// their states.
		if (isLocalPlayer && groundState == PlayerGroundStates.airborn) {
			airState = PlayerAirStates.noJump;
		}
	}

	public void Hadouken (Vector3 direction) {
		// Ground only.
		if (groundState != PlayerGroundStates.attacking && groundState != PlayerGroundStates.hurt && groundState != PlayerGroundStates.airborn) {
			groundState = PlayerGroundStates.attacking;
			attackState = PlayerAttackStates.hadouken;

			if (direction.x * facing < 0) {
				if (facing == 1) {
					transform.localRotation = Quaternion.Euler (0f,0f,0f);
				}else if (facing == -1) {
					transform.localRotation = Quaternion.Euler (0f,180f,0f);
				}
			}
			
			float rotationAngle = 0f;
			
			// For example (1,1) gives 45°, (1,0) gives 0°, (-1,1) gives 135° and (-1,-1) gives
			// 180°. An x of 0 leaves 0°.
			if (direction.x > 0f) {
				if (direction.y > 0f) {
					rotationAngle = 45f;
				}else {
					rotationAngle = 0f;
				}
			} else if (direction.x < 0f) {
				if (direction.y > 0f) {
					rotationAngle = 135f;
				}else {
					rotationAngle = 180f;
				}
			}

			// Every direction is scaled to unit length, so a diagonal input of (1,1) flies at
			// hadoukenSpeed like a horizontal one.
			direction.Normalize();

			veryBufferRotation = rotationAngle;
			veryBufferDirection = direction;

			animationIsDumb.CmdHadouken ();

			// Two independent timers run: the state returns to idle after hadoukenDuration, and
			// the projectile spawns after hadouPopDelay.
			Invoke ("EndHadouken", hadoukenDuration);

			Invoke ("StartHadoukenPop", hadouPopDelay);

		}
	}

	void StartHadoukenPop () {
		CmdHadouken(veryBufferDirection, veryBufferRotation);
	}

	[Command]
	public void CmdHadouken(Vector3 direction, float rotation) {
		// Spawned by the server at the hand point, rotated by the precomputed angle.
		GameObject bouleClone = (GameObject)Instantiate (hadouPrefab, hadouPosition.transform.position, Quaternion.Euler (0f, 0f, rotation));
		bouleClone.GetComponent<Rigidbody>().velocity = direction * hadoukenSpeed;
		// Stores the owner so OnTriggerEnter skips its own projectile.
		bouleClone.GetComponent<Boule>().ID = gameObject;
		NetworkServer.Spawn(bouleClone);
	}

	/// <summary>
	/// Invoked on the owning client, where Hadouken ran.
	/// </summary>
	void EndHadouken () {
		animationIsDumb.CmdIdle ();
		groundState = PlayerGroundStates.idle;
	}

	public void BasicAttack () {
		// Ground only; the hitbox appears after basicAtkHitBoxDelay.
		if (groundState != PlayerGroundStates.attacking && groundState != PlayerGroundStates.hurt && groundState != PlayerGroundStates.airborn) {
			if (groundState != PlayerGroundStates.airborn) {
				groundState = PlayerGroundStates.attacking;
			}else {
				bufferAirState = airState;
				airState = PlayerAirStates.attacking;
			}
			attackState = PlayerAttackStates.basicAttack;
			animationIsDumb.CmdBasicAttack ();
			Invoke ("StartBasicAttackHitBox",basicAtkHitBoxDelay);
		}
	}

	[Command]
	void CmdShowBasicAtkHitBox () {
		transform.GetChild (4).gameObject.SetActive (true);
		RpcShowBasicAtkHitBox ();
	}
	
	[ClientRpc]
	void RpcShowBasicAtkHitBox () {
		transform.GetChild (4).gameObject.SetActive (true);
	}

	void StartBasicAttackHitBox () {
		CmdShowBasicAtkHitBox ();
		CmdBasicAttack ();
	}

	[Command]
	void CmdBasicAttack () {
		transform.GetChild (4).gameObject.GetComponent<CapsuleCollider> ().enabled = true;

		// Both timers start when the hitbox appears: the hitbox lasts basicAtkHitBoxDuration, and
		// the state ends after basicAtkGlobalDuration.
		Invoke ("EndBasicAttackHitBox", basicAtkHitBoxDuration);
		Invoke ("EndBasicAttack", basicAtkGlobalDuration);
	}

	void EndBasicAttackHitBox () {
		transform.GetChild (4).gameObject.SetActive (false);
		RpcEndBasicAttackHitBox ();
	}

	[ClientRpc]
	void RpcEndBasicAttackHitBox () {
		transform.GetChild (4).gameObject.SetActive (false);
	}

	void EndBasicAttack () {
		RpcEndBasicAttack ();
	}

	[ClientRpc]
	void RpcEndBasicAttack () {
		if (isLocalPlayer) {
			if (groundState == PlayerGroundStates.airborn) {
				airState = bufferAirState;
				animationIsDumb.CmdFall ();
			}else {
				groundState = PlayerGroundStates.idle;
				animationIsDumb.CmdIdle ();
			}
		}
	}

	[ClientRpc]
	public void RpcReStart (Vector3 startPosition) {
		if (isLocalPlayer) {
			transform.position = startPosition;
			groundState = PlayerGroundStates.idle;
			airState = PlayerAirStates.canJump;
			// Clearing rdy means the player must press F3 again after a restart.
			rdy = false;
		}
	}
	
	[ClientRpc]
	public void RpcCameraSet (Vector3 startPosition) {
		if (isLocalPlayer) {
			GameObject.FindGameObjectWithTag ("MainCamera").transform.position = startPosition;
		}
	}

	IEnumerator Shake() 
  {
	  float elapsed = 0.0f;
	 
	  Vector3 originalCamPos = Camera.main.transform.position;
	 
	  // The offset is random in [-magnitude, magnitude] on x and y every frame.
	  while (elapsed < screenShakeDuration) 
	  {
		elapsed += Time.deltaTime;          
	 
		float percentComplete = elapsed / screenShakeDuration;         
		 // The damper stays 1 for the first 75% of the shake, then falls linearly to 0. At 87.5%:
		 // 4*0.875-3 = 0.5, so the damper is 0.5.
		 float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
	 
		float x = UnityEngine.Random.value * 2.0f - 1.0f;
		float y = UnityEngine.Random.value * 2.0f - 1.0f;
		  x *= screenShakeMagnitude * damper;
		  y *= screenShakeMagnitude * damper;
	 
		// The shake offsets around the saved position, and the camera is put back when the loop ends.
		Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
			
		yield return null;          
	  }
	 
	  Camera.main.transform.position = originalCamPos;
  }
}
