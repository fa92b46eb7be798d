/*
 * Each time the object is enabled, sets the start colour of every listed particle system to the
 * current enemy tint target.
 */
using UnityEngine;

public class PFXColourOverride : MonoBehaviour
{
	[Header("PFX colours to change")]
	[SerializeField]
	private ParticleSystem[] toChange;

	void OnEnable()
	{
		SetColours();
	}

	void SetColours()
	{
		int _length = toChange.Length;

		for (int i = 0; i < _length; i++)
		{
			ParticleSystem.MainModule _main = toChange[i].main;
			_main.startColor = EnemyManager.currentEnemyTintTarget;
		}
	}
}
