// The start: does Unity's part for the range scene. Loads it for the weapon given (GameBase.choose), runs
// 60 frames a second of game time and reads one command a line from standard input (see README).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

RangeScene.Load(args.Length > 0 ? int.Parse(args[0]) : 0);
string line;
while ((line = Console.ReadLine()) != null)
{
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0) continue;
    Console.WriteLine("> " + line);
    try
    {
        switch (a[0])
        {
            case "click": RangeScene.Click(a[1], a.Length > 2 ? int.Parse(a[2]) : -1); break;
            case "down": RangeScene.Down(a[1]); break;
            case "up": RangeScene.Up(a[1]); break;
            case "drag": RangeScene.Drag(a[1], float.Parse(a[2]), float.Parse(a[3])); break;
            case "key" when a[1] == "escape": Input.keysUp.Add(KeyCode.Escape); RangeScene.Wait(0); break;
            case "wait": RangeScene.Wait(float.Parse(a[1])); break;
            case "show": RangeScene.Show(a[1]); break;
            default: Console.WriteLine("commands: click NAME [ID], down NAME, up NAME, drag NAME DX DY, key escape, wait SECONDS, show NAME"); break;
        }
    }
    catch (Exception e)
    {
        Debug.LogError(e);
    }
}
SceneManager.LoadSceneAsync(0);
RangeScene.Wait(0);
