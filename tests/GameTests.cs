/*
 * Tests drive the fighting-game example only through text commands sent to `Game.Run`, such as `p1
 * drag`, `p1 tap`, `p1 key F3` and `wait N`, and then read the scene back. Small helpers turn
 * keypad zone strings into drag coordinates and fetch each player's movement, health, velocity,
 * animator state and private invincibility flag. Frame counts passed to `wait` set the timing each
 * assertion depends on. Tests must not run side by side, because they read shared objects such as
 * `Camera.main`, `NetworkManager.singleton` and tag lookups.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene and drives it with the example's commands.
public class GameTests
{
    /// <summary>
    /// xUnit creates a fresh class instance for each test, so every test starts from a newly built
    /// scene; one test swaps in `new Game(true)`, where one p1 drag moves both local players.
    /// </summary>
    private Game game = new Game(false);

    // A drag through the centres of the keypad zones, 900 x 600 screen.
    private void Swipe(string player, string zones)
    {
        // Zone characters '1' to '9' form a 3 x 3 grid read left to right, then down; '5' gives
        // index 4 and so point 450,300, and '6' gives index 5 and so point 750,300, so "56" drags
        // from the centre to the right.
        game.Run(player + " drag " + string.Join(" ", zones.Select(z => (z - '1') % 3 * 300 + 150 + "," + ((z - '1') / 3 * 200 + 100))));
    }

    /// <summary>
    /// Three taps at the screen centre with `waitBetween` frames after each; 0 makes a quick combo
    /// and 30 lets it lapse.
    /// </summary>
    private void Taps(int waitBetween)
    {
        for (int i = 0; i < 3; i++)
        {
            game.Run("p1 tap 450,300");
            game.Run("wait " + waitBetween);
        }
    }

    private PlayerMovement Movement(int player) { return game.players[player].GetComponent<PlayerMovement>(); }
    private int Health(int player) { return game.players[player].GetComponent<PlayerHealth>().currentHealth; }
    private Vector3 Velocity(int player) { return game.players[player].GetComponent<Rigidbody>().velocity; }
    /// <summary>
    /// Child 1 holds the Animator, and `state` is compared by name, for example "Hurt" or "JumpF".
    /// </summary>
    private string Anim(int player) { return game.players[player].transform.GetChild(1).GetComponent<Animator>().state; }

    private bool Invincible(int player)
    {
        // The `Invincibility` field is private, so reflection reads it; renaming the field would
        // make this return null and the cast throw.
        return (bool)typeof(PlayerMovement).GetField("Invincibility", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Movement(player));
    }

    // A dash brings player 1 near player 2, then its projectile hits and both settle.
    private void HitWithProjectile()
    {
        // The first 40-frame wait lets the dash close the gap, and the second lets the projectile
        // fly and land its hit.
        Swipe("p1", "56");
        game.Run("wait 40");
        Swipe("p1", "5236");
        game.Run("wait 40");
    }

    [Fact]
    public void A_swipe_becomes_a_chain_and_its_move_runs_and_an_unlisted_chain_does_nothing()
    {
        Swipe("p1", "56");
        Assert.Equal(PlayerGroundStates.dash, Movement(0).groundState);
        Assert.True(Velocity(0).x > 0f);
        game.Run("wait 60");
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);
        Vector3 stopped = game.players[0].transform.position;
        Assert.True(stopped.x > -1f);

        // "12" is a chain that no move lists, so neither state nor position may change.
        Swipe("p1", "12");
        game.Run("wait 10");
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);
        Assert.Equal(stopped, game.players[0].transform.position);
    }

    [Fact]
    public void Three_quick_taps_give_a_basic_attack_and_slow_taps_do_not()
    {
        Taps(0);
        game.Run("wait 1");
        Assert.Equal(PlayerGroundStates.attacking, Movement(0).groundState);
        Assert.Equal(PlayerAttackStates.basicAttack, Movement(0).attackState);
        Assert.Equal("BasicAttack", Anim(0));
        game.Run("wait 60");
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);

        // With 30 frames between taps the three taps no longer count as one combo, so no attack
        // starts.
        Taps(30);
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);
    }

    [Fact]
    public void The_on_screen_zones_are_hidden_and_give_the_same_moves_to_each_local_player()
    {
        game = new Game(true);
        for (int i = 0; i < 9; i++)
        {
            // Each of the nine zone images under the control system is fully transparent, though
            // still able to take input.
            Assert.Equal(0f, game.controlSystem.transform.GetChild(i).GetComponent<Image>().color.a);
        }
        Swipe("p1", "56");
        Assert.Equal(PlayerGroundStates.dash, Movement(0).groundState);
        Assert.Equal(PlayerGroundStates.dash, Movement(1).groundState);
        Assert.True(Velocity(0).x > 0f && Velocity(1).x > 0f);
    }

    [Fact]
    public void A_player_jumps_once_more_in_the_air_lands_and_turns_to_face_the_opponent()
    {
        Swipe("p1", "59");
        Assert.Equal(PlayerGroundStates.airborn, Movement(0).groundState);
        Assert.Equal(PlayerAirStates.canJump, Movement(0).airState);
        // A second jump in the air is allowed once, which uses up the air jump.
        Swipe("p1", "59");
        Assert.Equal(PlayerAirStates.noJump, Movement(0).airState);
        float rising = Velocity(0).y;
        // A third jump gives no lift, so the vertical speed keeps falling and the animation stays
        // JumpF.
        Swipe("p1", "58");
        Assert.True(Velocity(0).y < rising);
        Assert.Equal("JumpF", Anim(0));

        game.Run("wait 80");
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);
        Assert.Equal(PlayerAirStates.canJump, Movement(0).airState);
        Assert.True(game.players[0].transform.position.x > game.players[1].transform.position.x);
        Assert.Equal(-1, Movement(0).facing);
        // Child 3 lies on the side the player faces, so after it turns left it sits left of the
        // body.
        Assert.True(game.players[0].transform.GetChild(3).position.x < game.players[0].transform.position.x);
    }

    [Theory]
    [InlineData("56323", 15)]
    [InlineData("565", 12)]
    [InlineData("5236", 10)]
    [InlineData("taps", 5)]
    public void Each_attack_hurts_the_opponent_and_shakes_the_screen_around_the_camera(string move, int damage)
    {
        Swipe("p1", "56");
        game.Run("wait 40");
        Vector3 place = Camera.main.transform.position;
        if (move == "taps")
        {
            Taps(0);
        }
        else
        {
            Swipe("p1", move);
        }
        // Waits one frame at a time, for at most 30 frames, until the hit lands, because each move
        // takes a different time to connect.
        for (int i = 0; i < 30 && Health(1) == 100; i++)
        {
            game.Run("wait 1");
        }
        Assert.Equal(100 - damage, Health(1));
        Assert.Equal("Hurt", Anim(1));
        Assert.True(Velocity(1).x > 0f);
        Assert.True(Invincible(1));
        Vector3 shaken = Camera.main.transform.position;
        Assert.NotEqual(place, shaken);
        // The shake moves the camera, but by less than 0.3 units, and after 90 frames it returns
        // exactly to `place`.
        Assert.True((shaken - place).magnitude < 0.3f);

        game.Run("wait 90");
        Assert.Equal(PlayerGroundStates.idle, Movement(1).groundState);
        Assert.Equal(PlayerAirStates.canJump, Movement(1).airState);
        Assert.Equal("Idle", Anim(1));
        Assert.False(Invincible(1));
        Assert.Equal(place, Camera.main.transform.position);
    }

    [Fact]
    public void The_dash_attack_lasts_dashAttackDuration()
    {
        Swipe("p1", "565");
        // Child 2 is the dash attack hit box; it must still be active at frame 15 and inactive by
        // frame 20.
        GameObject hitBox = game.players[0].transform.GetChild(2).gameObject;
        game.Run("wait 15");
        Assert.True(hitBox.activeSelf);
        game.Run("wait 5");
        Assert.False(hitBox.activeSelf);
        Assert.Equal(PlayerGroundStates.idle, Movement(0).groundState);
    }

    [Fact]
    public void The_match_places_the_players_restarts_on_F3_and_counts_lost_rounds_with_stars()
    {
        GlobalManager manager = game.globalManager.GetComponent<GlobalManager>();
        Assert.Equal(new Vector3(-1.5f, 1f, 0f), game.players[0].transform.position);
        Assert.Equal(new Vector3(1.5f, 1f, 0f), game.players[1].transform.position);
        Assert.Equal(manager.SwapColor, game.players[1].transform.GetChild(1).GetComponent<SpriteRenderer>().color);
        Assert.False(NetworkManager.singleton.GetComponent<NetworkManagerHUD>().enabled);

        HitWithProjectile();
        Assert.Equal(90, Health(1));
        // The health bar's x scale follows health out of 100: 90 gives 0.9.
        Assert.Equal(0.9f, manager.healthBar02.transform.localScale.x, 3);
        game.Run("p1 key F3");
        Assert.Equal(100, Health(1));
        Assert.Equal(new Vector3(-1.5f, 1f, 0f), game.players[0].transform.position);
        Assert.Equal(1f, manager.healthBar02.transform.localScale.x);

        // With health set to 5, a 10-damage projectile ends the round; health returns to 100 and
        // Star01 appears.
        game.players[1].GetComponent<PlayerHealth>().currentHealth = 5;
        HitWithProjectile();
        Assert.True(manager.Star01.activeSelf);
        Assert.False(manager.Star02.activeSelf);
        Assert.Equal(100, Health(1));

        game.players[1].GetComponent<PlayerHealth>().currentHealth = 5;
        // After a second lost round, Star01 is hidden again and health is restored.
        HitWithProjectile();
        Assert.False(manager.Star01.activeSelf);
        Assert.Equal(100, Health(1));
    }

    [Theory]
    [InlineData("56", "DashForward")]
    [InlineData("54", "DashBackward")]
    [InlineData("58", "JumpN")]
    [InlineData("59", "JumpF")]
    [InlineData("57", "JumpB")]
    [InlineData("56323", "Dragon")]
    [InlineData("565", "DashAttack")]
    [InlineData("5236", "Hadouken")]
    public void Each_move_plays_its_animation_state(string chain, string state)
    {
        Swipe("p1", chain);
        Assert.Equal(state, Anim(0));
    }

    [Fact]
    public void Airborne_attacking_and_hurt_players_may_not_start_moves()
    {
        Swipe("p1", "58");
        // While airborne, the projectile chain and the taps are both ignored, so no
        // "Hadouken"-tagged object exists later.
        Swipe("p1", "5236");
        Taps(0);
        Assert.Equal(PlayerGroundStates.airborn, Movement(0).groundState);
        Assert.Equal("JumpN", Anim(0));
        game.Run("wait 60");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Hadouken"));

        Swipe("p1", "56");
        game.Run("wait 40");
        Swipe("p1", "5236");
        // While attacking, jump and dash chains are ignored and the player is held still at zero
        // velocity.
        Swipe("p1", "58");
        Swipe("p1", "56");
        Assert.Equal(PlayerGroundStates.attacking, Movement(0).groundState);
        Assert.Equal(Vector3.zero, Velocity(0));

        // After 13 frames the projectile has reached the nearby player 2, whose jump and other
        // moves are refused while hurt.
        game.Run("wait 13");
        Swipe("p2", "58");
        Swipe("p2", "54121");
        Assert.Equal(PlayerAirStates.hurt, Movement(1).airState);
        Assert.Equal("Hurt", Anim(1));
    }

    [Fact]
    public void One_uppercut_per_airtime()
    {
        Swipe("p1", "58");
        Swipe("p1", "56323");
        Assert.Equal(PlayerAirStates.attacking, Movement(0).airState);
        // The first uppercut ends within 31 frames, and a second one in the same airtime is
        // refused, so the player falls.
        game.Run("wait 31");
        Swipe("p1", "56323");
        Assert.Equal(PlayerAirStates.noJump, Movement(0).airState);
        Assert.True(Velocity(0).y < 0f);

        // Landing restores the uppercut for the next airtime.
        game.Run("wait 60");
        Swipe("p1", "56323");
        Assert.Equal(PlayerAirStates.attacking, Movement(0).airState);
    }

    [Fact]
    public void The_projectile_does_not_hit_its_own_spawner()
    {
        Swipe("p1", "5236");
        game.Run("wait 13");
        // The projectile exists at frame 13 without hurting its spawner, even though it starts
        // beside player 1.
        Assert.Single(GameObject.FindGameObjectsWithTag("Hadouken"));
        Assert.Equal(100, Health(0));
        Assert.NotEqual(PlayerGroundStates.hurt, Movement(0).groundState);
        game.Run("wait 20");
        // Within 20 more frames it hits player 2 for 10 and is removed.
        Assert.Equal(90, Health(1));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Hadouken"));
    }
}
