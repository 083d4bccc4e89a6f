/*
 * Adds a Quaternion extension that rejects a quaternion with any NaN component or with all four
 * components zero.
 */
using UnityEngine;

public static class UnityExtensionMethods {

	public static bool IsValid (this Quaternion quaternion) {
		// Adding the four components carries any NaN into the sum, so one check covers all of
		// them.
		bool isNaN = float.IsNaN (quaternion.x + quaternion.y + quaternion.z + quaternion.w);
		bool isZero = quaternion.x == 0f && quaternion.y == 0f && quaternion.z == 0f && quaternion.w == 0f;
		return !(isNaN || isZero);
	}
}
