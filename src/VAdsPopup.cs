/*
 * Shows one ad popup and reports its OK button. Init finds the popup even while inactive, shows
 * the type object at the given index, fills the texts and activates it; OnEnable then listens for
 * ads_ok and ads_cancel clicks until the popup is disabled. Subscriptions added to disPopup are
 * dropped when a popup opens and again when it closes.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VAdsPopup : MonoBehaviour
{
    public static Subject<Unit> eventOk = new Subject<Unit>();
    public static CompositeDisposable disPopup = new CompositeDisposable();
    //0_монеты за рекламу 1_не хватает монет 2_открыть рекламой
    public List<GameObject> typeObjList;
    public Text rewardText;
    public Text costText;
    public Text coinText;

    public static void Init(int type, int reward, int cost, int coin)
    {
        var popup = Resources.FindObjectsOfTypeAll<VAdsPopup>()[0];
        disPopup.Clear();
        for (int i = 0; i < popup.typeObjList.Count; i++) popup.typeObjList[i].SetActive(i == type);
        popup.rewardText.text = reward.ToString();
        popup.costText.text = cost.ToString();
        popup.coinText.text = coin.ToString();
        popup.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        VButton.onClick.Where(x => x.nameObject == "ads_ok").TakeUntilDisable(this).Subscribe(_ =>
        {
            // eventOk fires before Close clears disPopup, so the handlers added for this popup
            // still run once.
            eventOk.OnNext(Unit.Default);
            Close();
        });
        VButton.onClick.Where(x => x.nameObject == "ads_cancel").TakeUntilDisable(this).Subscribe(_ => Close());
    }

    void Close()
    {
        disPopup.Clear();
        gameObject.SetActive(false);
    }
}
