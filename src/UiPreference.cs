/*
 * Edits the look and move sensitivity preferences. Opening the panel copies each saved value into
 * its slider, and OK writes the sliders back, saves, and tells UiControl to reapply its settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Preference
{
    public enum Type { LookSense, LookZoomSense, MoveSense }
}

public class UiPreference : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    public Dictionary<Preference.Type, Slider> slides;

    private bool isOn;
    public GameObject rootGo;

    public void Toggle()
    {
        isOn = !isOn;
        rootGo.SetActive(isOn);

        if (isOn)
        {
            // ui load

            foreach (var pair in slides) {
                slides[pair.Key].value = User.ins.s.preferences[pair.Key];
            }
        }
    }

    public void OnClikck_ok()
    {
        print("..sadflksdf");

        // system save
        foreach (var pair in slides)
        {
            // Only keys present in slides are written back.
            User.ins.s.preferences[pair.Key] = slides[pair.Key].value;
        }
        User.ins.SaveAllAndSync();
        if (UiControl.ins)
            UiControl.ins.OnAfterCtrlSSetted();


    }
}
