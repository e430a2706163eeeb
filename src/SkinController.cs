/*
 * Applies a skin from the shared SkinDB to this pawn's renderers. SetSkin finds the SkinSet whose
 * controllable has the same pawn path as this Pawn, then takes the skin at the given index. It
 * replaces every material slot of each renderer registered for that skin's type, then raises
 * e_onSkinChanged. Skin, SkinSet and SkinDB hold the data it reads.
 */
using UnityEngine;
using Photon;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class SkinController : SerializedMonoBehaviour
{
    // Lodlvl 별로 다른 값을 가질 수 있기 때문에 배열로 정의
    [SerializeField]
    Dictionary<Skin.Type, List<Renderer>> renderers;

    // 스킨을 바꿨을 때
    [SerializeField]
    UnityEvent e_onSkinChanged;

    Pawn pawn;

    private void Awake()
    {
        pawn = GetComponent<Pawn>();
    }

    [SerializeField]
    int minLodLvForShaderOpt = 2;

    // Item에서 호출 : Set_skin
    public void SetSkin(int _idx)
    {
        // Inventory에서 현재 캐릭터의 스킨셋을 가지고 타입별로 있는 지 체크합니다.
        var db = Resources.Load<SkinDB>("skinDB");
        // Matching by path lets an instantiated pawn find the set registered for its prefab. The
        // cast throws if a set's ctrl is not a Pawn.
        var skinSet = db.skinSets.Find(x => ((Pawn)x.ctrl).s.path == pawn.s.path);

        if (skinSet != null)
        {
            var skin = skinSet.skins[_idx];

            // 해당 부위에 있는 스킨 입히기
            var rds = renderers[skin.type];
            for (int i = 0; i < rds.Count; i++)
            {
                var newMats = new Material[rds[i].sharedMaterials.Length];
                for (int j = 0; j < newMats.Length; j++)
                {
                    // The renderer's list position i stands for its LOD level. From
                    // minLodLvForShaderOpt up (default 2), each slot gets its own copy of the skin
                    // material using the Mobile/Diffuse shader, while lower entries share
                    // skin.mat. With four renderers, 0 and 1 share and 2 and 3 get copies.
                    if (i >= minLodLvForShaderOpt)
                    {
                        var newMat = new Material(skin.mat);
                        newMat.shader = Shader.Find("Mobile/Diffuse");
                        newMats[j] = newMat;
                    }
                    else
                    {
                        newMats[j] = skin.mat;
                    }
                }

                // Replaces all slots at once; the slot count follows the renderer's existing
                // sharedMaterials length.
                rds[i].materials = newMats;
            }
        }

        // Raised even when no SkinSet matched and nothing changed.
        e_onSkinChanged.Invoke();
    }
}

[System.Serializable]
public class Skin
{
    public enum Type
    {
        FullBody = 0
    }

    public Type type;
    public JLang.Data name;
    public float price;

    public Material mat;
    public MeshRenderer mesh;
}

[System.Serializable]
public class SkinSet
{
    public Controllable ctrl;
    public System.Collections.Generic.List<Skin> skins;
}
// skin을 컨트롤 별로 가지고 있어야 함. : pawn별로...
public class SkinDB : MonoBehaviour
{
    public System.Collections.Generic.List<SkinSet> skinSets;
}
