/*
 * Serializable pair of float settings, both zero by default, editable in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeInfo
{
	#region Variables
	public float upgradeIncrement = 0;
	public float maxUpgradeAmount = 0;
	#endregion
}
