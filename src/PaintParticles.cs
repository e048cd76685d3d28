/*
 * Ties a particle system and its shared material to game events. A level load restarts the
 * particles and sets _Colorising to 0, a target hit sets it to 1 and clears live particles, and a
 * tool switch plays or clears them. Start subscribes each handler and OnDestroy removes the same
 * ones.
 */
using UnityEngine;
public class PaintParticles : MonoBehaviour
{
	private ParticleSystem particleSystem;
	private Material _particleMaterial;
	private Material ParticleMaterial
	{
		get
		{
			// Fetched on first use, so handlers that run before any assignment still get the
			// renderer's material.
			if (_particleMaterial == null)
			{
				_particleMaterial = GetComponent<Renderer>().sharedMaterial;
			}
			return _particleMaterial;
		}
		set
		{
			_particleMaterial = value;
		}
	}
	private void Start()
	{
		particleSystem = GetComponent<ParticleSystem>();
		Game.OnLoadLevel += OnLoadLevel;
		Game.OnChangeState += OnChangeState;
		Tools.OnSwitchTool += OnSwitchTool;
		Target.OnHitTarget += OnHitTarget;
	}
	private void OnHitTarget()
	{
		ParticleMaterial.SetFloat("_Colorising", 1f);
		particleSystem.Clear();
	}
	private void OnLoadLevel(bool completed)
	{
		particleSystem.Clear();
		particleSystem.Play();
		ParticleMaterial.SetFloat("_Colorising", 0f);
	}
	private void OnChangeState(Game.GameState state)
	{
	}
	private void OnSwitchTool(Tools.ToolType newToolType)
	{
		// Particles run only while the pen is selected.
		if (newToolType == Tools.ToolType.PEN)
		{
			particleSystem.Play();
		}
		else
		{
			particleSystem.Clear();
		}
	}
	public void Emit()
	{
		particleSystem.Emit(100);
	}
	private void OnDestroy()
	{
		Game.OnLoadLevel -= OnLoadLevel;
		Game.OnChangeState -= OnChangeState;
		Tools.OnSwitchTool -= OnSwitchTool;
		Target.OnHitTarget -= OnHitTarget;
	}
}
