/*
 * Switches a ninja between an in-hand weapon and a back-mounted one in time with its animations.
 * Each timed switch is a coroutine kept in a field, so StopWeaponActions can cancel pending
 * switches before new ones start. HideWeapon(true) activates weapon and deactivates weaponBack;
 * false does the reverse.
 */
using UnityEngine;
using System.Collections;

public class HallPlayer_Ninja : HallPlayerBase
{
    public GameObject weapon;
    public GameObject weaponBack;

    public float actionWeaponStart = 2.0f;
    public float actionWeaponEnd = 2.4f;
    public float showWeaponStart = 0.4f;
    public float showWeaponEnd = 1.0f;

    IEnumerator weaponShowAction;
    IEnumerator weaponHideAction;

    public override void OnActived()
    {
        base.OnActived();

        HideWeapon(false);
        StopWeaponActions();
    }

    public override void OnInactive()
    {
        base.OnInactive();

        HideWeapon(false);
        StopWeaponActions();
    }

    protected override void PlayAction()
    {
        base.PlayAction();

        HideWeapon(false);
        StopWeaponActions();       

        weaponHideAction = HideWeapon(true, actionWeaponStart);
        weaponShowAction = HideWeapon(false, actionWeaponEnd);

        // Both coroutines start together, so with the defaults the weapon is out from 2.0 s to 2.4
        // s after the action begins. WaitForSeconds counts scaled time, unlike the base class's
        // unscaled idle timer.
        StartCoroutine(weaponHideAction);
        StartCoroutine(weaponShowAction);
    }

    public override void OnEnterShow()
    {
		showAudioKey = "ninja_show";

        base.OnEnterShow();

        HideWeapon(false);
        StopWeaponActions();

        weaponHideAction = HideWeapon(true, showWeaponStart);
        StartCoroutine(weaponHideAction);
    }

    public override void OnExitShow()
    {
        base.OnExitShow();

        // Forcing the weapon out first covers an exit that comes before the show's delayed switch
        // has fired. That way the delayed switch back always undoes a visible weapon.
        HideWeapon(true);
        StopWeaponActions();

        weaponShowAction = HideWeapon(false, showWeaponEnd);
        StartCoroutine(weaponShowAction);
    }

    void HideWeapon(bool isHide)
    {
        if (weapon)
        {
            weapon.SetActive(isHide);
        }

        if(weaponBack)
        {
            weaponBack.SetActive(!isHide);
        }
    }

    IEnumerator HideWeapon(bool isHide, float delay)
    {
        yield return new WaitForSeconds(delay);

        HideWeapon(isHide);
    }

    void StopWeaponActions()
    {
        if (weaponShowAction != null)
        {
            StopCoroutine(weaponShowAction);
        }

        if (weaponHideAction != null)
        {
            StopCoroutine(weaponHideAction);
        }

        weaponShowAction = null;
        weaponHideAction = null;
    }

}
