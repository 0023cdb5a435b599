// The host: makes the start object of the chosen program with what its scene held, then runs
// the engine stand-in's player loop on the commands of standard input or of a file.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// The first argument picks which scene to build, and the exit code is 2 for a missing or
    /// unknown name and 0 once the player loop returns.
    /// </summary>
    static int Main(string[] args)
    {
        // With no arguments the name is empty, which falls to the usage branch below.
        string program = args.Length > 0 ? args[0] : "";
        switch (program)
        {
            case "target": TargetScene.Build(); break;
            case "game": GameScene.Build(); break;
            case "launcher": LauncherScene.Build(); break;
            default:
                Console.Error.WriteLine("usage: Example.exe target|game|launcher [commands-file]");
                return 2;
        }
        // Build has already run, so the player loop starts with the scene's objects in place. A
        // second argument names a commands file; otherwise commands come from the console, and the
        // using block disposes whichever reader was chosen.
        using (TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In)
            Player.Run(input);
        return 0;
    }
}

// Helpers to lay out a scene: one unit per pixel, positions relative to the parent's centre.
static class Scene
{
    public static GameObject Make(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject go = new GameObject(name);
        return Place(go, parent, x, y, w, h);
    }

    /// <summary>
    /// Place sets the size through sizeDelta around the object's position, so x and y are the
    /// centre, not a corner.
    /// </summary>
    public static GameObject Place(GameObject go, Transform parent, float x, float y, float w, float h)
    {
        // With no parent the object stays at the root; false keeps the local values instead of the
        // old world position.
        if (parent != null)
            go.transform.SetParent(parent, false);
        // The cast throws if the object's transform is not a RectTransform.
        RectTransform rt = (RectTransform)go.transform;
        rt.localPosition = new Vector3(x, y, 0f);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    public static Image Picture(GameObject go, string sprite, bool raycast = true)
    {
        Image image = go.GetComponent<Image>();
        // A null sprite leaves the Image's current sprite as it is; Button relies on this.
        if (sprite != null)
            image.sprite = Resources.Load<Sprite>(sprite);
        image.raycastTarget = raycast;
        return image;
    }

    public static Text Label(GameObject go, string text)
    {
        // The label is sized from the parent's size at this moment, so Make or Place must come
        // first; resizing the parent later leaves the label unchanged.
        GameObject child = Make("Text", go.transform, 0, 0, ((RectTransform)go.transform).sizeDelta.x, ((RectTransform)go.transform).sizeDelta.y);
        Text label = child.GetComponent<Text>();
        label.text = text;
        // The label takes no raycasts, so a click on the text still lands on the object beneath
        // it.
        label.raycastTarget = false;
        return label;
    }

    public static Button Button(GameObject go, string text, UnityEngine.Events.UnityAction onClick)
    {
        // raycast defaults to true, so the button's own Image can be hit.
        Picture(go, null);
        if (text != null)
            Label(go, text);
        Button button = go.GetComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    public static Canvas Canvas(string name)
    {
        GameObject go = new GameObject(name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Canvas canvas = go.GetComponent<Canvas>();
        go.GetComponent<GraphicRaycaster>();
        return canvas;
    }
}
