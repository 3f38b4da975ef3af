// The host's part: builds the scene the editor would have saved, then runs frames from typed lines (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Parent is set first, so x, y and z end up relative to the parent, or to the world when
    /// parent is null.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float z)
    {
        var o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>
    /// prefabAddress names one of the objects Scene0 builds under Resources, such as Enemy or
    /// EnemyBullet.
    /// </summary>
    static Pool MakePool(string name, string prefabAddress)
    {
        var pool = Make(name, null, 0, 0, 0).AddComponent<Pool>();
        pool.prefabAddress = prefabAddress;
        return pool;
    }

    // Scene 0, with its inspector fields filled.
    public static void Scene0()
    {
        // Physics sizes boxes by scale, so this 100 × 1 × 100 slab centred at y −0.5 has its top
        // at y 0, where the player's unit box centred at y 0.5 rests.
        var ground = Make("Ground", null, 0, -0.5f, 0);
        ground.tag = "Ground";
        ground.transform.localScale = new Vector3(100, 1, 100);
        ground.AddComponent<Collider>();

        var resources = new GameObject("Resources");
        // Made inactive before its children exist, so the templates under it get no Start or
        // Update and take no part in collisions.
        resources.SetActive(false);
        var enemy = Make("Enemy", resources.transform, 0, 0, 0);
        var enemyScript = enemy.AddComponent<Enemy>();
        enemyScript.bulletPosi = Make("BulletPosi", enemy.transform, 0, 0, 1.2f).transform;
        enemyScript.maxHP = 1;
        enemyScript.bulletVolumeRatio = 0.2f;
        // Scaled after BulletPosi is attached, so its local z of 1.2 lies 2.4 units ahead in world
        // space.
        enemy.transform.localScale = new Vector3(2, 2, 2);
        enemy.AddComponent<Collider>();
        enemy.AddComponent<Rigidbody>().useGravity = false;
        foreach (var name in new[] { "EnemyBullet", "PlayerBullet" })
        {
            var bullet = Make(name, resources.transform, 0, 0, 0);
            // poolName gives EnemyBulletPool or PlayerBulletPool, the names of the pools made at
            // the end of Scene0.
            bullet.tag = name;
            bullet.AddComponent<Collider>().isTrigger = true;
            var bulletScript = bullet.AddComponent<Bullet>();
            bulletScript.speed = 10;
            bulletScript.poolName = name + "Pool";
        }

        var player = Make("Player", null, 0, 0.5f, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        var playerScript = player.AddComponent<PlayerWeek9>();
        var camera = Make("Camera", player.transform, 0, 0, 0);
        camera.AddComponent<Camera>();
        playerScript.aim = Make("Aim", camera.transform, 0, 0, 10).transform;
        playerScript.energyUI = Make("EnergyUI", camera.transform, 0.5f, -0.3f, 1).transform;
        playerScript.bulletPosiLeft = playerScript.bulletLeft = Make("BulletPosiLeft", player.transform, -0.6f, 0.4f, 1.2f).transform;
        playerScript.bulletPosiRight = playerScript.bulletRight = Make("BulletPosiRight", player.transform, 0.6f, 0.4f, 1.2f).transform;
        // Spot is a root object, so it does not move with the player or the camera.
        playerScript.spot = Make("Spot", null, 0, 0, 10).transform;
        playerScript.spot.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        (playerScript.moveSpeed, playerScript.runMutiplier, playerScript.jumpForce, playerScript.maxCameraAngle) = (5, 2, 5, 80);
        (playerScript.cameraSensitivity, playerScript.bulletVolumeRatio, playerScript.maxEnergy, playerScript.maxHP) = (2, 0.5f, 1, 2);

        var gameManager = Make("GameManager", null, 0, 0, 0).AddComponent<GameManager>();
        gameManager.player = player.transform;
        gameManager.enemyParent = Make("Enemies", null, 0, 0, 0).transform;
        gameManager.enemyPool = MakePool("EnemyPool", "Enemy");
        gameManager.enemyBulletPool = MakePool("EnemyBulletPool", "EnemyBullet");
        playerScript.pool = MakePool("PlayerBulletPool", "PlayerBullet");
    }

    static void Main()
    {
        // Invariant culture makes float.Parse accept dots in look values and keeps printed vectors
        // using dots, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.scenes.Add(Scene0);
        // LoadScene only records the index, and Scene0 is built inside the first Engine.Tick, so
        // GameObject.Find below has a Player only once a line has run a frame.
        SceneManager.LoadScene(0);
        bool quit = false;
        Application.quitting += () => quit = true;
        int frames = 0;
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // A line is a frame count, then key names held for all those frames, then an optional
            // look=x,y for the mouse axes; for example, 30 W LeftShift look=1,0 runs half a second
            // holding W and LeftShift with mouse X at 1, and without look= both axes are 0.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string[] look = (words.FirstOrDefault(w => w.StartsWith("look=")) ?? "look=0,0").Substring(5).Split(',');
            // Enum.Parse is case-sensitive and throws on an unknown key name.
            Input.held = words.Skip(1).Where(w => !w.StartsWith("look=")).Select(Enum.Parse<KeyCode>).ToHashSet();
            (Input.mouseX, Input.mouseY) = (float.Parse(look[0]), float.Parse(look[1]));
            // frames keeps counting across lines, and a frame that triggers Application.Quit stops
            // the remaining frames of the line.
            for (int n = int.Parse(words[0]); n > 0 && !quit; n--, frames++) Engine.Tick(1 / 60f);

            var player = GameObject.Find("Player").GetComponent<PlayerWeek9>();
            Console.WriteLine($"frame {frames} player {player.transform.position} size {player.transform.localScale.x:F2} hp {player.hp:F2} energy {player.currentEnergy:F2} spot {player.spot.position}");
            foreach (var enemy in Engine.objects.Where(o => o.transform.parent?.gameObject.name == "Enemies"))
                Console.WriteLine($"  enemy {enemy.transform.position} hp {enemy.GetComponent<Enemy>().hp:F2}");
            Console.WriteLine($"  bullets in flight {Engine.objects.Count(o => o.activeInHierarchy && o.GetComponent<Bullet>()?.hasShot == true)}");
        }
    }
}
