/*
 * Plain data carried by a weapon's object: its type and ammo counts, timing, animation and effect
 * hookups, camera and aim placement, and the parts it can mount. Each Parts entry ties a group and
 * id to a main object plus a list of further transforms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public enum TypeWeapon
    {
        pistol,
        smg,
        rifl
    }

    [Serializable]
    public class Parts
    {
        public GameMode.GroupPart groupPart;
        public int id;
        public GameObject mainObj;
        public List<Transform> dopObjList;
    }

    public TypeWeapon typeWeapon;
    public int ammo;
    public int ammoPlus;
    public float timeShot;
    public Animator animator;
    public List<ParticleSystem> particleList;
    public GameObject magazineObj;
    public bool isHammer;
    public Transform shellPath;
    public Vector3 fireModeCamPositon;
    public Vector3 fireModeCamAimPositon;
    public Vector3[] offsetCamAim;
    public Vector3[] offsetAim;
    public GameObject aimCanvasObj;
    public List<Parts> partsList;
}
