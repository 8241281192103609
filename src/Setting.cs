/*
 * Keeps one settings object across scene loads, reached through Inst, which Awake sets. Init reads
 * the DataSave PlayerPrefs entry, or "{}" when there is none, and pads both per-weapon lists so
 * index choose exists. SaveProgress copies coins back and writes the save.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class Setting : MonoBehaviour
{
    public static Setting Inst;
    public GameBase gb;
    public DataBase db;
    public DataSave ds;
    public IntReactiveProperty COIN;

    void Awake()
    {
        Inst = this;
        DontDestroyOnLoad(gameObject);
    }

    //Загрузка сохранения или новое
    public void Init()
    {
        ds = JsonUtility.FromJson<DataSave>(PlayerPrefs.GetString("DataSave", "{}"));
        while (ds.partEquipLis.Count <= gb.choose) ds.partEquipLis.Add(new DataSave.PartSet(new List<int>()));
        while (ds.camoEquipList.Count <= gb.choose) ds.camoEquipList.Add(0);
        COIN.Value = ds.coin;
    }

    public void SaveProgress()
    {
        ds.coin = COIN.Value;
        PlayerPrefs.SetString("DataSave", JsonUtility.ToJson(ds));
        PlayerPrefs.Save();
    }
}
