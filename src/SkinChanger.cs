/*
 * Runs a skin preview and shop screen for the user's first pawn. ToggleOn spawns a copy of that
 * pawn at the origin, dresses it in its applied skins and shows the UI, and Update spins it while
 * the component is enabled. idx is the skin being viewed. Next and prev step idx within the pawn's
 * SkinSet, and UpdateUI picks the applied, apply or buy button and the lighting for it. Apply and
 * buy write into the user's saved pawn data, and OnClick_toggleOff destroys the preview and hides
 * the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinChanger : MonoBehaviour
{
    [SerializeField]
    GameObject root;
    [SerializeField]
    GameObject btnGo_applied, btnGo_apply, btnGo_buy;
    [SerializeField]
    Light mainLight;

    public static SkinChanger ins;

    Controllable ctrl;
    SkinController skinController;
    SkinSet skinSet;
    int idx;
    SkinDB skinDB;

    private void Awake()
    {
        // ins points at the most recently awakened instance. The UI stays hidden until ToggleOn.
        ins = this;
        root.SetActive(false);
    }

    void Start()
    {
        skinDB = Resources.Load<SkinDB>("skinDB");
        // Disabled so that Update does not touch ctrl before ToggleOn has assigned it.
        enabled = false;
    }

    void Update()
    {
        // 60 degrees per second about Y, one full turn every 6 seconds.
        ctrl.tr.rotation *= Quaternion.Euler(0, 60 * Time.deltaTime, 0);
    }

    public void ToggleOn()
    {
        Controllable ctrlPrefab = Resources.Load<Controllable>(User.ins.s.pawnSs[0].path);
        // The SkinSet is matched by prefab reference, so the SkinDB entry must point at the same
        // asset that is loaded from the pawn's path.
        skinSet = skinDB.skinSets.Find(x => x.ctrl == ctrlPrefab);

        ctrl = Instantiate(ctrlPrefab);
        ctrl.transform.position = Vector3.zero;
        ctrl.transform.rotation = Quaternion.identity;
        skinController = ctrl.GetComponent<SkinController>();

        // 적용된 스킨들을 입힌다.
        for (int i = 0; i < User.ins.s.pawnSs[0].appliedSkins.Count; i++)
        {
            // Each applied skin is put on in turn, and idx ends on the last one, so the screen
            // opens showing that skin. With no applied skins, idx keeps its earlier value.
            skinController.SetSkin(User.ins.s.pawnSs[0].appliedSkins[i]);
            idx = User.ins.s.pawnSs[0].appliedSkins[i];
        }

        UpdateUI();

        root.SetActive(true);
        enabled = true;
        Camera.main.backgroundColor = Color.grey;
    }

    void UpdateUI()
    {
        // Three states, checked in order: applied, owned but not applied, and not owned. Because
        // applied is checked first, an applied skin shows the applied button even though it is
        // also owned.
        if (User.ins.s.pawnSs[0].appliedSkins.Contains(idx))
        {
            btnGo_applied.SetActive(true);
            btnGo_apply.SetActive(false);
            btnGo_buy.SetActive(false);

            mainLight.intensity = 2f;
            mainLight.transform.localEulerAngles = new Vector3(160f, 0f, 0f);
        }
        else if (User.ins.s.pawnSs[0].skins.Contains(idx))
        {
            btnGo_applied.SetActive(false);
            btnGo_apply.SetActive(true);
            btnGo_buy.SetActive(false);

            mainLight.intensity = 2.5f;
            mainLight.transform.localEulerAngles = new Vector3(240f, 0f, 0f);
        }
        else
        {
            btnGo_applied.SetActive(false);
            btnGo_apply.SetActive(false);
            btnGo_buy.SetActive(true);
            btnGo_buy.transform.Find("txt_price").GetComponent<Text>().text = skinSet.skins[idx].price.ToString();

            mainLight.intensity = 1f;
            mainLight.transform.localEulerAngles = new Vector3(240f, 0f, 0f);
        }
    }

    public void OnClick_next()
    {
        // Stepping stops at the ends of skinSet.skins instead of wrapping; with 3 skins, idx stays
        // within 0..2. The spin is reset to identity so each new skin starts from the same pose.
        if (idx >= skinSet.skins.Count - 1)
        {
        }
        else
        {
            idx++;
            skinController.SetSkin(idx);
            ctrl.tr.rotation = Quaternion.identity;
            UpdateUI();
        }
    }

    public void OnClick_prev()
    {
        if (idx <= 0)
        {
        }
        else
        {
            idx--;
            skinController.SetSkin(idx);
            ctrl.tr.rotation = Quaternion.identity;
            UpdateUI();
        }
    }

    public void OnClick_apply()
    {
        // 같은 타입의 적용된 스킨 자리를 찾아서 교체
        int slot = 0;
        // slot stays 0 when no applied skin shares the type, so the first applied entry is
        // replaced. An empty appliedSkins list makes the indexed assignment throw.
        for (int i = 0; i < User.ins.s.pawnSs[0].appliedSkins.Count; i++)
        {
            if (skinSet.skins[User.ins.s.pawnSs[0].appliedSkins[i]].type == skinSet.skins[idx].type)
            {
                slot = i;
                break;
            }
        }

        User.ins.s.pawnSs[0].appliedSkins[slot] = idx;
        UpdateUI();
    }

    public void OnClick_buy()
    {
        // The purchase is saved and synced before the gold and profile UIs refresh, and each UI
        // refreshes only if its instance exists.
        if (User.ins.csd.gold >= skinSet.skins[idx].price)
        {
            User.ins.s.pawnSs[0].skins.Add(idx);
            User.ins.csd.gold -= skinSet.skins[idx].price;
            User.ins.SaveAllAndSync();

            if (UiGold.ins)
                UiGold.ins.UpdateUI(User.ins.csd.gold);

            if (UiUserProfile.ins)
                UiUserProfile.ins.UpdateUi();

            UpdateUI();
        }
        else
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold", "골드가 부족합니다."));
        }
    }

    public void OnClick_toggleOff()
    {
        // Restores the black camera background that ToggleOn switched to grey.
        Destroy(ctrl.gameObject);
        root.SetActive(false);
        enabled = false;
        Camera.main.backgroundColor = Color.black;
    }
}
