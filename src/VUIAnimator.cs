/*
 * Shows or hides panels by object name with no animation. State 1 activates every match, inactive
 * ones included, and any other value hides them.
 */
using System.Linq;
using UnityEngine;

public class VUIAnimator : MonoBehaviour
{
    //Состояние сразу, без анимации
    public static void SetDefault(string name)
    {
        SetState(name, 0);
    }

    //0_скрыт 1_показан
    public static void SetState(string name, int state)
    {
        foreach (var ui in Resources.FindObjectsOfTypeAll<VUIAnimator>().Where(x => x.name == name))
        {
            ui.gameObject.SetActive(state == 1);
        }
    }
}
