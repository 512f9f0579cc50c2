/*
 * Conditions for showing a tutorial; currently only when the mini game tutorial is needed.
 */
using System;
using UnityEngine;

[Serializable]
public enum TutorialCondition
{
  OnlyIfMiniGameTutorialNeeded
}
