/*
 * Writes whichever of an int or a string value changed last into the Text on the same object,
 * skipping a null string. FindText looks up by object name, inactive objects included.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VTextValue : MonoBehaviour
{
    public IntReactiveProperty value;
    public StringReactiveProperty valueString;

    void Awake()
    {
        var text = GetComponent<Text>();
        value.Subscribe(x => text.text = x.ToString()).AddTo(this);
        valueString.Where(x => x != null).Subscribe(x => text.text = x).AddTo(this);
    }

    public static VTextValue FindText(string name)
    {
        return Resources.FindObjectsOfTypeAll<VTextValue>().FirstOrDefault(x => x.name == name);
    }
}
