/*
 * A button that stays locked until it is paid for with coins or unlocked by an ad. OnEnable sets
 * cost to 0 when db.lockList has no entry for this nameObject and id, or when the save records
 * nameObject_id_chooseID (such as part_9_0) as unlocked; otherwise cost is the entry's value. A
 * click on an open button is passed on; cost -1 opens the ad popup. Sufficient coins pay and
 * unlock; otherwise an ad only grants coins.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

public class VButtonLock : MonoBehaviour, IPointerClickHandler
{
    public static Subject<VButtonLock> onClickLockButton = new Subject<VButtonLock>();
    public string nameObject;
    public int id;
    public int chooseID;
    public GameObject lockObj;
    int cost;//0_Открыто -1_Закрыто рекламой >0_Закрыто монетой

    string NameObjId => nameObject + "_" + id + "_" + chooseID;

    void OnEnable()
    {
        var s = Setting.Inst;
        var item = s.db.lockList.FirstOrDefault(x => x.nameObj == nameObject && x.id == id);
        cost = item == null || s.ds.itemLockList.Any(x => x.nameObjId == NameObjId && !x.isLock) ? 0 : item.cost;
        lockObj.SetActive(cost != 0);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var s = Setting.Inst;
        if (cost == 0)
        {
            onClickLockButton.OnNext(this);
        }
        else if (cost == -1)
        {
            VAdsPopup.Init(2, 0, 0, s.COIN.Value);
            VAdsPopup.eventOk.Take(1).Subscribe(_ => Unlock()).AddTo(VAdsPopup.disPopup);
        }
        else if (s.COIN.Value >= cost)
        {
            s.COIN.Value -= cost;
            Unlock();
        }
        else
        {
            VAdsPopup.Init(1, s.db.coinForAds, cost, s.COIN.Value);
            VAdsPopup.eventOk.Take(1).Subscribe(_ =>
            {
                s.COIN.Value += s.db.coinForAds;
                s.SaveProgress();
                VSound.Play("but_buy");
            }).AddTo(VAdsPopup.disPopup);
        }
    }

    void Unlock()
    {
        Setting.Inst.ds.itemLockList.Add(new DataSave.ItemLock(NameObjId, false));
        Setting.Inst.SaveProgress();
        OnEnable();
    }
}
