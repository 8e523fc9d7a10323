// Schlichter Ersatz für die Unity-Engine: nur was FallingCube und der Host im Beispiel brauchen
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Nimmt das Objekt aus der Szene
        public static void Destroy(GameObject obj) => GameObject.sceneObjects.Remove(obj);

        // Legt eine Kopie des Prefabs (Tag, Skalierung, Material) an der Position in die Szene
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Only tag, scale and material carry over, and the copy joins the scene list at once;
            // Unity's Instantiate clones every component of the original.
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.position = position;
            copy.transform.localScale = original.transform.localScale;
            copy.AddComponent<MeshRenderer>().material = original.GetComponent<MeshRenderer>().material;
            return copy;
        }
    }

    public class GameObject : Object
    {
        // Die Objekte der Szene
        public static readonly List<GameObject> sceneObjects = new List<GameObject>();
        public string tag;
        public bool activeSelf = true;
        public readonly Transform transform = new Transform();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            sceneObjects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive objects stay in sceneObjects and FindGameObjectsWithTag still returns them,
        /// whereas Unity's FindGameObjectsWithTag returns only active objects.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public static GameObject[] FindGameObjectsWithTag(string tag) => sceneObjects.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        // Ruft eine Methode beim Namen auf, auch eine private, wie Unity es tut
        public void SendMessage(string methodName, object value = null)
        {
            // Only this component is searched, and a missing method leaves method null, so Invoke
            // throws; Unity's SendMessage reaches every MonoBehaviour on the GameObject and logs
            // an error when none has the method.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(this, value == null ? null : new[] { value });
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity;
    }

    public class Rigidbody : Component
    {
        public bool useGravity;
        public float drag;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class AudioSource : Component
    {
        // Spielt nichts, merkt nur, dass der Sound lief
        public bool played;

        public void Play() => played = true;
    }

    public class Collision
    {
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow
    }

    public static class Input
    {
        // Die Taste, die der Host in diesem Frame drückt
        public static KeyCode? keyDown;

        public static bool GetKeyDown(KeyCode key) => keyDown == key;
    }

    public static class Random
    {
        // Die obere Grenze ist ausgeschlossen
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public static class PlayerPrefs
    {
        // Datei mit den Werten, je Zeile "Schlüssel=Wert"
        public static string path = "PlayerPrefs.txt";

        private static Dictionary<string, int> Read()
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, int>();
            }
            return File.ReadLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        // Sagt dem Host, dass er enden soll
        public static bool quitRequested;

        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
