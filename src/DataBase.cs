using System.Collections.Generic;
using UnityEngine;

public class DataBase : ScriptableObject
{
    public List<ItemLock> lockList;//Список для закрытого
    public int coinForAds = 50;//Количество выданных монет за просмотр рекламы
    [System.Serializable]
    public class ItemLock
    {
        public string nameObj;//Имя объекта
        public int id;
        [Tooltip("0_Открыто -1_Закрыто рекламой 2_Закрыто монетой")]
        public int cost;//0_Открыто -1_Закрыто рекламой 2_Закрыто монетой
        public ItemLock(string nameObj, int id, int cost)
        {
            this.nameObj = nameObj;
            this.id = id;
            this.cost = cost;
        }
    }
    [System.Serializable]
    public class ItemCoins
    {
        public string nameObj;//Имя объекта
        public int id;
        public int cost;
    }
}
