/*
 * Drives aiming and target practice. Dragging on the attached Image moves a crosshair transform
 * inside clamp limits, and periodic raycasts turn the weapon toward what it points at and scale a
 * laser dot. OnEnable wires UniRx streams that all end on disable. They cover per-frame shake and
 * aim-camera follow, ammo and laser reactions, the aim toggle, and target-mode switching that
 * schedules animator timers. RayShot is called from outside and casts the same ray as the periodic
 * cast. It spawns decals, adds coins by ring number and kicks the crosshair. The streams share
 * isAim, timerAim, targetMode and the shake offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;

public class TouchPadWeapon : MonoBehaviour
{
    /// <summary>
    /// Supplies the current weapon, ammo, laser, trigger, scope and edit-mode state read everywhere
    /// below. It must be assigned, since OnEnable reads it before anything else.
    /// </summary>
    public GameMode gameMode;
    public Camera cam;
    public Camera camWeapon;
    /// <summary>
    /// While not aiming this transform is rotated toward the raycast point. While aiming its local
    /// rotation is reset to identity.
    /// </summary>
    public Transform trans;

    [Header("Префабы и Объекты")]
    public GameObject[] decalShotPrefabM;
    public Transform laserPointTrans;
    [Header("Настройки")]
    public float kSensitivity = 5;
    public float fieldOfView = 35f;
    public float fieldOfViewAim = 25f;

    public Vector3 camPositon;

    /// <summary>
    /// Set to 0.5 on every aim change and counted down only while aiming. While it is positive the
    /// aim camera and weapon lerp into place, and after that they snap each frame.
    /// </summary>
    private float timerAim = 0.5f;

    /// <summary>
    /// Half-ranges of the random crosshair offset on x and y. The offset is re-rolled every 0.5 s.
    /// </summary>
    public Vector2 shakeAimV2;//Тряска в прицеле
    [Header("Параметры")]
    public Vector3 downPointV3;
    public Vector3 dragPointV3;
    public Vector3 pointV3;
    public Vector3 deltaDragV3;

    public BoolReactiveProperty isAim = new BoolReactiveProperty();
    [Header("Прицел")]
    public Transform rayCasterTrans;
    /// <summary>
    /// The crosshair's local x and y are limited to plus or minus these values, and z is forced to
    /// 0.
    /// </summary>
    public Vector2 clampRayCasterPositionVector2;

    [Header("Мишени")]
    public MeshRenderer[] targetMesh;
    public Color[] materialLightColor;
    public Color[] haloLightColor;
    public bool isMoveTarget;
    private Image image;
    /// <summary>
    /// Values 0, 1 and 2 select the three target behaviours set up in the targetMode subscription.
    /// Any value above 0 counts as moving targets when scoring.
    /// </summary>
    public IntReactiveProperty targetMode = new IntReactiveProperty();
    /// <summary>
    /// Accumulates frame time only in mode 2, to re-run that mode every 3 s.
    /// </summary>
    private float timerChangeTarget;
    public List<VStateAnimator> targetAnimatorList;
    void OnEnable()
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        // In edit mode this returns before any subscription is made, so nothing on this component
        // reacts.
        if (gameMode.isEditMode.Value)
        {
            return;
        }
        // Resets the camera before subscribing, so each enable starts out of aim on the first
        // target mode.
        SetCamPos();//Устанавливаем камеру в позицию по умолчанию
        isAim.Value = false;
        targetMode.Value = 0;
        //ДАТИЧИК НАЖАТИЯ
        image.OnBeginDragAsObservable().TakeUntilDisable(this).Subscribe(e =>
        {
            // Down and drag points start at the same touch point, so the first drag delta is
            // measured from the touch itself.
            downPointV3 = cam.ScreenToWorldPoint(e.position);
            dragPointV3 = cam.ScreenToWorldPoint(e.position);
        });
        //ДАТИЧИК ДРОГГА 
        image.OnDragAsObservable().TakeUntilDisable(this).Subscribe(e =>
        {
            pointV3 = cam.ScreenToWorldPoint(e.position);//текущая позиция пальца
            deltaDragV3 = pointV3 - dragPointV3;//Получаем отклонение
            // Depth is dropped before scaling. dragPointV3 is then advanced, so each drag event
            // adds only the movement since the previous event.
            deltaDragV3 = new Vector3(deltaDragV3.x, deltaDragV3.y, 0) * kSensitivity;
            rayCasterTrans.position += deltaDragV3;
            dragPointV3 = pointV3;
        });
        //Постоянный RayCast
        Observable.Interval(TimeSpan.FromSeconds(0.1f)).TakeUntilDisable(this).Subscribe(_ =>
        {
            RaycastHit hit;
            // Every 0.1 s a ray runs from the crosshair along the direction from the weapon camera
            // through it. On a hit the laser scale becomes clamp01(70/distance), so 140 units
            // gives 0.5 and 70 or less gives 1. A miss leaves the scale unchanged.
            if (Physics.Raycast(rayCasterTrans.position, rayCasterTrans.position - camWeapon.transform.position, out hit))//проверка H помех
            {
                laserPointTrans.localScale = Vector3.one * Mathf.Clamp01(70 / hit.distance);
            }
            if (!isAim.Value)
            {
                // On a miss hit.collider is null, so the weapon looks at a point 100 times the
                // camera-to-crosshair offset beyond the crosshair. The 0.1 s tween matches the
                // raycast interval.
                trans.DOLookAt(hit.collider != null ? hit.point : rayCasterTrans.position + (rayCasterTrans.position - camWeapon.transform.position) * 100f, 0.1f);
            }
            else
            {
                trans.localRotation = Quaternion.identity;
            }
        });
        //Тряска
        Vector3 v3Rand = new Vector3(UnityEngine.Random.Range(-shakeAimV2.x, shakeAimV2.x), UnityEngine.Random.Range(-shakeAimV2.y, shakeAimV2.y));
        Observable.Interval(TimeSpan.FromSeconds(0.5f)).TakeUntilDisable(this).Subscribe(_ =>
        {
            v3Rand = new Vector3(UnityEngine.Random.Range(-shakeAimV2.x, shakeAimV2.x), UnityEngine.Random.Range(-shakeAimV2.y, shakeAimV2.y));
        });
        // Each frame the shake offset is added to the crosshair's current position. Because it is
        // added every frame, the crosshair drifts in that direction until a clamp edge or the next
        // roll.
        Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(_ =>

        {
            Vector3 v3Temp = rayCasterTrans.localPosition;
            if (gameMode.currentWeapon.typeWeapon != Weapon.TypeWeapon.pistol)//Рандом для автоматического
            {
                // For non-pistols the shake is scaled by triggerPush clamped to 0.5–1. For pistols
                // the factor is 2.5 while the trigger is held and 0.5 otherwise.
                v3Temp += v3Rand * Mathf.Clamp(gameMode.triggerPush.Value, 0.5f, 1f);
            }
            else//Рандом для пистолета
            {
                v3Temp += v3Rand * (gameMode.isTrigger.Value ? 2.5f : 0.5f);
            }
            rayCasterTrans.localPosition = SetClampPosition(v3Temp, clampRayCasterPositionVector2);
            if (isAim.Value)//прицел
            {
                timerAim -= Time.deltaTime;
                if (timerAim > 0f)
                {
                    // Lerps by deltaTime*10 toward the crosshair's x and y plus the offset for the
                    // equipped scope, keeping each transform's own z. Both offset arrays need an
                    // entry for every scope index. The return also pauses the mode-2 timer for
                    // these frames.
                    camWeapon.transform.position = Vector3.Lerp(camWeapon.transform.position, new Vector3(rayCasterTrans.position.x, rayCasterTrans.position.y, camWeapon.transform.position.z) +
                       gameMode.currentWeapon.offsetCamAim[gameMode.numEquipScope.Value], Time.deltaTime * 10f);
                    gameMode.mainWeaponTrans.position = Vector3.Lerp(gameMode.mainWeaponTrans.position, new Vector3(rayCasterTrans.position.x, rayCasterTrans.position.y, gameMode.mainWeaponTrans.position.z) +
                       gameMode.currentWeapon.offsetAim[gameMode.numEquipScope.Value], Time.deltaTime * 10f);
                    return;
                }
                else
                {
                    camWeapon.transform.position = (new Vector3(rayCasterTrans.position.x, rayCasterTrans.position.y, camWeapon.transform.position.z) +
                       gameMode.currentWeapon.offsetCamAim[gameMode.numEquipScope.Value]);
                    gameMode.mainWeaponTrans.position = (new Vector3(rayCasterTrans.position.x, rayCasterTrans.position.y, gameMode.mainWeaponTrans.position.z) +
                       gameMode.currentWeapon.offsetAim[gameMode.numEquipScope.Value]);
                }
            }
            //Если мишень мины
            if (targetMode.Value == 2)
            {
                timerChangeTarget += Time.deltaTime;
                if (timerChangeTarget >= 3f)
                {
                    timerChangeTarget = 0f;
                    targetMode.SetValueAndForceNotify(targetMode.Value);
                }
            }

        });

        //ДАТЧИКИ
        //Потрачен патрон
        gameMode.ammo.TakeUntilDisable(this).Subscribe(x =>
        {
            // Zero ammo tweens to the colours at index 0, and any other count to index 1. Every
            // mesh needs a Light, and both colour arrays need two entries.
            if (x == 0)
            {
                foreach (var item in targetMesh)
                {
                    item.material.DOColor(materialLightColor[0], 0.2f);
                    item.GetComponent<Light>().DOColor(haloLightColor[0], 0.2f);
                }
            }
            else
            {
                foreach (var item in targetMesh)
                {
                    item.material.DOColor(materialLightColor[1], 0.2f);
                    item.GetComponent<Light>().DOColor(haloLightColor[1], 0.2f);
                }
            }
        });

        //Лазер
        gameMode.isLaser.TakeUntilDisable(this).Subscribe(b =>
        {
            laserPointTrans.gameObject.SetActive(b);
            // The crosshair sprite shows only when the laser is off and not aiming. The aim
            // handler applies the same rule.
            laserPointTrans.parent.GetComponent<SpriteRenderer>().enabled = b == false && isAim.Value == false;
        });

        //Кнопка прицел
        VButton.onClick.Where(x => x.nameObject == "aim").TakeUntilDisable(this)
        .Subscribe(_ =>
        {
            isAim.Value = !isAim.Value;
        });
        //Смена позиции камеры
        isAim.DelayFrame(1).TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("aim").state.Value = (b ? 1 : 0);
            //Прицельное приспособление
            if (gameMode.currentWeapon.aimCanvasObj != null)
            {
                gameMode.currentWeapon.aimCanvasObj.SetActive(b);
            }
            laserPointTrans.parent.GetComponent<SpriteRenderer>().enabled = b == false && gameMode.isLaser.Value == false;
            float t = 0.5f;
            // Restarts the 0.5 s lerp phase of the per-frame aim follow.
            timerAim = 0.5f;
            camWeapon.DOFieldOfView(b ? fieldOfViewAim : fieldOfView, t);
            if (!b)
            {
                // b is false here, so the weapon returns to fireModeCamPositon. Ten steps 0.01 s
                // apart then scale the crosshair by 0.89, giving 0.89^10, about 0.31, so x = 1
                // ends near 0.31.
                gameMode.mainWeaponTrans.DOMove(b ? gameMode.currentWeapon.fireModeCamAimPositon : gameMode.currentWeapon.fireModeCamPositon, t);
                SetCamPos();
                Observable.Interval(TimeSpan.FromSeconds(0.01f)).TakeUntilDisable(this).Take(10).Subscribe(_ =>
                {
                    Vector3 v3Temp = rayCasterTrans.localPosition;
                    v3Temp *= 0.89f;
                    rayCasterTrans.localPosition = SetClampPosition(v3Temp, clampRayCasterPositionVector2);
                });
            }
            else
            {
                // Only depth is tweened here, because the per-frame aim follow sets x and y. Scope
                // index 2 uses the aim position's z, and every other scope uses the normal z.
                if (gameMode.numEquipScope.Value == 2)//Если коллиматор
                {
                    gameMode.mainWeaponTrans.DOMoveZ(gameMode.currentWeapon.fireModeCamAimPositon.z, t);
                }
                else
                {
                    gameMode.mainWeaponTrans.DOMoveZ(gameMode.currentWeapon.fireModeCamPositon.z, t);
                }
            }
        });

        //Кнопка выбора мишени
        VButton.onClick.Where(x => x.nameObject == "target_setting").TakeUntilDisable(this)
        .Subscribe(_ =>
        {
            VUIAnimator.SetDefault("target_setting");
            VUIAnimator.SetState("target_setting", 1);
        });
        VButton.onClick.Where(x => x.nameObject == "back_target_setting").TakeUntilDisable(this)
        .Subscribe(_ =>
        {
            VUIAnimator.SetState("target_setting", 0);
        });
        VButton.onClick.Where(x => x.nameObject == "target_mode").TakeUntilDisable(this)
        .Subscribe(x =>
        {
            // The pressed button's id becomes the target mode.
            targetMode.Value = x.id;
            VUIAnimator.SetState("target_setting", 0);
        });
        // Collects the timers started by modes 1 and 2. Clearing it on each mode change disposes
        // them, so an old mode's schedule stops firing.
        CompositeDisposable cd = new CompositeDisposable();//Пытаемся убить у вдрг ССущетсвующих таймеров
        targetMode.TakeUntilDisable(this).Subscribe(x =>
        {
            cd.Clear();
            isMoveTarget = x > 0;
            //Обычный
            if (x == 0)
            {
                // Mode 0 shows all three targets and tweens each animator from its current value
                // to 0.5.
                TargetShowHide();
                for (int i = 0; i < targetAnimatorList.Count; i++)
                {
                    targetAnimatorList[i].TweenAnimator(0.5f, targetAnimatorList[i].stateValue.Value, 0.5f, from: true);

                }
            }
            //Кабан
            if (x == 1)
            {
                TargetShowHide();
                for (int i = 0; i < targetAnimatorList.Count; i++)
                {
                    // A per-iteration copy, so each closure keeps its own index.
                    int ii = i;
                    // Mode 1 starts each target at once and again every 5 s. stateValue is set to
                    // 1 and tweened, then one second later set back to 0 and tweened again.
                    Observable.Interval(TimeSpan.FromSeconds(5f)).StartWith(0).TakeUntilDisable(this).Subscribe(_ =>
                  {
                      targetAnimatorList[ii].stateValue.Value = 1f;
                      targetAnimatorList[ii].TweenAnimator(1f, 1f, 0, from: true);
                    Observable.Timer(TimeSpan.FromSeconds(1f)).TakeUntilDisable(this).Subscribe(__ =>
                      {
                        targetAnimatorList[ii].stateValue.Value = 0f;
                          targetAnimatorList[ii].TweenAnimator(4f, 0f, 1, from: true);
                      }).AddTo(cd);
                  }).AddTo(cd);
                }
            }
            //Летучие Мины
            if (x == 2)
            {
                // Mode 2 hides all three targets and turns off their colliders, then 0.5 s later
                // sets each stateValue to 0.
                TargetShowHide(false);
                for (int i = 0; i < targetAnimatorList.Count; i++)
                {
                    int ii = i;
                    targetAnimatorList[ii].TweenAnimator(0.5f, targetAnimatorList[ii].stateValue.Value, 0f, from: true);
                    Observable.Timer(TimeSpan.FromSeconds(0.5f)).TakeUntilDisable(this).Subscribe(__ =>
                    {
                        targetAnimatorList[ii].stateValue.Value = 0f;
                        targetAnimatorList[ii].TweenAnimator(0.5f, 0f, 1, from: true);
                    }).AddTo(cd);
                }

                // After a random delay of 0–1 s, randTar picks one target: below 0.33 left, below
                // 0.66 mid, otherwise right, so 0.5 gives mid. Only that target's colliders are
                // turned back on. List indices 0, 1 and 2 are paired with left, mid and right.
                float rand = UnityEngine.Random.value;
                float randTar = UnityEngine.Random.value;
                Observable.Timer(TimeSpan.FromSeconds(rand)).TakeUntilDisable(this).Subscribe(__ =>
                {
                    VStateAnimator.PlayAnima("target", 0.3f, 0, UnityEngine.Random.value, from: true);
                    if (randTar < 0.33f)
                    {
                        VStateAnimator.PlayAnima("target_left", 0.3f, 1, 0f, from: false);
                        ColliderSwitch(targetAnimatorList[0].gameObject, true);
                    }
                    else if (randTar < 0.66f)
                    {
                        VStateAnimator.PlayAnima("target_mid", 0.3f, 1, 0f, from: false);
                        ColliderSwitch(targetAnimatorList[1].gameObject, true);
                    }
                    else
                    {
                        VStateAnimator.PlayAnima("target_right", 0.3f, 1, 0f, from: false);
                        ColliderSwitch(targetAnimatorList[2].gameObject, true);
                    }
                }).AddTo(cd);
            }
        });

    }

    /// <summary>
    /// Tweens the weapon camera back to camPositon, identity rotation and the normal field of view
    /// over 0.5 s.
    /// </summary>
    private void SetCamPos()
    {
        float t = 0.5f;
        camWeapon.transform.DOLocalMove(camPositon, t);
        camWeapon.transform.DORotateQuaternion(Quaternion.identity, t);
        camWeapon.DOFieldOfView(fieldOfView, t);
    }
    private void ColliderSwitch(GameObject obj, bool isOn = true)
    {
        // GetComponentsInChildren without the inactive flag skips colliders on inactive children.
        List<Collider> cols = obj.GetComponentsInChildren<Collider>().ToList();
        cols.ForEach(x => x.enabled = isOn);
    }
    /// <summary>
    /// Plays the show or hide animation on all three targets and sets their colliders to match.
    /// targetAnimatorList needs at least three entries.
    /// </summary>
    void TargetShowHide(bool isShow = true)
    {
        VStateAnimator.PlayAnima("target_left", 0.3f, isShow ? 1 : 0, isShow ? 0 : 1, from: true);
        VStateAnimator.PlayAnima("target_mid", 0.3f, isShow ? 1 : 0, isShow ? 0 : 1, from: true);
        VStateAnimator.PlayAnima("target_right", 0.3f, isShow ? 1 : 0, isShow ? 0 : 1, from: true);
        ColliderSwitch(targetAnimatorList[0].gameObject, isShow);
        ColliderSwitch(targetAnimatorList[1].gameObject, isShow);
        ColliderSwitch(targetAnimatorList[2].gameObject, isShow);
    }
    //Выстрел Трасировка
    public void RayShot()
    {
        RaycastHit hit;
        // Hits tagged target get decal 0 at scale 1 and are scored. Other surfaces get decal 1 at
        // scale 2. A miss places no decal, but the kick below still runs.
        if (Physics.Raycast(rayCasterTrans.position, rayCasterTrans.position - camWeapon.transform.position, out hit))//проверка H помех
        {
            if (hit.collider.tag == "target")//Мишень
            {
                SpawnDecal(hit, decalShotPrefabM[0]);
                ShotCost(hit);
            }
            else//Всё остальное
            {
                SpawnDecal(hit, decalShotPrefabM[1], 2);
            }
        }
        //Встряска
        Vector3 v3Temp = rayCasterTrans.localPosition;
        // Both streams run together. Frames 1–2 move the crosshair net +0.1 up each, frames 3–4
        // move it 0.1 down each, so it ends where it started unless a clamp cut a step.
        Observable.EveryUpdate().TakeUntilDisable(this).Take(2).Subscribe(_ =>
        {
            v3Temp = rayCasterTrans.localPosition;
            v3Temp += Vector3.up * 0.2f;
            rayCasterTrans.localPosition = SetClampPosition(v3Temp, clampRayCasterPositionVector2);
        });
        Observable.EveryUpdate().TakeUntilDisable(this).Take(4).Subscribe(_ =>
        {
            v3Temp = rayCasterTrans.localPosition;
            v3Temp += Vector3.down * 0.1f;
            rayCasterTrans.localPosition = SetClampPosition(v3Temp, clampRayCasterPositionVector2);
        });
    }
    //Спавн декалей (Трасировка)
    private void SpawnDecal(RaycastHit hit, GameObject prefab, float scale = 1)
    {
        // The decal faces into the surface and is parented to the hit collider, so it follows a
        // moving target. Its forward points into the surface, so subtracting forward moves it 0.1
        // outward. It gets a random roll and is destroyed after 10–30 s.
        GameObject hole = Instantiate(prefab, hit.point, Quaternion.LookRotation(-hit.normal));
        hole.transform.localScale = Vector3.one * scale;
        hole.transform.SetParent(hit.collider.transform);
        hole.transform.position -= hole.transform.forward * 0.1f;
        hole.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(-180f, 180f));
        Destroy(hole, UnityEngine.Random.Range(10f, 30f));
    }
    //Стоимость маркеров
    private void ShotCost(RaycastHit hit)
    {
        int pointNum = 0;
        // The collider's name is parsed as a ring number. Only 7 to 10 add coins, and other
        // numbers or non-numeric names add nothing. The moving-target list is used when
        // isMoveTarget is set, indexed by the shared choose value.
        if (int.TryParse(hit.collider.name, out pointNum))
        {
            switch (pointNum)
            {
                case 10:
                    Setting.Inst.COIN.Value += isMoveTarget ? gameMode.bulletCost2List[Setting.Inst.gb.choose].m10 : gameMode.bulletCostList[Setting.Inst.gb.choose].m10;
                    break;
                case 9:
                    Setting.Inst.COIN.Value += isMoveTarget ? gameMode.bulletCost2List[Setting.Inst.gb.choose].m9 : gameMode.bulletCostList[Setting.Inst.gb.choose].m9;
                    break;
                case 8:
                    Setting.Inst.COIN.Value += isMoveTarget ? gameMode.bulletCost2List[Setting.Inst.gb.choose].m8 : gameMode.bulletCostList[Setting.Inst.gb.choose].m8;
                    break;
                case 7:
                    Setting.Inst.COIN.Value += isMoveTarget ? gameMode.bulletCost2List[Setting.Inst.gb.choose].m7 : gameMode.bulletCostList[Setting.Inst.gb.choose].m7;
                    break;
            }
        }
    }
    private Vector3 SetClampPosition(Vector3 pos, Vector2 clampV2)
    {
        // Clamps x and y and sets z to 0, so (3, -1, 5) with limits (2, 2) becomes (2, -1, 0).
        return new Vector3(Mathf.Clamp(pos.x, -clampV2.x, clampV2.x), Mathf.Clamp(pos.y, -clampV2.y, clampV2.y), 0);
    }
    void OnDisable()
    {
        //Прицельное приспособление
        if (gameMode.currentWeapon.aimCanvasObj != null)
        {
            gameMode.currentWeapon.aimCanvasObj.SetActive(false);
        }
    }
}
