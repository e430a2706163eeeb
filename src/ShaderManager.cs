using UnityEngine;

/// <summary>
/// Exposes shader references and property IDs for _XrayColor and _OutlineColor; the IDs are set in
/// Awake, and each new instance replaces ins.
/// </summary>
public class ShaderManager : MonoBehaviour {
    public static ShaderManager ins;
    public Shader shader_highLightedInteractable;
    public Shader shader_heldPickup;
    public Shader shader_vertColorTransparent;
    public Shader shader_vertColorTransparentH;
    public int id_xrayColor;
    public int id_outlineColor;

    void Awake() {
        id_xrayColor = Shader.PropertyToID("_XrayColor");
        id_outlineColor = Shader.PropertyToID("_OutlineColor");
        ins = this;
    }
}
