// The stand-in's scene, input and time are static: one test class, run in sequence.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameTests
{
    const float Dt = 1 / 60f;

    /// <summary>
    /// Runs before each test: refills the scene list, requests scene 0 and runs one frame with no
    /// keys, which builds the scene, calls Start and empties both key sets, so nothing held in an
    /// earlier test counts as pressed.
    /// </summary>
    public GameTests()
    {
        SceneManager.scenes.Clear();
        SceneManager.scenes.Add(Program.Scene0);
        SceneManager.LoadScene(0);
        Input.mouseX = Input.mouseY = 0;
        Run(1);
    }

    static void Run(int frames, params KeyCode[] keys)
    {
        // Keys stay held for every frame of this call; the next call without them releases them,
        // and its first frame sees the button go up.
        Input.held = new(keys);
        for (; frames > 0; frames--) Engine.Tick(Dt);
    }

    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
    static PlayerWeek9 Player => Find<PlayerWeek9>("Player");
    static Transform Enemies => GameObject.Find("Enemies").transform;
    static Enemy FirstEnemy => Enemies.GetChild(0).GetComponent<Enemy>();
    static Bullet Take(string pool, Vector3 position) => Find<Pool>(pool).Get(position, Quaternion.identity, null).GetComponent<Bullet>();

    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(((System.Numerics.Vector3)(expected - actual)).Length() < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void EnemiesSpawnAtOnceThenEveryFiveSecondsUpToEight()
    {
        Vector3 first = Enemies.GetChild(0).position;
        Assert.Equal(20, first.y);
        Assert.InRange(first.x, -50, 50);
        Assert.InRange(first.z, -50, 50);
        // With the constructor's frame, 299 frames in all is just under 5 s at 1/60 s and 301 just
        // over, so the second spawn falls between them.
        Run(298);
        Assert.Equal(1, Enemies.childCount);
        Run(2);
        Assert.Equal(2, Enemies.childCount);
        // Six fillers bring the count to eight, and 301 more frames add none, so the limit counts
        // any child of Enemies.
        for (int i = 0; i < 6; i++) new GameObject("Filler").transform.parent = Enemies;
        Run(301);
        Assert.Equal(8, Enemies.childCount);
    }

    [Fact]
    public void PoolGivesBackWhatWasPutAndGrowsFromItsPrefab()
    {
        var pool = Find<Pool>("EnemyPool");
        Transform enemy = Enemies.GetChild(0);
        // A put enemy comes back as the same object, active, under the given parent at the given
        // position; with the pool empty, Get then builds a new one from the prefab.
        pool.Put(enemy);
        Assert.Same(enemy, pool.Get(new Vector3(1, 2, 3), Quaternion.identity, Player.transform));
        Assert.True(enemy.gameObject.activeInHierarchy);
        Assert.Same(Player.transform, enemy.parent);
        Near(new Vector3(1, 2, 3), enemy.position);
        Transform fresh = pool.Get(new Vector3(1, 2, 3), Quaternion.identity, Enemies);
        Assert.NotSame(enemy, fresh);
        Assert.NotNull(fresh.GetComponent<Enemy>());
    }

    [Fact]
    public void ShotBulletFliesForwardAndGoesBackToItsPoolOnContact()
    {
        Bullet bullet = Take("PlayerBulletPool", new Vector3(0, 50, 0));
        (bullet.hasShot, bullet.volume) = (true, 0.5f);
        Run(1);
        // Speed 10 along the identity rotation's forward moves it 10/60 ≈ 0.167 along z in one
        // frame.
        Near(new Vector3(0, 50, 10 * Dt), bullet.transform.position);
        FirstEnemy.transform.position = bullet.transform.position;
        Run(1);
        // Contact sends it back to its pool, and taking it again gives the same object with
        // hasShot and volume reset.
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Same(Find<Pool>("PlayerBulletPool").transform, bullet.transform.parent);
        Assert.Same(bullet, Take("PlayerBulletPool", new Vector3(0, 50, 0)));
        Assert.False(bullet.hasShot);
        Assert.Equal(0, bullet.volume);
    }

    [Fact]
    public void EnemyGrowsAndFiresBulletsThatShrinkThePlayer()
    {
        Enemy enemy = FirstEnemy;
        enemy.transform.position = new Vector3(0, 1, 6);
        Run(1);
        Bullet bullet = enemy.bullet.GetComponent<Bullet>();
        Near(enemy.bulletPosi.position, bullet.transform.position);
        for (int i = 0; i < 300 && !bullet.hasShot; i++) Run(1);
        enemy.bulletVolumeRatio = 0;
        Assert.True(bullet.hasShot);
        Assert.Null(bullet.transform.parent);
        Assert.Equal(enemy.bulletVolume, bullet.volume);
        Run(30);
        // By now the bullet has hit: hp falls from 2 by its volume, and scale is the cube root of
        // hp over the maximum 2, so hp 1 would give about 0.794.
        Assert.Equal(2 - bullet.volume, Player.hp, 3);
        Assert.Equal(MathF.Cbrt(Player.hp / 2), Player.transform.localScale.x, 3);
    }

    [Fact]
    public void PlayerBulletsShrinkAnEnemyThenSendItBackToItsPool()
    {
        Enemy enemy = FirstEnemy;
        enemy.bulletVolumeRatio = 0;
        Take("PlayerBulletPool", enemy.transform.position).volume = 0.5f;
        Run(1);
        // A bullet of volume 0.5 takes hp from 1 to 0.5, and scale 2 becomes 2 × cube root of 0.5
        // ≈ 1.587.
        Assert.Equal(0.5f, enemy.hp, 3);
        Assert.Equal(2 * MathF.Cbrt(0.5f), enemy.transform.localScale.x, 3);
        Bullet held = enemy.bullet.GetComponent<Bullet>();
        Take("PlayerBulletPool", enemy.transform.position).volume = 0.6f;
        Run(1);
        // A further 0.6 takes hp to −0.1: the enemy goes back under EnemyPool, and the bullet it
        // held is fired and unparented.
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Same(Find<Pool>("EnemyPool").transform, enemy.transform.parent);
        Assert.True(held.hasShot);
        Assert.Null(held.transform.parent);
        Run(300);
        Assert.Equal(1.2f, enemy.bulletPosi.localPosition.z, 3);
    }

    [Fact]
    public void PlayerWalksRunsJumpsFromTheGroundAndLooksWithinLimits()
    {
        Transform player = Player.transform;
        var body = player.GetComponent<Rigidbody>();
        Run(1, KeyCode.W);
        float z = player.position.z;
        Run(60, KeyCode.W);
        Assert.Equal(z + 5, player.position.z, 3);
        Run(1, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(10, body.velocity.z, 3);
        Run(1, KeyCode.Space);
        Run(5);
        float rising = body.velocity.y;
        Run(1, KeyCode.Space);
        // Space pressed in the air adds no jump, and velocity only loses one frame of gravity.
        Assert.Equal(rising - 9.81f * Dt, body.velocity.y, 3);
        (Input.mouseX, Input.mouseY) = (5, 5);
        Run(10);
        // Mouse 5 × cameraSensitivity 2 × 10 frames gives 100 degrees of yaw; the same 100 on
        // pitch is clamped to maxCameraAngle 80, read as 360 − 80 = 280 because a positive Mouse Y
        // looks up.
        Assert.Equal(100, player.eulerAngles.y, 2);
        Assert.Equal(280, player.GetChild(0).eulerAngles.x, 2);
    }

    [Fact]
    public void HeldButtonsGrowBulletsThatFlyToTheSpotOnRelease()
    {
        PlayerWeek9 player = Player;
        FirstEnemy.transform.position = new Vector3(-1.55f, 1, 1);
        Run(30, KeyCode.Mouse0);
        Transform left = player.bulletLeft;
        Assert.Same(player.transform, left.parent);
        // Charging starts at 0.008 (0.2 cubed) and grows by 0.5 per second, so 30 frames give
        // 0.258, taken from energy 1 to leave 0.742, with scale cube root of 0.258 ≈ 0.637.
        Assert.Equal(0.008f + 30 * 0.5f * Dt, player.bulletLeftVolume, 4);
        Assert.Equal(1 - player.bulletLeftVolume, player.currentEnergy, 4);
        Assert.Equal(MathF.Cbrt(player.bulletLeftVolume), left.localScale.x, 4);
        Run(1);
        var bullet = left.GetComponent<Bullet>();
        Assert.True(bullet.hasShot);
        Assert.Null(left.parent);
        Assert.Equal(player.bulletLeftVolume, bullet.volume);
        Near(System.Numerics.Vector3.Normalize(player.spot.position - left.position), left.forward);
        Run(1, KeyCode.Mouse1);
        Transform right = player.bulletRight;
        Assert.NotSame(player.bulletPosiRight, right);
        Run(1);
        Assert.True(right.GetComponent<Bullet>().hasShot);
    }

    [Fact]
    public void EnergyRefillsWhileNoButtonIsHeldUpToItsMaximum()
    {
        PlayerWeek9 player = Player;
        player.currentEnergy = 0.25f;
        Run(30);
        // Energy refills at 1 per second, so 30 frames add 0.5; the gauge's scale lags one frame,
        // being the cube root of energy minus Dt.
        Assert.Equal(0.75f, player.currentEnergy, 3);
        Assert.Equal(MathF.Cbrt(player.currentEnergy - Dt), player.energyUI.localScale.x, 3);
        Run(60);
        Assert.Equal(1, player.currentEnergy);
    }

    [Fact]
    public void LookingDownPutsTheSpotOnTheGroundFacingUp()
    {
        PlayerWeek9 player = Player;
        Input.mouseY = -5;
        Run(10);
        float pitch = 80 * Mathf.PI / 180, height = player.transform.position.y;
        // The ray from the player's height meets the ground top at y 0 at z = height / tan 80°,
        // about 0.088 for height 0.5, and the spot faces the ground's normal, straight up.
        Near(new Vector3(0, 0, height / MathF.Tan(pitch)), player.spot.position);
        Near(new Vector3(0, 1, 0), player.spot.forward);
        Assert.Equal(0.2f * height / MathF.Sin(pitch) / 10, player.spot.localScale.x, 3);
    }

    [Fact]
    public void EnemyBulletBelowZeroHpStartsTheSceneAgain()
    {
        PlayerWeek9 player = Player;
        // Volume 2.5 takes hp from 2 to −0.5; the hit frame requests a reload, and the second
        // frame builds a new Player.
        Take("EnemyBulletPool", player.transform.position).volume = 2.5f;
        Run(2);
        Assert.NotSame(player, Player);
    }

    [Fact]
    public void KeysRestartAndQuitAndTheCursorIsLocked()
    {
        PlayerWeek9 player = Player;
        (Cursor.lockState, Cursor.visible) = (CursorLockMode.None, true);
        // R requests a reload that the following frame carries out, and the new scene locks and
        // hides the cursor.
        Run(1, KeyCode.R);
        Run(1);
        Assert.NotSame(player, Player);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Run(1, KeyCode.Escape);
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ZeroHpLeavesBothAliveAtTheirSizeFloors()
    {
        PlayerWeek9 player = Player;
        Enemy enemy = FirstEnemy;
        // Changes of −2 and −1 bring both to exactly 0 hp, where the test expects them to stay in
        // play at scales 0.1 and 0.2.
        player.HPChange(-2);
        enemy.HPChange(-1);
        Run(2);
        Assert.Same(player, Player);
        Assert.True(enemy.gameObject.activeInHierarchy);
        Assert.Equal(0.1f, player.transform.localScale.x);
        Assert.Equal(0.2f, enemy.transform.localScale.x);
    }

    [Fact]
    public void BulletsNeedMinimumEnergyAndStopGrowingWhenItRunsOut()
    {
        PlayerWeek9 player = Player;
        player.currentEnergy = 0.007f;
        Run(1, KeyCode.Mouse0);
        Assert.Same(player.bulletPosiLeft, player.bulletLeft);
        Run(1);
        player.currentEnergy = 0.01f;
        // With energy 0.01 a bullet begins and takes 0.008, leaving 0.002; five more frames add
        // nothing, though one frame's growth would be 0.5 × Dt ≈ 0.0083.
        Run(5, KeyCode.Mouse0);
        Assert.NotSame(player.bulletPosiLeft, player.bulletLeft);
        Assert.Equal(0.008f, player.bulletLeftVolume);
        Assert.Equal(0.002f, player.currentEnergy, 5);
    }
}
