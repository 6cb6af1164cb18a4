/*
 * Holds one static switch, allowVibrate, which starts true.
 */
using UnityEngine;

public class VibrationScript : MonoBehaviour {

	public static bool allowVibrate = true;
}
