using System.Collections.Generic;
using UnityEngine;


public static class LevelOperations {

	/// <summary>
	/// A hit point closer than this to a line, in hitmap pixels, lies on it.
	/// </summary>
	const float INLIER_DISTANCE = 1f;

	/// <summary>
	/// RANSAC over pairs of points: each pair gives a line, and the direction of the line that most
	/// hit points lie on wins. Fewer than two distinct points give Vector2.right.
	/// </summary>
	public static Vector2 Ransac (List<RaycastHit> hitPoints) {
		Vector2 bestDirection = Vector2.right;
		int bestCount = 0;
		for (int i = 0; i < hitPoints.Count; i++) {
			for (int j = i + 1; j < hitPoints.Count; j++) {
				Vector2 direction = (hitPoints[j].hitPos - hitPoints[i].hitPos).normalized;
				if (direction == Vector2.zero) continue;

				int count = 0;
				foreach (RaycastHit hit in hitPoints) {
					Vector2 offset = hit.hitPos - hitPoints[i].hitPos;
					if (Mathf.Abs(offset.x * direction.y - offset.y * direction.x) < INLIER_DISTANCE) count++;
				}
				if (count > bestCount) {
					bestCount = count;
					bestDirection = direction;
				}
			}
		}
		return bestDirection;
	}
}
