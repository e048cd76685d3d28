using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places one Target per target spot of the level's hitmap and checks the ball against them on
/// every step of its movement. When the last one is hit the level is won, and a file leading to the
/// hidden folder unlocks it as well.
/// </summary>
public class Targets : MonoBehaviour {

	/// <summary>
	/// A target counts as hit when the ball's centre comes this close to its centre, in world units.
	/// </summary>
	const float HIT_RADIUS = 0.3f;

	List<Target> targets = new List<Target>();
	File file;

	/// <summary>
	/// Replaces the targets of the previous level or try, and hands the check to the ball.
	/// </summary>
	public void SetTargets(List<Vector2> hitmapPositions, File file) {
		this.file = file;
		foreach (Target target in targets) {
			Destroy(target.gameObject);
		}
		targets.Clear();

		foreach (Vector2 position in hitmapPositions) {
			Target target = new GameObject("Target").AddComponent<Target>();
			target.transform.SetParent(transform);
			target.transform.position = Level.instance.HitmapToWorldCoordinate(position.x, position.y);
			targets.Add(target);
		}

		Player.DoCheckCollision = CheckCollision;
	}

	void CheckCollision(Vector3 ballPosition, float ballSpeed) {
		// Nothing left to hit: the level has no targets or is already won.
		if (targets.TrueForAll(t => t.hit)) {
			return;
		}

		foreach (Target target in targets) {
			if (!target.hit && Vector2.Distance(ballPosition, target.transform.position) < HIT_RADIUS) {
				target.Hit();
			}
		}

		if (targets.TrueForAll(t => t.hit)) {
			if (file.pathToHiddenFolder) {
				Game.instance.CallWinAndUnlockHiddenFolder();
			} else {
				Game.instance.CallWin();
			}
		}
	}
}
