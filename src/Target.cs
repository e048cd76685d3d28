using UnityEngine;

/// <summary>
/// One target spot of the level. Hitting it raises the static OnHitTarget event.
/// </summary>
public class Target : MonoBehaviour {

	public delegate void HitTarget();
	public static event HitTarget OnHitTarget;

	public bool hit { get; private set; }

	public void Hit() {
		hit = true;
		if (OnHitTarget != null) {
			OnHitTarget();
		}
	}
}
