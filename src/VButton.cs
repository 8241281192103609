/*
 * A named, numbered UI button that publishes itself on the static onClick subject when clicked, so
 * listeners filter by nameObject and id. Its state shows only the stateObjList entry at that index
 * and hides the rest. A state outside the list hides them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VButton : MonoBehaviour, IPointerClickHandler
{
    public static Subject<VButton> onClick = new Subject<VButton>();
    public string nameObject;
    public int id;
    public IntReactiveProperty state;
    //Объекты состояний, показан объект с индексом state
    public List<GameObject> stateObjList;

    public Image image => GetComponent<Image>();

    void Awake()
    {
        state.Subscribe(x =>
        {
            for (int i = 0; i < stateObjList.Count; i++) stateObjList[i].SetActive(i == x);
        }).AddTo(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.OnNext(this);
    }

    public static VButton GetButton(string name)
    {
        return Resources.FindObjectsOfTypeAll<VButton>().FirstOrDefault(x => x.nameObject == name);
    }
}
