/*
 * Swaps a material's normal map through a texture array on a timer, moving on by one texture each
 * time the interval has elapsed.
 */
using UnityEngine;

public class AnimatedNormalMap : MonoBehaviour
{
    [SerializeField] private Texture[] texs;
    [SerializeField] private float updateInterval = 0.3f;

    float t;
    int i;
    int texsLength;
    int bumpMapId;

    Material mat;

    private void Awake()
    {
        mat = GetComponent<Renderer>().material;

        texsLength = texs.Length;

        bumpMapId = Shader.PropertyToID("_BumpMap");
    }

    void Update()
    {
        t += Time.deltaTime;
        if (t < updateInterval) return;
        t = 0;

        // Wraps after the last texture, so with three textures the order shown is 1, 2, 0, 1.
        if (i >= texsLength - 1) i = 0;
        else i++;

        mat.SetTexture(bumpMapId, texs[i]);
    }
}
