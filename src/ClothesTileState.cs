/*
 * Lists the states a clothes tile can be in, from disabled to condensing.
 */
using UnityEngine;

[System.Serializable]
public enum ClothesTileState
{
  Disabled,
  Idle,
  Active,
  InCollection,
  Collected,
  Condensing
}
