using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The smallest level that reaches every job, built in code from the game's classes with blank
/// placeholder art and clips named after the fields they fill, and run by typed commands.
/// </summary>
public class Level
{
    public Player player;
    public SoundManager soundManager;
    public SoundEmitter blueEmitter;
    public SoundEmitter pinkEmitter;
    public Modulator[] modulators;
    public Analyzer analyzer;

    public Level()
    {
        Engine.Clear();
        GameObject playerObject = Make("Player", 0, 0, null, "Player", 1);
        player = Fill(playerObject.AddComponent<Player>());
        player.itemDetecter = playerObject.GetComponent<BoxCollider2D>();
        player.handLocation = Make("Hand", 0.75f, 0, playerObject.transform).transform;
        player.movementSpeed = 5;
        player.footsteps = new[] { Clip("footsteps 0"), Clip("footsteps 1") };
        player.footstepInterval = 0.3f;
        soundManager = Make("Sound manager", 0, 0).AddComponent<SoundManager>();
        blueEmitter = MakeEmitter(SoundEmitter.SoundType.BLUE, 3);
        pinkEmitter = MakeEmitter(SoundEmitter.SoundType.PINK, -3);
        modulators = new[] { MakeModulator("Modulator A", 3), MakeModulator("Modulator B", -3) };
        GameObject analyzerObject = Make("Analyzer", 0, -4);
        SpriteRenderer screen = analyzerObject.AddComponent<SpriteRenderer>();
        analyzer = Fill(analyzerObject.AddComponent<Analyzer>());
        screen.sprite = analyzer.analyzerBlank;
        for (int i = 0; i < 2; i++)
        {
            Make("Receiver " + i, i * 2 - 1, -4, analyzerObject.transform, "Untagged", 0.5f).AddComponent<Receiver>().receiverIndex = i;
        }
    }

    /// <summary>
    /// One typed line: one or more of left, right, up and down with a frame count, held that
    /// long; z or x, one frame with that key pressed; wait and a frame count, nothing held.
    /// </summary>
    public void Run(string line)
    {
        Vector2 axes = Vector2.zero;
        int frames = 0;
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (word == "left" || word == "right")
            {
                axes.x = word == "left" ? -1 : 1;
            }
            else if (word == "up" || word == "down")
            {
                axes.y = word == "down" ? -1 : 1;
            }
            else if (word == "z" || word == "x")
            {
                Engine.RunFrame(0, 0, word == "z" ? KeyCode.Z : KeyCode.X);
            }
            else if (int.TryParse(word, out int count))
            {
                frames = count;
            }
            else if (word != "wait")
            {
                Console.WriteLine("unknown command: " + word);
            }
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame(axes.x, axes.y);
        }
    }

    public string Describe()
    {
        Modulator held = modulators.FirstOrDefault(m => m.GetComponent<SpriteRenderer>().sortingLayerName == "Character");
        var lines = new List<string>
        {
            $"time {Time.time:0.00}",
            $"player at {Point(player.transform.position)}, holds {(held == null ? "nothing" : held.gameObject.name)}, drags a pipe: {(player.interacting ? "yes" : "no")}"
        };
        foreach (Modulator modulator in modulators)
        {
            LineRenderer pipe = modulator.GetComponent<LineRenderer>();
            lines.Add($"{modulator.gameObject.name}: {modulator.currentState}, {modulator.GetComponent<SpriteRenderer>().sprite.name}, pipe {Point(pipe.GetPosition(0))} {Point(pipe.GetPosition(1))} {Point(pipe.GetPosition(2))}");
        }
        foreach (SoundEmitter emitter in new[] { blueEmitter, pinkEmitter })
        {
            lines.Add($"{emitter.gameObject.name}: {(emitter.GetIsEmitting() ? "on" : "off")}, volume {emitter.GetComponent<AudioSource>().volume:0.00}");
        }
        lines.Add("analyzer: " + analyzer.GetComponent<SpriteRenderer>().sprite.name);
        return string.Join(Environment.NewLine, lines);
    }

    private static string Point(Vector3 point) => $"({point.x:0.00}, {point.y:0.00})";

    private static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged", float box = 0)
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.position = new Vector2(x, y);
        made.transform.parent = parent;
        if (box > 0)
        {
            made.AddComponent<BoxCollider2D>().size = new Vector2(box, box);
        }
        return made;
    }

    private static SoundEmitter MakeEmitter(SoundEmitter.SoundType type, float x)
    {
        GameObject emitterObject = Make(type + " emitter", x, 4, null, "SoundEmitter", 2);
        AudioSource source = emitterObject.AddComponent<AudioSource>();
        source.clip = Clip(type + " clip", 10);
        source.volume = 0;
        SoundEmitter emitter = emitterObject.AddComponent<SoundEmitter>();
        emitter.soundType = type;
        emitter.soundStartDelay = 1;
        emitter.soundWaveLength = 2;
        return emitter;
    }

    private static Modulator MakeModulator(string name, float x)
    {
        GameObject modulatorObject = Make(name, x, 0, null, "Item", 1);
        SpriteRenderer look = modulatorObject.AddComponent<SpriteRenderer>();
        LineRenderer pipe = modulatorObject.AddComponent<LineRenderer>();
        Modulator modulator = Fill(modulatorObject.AddComponent<Modulator>());
        modulator.pipeEnd = Make(name + " pipe end", x, 0, modulatorObject.transform, "PipeEnd", 0.2f);
        look.sprite = modulator.modulatorBlank;
        pipe.material = modulator.pipeLineBlank;
        pipe.positionCount = 3;
        for (int i = 0; i < 3; i++)
        {
            pipe.SetPosition(i, modulatorObject.transform.position);
        }
        return modulator;
    }

    private static AudioClip Clip(string name, float length = 0.25f) => new AudioClip { name = name, length = length };

    /// <summary>
    /// Fills each sprite, material and clip field with a blank placeholder named after it.
    /// </summary>
    private static T Fill<T>(T behaviour)
    {
        foreach (FieldInfo field in typeof(T).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(behaviour, Clip(field.Name));
            }
            else if (field.FieldType == typeof(Sprite) || field.FieldType == typeof(Material))
            {
                UnityEngine.Object art = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
                art.name = field.Name;
                field.SetValue(behaviour, art);
            }
        }
        return behaviour;
    }
}
