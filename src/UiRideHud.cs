using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The text fields are set in the inspector. Nothing in this class writes them.
/// </summary>
public class UiRideHud : MonoBehaviour
{
    public Text txt_speed;
    public Text txt_accel;
    public Text txt_threatDist;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
