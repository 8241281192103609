/*
 * Scrubs an Animator through the state named like its own GameObject, using stateValue as
 * normalised time; every change calls Animator.Play at that time. The static helpers reach only
 * active instances with the exact name. TweenAnimator kills any running tween and, with from set,
 * first jumps to startValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class VStateAnimator : MonoBehaviour
{
    //0..1 нормализованное время анимации
    public FloatReactiveProperty stateValue;
    Tween tween;

    void Awake()
    {
        var animator = GetComponent<Animator>();
        stateValue.Subscribe(x => animator.Play(name, 0, x)).AddTo(this);
    }

    public static void SetStateValue(string name, float value)
    {
        foreach (var a in Find(name)) a.stateValue.Value = value;
    }

    public static void PlayAnima(string name, float time, float startValue, float endValue, bool from = false)
    {
        foreach (var a in Find(name)) a.TweenAnimator(time, startValue, endValue, from);
    }

    static IEnumerable<VStateAnimator> Find(string name)
    {
        return FindObjectsOfType<VStateAnimator>().Where(x => x.name == name);
    }

    public void TweenAnimator(float time, float startValue, float endValue, bool from = false)
    {
        if (tween != null) tween.Kill();
        if (from) stateValue.Value = startValue;
        tween = DOVirtual.Float(stateValue.Value, endValue, time, x => stateValue.Value = x);
    }
}
