/*
 * A MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class OptionManager : MonoBehaviour {

}
