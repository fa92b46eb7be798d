/*
 * Enemy subtype that keeps the base Enemy behaviour unchanged.
 */
using UnityEngine;

public class ForestBeast : Enemy
{
}
