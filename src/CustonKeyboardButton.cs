/*
 * Empty component; RequireComponent makes Unity add a UIButton alongside it.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class CustonKeyboardButton : MonoBehaviour {
}
