/*
 * Names the breathing phases and the cat parts that can react in the cat animation.
 */
using UnityEngine;

public enum BreathState
{
  BreathIn,
  BreathingIn,
  BreathOut,
    BreathingOut,
  None
}

public enum CatReactor
{
  EyeLeft,
  EyeRight,
  EyeMid,
  WhiskerLeft,
  WhiskerRight,
  PawLeft,
  PawRight,
  Tongue,
  PartingFur,
  None
}
