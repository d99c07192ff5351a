// The start: does the engine's part. It builds the level in code, as a scene would, then feeds keys,
// contacts and time from standard input, one command a line, and writes where the player stands.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Level
{
    /// <summary>
    /// Shared by Build and Run: Build must have run before the first Run, since Run reads this
    /// player's transform and renderer.
    /// </summary>
    static PlayerController player;

    public static void Main()
    {
        Build();
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Run(line));
    }

    public static void Build()
    {
        // Clears every object, coroutine, enabled action and held key, so calling Build again, as
        // each test does, starts from an empty level.
        Engine.Reset();
        // The stub engine calls Awake on each component as it is added, so PlayerController,
        // listed last, is added after the other four.
        var go = new GameObject("Player", typeof(Rigidbody2D), typeof(AudioSource), typeof(Animator), typeof(SpriteRenderer), typeof(PlayerController));
        player = go.GetComponent<PlayerController>();
        player.Speed = 5;
        player.spriteRenderer = go.GetComponent<SpriteRenderer>();
        player.playerOrientations = Array.ConvertAll("down down-diagonal side up-diagonal up".Split(' '), n => new Sprite { name = n });
        player.enterPossessionSound = new AudioClip { name = "enter" };
        player.exitPossessionSound = new AudioClip { name = "exit" };
        player.HachePrefab = new GameObject("Hache", typeof(InteractableObject));
        player.CaillouxPrefab = new GameObject("Caillou", typeof(InteractableObject));
        player.FenceInWater = new GameObject("FenceInWater");
        player.RocksInWater = new GameObject("RocksInWater");
        player.DamInRiver = new GameObject("DamInRiver");
        player.ValveTransformPlaceholder = new GameObject("ValvePlaceholder").transform;
        player.ValveTransformPlaceholder.position = new Vector3(30, 3, 0);
        player.RiverAnimator = new GameObject("River", typeof(Animator), typeof(Collider2D)).GetComponent<Animator>();
        player.ContaminationAnimator = new GameObject("Contamination", typeof(Animator)).GetComponent<Animator>();
        // Only these six names get an InteractableObject; the other five get only a collider.
        var carried = new[] { "Castor", "Rocher", "BoutDeHache", "Tuyau", "Grillage1", "Volant" };
        int x = 0;
        foreach (var name in "TasPierre Castor Rocher BoutDeHache Tuyau Tronc_Partie2 FilterPlaceHolder Grillage1 Bush Valve Volant".Split(' '))
        {
            var o = new GameObject(name) { tag = "Interactable" };
            // x += 3 spaces the objects along y = 2: TasPierre at (3, 2), Castor at (6, 2), and so
            // on up to Volant at (33, 2).
            o.transform.position = new Vector3(x += 3, 2, 0);
            // Rocher is the only solid collider, so Contact sends it as a collision rather than as
            // a trigger.
            o.AddComponent<Collider2D>().isTrigger = name != "Rocher";
            if (Array.IndexOf(carried, name) >= 0)
                o.AddComponent<InteractableObject>();
        }
        player.Bush = GameObject.Find("Bush");
        foreach (var e in "Cailloux Player CutDownTree Filtre Bush Dam".Split(' '))
            new GameObject(e + " smoke", typeof(ParticleSystem), typeof(TriggerParticles)).GetComponent<TriggerParticles>().eventName = e;
        // One 0.02 s frame runs every Start before the first command is read.
        Engine.Run(0.02f);
    }

    // press KEY, release KEY, touch NAME, leave NAME or wait SECONDS; returns where the player stands.
    public static string Run(string command)
    {
        // A first word outside the five cases changes nothing and still reports the player.
        var words = command.Split(' ');
        switch (words[0])
        {
            case "press": InputSystem.Press("<Keyboard>/" + words[1]); break;
            case "release": InputSystem.Release("<Keyboard>/" + words[1]); break;
            // Find gives null for an unknown or inactive name, and Contact then does nothing.
            case "touch": Contact(GameObject.Find(words[1]), "Enter2D"); break;
            case "leave": Contact(GameObject.Find(words[1]), "Exit2D"); break;
            // Parsed with the invariant culture, so 0.02 reads the same in any locale; the engine
            // rounds the time to whole 0.02 s frames.
            case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
        }
        var p = player.transform.position;
        var r = player.spriteRenderer;
        return FormattableString.Invariant($"Player at ({p.x:0.00}, {p.y:0.00}), sprite {r.sprite.name}, flipX {r.flipX}, alpha {r.color.a}, possessing {(player.Possessing == null ? "none" : player.Possessing.name)}");
    }

    static void Contact(GameObject other, string phase)
    {
        if (other == null)
            return;
        var collider = other.GetComponent<Collider2D>();
        if (collider.isTrigger)
            player.gameObject.SendMessage("OnTrigger" + phase, collider);
        else
            player.gameObject.SendMessage("OnCollision" + phase, new Collision2D { gameObject = other });
    }
}
