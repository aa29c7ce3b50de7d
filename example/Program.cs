// The start: does the Unity player's part. It loads scene 0, steps frames, and plays the opening as a player would:
// New game on the main menu, the limbo intro, then a second of walking right.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the game's opening without a person at the keys: after Scenes.Init it loads scene 0, then
/// advances frames through Host until each expected state appears, printing what it finds. The
/// sceneLoaded hook is attached before the first load so that scene 0's load is printed too. Any
/// errors Host collected are printed last.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Init(null);
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("> scene loaded: " + scene.buildIndex + " " + scene.path);
        Host.LoadScene(0);

        Menu menu = UnityEngine.Object.FindObjectOfType<Menu>();
        // Waits up to 20 s for the first child button under "Menu" to become interactable before
        // the label is read.
        Host.RunUntil(() => GameObject.Find("Menu").transform.GetChild(0).GetComponent<Button>().interactable, 20f);
        Console.WriteLine("> menu interactive, label: " + menu.comenzar_option.text);

        Console.WriteLine("> New game");
        menu.OcultarMenu(1);
        Host.Run(1f);
        menu.BotonPositivo();
        // The save file is checked only once scene 1 is active.
        Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 20f);
        string save = Application.persistentDataPath + "/EtherealSavedData.dat";
        Console.WriteLine("> save file " + save + (File.Exists(save) ? " written, level " + ValoresGlobales.instance.last_saved_level : " missing"));

        Host.RunUntil(() => Personaje.instance.puede_moverse, 120f);
        Console.WriteLine("> limbo intro done at " + Time.time.ToString("0.00") + " s, the player can move");

        // The position is read half a second after the axis returns to 0, so any movement in that
        // time is included.
        Vector3 before = Personaje.instance.transform.position;
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Host.SetAxis("Horizontal", 0f);
        Host.Run(0.5f);
        Console.WriteLine("> player moved from " + Show(before) + " to " + Show(Personaje.instance.transform.position));
        foreach (string error in Host.errors) Console.WriteLine("! " + error);
    }

    /// <summary>
    /// Only x and y are shown, each rounded to two decimals; z is dropped.
    /// </summary>
    static string Show(Vector3 v) { return "(" + v.x.ToString("0.00") + ", " + v.y.ToString("0.00") + ")"; }
}
