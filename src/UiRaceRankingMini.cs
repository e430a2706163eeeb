/*
 * Shows a small race ranking of player names. ToggleOn shows the list and takes the exposed
 * controllables from GameManager, and Update_ rebuilds one name row per controllable. LateUpdate
 * reorders the rows every 0.3 s by x position. ToggleOn must run before Update_, since Update_
 * reads exposedCtrls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using CivilizationBuildingSystem;

public class UiRaceRankingMini : MonoBehaviour
{
    public class Li
    {
        public Controllable ctrl;
        public Transform rootTr;
        public Text txt_name;
    }
    public static UiRaceRankingMini ins;
    [SerializeField]
    private GameObject pLi;
    [SerializeField]
    private Transform liRoot;

    private List<Controllable> exposedCtrls;

    private List<Li> lis = new List<Li>();

    private void Awake()
    {
        liRoot.gameObject.SetActive(false);
        pLi.SetActive(false);
        ins = this;
    }

    public void ToggleOn()
    {
        liRoot.gameObject.SetActive(true);
        // Turning the component on or off also starts or stops the LateUpdate reordering.
        enabled = true;

        exposedCtrls = GameManager.ins.GetExposedCtrls();
    }

    public void ToggleOff()
    {
        liRoot.gameObject.SetActive(false);
        enabled = false;
    }

    /// <summary>
    /// Destroys all existing rows and builds new ones. A row's name is set from the Photon owner's
    /// NickName only when the owner exists; otherwise the prefab's text stays.
    /// </summary>
    public void Update_()
    {
        for (int i = 0; i < lis.Count; i++)
        {
            Destroy(lis[i].rootTr.gameObject);
        }
        lis.Clear();

        for (int i = 0; i < exposedCtrls.Count; i++)
        {
            Controllable ctrl = exposedCtrls[i];

            GameObject go = Instantiate(pLi);
            go.SetActive(true);

            Transform tr = go.AttachTo(liRoot,Vector2.zero);
            
            Li li = new Li() { ctrl = ctrl,rootTr = tr,txt_name = tr.Find("txt_name").GetComponent<Text>() };
            if (ctrl.pView.owner != null)
            {
                li.txt_name.text = ctrl.pView.owner.NickName;
            }

            lis.Add(li);
        }
    }

    float t;
    private void LateUpdate()
    {
        t += Time.deltaTime;
        if (t < 0.3f)
            return;
        t = 0;

        // The rows are sorted by ascending x, and each is moved to the first sibling in turn, so
        // the largest x ends up on top. For example, x values 1, 5 and 3 sort to 1, 3, 5 and are
        // displayed as 5, 3, 1.
        lis.Sort((a, b) => a.ctrl.tr.position.x.CompareTo(b.ctrl.tr.position.x));
        for (int i = 0; i < lis.Count; i++)
        {
            lis[i].rootTr.SetAsFirstSibling();
        }
    }
}
