/*
 * Puts materialList[camo] on this object's MeshRenderer; an index past the list throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class CamoItem : MonoBehaviour
{
    //Индекс = номер камуфляжа, 0 без камуфляжа
    public List<Material> materialList;

    public void SetMesh(int camo)
    {
        GetComponent<MeshRenderer>().material = materialList[camo];
    }
}
