using System.Collections.Generic;
using UnityEngine;


public static class LevelOperations {

	public static Vector2 Ransac (List<RaycastHit> hitPoints) {
		return Vector2.right;
	}
}
