/*
 * Drives a weapon viewer and shooting scene: it picks the weapon chosen in the shared settings,
 * shows its equipped parts and camo, and routes UI buttons, touch input and animation events into
 * reactive state. OnEnable runs SetStart before rx, so each ReactiveProperty subscription in rx
 * first fires with the start values and applies them straight away. A trigger press raises
 * triggerPush toward 1, and reaching 1 calls TriggerDown, which schedules Shot calls. Shot uses
 * ammoFake in edit mode and ammo in fire mode. Reload and Shot wait on named animator events to
 * spawn magazines and shells and to refill ammo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UniRx.Triggers;
using UnityStandardAssets.ImageEffects;


public class GameMode : MonoBehaviour
{
    public enum GroupPart
    {
        none,
        laser,
        magazine,
        silencer,
        scope,
        grip,
        camo
    }

    /// <summary>
    /// One catalogue entry; its index in partList is the number stored in the save data's
    /// equipped-part lists and passed as a button id.
    /// </summary>
    [Serializable]
    public struct Part
    {
        public GroupPart groupPart;

        public int id;

        public string enName;

        public string ruName;
    }

    [Header("Контроллеры")] public TouchPad touchPad;

    public TouchPadWeapon touchPadWeapon;

    [Header("Настройки")]
    [Tooltip("Время нажатия на крючок до удара курка")]
    public float timePushTrigger = 0.05f;

    [Tooltip("Время удара курка")] 
    public float timeBitHammer = 0.05f;

    [Header("Ресурсы и объекты")] 
    public List<Part> partList;

    public List<Weapon> weaponList;

    public List<PartItem> partItemList;

    public List<PartItem> camoItemList;

    public GameObject shellObj;

    public Transform mainWeaponTrans;

    public CanvasGroup[] modeCanvasGroup;

    [Header("Параметры")] 
    public Weapon currentWeapon;

    public IntReactiveProperty ammo;

    public IntReactiveProperty ammoFake;

    public FloatReactiveProperty triggerPush;

    [Header("Триггеры и состояния")] 
    public BoolReactiveProperty isEditMode;

    public IntReactiveProperty numEquipSilencer;

    public IntReactiveProperty numEquipLaser;

    public IntReactiveProperty numEquipScope;

    public BoolReactiveProperty isLaser;

    public BoolReactiveProperty isLight;

    public BoolReactiveProperty isCanReload;

    public BoolReactiveProperty isMagazine;

    public BoolReactiveProperty isTrigger;

    public BoolReactiveProperty isEditPart;

    [Header("Режим стрельбы")] 
    public List<Transform> startPositionTransList;

    public Twirl twirl;

    Tween twirlTween;

    /// <summary>
    /// Indexed by the chosen weapon; only reload is read here, as the coin price of a refill in
    /// fire mode.
    /// </summary>
    [Header("Данные которых не должно быть")] public List<BulletCost> bulletCostList;

    /// <summary>
    /// Same layout as bulletCostList, used instead of it while the extended magazine is equipped.
    /// </summary>
    public List<BulletCost> bulletCost2List;
    [System.Serializable]
    public class BulletCost
    {
        public int m10;
        public int m9;
        public int m8;
        public int m7;
        public int reload;
    }

    /// <summary>
    /// disAnimator holds the pending animation-event subscriptions of one reload, and disShot holds
    /// the running automatic-fire sequence; clearing either cancels that pending work.
    /// </summary>
    private CompositeDisposable dis,disAnimator,disShot;

    private void OnEnable()
    {
        dis = new CompositeDisposable();
        disAnimator = new CompositeDisposable();
        disShot = new CompositeDisposable();

        // Scenes other than build index 0 set up the settings and the Escape key themselves.
        if (SceneManager.GetActiveScene().buildIndex != 0) ManyScene();
        SetStart();

        rx();

        Application.targetFrameRate = 60;
    }

    private void rx()
    {
        //back
        VButton.onClick.Where(x => x.nameObject == "back_gamemode").TakeUntilDisable(gameObject).Subscribe(_ =>
        {
            SceneManager.LoadSceneAsync(0);
        });
        
        
        //edit
        VUIAnimator.SetDefault("parts");
        // Opening the parts or camo panel sets isEditPart, which stops touch pad presses from
        // pulling the trigger and releases any held trigger.
        VButton.onClick
            .Where(x => x.nameObject == "show_edit")
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                VUIAnimator.SetState("parts",1);
                isEditPart.Value = true;
                ShowPartPad();

                isTrigger.Value = false;
            });

        VButton.onClick
            .Where(x => x.nameObject == "hide_edit")
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                VUIAnimator.SetState("parts",0);
                isEditPart.Value = false;
            });

        VUIAnimator.SetDefault("camo");
        VButton.onClick
            .Where(x => x.nameObject == "show_camo")
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                VUIAnimator.SetState("camo",1);
                isEditPart.Value = true;
                ShowCamoPad();

                isTrigger.Value = false;
            });

        VButton.onClick
            .Where(x => x.nameObject == "hide_camo")
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                VUIAnimator.SetState("camo",0);
                isEditPart.Value = false;
            });

        VButton.onClick
            .Where(x => x.nameObject == "reload_edit")
            .TakeUntilDisable(this)
            .Subscribe(__ =>
            {
                // The price is read before the full-counter checks, but coins are only taken after
                // those checks pass.
                var cost = isMagazine.Value
                    ? bulletCost2List[Setting.Inst.gb.choose].reload
                    : bulletCostList[Setting.Inst.gb.choose].reload;

                // A counter that is already full returns before any coins are spent or any
                // animation starts.
                if (!isEditMode.Value) if (ammo.Value == (isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo)) return;
                
                if (isEditMode.Value) if (ammoFake.Value == (isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo)) return;

                
                // Reloading in edit mode is free and changes only ammoFake.
                if (isEditMode.Value)
                {
                    Reload();
                    isTrigger.Value = false;
                }
                else
                {
                    //деньги для перезарядки
                    if (Setting.Inst.COIN.Value >= cost)
                    {
                        Setting.Inst.COIN.Value -= cost;
                        Reload();

                        isTrigger.Value = false;
                    }
                    else
                    {
                        // With too few coins, an ad popup is offered instead; accepting it only
                        // adds coins and saves, and the player must press reload again.
                        VAdsPopup.Init(1, Setting.Inst.db.coinForAds, cost, Setting.Inst.COIN.Value);

                        VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                        {
                            Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;
                            Setting.Inst.SaveProgress();

                            VSound.Play("but_buy");
                        }).AddTo(VAdsPopup.disPopup);
                    }
                }
            });

        VButton.onClick.Where(x => x.nameObject == "laser").TakeUntilDisable(this).Subscribe(_ =>
        {
            // Laser and light exclude each other, e.g. light on and laser off, pressing laser
            // gives laser on and light on && !on = off.
            isLaser.Value = !isLaser.Value;
            isLight.Value &= !isLaser.Value;
        });

        VButton.onClick.Where(x => x.nameObject == "light").TakeUntilDisable(this).Subscribe(_ =>
        {
            isLight.Value = !isLight.Value;
            isLaser.Value &= !isLight.Value;
        });

        VButton.onClick.Where(x => x.nameObject == "mode_fire").TakeUntilDisable(this).Subscribe(x =>
        {
            

            VUIAnimator.SetState("parts", 0);
            VUIAnimator.SetState("camo", 0);
            isEditPart.Value = false;

            isEditMode.Value = false;
            isTrigger.Value = false;

            if (AdmobController.Instance != null) AdmobController.Instance.SceneLoading();
            
            // Entering fire mode clears hit decals, and the forced notify redraws the shared ammo
            // text from the real counter rather than ammoFake.
            ResetTarget();
            ammo.SetValueAndForceNotify(ammo.Value);
        });

        VButton.onClick.Where(x => x.nameObject == "mode_edit").TakeUntilDisable(this).Subscribe(x =>
        {
            isEditMode.Value = true;
            isTrigger.Value = false;
            if (AdmobController.Instance != null) AdmobController.Instance.SceneLoading();

            // Forces the shared ammo text to show the edit-mode counter again after a mode switch.
            ammoFake.SetValueAndForceNotify(ammoFake.Value);
        });

        VButtonLock.onClickLockButton.Where(x => x.nameObject == "part").TakeUntilDisable(this).Subscribe(x =>
        {
            var setting = Setting.Inst;
            var ds = setting.ds;
            // Button id 0 removes every equipped part of the chosen weapon; any other id is a
            // partList index.
            if (x.id == 0)
            {
                ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Clear();

                VSound.Play("atch_mount_02");
            }
            else if (ds.partEquipLis[setting.gb.choose].numEquipPart.Any(v => v == x.id))
            {
                ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Remove(x.id);

                VSound.Play("atch_mount_02");
            }
            else
            {
                // Equipping a part first removes every other part of the same group, e.g. with
                // scopes at partList indices 3 and 4 and index 3 equipped, pressing 4 leaves only
                // 4.
                List<int> delList=new List<int>();
                var listTemp = partList.Where(v => v.groupPart == partList[x.id].groupPart).ToList();
                for (int i = 0; i < listTemp.Count; i++)
                {
                    delList.Add(partList.IndexOf(listTemp[i]));
                }
                
                for (int i = 0; i < delList.Count; i++)
                {
                    if (ds.partEquipLis[setting.gb.choose].numEquipPart.Any(v => v == delList[i]))
                    {
                        ds.partEquipLis[setting.gb.choose].numEquipPart.Remove(delList[i]);
                    }
                }
                
                ds.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Add(x.id);
                VSound.Play("atch_mount_01");
            }

            // Redraws the selection marks, then applies the new equipment to the model and to the
            // silencer, laser, magazine and scope states.
            ShowPartPad();
            EquipParts();
        });

        VButtonLock.onClickLockButton.Where(x => x.nameObject == "camo").TakeUntilDisable(this).Subscribe(x =>
        {
            var ds = Setting.Inst.ds;
            if (x.id == 0)
            {
                ds.camoEquipList[Setting.Inst.gb.choose] = 0;
                VSound.Play("atch_mount_02");
            }
            else
            {
                ds.camoEquipList[Setting.Inst.gb.choose] = x.id;
                VSound.Play("atch_mount_01");
            }

            EquipCamo();
            ShowCamoPad();
        });

        ammo.TakeUntilDisable(this).Subscribe(x =>
        {
            // ammo and ammoFake write the same text, so whichever changed last is shown; the mode
            // switches force a notify to put the correct one back.
            VTextValue.FindText("ammo_edit").valueString.Value =
                x + "/" + (isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo);
        });

        ammoFake.TakeUntilDisable(this).Subscribe(x =>
        {
            VTextValue.FindText("ammo_edit").valueString.Value =
                x + "/" + (isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo);
        });

        // Touch pad presses start the gradual ramp; the shot button below also jumps triggerPush
        // to 1 so it fires at once.
        TouchPad.onDownPointer.TakeUntilDisable(this).Where(e => !isEditPart.Value).Subscribe(e =>
        {
            isTrigger.Value = true;
        });

        TouchPad.onUpPointer.TakeUntilDisable(this).Where(e => !isEditPart.Value).Subscribe(e =>
        {
            isTrigger.Value = false;
        });

        //триггер
        VButton.GetButton("shot").image.OnPointerDownAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            isTrigger.Value = true;
            triggerPush.Value = 1;
        });
        // The release is handled one frame after pointer up.
        VButton.GetButton("shot").image.OnPointerUpAsObservable().TakeUntilDisable(this).DelayFrame(1).Subscribe(_ =>
        {
            isTrigger.Value = false;
        });

        var disTrigger = new CompositeDisposable();

        isTrigger.TakeUntilDisable(this).Subscribe(b =>
        {
            // Each trigger change cancels the ramp running in the other direction, so only one
            // interval ever moves triggerPush.
            disTrigger.Clear();

            if (b)
            {
                //нажатие на крючок
                Observable.Interval(TimeSpan.FromSeconds(0.01f))
                    .TakeUntilDisable(this)
                    .StartWith(0)
                    .TakeWhile(_ => triggerPush.Value != 1)
                    .Subscribe(_ =>
                    {
                        // Step is 1/(time/0.01); with 0.05 s that is 0.2 per tick, so from 0 the
                        // start tick and four interval ticks give 0.2, 0.4, 0.6, 0.8, 1.0, with
                        // Clamp01 capping overshoot.
                        if (timePushTrigger != 0)
                            triggerPush.Value =
                                Mathf.Clamp01(triggerPush.Value + (1f / (timePushTrigger / 0.01f)));
                        else triggerPush.Value = 1;
                    }).AddTo(disTrigger);
            }
            else
            {
                //обнаружение отпущенного крючка
                Observable.Interval(TimeSpan.FromSeconds(0.01f))
                    .TakeUntilDisable(this)
                    .StartWith(0)
                    .TakeWhile(_ => triggerPush.Value != 0)
                    .Subscribe(_ =>
                    {
                        if (timePushTrigger != 0)
                            triggerPush.Value =
                                Mathf.Clamp01(triggerPush.Value - (1f / (timePushTrigger / 0.01f)));
                        else triggerPush.Value = 0;
                    }).AddTo(disTrigger);
            }
        });


        // ReactiveProperty only emits on change, so a held trigger calls TriggerDown once on
        // reaching 1 and again only after it drops below 1.
        triggerPush.TakeUntilDisable(this).Subscribe(x =>
        {
            VStateAnimator.SetStateValue("trigger", x);

            if (x == 1) TriggerDown();
        });

        // While a reload runs the reload button ignores touches, so a second reload cannot start.
        isCanReload.TakeUntilDisable(this).Subscribe(b => { VButton.GetButton("reload_edit").image.raycastTarget = b; });
        
                isLaser.TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("laser").state.Value = b ? 1 : 0;

            // Laser parts use ids 0–1 on pistols and 2–3 on other weapons; every candidate's first
            // extra object is switched off before the equipped one is set.
            for (int i = currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2; i <
                                                                                       (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 2 : 4);
                i++)
            {
                GetPartWeapon(GroupPart.laser, i).dopObjList[0].gameObject.SetActive(false);
            }


            if (numEquipLaser.Value == 0) return;

            // Maps numEquipLaser 1 or 2 to a part id, e.g. a rifle with value 2 gives 2 + 2 - 1 =
            // 3.
            GetPartWeapon(GroupPart.laser,
                numEquipLaser.Value + (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2) - 1).dopObjList[0]
                .gameObject
                .SetActive(b);
        });

        isLight.TakeUntilDisable(this).Subscribe(b =>
        {
            VButton.GetButton("light").state.Value = b ? 1 : 0;

            for (int i = currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2; i <
                                                                                       (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 2 : 4);
                i++)
            {
                var p = GetPartWeapon(GroupPart.laser, i);
                // Only parts with a second extra object have a light to switch.
                if (p.dopObjList.Count > 1) p.dopObjList[1].gameObject.SetActive(false);
            }

            if (numEquipLaser.Value == 0) return;

            var n =
                GetPartWeapon(GroupPart.laser,
                    numEquipLaser.Value + (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2) - 1);
            if (n.dopObjList.Count > 1) n.dopObjList[1].gameObject.SetActive(b);
        }
        );

        isMagazine.TakeUntilDisable(this).Subscribe(b =>
        {
            // The extended magazine hides the stock magazine mesh and refills the active counter
            // to the new capacity.
            currentWeapon.magazineObj.GetComponent<MeshRenderer>().enabled =
                !b;

            if (!isEditMode.Value) ammo.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
            else ammoFake.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
        });

        isEditPart.TakeUntilDisable(this).Subscribe(b =>
        {
            touchPad.isOffset = b;

            // Moves the touch pad view to its offset or normal position over 0.5 s when the edit
            // panel opens or closes.
            if (b) touchPad.GoStart(true, 0.5f);
            else touchPad.GoStart(false, 0.5f);
        });

        numEquipLaser.TakeUntilDisable(this).Subscribe(x =>
        {
            // Re-applies the laser and light flags to the newly equipped part's objects.
            isLaser.SetValueAndForceNotify(isLaser.Value);
            isLight.SetValueAndForceNotify(isLight.Value);

            // The laser button shows for laser part 1, or for either part on a pistol; the light
            // button only for part 2.
            VButton.GetButton("laser").gameObject
                .SetActive(x == 1 || (x > 1 && currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol));
            VButton.GetButton("light").gameObject.SetActive(x == 2);
        });

        // Skip(1) drops the initial true set by SetStart, so the mode animation only runs on real
        // switches.
        isEditMode.Skip(1).TakeUntilDisable(this).Subscribe(ChangeMode);

        // Captured once at start; the LateUpdate below pins the weapon here.
        var posTemp = currentWeapon.transform.localPosition;
        
        
        // During an edit-mode reload the weapon is put back to this spot and unrotated every
        // LateUpdate, after animation has moved it.
        Observable.EveryLateUpdate().TakeUntilDisable(this).Where(_ => isEditMode.Value && !isCanReload.Value).Subscribe(_ =>
        {
            currentWeapon.transform.localRotation = Quaternion.identity;
            currentWeapon.transform.localPosition = posTemp;
        });
        
        
        // These two subscriptions live until the component is destroyed, not until it is disabled.
        Setting.Inst.COIN.Subscribe(x => { VTextValue.FindText("coin").value.Value = x; }).AddTo(this);
        
        //реклама
        VButton.onClick
            .Where(x => x.nameObject == "ads_game")
            .Subscribe(__ =>
            {
                VSound.Click();
                VAdsPopup.Init(0, Setting.Inst.db.coinForAds, 0, 0);

                VAdsPopup.eventOk.Take(1).Subscribe(_ =>
                {
                    Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;
                    Setting.Inst.SaveProgress();
                }).AddTo(VAdsPopup.disPopup);
            }).AddTo(this);

    }

    void TriggerDown()
    {
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            // Pistols fire one shot per pull: the hammer animates, then Shot runs after
            // timeBitHammer in edit mode or at once in fire mode.
            VStateAnimator.SetStateValue("hammer", 1);
            VStateAnimator.PlayAnima("hammer", timeBitHammer, 1, 0);

            Observable.Timer(TimeSpan.FromSeconds(isEditMode.Value ? timeBitHammer : 0)).Subscribe(_ => { Shot(); });
        }
        else
        {
            // Automatic weapons cancel any earlier burst, then fire every timeShot seconds while
            // triggerPush stays at 1.
            disShot.Clear();
            Observable.Interval(TimeSpan.FromSeconds(currentWeapon.timeShot))
                .StartWith(0)
                .Delay(TimeSpan.FromSeconds(isEditMode.Value ? timeBitHammer : 0))
                .TakeWhile(_ => triggerPush.Value == 1)
                .Take((isEditMode.Value ? ammoFake.Value : ammo.Value) + 1)
                .TakeUntilDisable(this)
                .Subscribe(_ => { Shot(); }).AddTo(disShot);
        }
    }

    void Shot()
    {
        if (currentWeapon.typeWeapon != Weapon.TypeWeapon.pistol)
            VStateAnimator.PlayAnima("hammer", timeBitHammer, 1, 0);

        // Firing needs rounds in the counter of the current mode and no reload in progress;
        // otherwise the empty click plays.
        if ((ammo.Value > 0 && isCanReload.Value && !isEditMode.Value) ||
            (ammoFake.Value > 0 && isCanReload.Value && isEditMode.Value))
        {
            // Only fire mode casts the hit ray; edit mode is a dry fire with sound, animation and
            // shells.
            if (!isEditMode.Value) touchPadWeapon.RayShot();

            if (numEquipSilencer.Value == 0)
            {
                // The sound name comes from the weapon index plus one, e.g. choice 0 gives
                // "wp_01_shot".
                VSound.Play("wp_0" + (Setting.Inst.gb.choose + 1) + "_shot", pitch: Random.Range(0.8f, 1.2f));
            }
            else
            {
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
                    VSound.Play("pist_silencer", pitch: Random.Range(0.8f, 1.2f));
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg)
                    VSound.Play("smg_silencer", pitch: Random.Range(0.8f, 1.2f));
                if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl)
                    VSound.Play("rif_silencer", pitch: Random.Range(0.8f, 1.2f));
            }

            currentWeapon.animator.SetTrigger("isShot");
            // The shell is ejected when the shot animation raises its "shell" event, and the
            // subscription ends after that one event.
            VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "shell").Take(1).Subscribe(_ =>
            {
                SpawnShell();
            });

            VStateAnimator.PlayAnima("hammer", timeBitHammer * 2, 0, 1);
            // numEquipSilencer is 0, 1 or 2, so particleList is read at those indices.
            currentWeapon.particleList[numEquipSilencer.Value].Play();


            if (!isEditMode.Value) ammo.Value--;
            else ammoFake.Value--;
        }
        else
        {
            VSound.Play("atch_mag_empty", pitch: Random.Range(0.8f, 1.2f));
        }
    }

    void Reload()
    {
        // Drops any event subscriptions left from an earlier reload before adding this reload's
        // set.
        disAnimator.Clear();

        // Blocks Shot and the reload button until the "reload" animation event sets this back.
        isCanReload.Value = false;

        currentWeapon.animator.SetTrigger("isReload");
        VStateAnimator.SetStateValue("hammer", 0);

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "magazine").Take(1).Subscribe(_ =>
        {
            // Spawns a copy of the magazine at the weapon's magazine, detaches it and lets physics
            // drop it with a random spin for 2 seconds.
            var o = VLab.spawnObj(currentWeapon.magazineObj, currentWeapon.magazineObj.transform);
            o.transform.SetParent(null);

            var rb = o.AddComponent<Rigidbody>();
            rb.angularVelocity = Vector3.up * Random.Range(-5f, 5f) + Vector3.right * Random.Range(-5f, 5f) +
                                 Vector3.forward * Random.Range(-5f, 5f);
            Destroy(o, 2);
        }).AddTo(disAnimator);

        if (currentWeapon.isHammer)
        {
            VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "hammer").Take(1).Subscribe(_ =>
            {
                VStateAnimator.PlayAnima("hammer", timeBitHammer * 2, 0, 1);
            }).AddTo(disAnimator);
        }

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "reload").Take(1).Subscribe(_ =>
        {
            // The refill happens at the animation's "reload" event, not when the reload starts, so
            // cancelling the animation leaves the counter unchanged.
            if (!isEditMode.Value) ammo.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
            else ammoFake.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
            isCanReload.Value = true;
        }).AddTo(disAnimator);

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "magout").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol) VSound.Play("pist_magout");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg) VSound.Play("smg_magout");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl) VSound.Play("rif_magout");
        }).AddTo(disAnimator);

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "magin").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol) VSound.Play("pist_magin");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg) VSound.Play("smg_magin");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl) VSound.Play("rif_magin");
        }).AddTo(disAnimator);

        VAnimatorEvent.eventAnima.TakeUntilDisable(this).Where(s => s == "slider").Take(1).Subscribe(_ =>
        {
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol) VSound.Play("pist_slider");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.smg) VSound.Play("smg_slider");
            if (currentWeapon.typeWeapon == Weapon.TypeWeapon.rifl) VSound.Play("rif_slider");
        }).AddTo(disAnimator);
    }

    void SpawnShell()
    {
        // The shell is detached from the weapon so it keeps flying when the weapon moves.
        var shell = VLab.spawnObj(shellObj, currentWeapon.shellPath);
        shell.transform.SetParent(null);
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            VLab.findChildObj(shell.transform, "shell_handgun_2").SetActive(true);
        }
        else
        {
            VLab.findChildObj(shell.transform, "shell_rifle_2").SetActive(true);
        }

        var rb = shell.GetComponent<Rigidbody>();
        // Pistol shells fly up and right; weapon choice 3 ejects to the left; all others eject to
        // the right.
        if (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
        {
            rb.velocity = Vector3.up * Random.Range(25f, 50f) + Vector3.right * Random.Range(0f, 20f) +
                          Vector3.back * Random.Range(-5f, 0f);
        }
        else if(Setting.Inst.gb.choose==3)
        {
            rb.velocity = Vector3.up * Random.Range(-10f, 10f) + Vector3.left * Random.Range(25f, 50f) +
                          Vector3.back * Random.Range(-10f, 10f);
        }
        else
        {
            rb.velocity = Vector3.up * Random.Range(-10f, 10f) + Vector3.right * Random.Range(25f, 50f) +
                          Vector3.back * Random.Range(-10f, 10f);
        }

        rb.angularVelocity = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f));

        Destroy(shell, 5);
    }

    void SetStart()
    {
        // The weapon index from the settings selects the active model; every other weapon in the
        // list is hidden.
        currentWeapon = weaponList[Setting.Inst.gb.choose];
        foreach (var w in weaponList)
        {
            w.gameObject.SetActive(w == currentWeapon);
        }

        touchPadWeapon.gameObject.SetActive(false);

        VSound.Play("fon", true);

        EquipParts();
        EquipCamo();

        isCanReload.Value = true;

        isLaser.Value = false;
        isLight.Value = false;

        // The scene starts in edit mode, and the fire-mode canvas is hidden instantly with a
        // zero-length fade.
        isEditMode.Value = true;

        modeCanvasGroup[1].blocksRaycasts = false;
        modeCanvasGroup[1].DOFade(0, 0);
        VStateAnimator.PlayAnima("hammer", timeBitHammer * 2, 0, 1);
        mainWeaponTrans.rotation = Quaternion.identity;

        touchPad.SetZoom(touchPad.defaultZoom, false);
        touchPad.Orbit(0, 0);

        // Sets the fire-mode counter to full capacity; ammoFake keeps its own value.
        ammo.Value = isMagazine.Value ? currentWeapon.ammoPlus : currentWeapon.ammo;
    }

    public void ShowPartPad()
    {
        DataSave saveData = Setting.Inst.ds;
        for (var i = 0; i < partItemList.Count; i++)
        {
            // Entry 0 is the remove-all button and never shows a selection mark.
            if (i == 0)
            {
                partItemList[i].selectImage.gameObject.SetActive(false);
            }
            else
            {
                // Items whose group and id are not among the current weapon's parts are hidden.
                if (!currentWeapon.partsList.Any(x => x.groupPart == partItemList[i].groupPart && x.id == partItemList[i].id))
                {
                    partItemList[i].gameObject.SetActive(false);
                    
                }
                else
                {
                    partItemList[i].GetComponent<VButtonLock>().chooseID = Setting.Inst.gb.choose;
                    // Switching the item off and on makes its components' OnEnable handlers run
                    // again with the new chooseID.
                    partItemList[i].gameObject.SetActive(false);
                    partItemList[i].gameObject.SetActive(true);
                }

                // Marks the item if its index is in the equipped list, so partItemList order must
                // match partList order.
                partItemList[i].selectImage.gameObject.SetActive(
                    saveData.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(x => x == i)
                );
            }
        }
    }

    public void ShowCamoPad()
    {
        DataSave saveData = Setting.Inst.ds;
        for (var i = 0; i < camoItemList.Count; i++)
        {
            if (i == 0)
            {
                camoItemList[i].selectImage.gameObject.SetActive(false);
            }
            else
            {
                camoItemList[i].GetComponent<VButtonLock>().chooseID = Setting.Inst.gb.choose;
                camoItemList[i].gameObject.SetActive(false);
                camoItemList[i].gameObject.SetActive(true);
                // Camo item i is marked when the stored camo index for this weapon equals i.
                camoItemList[i].selectImage.gameObject.SetActive(saveData.camoEquipList[Setting.Inst.gb.choose] == i);
            }
        }
    }

    public void EquipParts()
    {
        foreach (var p in currentWeapon.partsList)
        {
            // Each part model of the weapon is shown only if the matching partList index is in the
            // weapon's equipped list.
            p.mainObj.SetActive(IsEquipPart(p.groupPart, p.id));
        }

        // The checks below turn the equipped list into the numbered states that rx reacts to.
        CheckSilencer();
        CheckLaser();
        CheckMagazine();
        CheckScope();
    }

    public void EquipCamo()
    {
        // Every CamoItem in the scene is set to the stored camo index of the chosen weapon.
        var items = FindObjectsOfType<CamoItem>();
        foreach (var item in items)
        {
            item.SetMesh(Setting.Inst.ds.camoEquipList[Setting.Inst.gb.choose]);
        }
    }

    private bool IsEquipPart(GroupPart groupPart, int id)
    {
        var saveData = Setting.Inst.ds;
        // Looks up the partList index of the part with this group and id, then tests the weapon's
        // equipped list for it.
        return saveData.partEquipLis[Setting.Inst.gb.choose].numEquipPart.Any(v =>
            v == partList.FindIndex(x => x.groupPart == groupPart && x.id == id));
    }

    private void OnDisable()
    {
        disAnimator.Clear();
        dis.Clear();
        // Progress is saved whenever the component is disabled, including on leaving the scene.
        if (Setting.Inst != null) Setting.Inst.SaveProgress();
        VSound.DestroyAllSounds();
    }

    void CheckSilencer()
    {
        // Maps silencer id 0 to 1 and id 1 to 2, with 0 meaning none; the forced notify fires even
        // when the value is unchanged.
        if (IsEquipPart(GroupPart.silencer, 0)) numEquipSilencer.SetValueAndForceNotify(1);
        else if (IsEquipPart(GroupPart.silencer, 1)) numEquipSilencer.SetValueAndForceNotify(2);
        else numEquipSilencer.SetValueAndForceNotify(0);
    }

    void CheckLaser()
    {
        // Uses the same 0–1 pistol and 2–3 other-weapon id ranges as the laser subscriptions.
        if (IsEquipPart(GroupPart.laser, currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2))
            numEquipLaser.SetValueAndForceNotify(1);
        else if (IsEquipPart(GroupPart.laser, 1 + (currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol ? 0 : 2)))
            numEquipLaser.SetValueAndForceNotify(2);
        else numEquipLaser.SetValueAndForceNotify(0);
    }

    void CheckMagazine()
    {
        isMagazine.Value = IsEquipPart(GroupPart.magazine, 0);
    }

    void CheckScope()
    {
        int id = 0;

        if (IsEquipPart(GroupPart.scope, 0)) id = 1;
        // If both scopes are listed, scope id 1 wins and gives 2.
        if (IsEquipPart(GroupPart.scope, 1)) id = 2;

        for (int i = 0; i < 2; i++)
        {
            if (currentWeapon.partsList.Any(x => x.groupPart == GroupPart.scope && x.id == i))
                foreach (var w in GetPartWeapon(GroupPart.scope, i).dopObjList)
                {
                    // The extra objects of the scope parts are shown only when no scope is
                    // equipped.
                    w.gameObject.SetActive(id == 0);
                }
        }

        numEquipScope.Value = id;
    }

    Weapon.Parts GetPartWeapon(GroupPart groupPart, int id)
    {
        // Returns the default Parts value when the weapon has no part with this group and id.
        return currentWeapon.partsList.FirstOrDefault(x => x.groupPart == groupPart && x.id == id);
    }

    void ChangeMode(bool isEdit)
    {
        var duration = 0.5f;

        twirl.enabled = true;
        // Kills a running twirl first so quick mode switches do not leave two tweens writing the
        // angle.
        if (twirlTween != null) twirlTween.Kill();
        twirlTween = DOVirtual.Float(0, 360, duration, x => { twirl.angle = x; }).SetEase(Ease.Linear).OnComplete(() =>
        {
            twirl.enabled = false;
        });

        // Edit mode moves the weapon to the first start position; fire mode moves it to the
        // weapon's own fire-mode position.
        if (isEdit) mainWeaponTrans.DOMove(startPositionTransList[isEdit ? 0 : 1].position, duration);
        else mainWeaponTrans.DOMove(currentWeapon.fireModeCamPositon, duration);
            mainWeaponTrans.DORotateQuaternion(Quaternion.identity, duration);

        
        // Only one touch input is active at a time: the weapon pad in fire mode and the orbit pad
        // in edit mode.
        touchPadWeapon.gameObject.SetActive(!isEdit);
        touchPad.gameObject.SetActive(isEdit);
        // Canvas 0 holds the edit-mode UI and canvas 1 the fire-mode UI; only the visible one
        // takes raycasts.
        modeCanvasGroup[0].blocksRaycasts = isEdit;
        modeCanvasGroup[0].DOFade(isEdit ? 1 : 0, duration);

        modeCanvasGroup[1].blocksRaycasts = !isEdit;
        modeCanvasGroup[1].DOFade(isEdit ? 0 : 1, duration);
    }

    public void ResetTarget()
    {
        // Removes every object tagged "decal" in the scene.
        var objects=GameObject.FindGameObjectsWithTag("decal");
        for (int i = 0; i < objects.Length; i++)
        {
            Destroy(objects[i]);
        }
    }

    void ManyScene()
    {
        // Scenes loaded directly, not from build index 0, initialise the shared settings here.
        Setting.Inst.Init();

        if (AdmobController.Instance != null) AdmobController.Instance.SceneLoading();

        //Back
        Observable.EveryUpdate().TakeUntilDisable(gameObject).Subscribe(_ =>
        {
            // Escape returns to scene 0 until the game object is disabled.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                SceneManager.LoadSceneAsync(0);
            }
        });
    }
}
