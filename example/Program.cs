/*
 * Runs the game as a console host: Main calls Load once, then turns each input line into one Frame
 * and prints that frame's screen as a single text line, until Application.quitRequested is set or
 * input ends. Load rebuilds the static scene list, fills the FallingCube fields and sends Start.
 * Frame fakes the physics step before setting Input.keyDown and sending Update, so a key pressed
 * in a frame affects movement from the next frame on. The static cube field,
 * GameObject.sceneObjects and Input.keyDown are shared across these steps and with the tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Übernimmt Unitys Teil: baut die Szene und spielt je Eingabezeile einen Frame
public static class Program
{
    public static FallingCube cube;

    public static void Main()
    {
        Load();
        string line;
        // quitRequested is checked before the next line is read, so after the frame that asks to
        // quit, the remaining input lines are never consumed.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Frame(line));
        }
    }

    // Baut die Szene; jedes Objekt heißt wie das Feld, das es füllt
    public static void Load()
    {
        // sceneObjects is static, so without this a repeated Load would keep cubes placed in an
        // earlier game.
        GameObject.sceneObjects.Clear();
        GameObject cubeObject = new GameObject("FallingCube");
        cubeObject.transform.position = new Vector3(0, 6, 0);
        cubeObject.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        Rigidbody rb = cubeObject.AddComponent<Rigidbody>();
        rb.drag = 4;
        rb.useGravity = false;
        MeshRenderer renderer = cubeObject.AddComponent<MeshRenderer>();
        cube = cubeObject.AddComponent<FallingCube>();
        cube.placedCubePrefab = new GameObject("placedCubePrefab") { tag = "PlacedCube" };
        cube.placedCubePrefab.AddComponent<MeshRenderer>();
        //Das Prefab liegt nicht in der Szene
        GameObject.sceneObjects.Remove(cube.placedCubePrefab);
        cube.blueMaterial = new Material("Blue");
        cube.greenMaterial = new Material("Green");
        cube.purpleMaterial = new Material("Purple");
        cube.yellowMaterial = new Material("Yellow");
        renderer.material = cube.blueMaterial;
        cube.gameOverSound = new GameObject("gameOverSound").AddComponent<AudioSource>();
        cube.collisionSound = new GameObject("collisionSound").AddComponent<AudioSource>();
        cube.disappearSound = new GameObject("disappearSound").AddComponent<AudioSource>();
        cube.pointInfo = new GameObject("pointInfo").AddComponent<Text>();
        cube.pointInfo.text = "Punkte: 0";
        cube.manual = new GameObject("manual").AddComponent<Text>();
        cube.manual.text = "Pfeil nach unten: Start, Pfeiltasten: steuern";
        cube.bestPointsInfo = new GameObject("bestPointsInfo").AddComponent<Text>();
        // Through SendMessage so that Start is reached even if FallingCube declares it private.
        cube.SendMessage("Start");
    }

    // Ein Frame in Unitys Reihenfolge: Physik, Eingabe, Update, Bildschirm als Text
    public static string Frame(string line)
    {
        Transform t = cube.transform;
        if (cube.gameObject.activeSelf && cube.GetComponent<Rigidbody>().useGravity)
        {
            //Ruhehöhe: auf der Ebene (Oberkante -3) oder auf einem platzierten Würfel darunter
            float rest = -3 + t.localScale.y / 2;
            foreach (GameObject placed in GameObject.FindGameObjectsWithTag("PlacedCube"))
            {
                Transform p = placed.transform;
                // The strict comparison means cubes whose edges only touch do not support each
                // other: with scale 0.95 and centres 1 apart, the half sum is 0.95, which is not
                // below 1.
                if (Math.Abs(p.position.x - t.position.x) < (p.localScale.x + t.localScale.x) / 2
                    && Math.Abs(p.position.z - t.position.z) < (p.localScale.z + t.localScale.z) / 2)
                {
                    // On top of a placed cube at -2.525 the rest height is -2.525 + 0.95 = -1.575;
                    // the highest supporting cube wins.
                    rest = Math.Max(rest, p.position.y + (p.localScale.y + t.localScale.y) / 2);
                }
            }
            // One unit per frame, clamped to rest: from 6 the cube passes 5 … -2, then max(-3,
            // -2.525) gives -2.525.
            t.position = new Vector3(t.position.x, Math.Max(t.position.y - 1, rest), t.position.z);
            // Exact equality holds because the line above assigns rest itself when it clamps.
            if (t.position.y == rest)
            {
                cube.SendMessage("OnCollisionEnter", new Collision());
            }
        }
        // TryParse also accepts numbers such as "9", which IsDefined rejects; empty and button
        // lines give null, so no key is pressed.
        Input.keyDown = Enum.TryParse(line, out KeyCode key) && Enum.IsDefined(key) ? key : null;
        if (line == "Neustarten")
        {
            cube.OnNewGameButtonClick();
        }
        else if (line == "Beenden")
        {
            cube.OnCancelButtonClick();
        }
        if (cube.gameObject.activeSelf)
        {
            cube.SendMessage("Update");
        }
        List<string> screen = new List<string> { cube.pointInfo.text };
        if (cube.manual.gameObject.activeSelf)
        {
            screen.Add(cube.manual.text);
        }
        screen.Add(cube.bestPointsInfo.text);
        screen.Add("Würfel " + t.position + " " + t.localScale + " " + cube.GetComponent<MeshRenderer>().material.name);
        screen.Add("Platzierte Würfel: " + GameObject.FindGameObjectsWithTag("PlacedCube").Length);
        // Each flag is cleared once shown, so a sound appears only in the frame in which it was
        // played.
        foreach (AudioSource sound in new[] { cube.collisionSound, cube.gameOverSound, cube.disappearSound })
        {
            if (sound.played)
            {
                screen.Add(sound.gameObject.name);
                sound.played = false;
            }
        }
        if (!cube.gameObject.activeSelf)
        {
            screen.Add("Game Over");
        }
        // Remove drops only the first empty entry, for example bestPointsInfo while no best score
        // exists, so the join does not produce an empty field between separators.
        screen.Remove("");
        return string.Join(" | ", screen);
    }
}
