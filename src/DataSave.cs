using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class DataSave
{
    public int coin;//игровая валюта
    public int version;
    public List<ItemLock> itemLockList;//Список для закрытого
    public List<PartSet> partEquipLis;//Список перечня экипировки
    public List<int> camoEquipList;
    [System.Serializable]
    public class ItemLock
    {
        public string nameObjId;//Имя объекта
        public bool isLock;//открыт/заблокирован
        public ItemLock(string nameObjId, bool isLock)
        {
            this.nameObjId = nameObjId;
            this.isLock = isLock;
        }
    }
    [System.Serializable]
    public class PartSet
    {
        public List<int> numEquipPart;//номер экипировки для этого сета
        public PartSet(List<int> numEquipPart)
        {
            this.numEquipPart = numEquipPart;
        }
    }
}
