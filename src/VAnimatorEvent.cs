/*
 * Relays an animation event's string parameter to the static eventAnima subject.
 */
using UniRx;
using UnityEngine;

public class VAnimatorEvent : MonoBehaviour
{
    public static Subject<string> eventAnima = new Subject<string>();

    //Вызывается событием анимации
    public void AnimaEvent(string nameEvent)
    {
        eventAnima.OnNext(nameEvent);
    }
}
